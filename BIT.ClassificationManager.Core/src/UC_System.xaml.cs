/*
 * Keeps a classification system's tree view and its view model in step, and adds per-entry popups
 * on demand. Tree selection is pushed into the view model's SelectedValue, and SelectedValue
 * changes are pushed back onto the tree's item containers. Menu handlers expand or collapse whole
 * trees or single branches through the entries themselves. Each entry's grids are recorded as they
 * initialise, and when the entry raises PreShow its recorded grids get a UC_AssignPopup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.Core;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    /// Interaction logic for UC_System.xaml
    /// </summary>
    // ReSharper disable once UnusedType.Global
    public partial class UC_System
    {
        #region Fields

        /// <summary>
        /// Grids created for each entry, filled by Grid_Initialized without duplicate grids.
        /// </summary>
        private readonly Dictionary<ValueEntry, List<Grid>> _gridDictionary = new Dictionary<ValueEntry, List<Grid>>();
        /// <summary>
        /// Grids that already received a popup, so a later PreShow for the same entry skips them.
        /// </summary>
        private readonly List<Grid> _processedGrids = new List<Grid>();

        #endregion

        #region Constructors

        public UC_System()
        {
            InitializeComponent();
            DataContextChanged += UC_System_DataContextChanged;
        }

        #endregion

        #region Methods

        private void UC_System_DataContextChanged([NotNull] object sender, [NotNull] DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is ClassificationSystem vm)) { return; }

            // This subscription lets System_PropertyChanged mirror SelectedValue changes made
            // elsewhere back onto the tree.
            vm.PropertyChanged += System_PropertyChanged;
        }

        private void System_PropertyChanged([NotNull] object sender, [NotNull] PropertyChangedEventArgs e)
        {
            if (!(sender is ClassificationSystem vm)) { return; }

            switch (e.PropertyName)
            {
                case nameof(vm.SelectedValue):
                    // Clearing SelectedValue deselects the tree's current item and stops;
                    // otherwise the container of the new value is selected. ContainerFromItem on
                    // the TreeView resolves only root-level items, so a nested entry finds no
                    // container and the tree is left as is.
                    if (vm.SelectedValue is null && TvValues.SelectedItem != null)
                    {
                        if (TvValues.ItemContainerGenerator.ContainerFromItem(TvValues.SelectedItem) is TreeViewItem selectedItem) { selectedItem.IsSelected = false; return; }
                    }
                    if (TvValues.ItemContainerGenerator.ContainerFromItem(vm.SelectedValue) is TreeViewItem item) { item.IsSelected = true; }
                    break;
            }
        }

        private void TreeView_PreviewMouseWheel([NotNull] object sender, [NotNull] MouseWheelEventArgs e)
        {
            if (!(sender is TreeView treeView)) { return; }
            if (e.Handled) { return; }

            var scrollViewer = treeView.FindVisualChildren<ScrollViewer>().OfType<ScrollViewer>().FirstOrDefault();
            if (scrollViewer == null) { return; }

            //Do not pass wheel event to parent scrollviewer if the child scrollviewer 
            //can still scroll in the same direction
            if ((e.Delta <= 0 || Math.Abs(scrollViewer.VerticalOffset) > API.Constants.FloatingPointTolerance) && (e.Delta > 0 || scrollViewer.VerticalOffset < scrollViewer.ExtentHeight - scrollViewer.ViewportHeight))
            {
                // The child keeps the wheel while it can still move that way: Delta > 0 scrolls up
                // and needs an offset above zero, Delta <= 0 scrolls down and needs an offset
                // below ExtentHeight - ViewportHeight. For example, Delta 120 at offset 0 skips
                // this return, so the event is forwarded.
                return;
            }

            // Marking the original handled stops its normal routing; a fresh MouseWheelEvent with
            // the tree as Source is raised on the ScrollViewer's parent so an outer scroll area
            // can move instead.
            e.Handled = true;

            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent, Source = sender
            };
            (scrollViewer.Parent as UIElement)?.RaiseEvent(eventArg);
        }

        private void TreeView_SelectedItemChanged([NotNull] object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!(DataContext is ClassificationSystem vm)) { return; }

            // A selected item that is not a ValueEntry, or no selection at all, sets SelectedValue
            // to null.
            vm.SelectedValue = e.NewValue as ValueEntry;
        }

        private void MiExpandAll_Click([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            if (!(DataContext is ClassificationSystem vm)) { return; }

            foreach (var ve in vm.TopLevelEntries) { ve.SetExpansionRecursive(true); }
        }

        private void MiCollapseAll_Click([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            if (!(DataContext is ClassificationSystem vm)) { return; }

            foreach (var ve in vm.TopLevelEntries) { ve.SetExpansionRecursive(false); }
        }

        private void MiExpandBranch_Click([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem)) { return; }
            if (!(menuItem.DataContext is ValueEntry selectedItem)) { return; }

            selectedItem.SetExpansionRecursive(true);
        }

        private void MiCollapseBranch_Click([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem)) { return; }
            if (!(menuItem.DataContext is ValueEntry selectedItem)) { return; }

            selectedItem.SetExpansionRecursive(false);
        }

        private void TreeViewItem_MouseRightButtonDown([NotNull] object sender, [NotNull] MouseButtonEventArgs e)
        {
            if (!(sender is TreeViewItem tv)) { return; }
            if (!(tv.DataContext is ValueEntry selectedItem)) { return; }

            // Selecting the right-clicked entry first makes its context menu act on it; Handled
            // stops the press from bubbling to enclosing tree items.
            selectedItem.IsSelected = true;
            e.Handled = true;
        }

        private void Ve_PreShow(ValueEntry sender)
        {
            if (!_gridDictionary.ContainsKey(sender)) { return; }
            // Popups are created only when an entry raises PreShow, not when its grids initialise.
            foreach (var grid in _gridDictionary[sender].Where(x => !_processedGrids.Contains(x)))
            {
                //If the "UC_AssignPopup is a child of this grid, exit.
                if (grid.GetFirstVisualChild<UC_AssignPopup>() != null) { return; }

                var mapView = new UC_AssignPopup();
                grid.Children.Add(mapView);

                _processedGrids.Add(grid);
            }
        }

        private void Grid_Initialized([NotNull] object sender, [NotNull] EventArgs e)
        {
            if (!(sender is Grid g)) { return; }
            if (!(g.DataContext is ValueEntry ve)) { return; }

            // PreShow is subscribed here, so only entries that have had a grid initialised can
            // receive popups.
            ve.PreShow += Ve_PreShow;
            if (_gridDictionary.ContainsKey(ve))
            {
                if (!_gridDictionary[ve].Contains(g)) { _gridDictionary[ve].Add(g); }
            }
            else { _gridDictionary.Add(ve, new List<Grid> { g }); }
        }

        #endregion
    }
}
