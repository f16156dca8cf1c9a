using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Execute;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using Telerik.Windows.Controls;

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

        /// <summary>
        /// A tree's selected item can't be bound: the chosen value is handed to the system.
        /// </summary>
        private void TvValues_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!(sender is TreeView tv) || !(tv.DataContext is ClassificationSystemVM vm)) return;

            vm.SelectedValue = e.NewValue as ValueEntry;
        }

        /// <summary>
        /// The grid's selected rows can't be bound: the view model's list mirrors them.
        /// </summary>
        private void GvParameters_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (!(sender is RadGridView grid) || !(grid.DataContext is OtherParameterSetupVM vm)) return;

            vm.SelectedParameters.Clear();
            foreach (var setting in grid.SelectedItems.OfType<FamilyParameterSetting>())
            {
                vm.SelectedParameters.Add(setting);
            }
        }
    }
}
