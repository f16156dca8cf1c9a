/*
 * Shows a help dialog bound to the given HelpVM, and the OK button closes it.
 */
using System.Windows;

namespace JALRANIX.BIT.Common.Core.UI
{
    public partial class Dlg_Help
    {
        public Dlg_Help(HelpVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
        
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
