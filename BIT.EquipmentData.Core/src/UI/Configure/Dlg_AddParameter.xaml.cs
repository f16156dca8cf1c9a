/*
 * Dialog over an AddParameterVM that closes when the view model raises CloseDialog, and copies the
 * grid's selection into the view model.
 */
using System.Linq;
using System.Windows;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure;
using Telerik.Windows.Controls;

namespace JALRANIX.BIT.EquipmentData.Core.UI.Configure
{
    /// <summary>
    /// Interaction logic for Dlg_AddParameter.xaml
    /// </summary>
    public partial class Dlg_AddParameter
    {
        public Dlg_AddParameter(AddParameterVM vm)
        {
            InitializeComponent();
            DataContext = vm;

            // Setting DialogResult closes a window opened with ShowDialog.
            vm.CloseDialog += result => { DialogResult = result; };
        }

        private void DataControl_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (!(sender is RadGridView rGv)) return;
            if (!(DataContext is AddParameterVM vm)) return;

            // Clearing before refilling keeps the list equal to the current selection, and empty
            // when nothing is selected.
            vm.SelectedParameters.Clear();
            foreach (var param in rGv.SelectedItems.OfType<Common.API.DataModel.SharedParameterData>())
            {
                vm.SelectedParameters.Add(param);
            }
        }
    }
}
