/*
 * Hosts a configuration view model in a window and passes the model's validation and close
 * requests on to the view. On load it has the model open a check set if none is present. On
 * closing it asks the model's CheckDirty and keeps the window open when that returns false.
 */
using System.ComponentModel;
using System.Windows;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.Core.UI;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Core
{
    /// <summary>
    /// Interaction logic for Wnd_Configure.xaml
    /// </summary>
    public partial class Wnd_Configure : Window
    {
        [NotNull] private readonly ConfigureWindowVM _vm;

        public Wnd_Configure([NotNull] ConfigureWindowVM vm)
        {
            InitializeComponent();
            _vm = vm;
            vm.ValidateUI += Vm_ValidateUI;
            vm.CloseWindow += Vm_CloseWindow;
            DataContext = vm;
        }

        private void Vm_CloseWindow()
        {
            Close();
        }

        private void Vm_ValidateUI([NotNull] UIValidationArgs args)
        {
            // A failed check of the embedded control's details marks the args invalid, and the
            // view model reads the result there.
            args.HasInvalidFields = !UcConfigure.ValidateDetails();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Without a loaded check set there is nothing to check, so the close goes ahead.
            if (_vm.CheckSet == null)
            {
                return;
            }

            if (!_vm.CheckDirty())
            {
                e.Cancel = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Open is called only when the view model arrived without a check set.
            if (_vm.CheckSet == null)
            {
                _vm.Open();
            }
        }
    }
}
