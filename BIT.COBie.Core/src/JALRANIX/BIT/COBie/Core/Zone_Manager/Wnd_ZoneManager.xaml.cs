/*
 * Drives a window for grouping spaces into zones: it lists the view model's zones and spaces, lets
 * the user drag spaces onto zones, and opens an overlaid edit control to create or edit a zone.
 * Routed commands bound in the constructor handle the toolbar actions. Drag, drop and button
 * handlers change zone membership directly on the ZoneManagerVM and then call ZoneSpacesChanged.
 * Zone edits work on a detached ZoneData, which is validated and then either added to Zones or
 * copied field by field onto the listed zone with the same ID. Closing goes through CheckDirty,
 * which can save, discard or cancel the close.
 */
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using static JALRANIX.BIT.Common.Core.AutodeskMessagebox;

namespace JALRANIX.BIT.COBie.Core.Zone_Manager
{
    public partial class Wnd_ZoneManager : Window
    {
        #region DEFINE

        #region Commands

        /// <summary>
        /// Private routed commands for the toolbar actions; each is paired with an execute handler
        /// and a can-execute handler in the constructor.
        /// </summary>
        private readonly RoutedCommand _cmdNewZone = new RoutedCommand();
        private readonly RoutedCommand _cmdRename = new RoutedCommand();
        private readonly RoutedCommand _cmdDelete = new RoutedCommand();
        private readonly RoutedCommand _cmdAll = new RoutedCommand();
        private readonly RoutedCommand _cmdCatBrowse = new RoutedCommand();
        private readonly RoutedCommand _cmdCancel = new RoutedCommand();
        private readonly RoutedCommand _cmdSave = new RoutedCommand();
        private readonly RoutedCommand _cmdSaveFinish = new RoutedCommand();
        public RoutedCommand CmdRemoveFromZone = new RoutedCommand();

        #endregion Commands

        #region Private Fields

        /// <summary>
        /// Element that received the last left-button press; Grid_MouseMove starts a drag only when
        /// the move comes from this same element.
        /// </summary>
        private FrameworkElement _mouseDownSource;
        /// <summary>
        /// Press position relative to the window, kept so GetMouseDistance can measure how far the
        /// pointer has moved since the press.
        /// </summary>
        private Point _initialClickPoint;
        /// <summary>
        /// CreatedBy value from the last saved zone edit; exec_NewZone preselects it for the next
        /// new zone while it is still among the contact options.
        /// </summary>
        private string _lastCreatedBySetting;

        #endregion Private Fields

        #region readonly

        /// <summary>
        /// Holds the zones, spaces, selection and dirty state; the window reads and changes it
        /// directly and also uses it as DataContext.
        /// </summary>
        private readonly ZoneManagerVM _vm;

        #endregion readonly
        #endregion DEFINE

        #region INIT

        public Wnd_ZoneManager(ZoneManagerVM vm)
        {
            InitializeComponent();

            _vm = vm;
            _vm.PropertyChanged += MyVM_PropertyChanged;
            DataContext = _vm;

            // Large models prompt before the preview is built, and answering Yes turns the preview
            // off for this window. For example, 101 spaces trigger the question and 100 do not.
            if (_vm.AllSpaces.Count > 100)
            {
                AutodeskMessageboxResults dlgRes = AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Warning_ZoneManager_ManySpacesMainText, CobieResources.Warning_ZoneManager_ManySpaces, AutodeskMessageboxImages.Question, new List<AutodeskMessageboxResults>(new[] { AutodeskMessageboxResults.Yes, AutodeskMessageboxResults.No }), AutodeskMessageboxResults.Yes, AutodeskMessageboxResults.No);
                if (dlgRes == AutodeskMessageboxResults.Yes) { _vm.ShowPreview = false; }
            }

