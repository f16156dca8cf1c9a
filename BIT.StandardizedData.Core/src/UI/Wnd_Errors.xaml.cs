/*
 * Code-behind of the errors window: it shows the given ErrorVM through data binding and closes
 * when the finish button is clicked.
 */
using System.Windows;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;

namespace JALRANIX.BIT.StandardizedData.Core.UI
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
