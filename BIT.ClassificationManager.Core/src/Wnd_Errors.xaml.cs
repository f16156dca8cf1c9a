/*
 * Shows an ErrorVM in a window whose finish button just closes it, without setting a DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    /// Interaction logic for Wnd_Errors.xaml
    /// </summary>
    public partial class Wnd_Errors
    {
        #region Constructors

        public Wnd_Errors(ErrorVM vm)
        {
            InitializeComponent();
            // Assigned after InitializeComponent so the XAML bindings resolve against the passed
            // ErrorVM.
            DataContext = vm;
        }

        #endregion

        #region Methods
        private void btn_Finish_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
