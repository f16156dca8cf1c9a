/*
 * Code-behind for a sync view that forwards clicks and selection into a SyncVM held as
 * DataContext. It also keeps the filters of its two grids, RgvAreas and RgvRooms, identical.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JALRANIX.BIT.SpatialData.Core.ViewModel.Execute;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace JALRANIX.BIT.SpatialData.Core.UI.Execute
{
    public partial class UC_Sync
    {
        public UC_Sync()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A left click flips SyncVM.PushToRooms; with any other DataContext the click is ignored.
        /// </summary>
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(DataContext is SyncVM vm))
                return;
            vm.PushToRooms = !vm.PushToRooms;
        }

        private void GridViewDataControl_OnFiltered(object sender, GridViewFilteredEventArgs e)
        {
            var changedGrid = (RadGridView) sender;
            // Whichever grid raised the event is the source, and the other one receives its
            // filters.
            var otherGrid = ReferenceEquals(changedGrid, RgvAreas) ? RgvRooms : RgvAreas;
            // Clearing first replaces the other grid's filters outright instead of adding to them.
            otherGrid.FilterDescriptors.Clear();
            otherGrid.FilterDescriptors.AddRange(
                changedGrid.FilterDescriptors);
        }

        private void RgvRooms_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (!(DataContext is SyncVM vm))
                return;
            var grid = (RadGridView) sender;
            // The view-model list is rebuilt from scratch on each change; non-MappingConfiguration
            // items are skipped.
            vm.SelectedMappings.Clear();
            foreach (var selectedItem in grid.SelectedItems.OfType<MappingConfiguration>().ToList())
                vm.SelectedMappings.Add(selectedItem);
        }
    }
}
