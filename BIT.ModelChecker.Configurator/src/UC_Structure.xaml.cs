/*
 * Code-behind for the WPF control that edits the active check set's tree of headings, sections and
 * checks, all reached through the ConfiguratorVM held in DataContext. Two routed commands add
 * headings and sections with the first free default name. Drag and drop moves items inside the
 * tree. ValidateDrop decides whether a drop is allowed, DragEnter draws a 3-pixel top or bottom
 * border to show where the item will land, and Drop reorders or reparents the collections; Drop
 * and DragLeave clear the border. Button, menu and preview events all route through the shared
 * DeleteCheck and CopyCheck helpers or the view model's edit and expansion methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.Configurator {
    /// <summary>
    /// Interaction logic for UC_Structure.xaml
    /// </summary>
    public partial class UC_Structure : UserControl {
        /// <summary>
        /// Private commands, so only the two buttons wired in the constructor can raise them; their
        /// CanExecute handlers decide whether the buttons are enabled.
        /// </summary>
        private readonly RoutedCommand _cmdAddHeading  = new RoutedCommand();
        private readonly RoutedCommand _cmdAddSection  = new RoutedCommand();
        public UC_Structure() {
            InitializeComponent();

            // Bind Commands
            CommandBinding cbAH = new CommandBinding(_cmdAddHeading, exec_AddHeading, Avail_Heading);
            // Each binding pairs an execute handler with its availability handler, so WPF enables
            // or disables the button from Avail_Heading or Avail_Section.
            CommandBinding cbAS = new CommandBinding(_cmdAddSection, exec_AddSection, Avail_Section);
            this.CommandBindings.Add(cbAH);
            this.CommandBindings.Add(cbAS);
            BtnAddHeading.Command = _cmdAddHeading;
            BtnAddSection.Command = _cmdAddSection;
        }

        #region Command Events

        #region Heading Commands

        /// <summary>
        /// Adds a heading to the active check set under the lowest unused default number and
        /// selects it. It relies on Avail_Heading having confirmed that ActiveCheckSet is not null.
        /// </summary>
        private void exec_AddHeading(object sender, ExecutedRoutedEventArgs e) {
            ConfiguratorVM vm = DataContext as ConfiguratorVM;
            if (vm == null) return;
            
            CheckSet selCS = vm.ActiveCheckSet;

            // Counts up from 1 until no heading carries the formatted name, so gaps are reused. If
            // numbers 1 and 3 are taken, i stops at 2.
            int i = 1;
            while (selCS.Headings.FirstOrDefault(x => x.HeaderValue == string.Format(MCResources.DefaultText_NewHeadingFormat, i)) != null) {
                i++;
            }
            Heading newH = new Heading(string.Format(MCResources.DefaultText_NewHeadingFormat, i), selCS, "", "");
            selCS.Headings.Add(newH);
            // Selecting the new heading after it is added makes it the SelectedObject, which
            // enables the add-section command for it.
            newH.IsSelected = true;
        }

        #endregion
        #region Section Commands

        /// <summary>
        /// Adds a section under the selected heading or a subsection under the selected section,
        /// then expands the parent and selects the new node so it is visible and ready for the next
        /// add.
        /// </summary>
        private void exec_AddSection(object sender, ExecutedRoutedEventArgs e) {
            ConfiguratorVM vm = DataContext as ConfiguratorVM;
            if (vm == null) return;
            CheckSet selCS = vm.ActiveCheckSet;

            if (selCS.SelectedObject is Heading selH) {
                // Top-level sections get the lowest free number in the resource's section-name
                // format among the heading's direct sections.
                int i = 1;
                while (selH.Sections.FirstOrDefault(x => x.Name == string.Format(MCResources.DefaultText_NewSectionFormat, i)) != null) {
                    i++;
                }
                Section newS = new Section(selH, "") { Name = string.Format(MCResources.DefaultText_NewSectionFormat, i) };
                selH.AddSection(newS);
                selH.IsExpanded = true;
                newS.IsSelected = true;
            }
            else {
                // The cast is unchecked, because Avail_Section only enables the command when the
                // selection is a Heading or a Section, so anything other than a Heading reaching
                // here is a Section.
                Section selS = (Section)selCS.SelectedObject;
                int i = 1;
                // Subsections are numbered from the parent's name. Under section "2" with "2.1"
                // taken, i reaches 2 and the new name is "2.2".
                while (selS.SubSections.FirstOrDefault(x => x.Name == (selS.Name + "." + i)) != null) {
                    i++;
                }
                // The new subsection takes the parent's Heading, so it stays in the same heading
                // branch as the parent.
                Section newS = new Section(selS.Heading, "") { Name = selS.Name + "." + i };
                selS.AddSection(newS);
                selS.IsExpanded = true;
                newS.IsSelected = true;
            }
        }

        #endregion

        /// <summary>
        /// Marking the event handled stops the CanExecute query from routing further, so this
        /// answer alone decides the button state.
        /// </summary>
        private void Avail_Heading(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (DataContext is ConfiguratorVM vm) && vm.ActiveCheckSet != null;
            e.Handled = true;
        }

        private void Avail_Section(object sender, CanExecuteRoutedEventArgs e) {
            // The null-conditional checks leave the command disabled when there is no active check
            // set or when a check, or nothing, is selected.
            e.CanExecute = (DataContext is ConfiguratorVM vm) && (vm.ActiveCheckSet?.SelectedObject is Heading || vm.ActiveCheckSet?.SelectedObject is Section);
            e.Handled = true;
        }

        #endregion
        #region Drag-Drop Events

        /// <summary>
        /// Starts a move drag as soon as the mouse moves with the left button down over a heading,
        /// section or check. The data object carries the model item itself, not the visual element.
        /// </summary>
        private void TVI_MouseMove(object sender, MouseEventArgs e) {
            if (e.LeftButton != MouseButtonState.Pressed || sender is not FrameworkElement elem) return;
            if (elem.DataContext is Check || elem.DataContext is Section || elem.DataContext is Heading) {
                // DoDragDrop blocks until the drop or cancel completes, so the Drop handler has
                // run by the time this returns.
                DragDrop.DoDragDrop(elem, elem.DataContext, DragDropEffects.Move);
            }
        }
        /// <summary>
        /// Repeats ValidateDrop while the pointer moves over an item, so the cursor shows Move or
        /// None. It has no highlight logic; the border comes from DragEnter.
        /// </summary>
        private void TVI_DragOver(object sender, DragEventArgs e) {
            if (sender is not FrameworkElement elem) return;
            object target = elem.DataContext;

            object source = null;
            // The checks run in this order and later matches overwrite earlier ones, so if more
            // than one format is present, Check wins over Section, which wins over Heading.
            if (e.Data.GetDataPresent(typeof(Heading))) {
                source = e.Data.GetData(typeof(Heading));
            }
            if (e.Data.GetDataPresent(typeof(Section))) {
                source = e.Data.GetData(typeof(Section));
            }
            if (e.Data.GetDataPresent(typeof(Check))) {
                source = e.Data.GetData(typeof(Check));
            }
            e.Effects = ValidateDrop(source, target) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }
        /// <summary>
        /// Applies the move that ValidateDrop allows, choosing the branch by the target's type and
        /// then the source's type. Combinations not handled here leave the tree unchanged.
        /// </summary>
        private void TVI_Drop(object sender, DragEventArgs e) {
            if (sender is not TreeViewItem item) return;
            object target = item.DataContext;

            object source = null;
            if (e.Data.GetDataPresent(typeof(Heading))) {
                source = e.Data.GetData(typeof(Heading));
            }
            if (e.Data.GetDataPresent(typeof(Section))) {
                source = e.Data.GetData(typeof(Section));
            }
            if (e.Data.GetDataPresent(typeof(Check))) {
                source = e.Data.GetData(typeof(Check));
            }

            if (ValidateDrop(source, target)) {
                if (target is Heading theH) {
                    if (source is Heading sourceH) {
                        // Move takes the source's current index and the target's index. For
                        // headings [A,B,C], dropping A on C calls Move(0,2) and gives [B,C,A], so
                        // A ends after C, matching the bottom border DragEnter drew.
                        sourceH.CheckSet?.Headings.Move(sourceH.CheckSet.Headings.IndexOf(sourceH), sourceH.CheckSet.Headings.IndexOf(theH));
                    }
                    else if (source is Section sourceS) {
                        if (sourceS.Parent == null) {
                            // this is directly at heading level
                            sourceS.Heading.Sections.Remove(sourceS);
                        }
                        else {
                            // remove from parent
                            sourceS.Parent.SubSections.Remove(sourceS);
                        }
                        // add it to Headings target
                        theH.IsExpanded = true;  // make sure it is visible afterwards
                        theH.AddSection(sourceS);
                    }
                }
                else if (target is Section theS) {
                    if (source is Section sourceS) {
                        // The Ctrl state is read when the drop happens. With Ctrl held the section
                        // is placed beside the target; without it the section is nested under the
                        // target.
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                            // siblings - we are moving before or after "theS" section
                            bool isSibling = ((sourceS.Parent == null && theS.Parent == null && sourceS.Heading == theS.Heading) || (sourceS.Parent != null && sourceS.Parent == theS.Parent));
                            if (isSibling) {
                                if (sourceS.Parent == null) {
                                    // Reordering within one list uses Move, so dragging down lands
                                    // after the target and dragging up lands before it.
                                    sourceS.Heading.Sections.Move(sourceS.Heading.Sections.IndexOf(sourceS), sourceS.Heading.Sections.IndexOf(theS));
                                }
                                else {
                                    sourceS.Parent.SubSections.Move(sourceS.Parent.SubSections.IndexOf(sourceS), sourceS.Parent.SubSections.IndexOf(theS));
                                }
                            }
                            else {
                                // move the source child to become a sibling of this target
                                if (sourceS.Parent == null) {
                                    // The source is detached from its old list before it is
                                    // inserted, so it never appears twice in the tree.
                                    sourceS.Heading.Sections.Remove(sourceS);
                                }
                                else {
                                    sourceS.Parent.SubSections.Remove(sourceS);
                                }
                                if (theS.Parent == null) {
                                    // theS was a top-level section
                                    theS.Heading.Sections.Insert(theS.Heading.Sections.IndexOf(theS), sourceS);
                                    // Insert places the section directly before theS. The
                                    // section's own Heading and Parent are then set so they point
                                    // at its new location.
                                    sourceS.Heading = theS.Heading;
                                    sourceS.Parent = null;
                                    theS.Heading.IsExpanded = true;
                                }
                                else {
                                    // theS was a sub-section
                                    theS.Parent.SubSections.Insert(theS.Parent.SubSections.IndexOf(theS), sourceS);
                                    // Heading and Parent are reassigned to match the target.
                                    sourceS.Heading = theS.Heading;
                                    sourceS.Parent = theS.Parent;
                                    theS.Parent.IsExpanded = true;
                                }
                            }
                        }
                        else {
                            // source becomes a child of target
                            // remove source from its existing node
                            if (sourceS.Parent == null) {
                                sourceS.Heading.Sections.Remove(sourceS);
                            }
                            else {
                                sourceS.Parent.SubSections.Remove(sourceS);
                            }
                            // The source is removed from its old list before AddSection on the
                            // target, so it ends up only under theS. ValidateDrop has already
                            // refused a target that IsChildOf reports as lying under the source.
                            theS.AddSection(sourceS);
                            theS.IsExpanded = true;
                        }
                    }
                    else if (source is Check sourceC) {
                        // Add check to this section.
                        sourceC.ParentSection.Checks.Remove(sourceC);
                        // ValidateDrop has already rejected dropping a check onto the section that
                        // already contains it, so this step always changes sections.
                        theS.AddCheck(sourceC);
                        theS.IsExpanded = true;
                    }
                }
                else if (target is Check theC) {
                    if (source is Check sourceC) {
                        if (sourceC.ParentSection == theC.ParentSection) {
                            // For checks in the same section, Move gives the same before-or-after
                            // result as heading reordering.
                            sourceC.ParentSection.Checks.Move(sourceC.ParentSection.Checks.IndexOf(sourceC), sourceC.ParentSection.Checks.IndexOf(theC));
                        }
                        else {
                            sourceC.ParentSection.Checks.Remove(sourceC);
                            // Across sections, the check is inserted before theC. Its index is
                            // read after the removal, which only changed the other section's list,
                            // and ParentSection is then reassigned.
                            theC.ParentSection.Checks.Insert(theC.ParentSection.Checks.IndexOf(theC), sourceC);
                            sourceC.ParentSection = theC.ParentSection;
                            theC.ParentSection.IsExpanded = true;
                        }
                    }
                }
            }

            // Clears the insertion highlight set by TreeViewItem_DragEnter, whether or not the
            // drop was applied.
            item.BorderThickness = new Thickness(0);
            e.Handled = true;
        }

        /// <summary>
        /// Sets the drop effect and draws a 3-pixel border: a bottom border means the item will
        /// land after or inside the target, a top border means before. Unlike the other drag
        /// handlers, it does nothing unless the control's DataContext is a ConfiguratorVM.
        /// </summary>
        private void TreeViewItem_DragEnter(object sender, DragEventArgs e) {
            if (sender is not TreeViewItem item || DataContext is not ConfiguratorVM) return;
            object target = item.DataContext;

            object source = null;
            if (e.Data.GetDataPresent(typeof(Heading))) {
                source = e.Data.GetData(typeof(Heading));
            }
            if (e.Data.GetDataPresent(typeof(Section))) {
                source = e.Data.GetData(typeof(Section));
            }
            if (e.Data.GetDataPresent(typeof(Check))) {
                source = e.Data.GetData(typeof(Check));
            }

            e.Effects = ValidateDrop(source, target) ? DragDropEffects.Move : DragDropEffects.None;

            if (e.Effects == DragDropEffects.Move) {
                if (target is Heading theH) {
                    if (source is Heading sourceH) {
                        // If CheckSet is null, both indices are null and the comparison is false,
                        // so a top border is drawn.
                        item.BorderThickness = theH.CheckSet?.Headings.IndexOf(theH) > theH.CheckSet?.Headings.IndexOf(sourceH)
                            ? new Thickness(0, 0, 0, 3) : new Thickness(0, 3, 0, 0);
                    }
                    else if (source is Section) {
                        item.BorderThickness = new Thickness(0, 0, 0, 3);
                    }
                }
                else if (target is Section theS) {
                    if (source is Section sourceS) {
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                            // siblings - we are moving before or after "theS" section
                            bool isSibling = ((sourceS.Parent == null && theS.Parent == null && sourceS.Heading == theS.Heading) || (sourceS.Parent != null && sourceS.Parent == theS.Parent));
                            if (isSibling) {
                                // When Parent is null, ?? falls back to the heading's top-level
                                // list. Siblings share a list, so both indices come from the same
                                // collection.
                                int sourceIdx = sourceS.Parent?.SubSections.IndexOf(sourceS) ?? sourceS.Heading.Sections.IndexOf(sourceS);
                                int targetIdx = sourceS.Parent?.SubSections.IndexOf(theS) ?? sourceS.Heading.Sections.IndexOf(theS);
                                item.BorderThickness = targetIdx > sourceIdx ? new Thickness(0, 0, 0, 3) : new Thickness(0, 3, 0, 0);
                            }
                            else {
                                // A non-sibling Ctrl drop is inserted before the target by
                                // TVI_Drop, hence the top border.
                                item.BorderThickness = new Thickness(0, 3, 0, 0);
                            }
                        }
                        else {
                            item.BorderThickness = new Thickness(0, 0, 0, 3);
                        }
                    }
                    else if (source is Check) {
                        item.BorderThickness = new Thickness(0, 0, 0, 3);
                    }
                }
                else if (target is Check theC) {
                    if (source is Check sourceC) {
                        // Same-section checks follow the Move rule: a source further down gets a
                        // top border, one further up gets a bottom border. Checks from another
                        // section are inserted before the target, so they get a top border.
                        item.BorderThickness = sourceC.ParentSection == theC.ParentSection
                            ? (sourceC.ParentSection.Checks.IndexOf(sourceC) > sourceC.ParentSection.Checks.IndexOf(theC) ? new Thickness(0, 3, 0, 0) : new Thickness(0, 0, 0, 3))
                            : new Thickness(0, 3, 0, 0);
                    }
                }
            }

            e.Handled = true;
        }
        /// <summary>
        /// Removes the highlight when the pointer leaves an item without dropping.
        /// </summary>
        private void TreeViewItem_DragLeave(object sender, DragEventArgs e) {
            if (sender is not TreeViewItem item) return;
            item.BorderThickness = new Thickness(0);
        }

        /// <summary>
        /// Allowed drops: a heading onto another heading; a section onto a heading it is not
        /// already a direct section of; a check onto a section that does not already contain it; a
        /// section onto a section unless the target IsChildOf the source; a check onto a check.
        /// Null sources and all other pairs are refused.
        /// </summary>
        private bool ValidateDrop(object source, object target) {
            // Dropping an item on itself is refused, so no Move or re-add is ever attempted with
            // the same object as both ends.
            if (source == target) return false;

            if (target is Heading targetH) {
                if (source is Heading) return true;
                if (source is Section sourceS) return !targetH.Sections.Contains(sourceS);
                return false;
            }
            else if (target is Section targetS) {
                if (source is Check) return !targetS.Checks.Contains(source);
                else if (source is Section sourceS) return !targetS.IsChildOf(sourceS);
                return false;
            }
            else if (target is Check) {
                return source is Check;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Duplicates the check bound to the clicked element in its own section by calling
        /// CopyCheck.
        /// </summary>
        private void btn_Duplicate_Click(object sender, RoutedEventArgs e) {
            if (sender is not FrameworkElement fe || fe.DataContext is not Check ck) return;
            CopyCheck(ck);
        }
        /// <summary>
        /// Deletion depends on the clicked item's type. Headings and sections need confirmation,
        /// and their checks are handed to the view model's unused handling before the node is
        /// removed; checks go through DeleteCheck.
        /// </summary>
        private void BtnRemove_Click(object sender, RoutedEventArgs e) {
            if (sender is not FrameworkElement fe || DataContext is not ConfiguratorVM vm) return;
            
            switch (fe.DataContext) {
                case Heading h:
                    if (AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
                            MCResources.Warning_DeleteHeadingTitle,
                            MCResources.Warning_DeleteHeadingText,
                            AutodeskMessagebox.AutodeskMessageboxImages.Question,
                            new List<AutodeskMessagebox.AutodeskMessageboxResults>() {
                                AutodeskMessagebox.AutodeskMessageboxResults.Yes,
                                AutodeskMessagebox.AutodeskMessageboxResults.Cancel
                            }) == AutodeskMessagebox.AutodeskMessageboxResults.Yes) {
                        // move all checks in the heading to unused
                        vm.MoveHeadingChecksToUnused(h);
                        // This runs after MoveHeadingChecksToUnused, so the heading is still
                        // attached to the check set while its checks are moved out.
                        vm.ActiveCheckSet.Headings.Remove(h);
                    }
                    break;
                case Section s:
                    if (AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
                            MCResources.Warning_DeleteSectionTitle,
                            MCResources.Warning_DeleteSectionText,
                            AutodeskMessagebox.AutodeskMessageboxImages.Question,
                            new List<AutodeskMessagebox.AutodeskMessageboxResults>() {
                                AutodeskMessagebox.AutodeskMessageboxResults.Yes,
                                AutodeskMessagebox.AutodeskMessageboxResults.Cancel
                            }) == AutodeskMessagebox.AutodeskMessageboxResults.Yes) {
                        // move all checks in the section to unused
                        vm.MoveSectionChecksToUnused(s);
                        // A section with no Parent is top-level and lives in its heading's
                        // Sections list; otherwise it lives in its parent's SubSections.
                        if (s.Parent == null) {
                            s.Heading.Sections.Remove(s);
                        }
                        else {
                            s.Parent.SubSections.Remove(s);
                        }
                    }
                    break;
                case Check ck:
                    DeleteCheck(ck);
                    break;
            }
        }
        /// <summary>
        /// Removes a check listed in the unused area. DeleteCheck sees it is in UnusedSection and
        /// offers permanent deletion.
        /// </summary>
        private void BtnRemoveCheckUnused_Click(object sender, RoutedEventArgs e) {
            if (sender is not Button b || b.DataContext is not Check ck) return;
            DeleteCheck(ck);
        }

        private void BtnEditCheck_Click(object sender, RoutedEventArgs e) {
            if (sender is not Button b || b.DataContext is not Check c || DataContext is not ConfiguratorVM vm) return;
            vm.EditCheck(c);
        }

        /// <summary>
        /// Expands or collapses every node of the active check set. This assumes ActiveCheckSet is
        /// set whenever a ConfiguratorVM is the DataContext.
        /// </summary>
        private void MiExpandAll_Click(object sender, RoutedEventArgs e) {
            if (sender is not MenuItem mi || DataContext is not ConfiguratorVM vm) return;
            vm.ActiveCheckSet.SetGlobalExpansion(true);
        }
        private void MiCollapseAll_Click(object sender, RoutedEventArgs e) {
            if (sender is not MenuItem mi || DataContext is not ConfiguratorVM vm) return;
            vm.ActiveCheckSet.SetGlobalExpansion(false);
        }
        /// <summary>
        /// Expands only the branch under the menu's heading or section. Any other DataContext is
        /// ignored.
        /// </summary>
        private void MiExpandBranch_Click(object sender, RoutedEventArgs e) {
            if (sender is not MenuItem mi) return;

            switch (mi.DataContext) {
                case Heading h:
                    h.SetBranchExpandState(true);
                    break;
                case Section s:
                    s.SetBranchExpandState(true);
                    break;
                default:
                    return;
            }
        }
        private void MiCollapseBranch_Click(object sender, RoutedEventArgs e) {
            if (sender is not MenuItem mi) return;

            switch (mi.DataContext) {
                case Heading h:
                    h.SetBranchExpandState(false);
                    break;
                case Section s:
                    s.SetBranchExpandState(false);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Selects the right-clicked item so that context-menu commands act on it. Marking the
        /// event handled stops it from bubbling further up to enclosing elements.
        /// </summary>
        private void TVI_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            if (sender is not TreeViewItem tvi) return;
            tvi.IsSelected = true;
            e.Handled = true;
        }
        private void MiEditCheck_Click(object sender, RoutedEventArgs e) {
            if (sender is not FrameworkElement fe || fe.DataContext is not Check ck || DataContext is not ConfiguratorVM vm) return;
            vm.EditCheck(ck);
        }
        private void MiCopyCheck_Click(object sender, RoutedEventArgs e) {
            if (sender is not FrameworkElement fe || fe.DataContext is not Check ck) return;
            CopyCheck(ck);
        }
        private void MiDeleteCheck_Click(object sender, RoutedEventArgs e) {
            if (sender is not MenuItem mi || mi.DataContext is not Check ck) return;
            DeleteCheck(ck);
        }

        /// <summary>
        /// Deletion happens in two stages. A check already in UnusedSection is removed for good
        /// after confirmation; any other check is moved into UnusedSection instead.
        /// </summary>
        private void DeleteCheck(Check ck) {
            if (DataContext is not ConfiguratorVM vm) return;

            if (vm.ActiveCheckSet.UnusedSection.Checks.Contains(ck)) {
                // Delete check completely
                if (AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
                                            MCResources.Warning_DeleteCheckTitle,
                                            MCResources.Warning_DeleteCheckText,
                                            AutodeskMessagebox.AutodeskMessageboxImages.Question,
                                            new List<AutodeskMessagebox.AutodeskMessageboxResults>() {
                                                AutodeskMessagebox.AutodeskMessageboxResults.Yes,
                                                AutodeskMessagebox.AutodeskMessageboxResults.Cancel
                                            }) == AutodeskMessagebox.AutodeskMessageboxResults.Yes) {
                    // The null-conditional tolerates a check with no ParentSection, in which case
                    // nothing is removed.
                    ck.ParentSection?.Checks.Remove(ck);
                }
            }
            else {
                // Check is used, ask if it should be made unused instead
                if (AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
                                            MCResources.Warning_DeleteCheckTitle,
                                            MCResources.Warning_MakeCheckUnusedText,
                                            AutodeskMessagebox.AutodeskMessageboxImages.Question,
                                            new List<AutodeskMessagebox.AutodeskMessageboxResults>() {
                                                AutodeskMessagebox.AutodeskMessageboxResults.Yes,
                                                AutodeskMessagebox.AutodeskMessageboxResults.Cancel
                                            }) == AutodeskMessagebox.AutodeskMessageboxResults.Yes) {
                    // move the check to unused
                    if (ck.ParentSection == null) return;
                    // The check leaves its current section before AddCheck, so it sits in one
                    // section only.
                    ck.ParentSection.Checks.Remove(ck);
                    vm.ActiveCheckSet.UnusedSection.AddCheck(ck);
                }
            }

            // Runs after either prompt whatever the answer, except on the early return for a check
            // without ParentSection.
            vm.ActiveCheckSet.NotifySelectionChanged();
        }
        /// <summary>
        /// Clones the check into the same check set and adds the clone to the original's section
        /// under the first free copy name in that section. The original's ParentSection must be
        /// set.
        /// </summary>
        private void CopyCheck(Check ck) {
            Check newCheck = ck.Clone(ck.CheckSet, true);
            int i = 1;
            Regex re = new Regex(@".+_Copy [0-9]+");
            string nm = ck.Name;
            // A name already matching text plus "_Copy" and digits is cut back to before its last
            // underscore, so "Walls_Copy 2" is renumbered from "Walls".
            if (re.IsMatch(ck.Name)) {
                // strip the existing copy suffix
                nm = ck.Name.Substring(0, ck.Name.LastIndexOf('_'));
            }
            // Counts from 1 until the formatted name is unused among the section's checks. Names
            // in other sections are not compared.
            while (true) {
                string newName = string.Format(MCResources.DefaultText_CopiedCheckFormat, nm, i);
                if (ck.ParentSection.Checks.FirstOrDefault(x => x.Name == newName) == null) {
                    newCheck.Name = newName;
                    break;
                }
                i++;
            }
            ck.ParentSection.AddCheck(newCheck);
        }

        /// <summary>
        /// Preview controls raise their own edit, delete and copy events, which are forwarded to
        /// the same view-model and helper paths as the buttons and menus.
        /// </summary>
        private void UC_CheckPreview_EditCheck(UC_CheckPreview sender) {
            if (sender.DataContext is not Check ck || DataContext is not ConfiguratorVM vm) return;
            vm.EditCheck(ck);
        }
        private void UC_CheckPreview_DeleteCheck(UC_CheckPreview sender) {
            if (sender.DataContext is not Check ck) return;
            DeleteCheck(ck);
        }
        private void UC_CheckPreview_CopyCheck(UC_CheckPreview sender) {
            if (sender.DataContext is not Check ck) return;
            CopyCheck(ck);
        }
    }
}
