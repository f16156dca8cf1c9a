using System;
using System.Linq;
using System.Windows;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using Telerik.Windows.Controls;

namespace JALRANIX.BIT.EquipmentData.Core.UI.Configure
{
    /// <summary>
    /// Interaction logic for Wnd_Configure.xaml
    /// </summary>
    public partial class Wnd_Configure
    {
        public Wnd_Configure(ConfigureVM vm)
        {
            vm = vm ?? throw new ArgumentNullException(nameof(vm));

            InitializeComponent();
            DataContext = vm;

            // Setting DialogResult closes the window and becomes ShowDialog's return value.
            vm.CloseDialog += result =>
            {
                DialogResult = result;
            };
        }

        /// <summary>
        /// The database setup's own-file browse is a method, not a command.
        /// </summary>
        private void BtnBrowseDb_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is ClassificationDatabaseSelectionVM vm) vm.SetupVM.Browse();
        }

        /// <summary>
        /// The grid's selected rows can't be bound: the view model's list mirrors them.
        /// </summary>
        private void GvParameters_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (!(sender is RadGridView grid) || !(grid.DataContext is OtherParametersVM vm)) return;

            vm.SelectedParameters.Clear();
            foreach (var setting in grid.SelectedItems.OfType<ParameterSetting>())
            {
                vm.SelectedParameters.Add(setting);
            }
        }
    }
}