            if (_vm.ShowPreview)
            {
                // The preview is built once here from all spaces.
                GdPreviewControl.Children.Add(_vm.ZoneConnector.GetModelPreview(_vm.AllSpaces));
            }
            else
            {
                // Hiding the preview collapses its panels, gives the standard column all the star
                // width, and drops the preview column's minimum so it can shrink to zero.
                PortalPreview.Visibility = Visibility.Collapsed;
                GsPreview.Visibility = Visibility.Collapsed;
                ColStandard.Width = new GridLength(1, GridUnitType.Star);
                ColPreview.Width = new GridLength(0);
                ColPreview.MinWidth = 0;
            }

            CommandBinding cbNewZone = new CommandBinding(_cmdNewZone, exec_NewZone, avail_Always);
            CommandBinding cbRename = new CommandBinding(_cmdRename, exec_Rename, avail_Always);
            // Delete is the only conditional command: avail_ZoneSelected enables it only while at
            // least one zone is selected.
            CommandBinding cbDelete = new CommandBinding(_cmdDelete, exec_Delete, avail_ZoneSelected);
            CommandBinding cbAll = new CommandBinding(_cmdAll, exec_All, avail_Always);
            CommandBinding cbCatBrowse = new CommandBinding(_cmdCatBrowse, exec_CatBrowse, avail_Always);
            CommandBinding cbCancel = new CommandBinding(_cmdCancel, exec_Cancel, avail_Always);
            CommandBinding cbSave = new CommandBinding(_cmdSave, exec_Save, avail_Always);
            CommandBinding cbSaveFinish = new CommandBinding(_cmdSaveFinish, exec_SaveFinish, avail_Always);

            CommandBindings.Add(cbNewZone);
            CommandBindings.Add(cbRename);
            CommandBindings.Add(cbDelete);
            CommandBindings.Add(cbAll);
            CommandBindings.Add(cbCatBrowse);
            CommandBindings.Add(cbCancel);
            CommandBindings.Add(cbSave);
            CommandBindings.Add(cbSaveFinish);

            BtnNewZone.Command = _cmdNewZone;
            BtnCancel.Command = _cmdCancel;
            BtnSave.Command = _cmdSave;
            BtnSaveFinish.Command = _cmdSaveFinish;
        }

        private void MyVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
        #endregion INIT

        #region COMMAND EXEC & AVAIL

        /// <summary>
        /// Picks the first free default name by appending 1, 2, 3 and so on to the zone label and
        /// checking Zones for an exact name match. If the label followed by 1 and 2 is taken but
        /// the label followed by 3 is not, iter stops at 3.
        /// </summary>
        private void exec_NewZone(object sender, ExecutedRoutedEventArgs e)
        {
            int iter = 1;
            ZoneData newZone;
            while (true)
            {
                string zName = CobieResources.Label_Zone + iter;
                if(_vm.Zones.FirstOrDefault(x => x.Name == zName) == null)
                {
                    // CreatedOn is a sortable local timestamp with no time zone offset, and the
                    // new zone starts with every contact option from the view model.
                    newZone = new ZoneData(zName, "") { CreatedOn = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") };
                    newZone.ContactOptions.AddRange(_vm.ContactOptions);
                    break;
                }
                iter++;
            }

            // Prefers the creator from the last save. If that is no longer an option, it falls
            // back to the first option; with no options at all, CreatedBy stays as the constructor
            // left it.
            if (newZone.ContactOptions.Contains(_lastCreatedBySetting))
            {
                newZone.CreatedBy = _lastCreatedBySetting;
            }
            else if (newZone.ContactOptions.Any())
            {
                newZone.CreatedBy = newZone.ContactOptions.First();
            }

            newZone.ShowExternalId = _vm.ShowExternalID;
            // Dirty is cleared after the setup above, so cancelling an untouched new zone skips
            // the lose-changes prompt in UcZoneEdit_Cancel.
            newZone.Dirty = false;
            // The new zone is not added to Zones here; it joins the list only when
            // UcZoneEdit_SaveZone runs.
            UcZoneEdit.DataContext = newZone;

            PositionEditControl();
            _vm.ShowEditControl = true;
        }

        private void exec_Rename(object sender, ExecutedRoutedEventArgs e)
        {
            AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_CE_Short, "Rename", null);
        }

