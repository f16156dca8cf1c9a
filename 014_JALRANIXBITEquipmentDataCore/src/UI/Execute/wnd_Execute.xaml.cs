using System;
using System.Windows;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Execute;

namespace JALRANIX.BIT.EquipmentData.Core.UI.Execute
{
    /// <summary>
    /// Interaction logic for Wnd_Setup.xaml
    /// </summary>
    public partial class Wnd_Setup
    {
        /// <summary>
        /// Throws before InitializeComponent when no view model is given, so the window never loads
        /// without a DataContext.
        /// </summary>
        public Wnd_Setup(FamilySetupVM vm)
        {
            vm = vm ?? throw new ArgumentNullException(nameof(vm));

            InitializeComponent();
            DataContext = vm;

            vm.CloseDialog += result =>
            {
                // Setting DialogResult closes the window and becomes ShowDialog's return value;
                // this only works while the window is shown as a dialog.
                DialogResult = result;
            };
        }
    }
}
