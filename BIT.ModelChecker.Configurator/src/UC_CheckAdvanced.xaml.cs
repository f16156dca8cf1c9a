/*
 * Code-behind for the control that edits the filter list of the view model's AdvancedCheck. The
 * handlers that touch filters or the view model read the ConfiguratorVM from DataContext and do
 * nothing when there is none. Filters are added, inserted above or below, deleted and reordered by
 * dragging list items. A press on the list records the mouse position in _lstMouse, MouseMove
 * starts the drag once the pointer has moved far enough, DragEnter draws an insertion border, and
 * Drop moves the filter and clears that border. The toolbar buttons forward to the view model's
 * add, reset, new and save methods.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;

// ReSharper disable ParameterHidesMember
// ReSharper disable TooWideLocalVariableScope
// ReSharper disable ArrangeBraces_for

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    /// <summary>
    /// Interaction logic for UC_Advanced.xaml
    /// </summary>
    public partial class UC_Advanced : UserControl
    {
        #region Fields

        /// <summary>
        /// Routed command behind BtnAddFilter; its binding in this control's CommandBindings
        /// supplies both the execute and can-execute handlers.
        /// </summary>
        private readonly RoutedCommand _cmdAddFilter = new RoutedCommand();
        /// <summary>
        /// Mouse position at the last left press on the list, in main window coordinates; MouseMove
        /// compares against it to tell a click from a drag.
        /// </summary>
        private Point _lstMouse;

        #endregion

        #region Constructors

        public UC_Advanced()
        {
            InitializeComponent();

            // Without this binding no handler would answer the command's can-execute query, and
            // the button would stay disabled.
            CommandBinding cmdBindAddFilter = new CommandBinding(_cmdAddFilter, exec_AddFilter, avail_Always);

            CommandBindings.Add(cmdBindAddFilter);

            BtnAddFilter.Command = _cmdAddFilter;
        }

        #endregion

        #region Event Handling

        private void exec_AddFilter(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;
            // Appends a filter with empty text owned by AdvancedCheck; when AdvancedCheck is null
            // nothing is added.
            configVM.AdvancedCheck?.Filters.Add(new Filter(configVM.AdvancedCheck, ""));
        }

        private void avail_Always(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marking the query handled stops it from routing any further.
            e.CanExecute = true;
            e.Handled = true;
        }

        private void LI_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (!(sender is ListViewItem)) return;
            // Only a move whose original source is a Border starts a drag; moves over other
            // elements in the item do not.
            if (!(e.OriginalSource is Border)) return;
            ListViewItem source = (ListViewItem)sender;

            Point p = Mouse.GetPosition(Application.Current.MainWindow);
            // The distance from the press point must exceed 5 units: a press at (100,100) and a
            // move to (103,104) give exactly 5 and no drag, while (104,104) gives about 5.66 and
            // starts one.
            if (Math.Sqrt(Math.Pow(_lstMouse.X - p.X, 2) + Math.Pow(_lstMouse.Y - p.Y, 2)) <= 5) return;
            // The Filter itself is the drag payload, which DragOver, DragEnter and Drop read back
            // by type.
            if (source.DataContext is Filter)
                DragDrop.DoDragDrop(source, source.DataContext, DragDropEffects.Move);
        }

        private void LI_DragOver(object sender, DragEventArgs e)
        {
            FrameworkElement borderSource = sender as FrameworkElement;
            if (borderSource == null) return;

            if (e.Data.GetDataPresent(typeof(Filter)))
            {
                Object item = e.Data.GetData(typeof(Filter));

                // Move is offered only over an item whose DataContext is a Filter; everywhere else
                // the effect is None.
                e.Effects = (borderSource.DataContext is Filter && !Object.Equals(item, borderSource)) ? DragDropEffects.Move : DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void LI_Drop(object sender, DragEventArgs e)
        {
            if (!(sender is ListViewItem)) return;
            ListViewItem source = (sender as ListViewItem);

            Filter currentItem = source.DataContext as Filter;

            if (currentItem != null && e.Data.GetDataPresent(typeof(Filter)))
            {
                Filter newItem = (Filter)e.Data.GetData(typeof(Filter));
                if (newItem == null) return;

                if (newItem != currentItem)
                {
                    // Reorders within the dragged filter's own check: the filter goes from its
                    // index to the target's index, so dragging index 1 onto index 3 calls Move(1,
                    // 3).
                    newItem.Check.Filters.Move(newItem.Check.Filters.IndexOf(newItem),
                        newItem.Check.Filters.IndexOf(currentItem));

                    // Clears the insertion border that DragEnter drew on the target.
                    source.BorderThickness = new Thickness(0);
                }
            }
            e.Handled = true;
        }

        private void ListViewItem_DragEnter(object sender, DragEventArgs e)
        {
            if (!(sender is ListViewItem)) return;
            if (!e.Data.GetDataPresent(typeof(Filter))) return;

            ListViewItem source = sender as ListViewItem;
            if (source == null) return;

            Filter currentItem = source.DataContext as Filter;
            if (currentItem == null) return;

            if (!(DataContext is ConfiguratorVM configVM)) return;

            Filter newItem = (Filter)e.Data.GetData(typeof(Filter));

            e.Effects = (newItem != currentItem) ? DragDropEffects.Move : DragDropEffects.None;
            if (e.Effects == DragDropEffects.Move)
            {
                // The border shows where the dragged filter will land: a target after it gets a
                // 3-unit bottom border, a target before it a top border. Dragging index 1 onto
                // index 3 draws the bottom edge, which matches Drop placing the filter at index 3.
                if (configVM.AdvancedCheck.Filters.IndexOf(currentItem) >
                    configVM.AdvancedCheck.Filters.IndexOf(newItem))
                    source.BorderThickness = new Thickness(0, 0, 0, 3);
                else
                    source.BorderThickness = new Thickness(0, 3, 0, 0);
            }
            e.Handled = true;
        }

        private void ListViewItem_DragLeave(object sender, DragEventArgs e)
        {
            if (!(sender is ListViewItem)) return;

            ListViewItem source = sender as ListViewItem;

            // Removes the insertion border when the drag leaves an item without a drop.
            if (source != null)
                source.BorderThickness = new Thickness(0);
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement)) return;
            if (!(DataContext is ConfiguratorVM configVM)) return;

            FrameworkElement s = sender as FrameworkElement;
            // The clicked element's DataContext names the row's filter; clicks whose DataContext
            // is not a Filter are ignored.
            Filter f = s.DataContext as Filter;
            if (f != null) configVM.AdvancedCheck.Filters.Remove(f);
        }

        private void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event tunnels before child elements handle the press, so the start point
            // is recorded even when an item consumes the click.
            _lstMouse = Mouse.GetPosition(Application.Current.MainWindow);
        }

        private void BtnAddToCheckset_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;

            // The confirmation box appears only when AddAdvanced reports success.
            if (configVM.AddAdvanced())
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
                    MCResources.Label_CheckAddedTitle, MCResources.Label_CheckAddedText);
            }
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;

            configVM.ResetAdvanced();
        }

        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;

            configVM.NewAdvanced();
        }

        private void BtnSaveCheckset_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;

            configVM.SaveAdvanced();
        }

        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;
            if (!(sender is MenuItem)) return;

            MenuItem b = sender as MenuItem;
            Filter c = b.DataContext as Filter;
            if (c != null)
                configVM.AdvancedCheck.Filters.Remove(c);
        }

        private void MiAddAbove_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;
            if (!(sender is MenuItem)) return;

            MenuItem b = sender as MenuItem;
            Filter c = b.DataContext as Filter;

            if (c == null) return;

            int id = configVM.AdvancedCheck.Filters.IndexOf(c);

            // Inserting at the clicked filter's own index pushes it down one place: at index 2 the
            // new empty filter takes index 2 and the old one moves to 3.
            configVM.AdvancedCheck.Filters.Insert(id, new Filter(configVM.AdvancedCheck, ""));
        }

        private void MiAddBelow_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;
            if (!(sender is MenuItem)) return;

            MenuItem b = sender as MenuItem;
            Filter c = b.DataContext as Filter;

            if (c == null) return;

            int id = configVM.AdvancedCheck.Filters.IndexOf(c);

            // Index plus one places the new filter directly after the clicked one, or at the end
            // when that filter is last.
            configVM.AdvancedCheck.Filters.Insert(id + 1, new Filter(configVM.AdvancedCheck, ""));
        }
        #endregion
    }
}
