using System.Windows;

namespace JALRANIX.BIT.COBie.Core.Settings
{
    /// <summary>
    /// Lists the parameters (a list of <see cref="ParamCheck"/> as DataContext) for one to be picked.
    /// </summary>
    public partial class Dlg_ParamSelection : Window
    {
        public Dlg_ParamSelection()
        {
            InitializeComponent();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
