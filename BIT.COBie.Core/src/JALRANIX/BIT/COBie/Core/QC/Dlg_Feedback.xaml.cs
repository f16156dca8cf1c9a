using System.Windows;

namespace JALRANIX.BIT.COBie.Core.QC
{
    /// <summary>
    /// Shows a text (the QC tools' raw data or results) to read and copy.
    /// </summary>
    public partial class Dlg_Feedback : Window
    {
        public Dlg_Feedback(string text)
        {
            InitializeComponent();
            TbText.Text = text;
        }
    }
}
