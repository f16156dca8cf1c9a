/*
 * Window that shows an error list view model through XAML bindings; the OK button simply closes
 * it.
 */
using JALRANIX.BIT.Common.Core;
using System.Windows;

namespace JALRANIX.BIT.COBie.Core
{
    /// <summary>
    /// Interaction logic for Dlg_ErrorList.xaml
    /// </summary>
    public partial class Dlg_ErrorList : Window
    {
        public Dlg_ErrorList( ErrorDialogVM vm )
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against the supplied view
            // model.
            this.DataContext = vm;
        }

        private void btn_OK_Click( object sender, RoutedEventArgs e )
        {
            Close();
        }
    }
}