        /// <summary>
        /// Asks once, then removes every selected zone; answering anything but Yes leaves the zones
        /// unchanged.
        /// </summary>
        private void exec_Delete(object sender, ExecutedRoutedEventArgs e)
        {
            AutodeskMessageboxResults dlgRes = AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short,
                                                                CobieResources.Warning_DeleteTitle,
                                                                CobieResources.Warning_DeleteZone,
                                                                AutodeskMessageboxImages.Question,
                                                                new List<AutodeskMessageboxResults>(new[] { AutodeskMessageboxResults.Yes, AutodeskMessageboxResults.No }));
            if (dlgRes != AutodeskMessageboxResults.Yes) { return; }

            foreach (ZoneData zone in _vm.SelectedZones)
            {
                _vm.Zones.Remove(zone);
            }
        }

        /// <summary>
        /// Resets the space-list filters: all rooms, no grouping by level, and not limited to
        /// unassigned spaces.
        /// </summary>
        private void exec_All(object sender, ExecutedRoutedEventArgs e)
        {
            _vm.RoomOptionValue = RoomOption.All;
            _vm.GroupByLevel = false;
            _vm.UnassignedOnly = false;
        }

        public void exec_CatBrowse(object sender, ExecutedRoutedEventArgs e)
        {
            AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_CE_Short, "Category Browse", null);
        }

        /// <summary>
        /// If an edit control is open, Cancel closes it through its own unsaved-changes prompt; the
        /// window closes only when no editor is shown.
        /// </summary>
        private void exec_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            if (_vm.ShowEditControl)
            {
                UcZoneEdit_Cancel(UcZoneEdit.DataContext as ZoneData);
                return;
            }

            Close();
        }

        /// <summary>
        /// Saves through the view model and confirms with a success box while the window stays
        /// open. CheckDirty also calls this with null arguments, which the body never reads.
        /// </summary>
        private void exec_Save(object sender, ExecutedRoutedEventArgs e)
        {
            _vm.SaveTempData();

            AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Label_SuccessTitle, CobieResources.Info_ZonesSaved);
        }

        /// <summary>
        /// Saves without confirmation and then closes. Close still raises Closing, so CheckDirty
        /// runs afterwards.
        /// </summary>
        private void exec_SaveFinish(object sender, ExecutedRoutedEventArgs e)
        {
            _vm.SaveTempData();

            Close();
        }

        /// <summary>
        /// Marking the event handled stops the can-execute query from routing further.
        /// </summary>
        private void avail_Always(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void avail_ZoneSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _vm.SelectedZones.Count > 0;
            e.Handled = true;
        }

        #endregion COMMAND EXEC & AVAIL

        #region CLOSING

        /// <summary>
        /// Returns whether closing may proceed. With no unsaved changes it returns true at once.
        /// Otherwise Yes saves and continues, No discards and continues, Cancel blocks the close,
        /// and any other result counts as continue.
        /// </summary>
        private bool CheckDirty()
        {
            if (!_vm.Dirty)
            {
                return true;
            }

            switch (AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CommonResources.Label_SaveChangesTitle, CobieResources.Warning_Zones_UnsavedChanges, AutodeskMessageboxImages.Question, new List<AutodeskMessageboxResults>(new[] { AutodeskMessageboxResults.Yes, AutodeskMessageboxResults.No, AutodeskMessageboxResults.Cancel })))
            {
                case AutodeskMessageboxResults.Yes:
                    exec_Save(null, null);
                    return true;

                case AutodeskMessageboxResults.No:
                    return true;

                case AutodeskMessageboxResults.Cancel:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Setting Cancel keeps the window open when the user chose Cancel in the save prompt.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!CheckDirty())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// A drag starts only while the left button is held, the move comes from the pressed
        /// element, and the pointer is more than 5 units from the press point. A move of (3,4)
        /// gives exactly 5 and does nothing; a move of (4,4) gives about 5.66 and starts the drag.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed ||
                !(sender is FrameworkElement source) ||
                _mouseDownSource != source || GetMouseDistance(e.GetPosition(this)) <= 5d)
            { return; }

            // Dragging an unselected item replaces the selection with that item, while dragging a
            // selected item keeps the whole multi-selection.
            if (!_vm.SelectedItems.Contains(source.DataContext))
            {
                _vm.SelectedItems.Clear();
                _vm.SelectedItems.Add(source.DataContext);
            }

            List<SpaceData> selectedSpaces = _vm.SelectedSpaces;
            LevelGrouping group = source.DataContext as LevelGrouping;
            // Dragging a level group also carries its spaces, adding only those whose ID is not
            // already in the list so no space appears twice.
            if (group != null)
            {
                List<string> spaceIds = selectedSpaces.Select(x => x.ID).ToList();
                selectedSpaces.AddRange(group.Spaces.Where(x => !spaceIds.Contains(x.ID)));
            }

            // The payload is a List<SpaceData>, which is exactly the type the drop handlers check
            // for.
            DragDrop.DoDragDrop(source, selectedSpaces, DragDropEffects.Copy);
        }

        /// <summary>
        /// Defaults to no effect and allows Copy over a zone only when the payload holds at least
        /// one space whose ID the zone lacks. If the zone holds A and B, dragging A and C shows
        /// Copy, while dragging A and B shows None.
        /// </summary>
        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            if (!(sender is FrameworkElement source) || !(source.DataContext is ZoneData zone) ||
                !e.Data.GetDataPresent(typeof(List<SpaceData>)))
            { return; }

            List<SpaceData> selectedSpaces = (List<SpaceData>)e.Data.GetData(typeof(List<SpaceData>));
            List<string> targetSpaces = zone.Spaces.Select(x => x.ID).ToList();

            e.Effects = selectedSpaces?.FirstOrDefault(x => !targetSpaces.Contains(x.ID)) != null ? DragDropEffects.Copy : DragDropEffects.None;

            e.Handled = true;
        }

        /// <summary>
        /// Adds to the target zone only the dropped spaces whose IDs it does not yet contain, then
        /// tells the view model that membership changed. Unlike the drag-over handler, this one
        /// requires the sender to be a Border.
        /// </summary>
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            if (!(sender is Border source) || !(source.DataContext is ZoneData zone) ||
                !e.Data.GetDataPresent(typeof(List<SpaceData>)))
            { return; }

            List<SpaceData> selectedSpaces = (List<SpaceData>)e.Data.GetData(typeof(List<SpaceData>));
            List<string> targetSpaces = zone.Spaces.Select(x => x.ID).ToList();
            // Matching is by ID, so a different SpaceData object for a space already in the zone
            // is also skipped.
            selectedSpaces?.Where(x => !targetSpaces.Contains(x.ID)).ToList().ForEach(x => zone.Spaces.Add(x));
            _vm.ZoneSpacesChanged();

            // Clears the left-edge highlight that Border_DragEnter set.
            source.BorderThickness = new Thickness(0);
        }

        /// <summary>
        /// Gives a zone border a 3-unit left edge when it would accept at least one new space,
        /// using the same test as Grid_DragOver.
        /// </summary>
        private void Border_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            if (!(sender is Border source) || !(source.DataContext is ZoneData zone) ||
                !e.Data.GetDataPresent(typeof(List<SpaceData>)))
            { return; }

            List<SpaceData> selectedSpaces = (List<SpaceData>)e.Data.GetData(typeof(List<SpaceData>));
            List<string> targetSpaces = zone.Spaces.Select(x => x.ID).ToList();

            e.Effects = selectedSpaces?.FirstOrDefault(x => !targetSpaces.Contains(x.ID)) != null ? DragDropEffects.Copy : DragDropEffects.None;

            if (selectedSpaces?.FirstOrDefault(x => !targetSpaces.Contains(x.ID)) != null)
            {
                source.BorderThickness = new Thickness(3, 0, 0, 0);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Removes the highlight whenever the drag leaves, whether or not one was drawn.
        /// </summary>
        private void Border_DragLeave(object sender, DragEventArgs e)
        {
            if (!(sender is Border source))
            { return; }

            source.BorderThickness = new Thickness(0);
        }

        /// <summary>
        /// Climbs through TreeViewItem ancestors until it finds one whose DataContext is a
        /// ZoneData, skipping items bound to other data. Returns null when it reaches the top of
        /// the visual tree first.
        /// </summary>
        private ZoneData FindZoneData(Visual child)
        {
            do
            {
                child = FindParent(child, typeof(TreeViewItem));
                if (child == null)
                {
                    return null;
                }
            }
            while (!(((TreeViewItem)child).DataContext is ZoneData));

            return ((TreeViewItem)child).DataContext as ZoneData;
        }

        /// <summary>
        /// Starts from the child's parent, so the child itself is never returned, and stops at the
        /// first ancestor of the requested type or at null.
        /// </summary>
        private Visual FindParent(Visual child, Type typeOfParent)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            while (parent != null && !typeOfParent.IsInstanceOfType(parent))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as Visual;
        }

        /// <summary>
        /// Records where a possible drag starts; Grid_MouseMove compares against both values.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDownSource = sender as FrameworkElement;
            _initialClickPoint = e.GetPosition(this);
        }

        /// <summary>
        /// Returns the euclidian distance between the initial click location and the current one if mouse down
        /// </summary>
        /// <param name="currentLocation">The current cursor location</param>
        /// <returns>The distance from the initial click</returns>
        private double GetMouseDistance(Point currentLocation)
        {
            double dX = currentLocation.X - _initialClickPoint.X;
            double dY = currentLocation.Y - _initialClickPoint.Y;
            return Math.Sqrt(dX * dX + dY * dY);
        }

        #endregion CLOSING

        #region EDIT CONTROL

        /// <summary>
        /// Handling the tunnelling preview event stops presses from reaching anything under the
        /// blackout border while the editor is open.
        /// </summary>
        private void BrdBlackout_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Reports its result through ValidForReturn instead of a return value. All five fields
        /// must be non-empty, and any missing ones are listed one per line in the warning. The name
        /// must also be unique: a zone whose ID is in Zones conflicts only with zones that have
        /// other IDs, while a zone not yet in Zones conflicts with any zone of that name.
        /// </summary>
        private void UcZoneEdit_ValidateZone(ZoneData sender)
        {
            ZoneData existing = _vm.Zones.FirstOrDefault(x => x.ID == sender.ID);
            List<string> missingVals = new List<string>();
            if (string.IsNullOrEmpty(sender.Name)) { missingVals.Add(CommonResources.Label_Name); }
            if (string.IsNullOrEmpty(sender.Category)) { missingVals.Add(CommonResources.Label_Category); }
            if (string.IsNullOrEmpty(sender.Description)) { missingVals.Add(CommonResources.Label_Description); }
            if (string.IsNullOrEmpty(sender.CreatedBy)) { missingVals.Add(CobieResources.Label_CreatedBy); }
            if (string.IsNullOrEmpty(sender.CreatedOn)) { missingVals.Add(CobieResources.Label_CreatedOn); }

            if (missingVals.Any())
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Warning_ZoneFieldsMissingTitle, string.Format(CobieResources.Warning_ZoneFieldsMissingText, string.Join(Environment.NewLine, missingVals)), AutodeskMessageboxImages.Question);
                sender.ValidForReturn = false;
                return;
            }

            if (_vm.Zones.FirstOrDefault(x => x.Name == sender.Name && (existing == null || x.ID != sender.ID)) != null)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Warning_ZoneNameUsedTitle, CobieResources.Warning_ZoneNameUsedText, AutodeskMessageboxImages.Question);
                sender.ValidForReturn = false;
                return;
            }

            sender.ValidForReturn = true;
        }

        /// <summary>
        /// A zone whose ID is not in Zones is added as the edited object itself; otherwise its
        /// values are copied onto the listed zone and the edit copy is dropped.
        /// </summary>
        private void UcZoneEdit_SaveZone(ZoneData sender)
        {
            ZoneData existing = _vm.Zones.FirstOrDefault(x => x.ID == sender.ID);

            if (existing == null)
            {
                _vm.Zones.Add(sender);
            }
            else
            {
                // Only these six fields are copied back. The existing zone keeps its own spaces
                // and other state.
                existing.Name = sender.Name;
                existing.ExternalID = sender.ExternalID;
                existing.Category = sender.Category;
                existing.Description = sender.Description;
                existing.CreatedBy = sender.CreatedBy;
                existing.CreatedOn = sender.CreatedOn;
            }

            // Remembered so the next new zone defaults to the same creator.
            _lastCreatedBySetting = sender.CreatedBy;

            _vm.ShowEditControl = false;
        }

        /// <summary>
        /// Asks before discarding only when the edit copy is Dirty; choosing Cancel in that prompt
        /// keeps the editor open.
        /// </summary>
        private void UcZoneEdit_Cancel(ZoneData sender)
        {
            if (sender.Dirty)
            {
                AutodeskMessageboxResults res = AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Warning_LoseChangesTitle, CobieResources.Warning_LoseZoneChanges, AutodeskMessageboxImages.Warn, new List<AutodeskMessageboxResults>(new AutodeskMessageboxResults[] { AutodeskMessageboxResults.OK, AutodeskMessageboxResults.Cancel }));
                if (res == AutodeskMessageboxResults.Cancel)
                {
                    return;
                }
            }

            _vm.ShowEditControl = false;
        }

        /// <summary>
        /// After confirmation, deletes only the zone bound to the clicked button, whatever the
        /// current selection is.
        /// </summary>
        private void BtnZoneDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button source) || !(source.DataContext is ZoneData zone))
            { return; }

            AutodeskMessageboxResults dlgRes = AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Warning_DeleteTitle, CobieResources.Warning_DeleteZone, AutodeskMessageboxImages.Question, new List<AutodeskMessageboxResults>(new[] { AutodeskMessageboxResults.Yes, AutodeskMessageboxResults.No }));
            if (dlgRes != AutodeskMessageboxResults.Yes) { return; }

            _vm.Zones.Remove(zone);
        }

        /// <summary>
        /// Opens the editor on a copy with the same ID and editable fields. Changes stay off the
        /// listed zone until UcZoneEdit_SaveZone copies them back, and cancelling leaves that zone
        /// untouched.
        /// </summary>
        private void BtnZoneEdit_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button source) || !(source.DataContext is ZoneData zone))
            { return; }

            ZoneData newZone = new ZoneData(zone.Name, zone.ID){ Category = zone.Category, Description = zone.Description, CreatedOn = zone.CreatedOn, CreatedBy = zone.CreatedBy, ExternalID = zone.ExternalID, ShowExternalId = _vm.ShowExternalID, Dirty = false };
            newZone.ContactOptions.AddRange(_vm.ContactOptions);
            UcZoneEdit.DataContext = newZone;

            PositionEditControl();
            _vm.ShowEditControl = true;
        }

        /// <summary>
        /// Removes the space from the zone that owns the clicked row, found by walking up the tree;
        /// nothing happens when no enclosing zone item exists.
        /// </summary>
        private void BtnSpaceRemove_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement source) || !(source.DataContext is SpaceData space))
            { return; }

            ZoneData zone = FindZoneData(source);
            if (zone == null) { return; }

            zone.Spaces.Remove(space);

            _vm.ZoneSpacesChanged();
        }

        /// <summary>
        /// Places the edit overlay just right of the preview column. With the preview hidden, that
        /// column is zero wide and the left margin becomes 25.
        /// </summary>
        private void PositionEditControl()
        {
            GdEditControl.Margin = new Thickness(ColPreview.ActualWidth + 25, 106, 0, 85);
            // Scrolling to the top keeps a reused editor from opening at its previous scroll
            // position.
            UcZoneEdit.ScrollToTop();
        }

        #endregion EDIT CONTROL

    }
}
