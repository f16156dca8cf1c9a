/*
 * Code-behind for a WPF user control that edits a CheckSet held as its DataContext. The CheckSet
 * is shown as a tree of Heading, Section and Check items, next to a panel of detail text fields.
 * The constructor binds six private routed commands to handlers that call the CheckSet or its
 * currently selected Heading or Section. Tree-item context menus receive these commands each time
 * they open, matched by each menu item's string Tag. Mouse presses on the tree are cancelled while
 * any bound detail field has a validation error, so the selection cannot move away from bad input.
 */
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace JALRANIX.BIT.ModelChecker.Core
{
    /// <summary>
    /// Interaction logic for UC_Configure.xaml
    /// </summary>
    public partial class UC_Configure : UserControl
    {
        #region Fields

        /// <summary>
        /// Backing store for EnableChecks, which holds true until something sets it.
        /// </summary>
        public static readonly DependencyProperty EnableChecksProperty = DependencyProperty.Register("EnableChecks", typeof(bool), typeof(UC_Configure), new PropertyMetadata(true));

        /// <summary>
        /// The commands are private instance fields, so nothing in XAML refers to them by name;
        /// context menu items receive them in ContextMenu_ContextMenuOpening.
        /// </summary>
        readonly RoutedCommand _cmdExpandAll = new RoutedCommand();
        readonly RoutedCommand _cmdCollapseAll = new RoutedCommand();
        readonly RoutedCommand _cmdCheckBranch = new RoutedCommand();
        readonly RoutedCommand _cmdUncheckBranch = new RoutedCommand();
        readonly RoutedCommand _cmdExpandBranch = new RoutedCommand();
        readonly RoutedCommand _cmdCollapseBranch = new RoutedCommand();

        #endregion


        #region Constructors

        ///<summary>constructor</summary>
        ///
        public UC_Configure()
        {
            // Builds the XAML content, including the tree and IcConfigDetail, before any command
            // bindings exist.
            InitializeComponent();

            // Only the two whole-tree commands get a CanExecute handler. With no handler, WPF
            // treats the branch commands as available whenever routing reaches these bindings, and
            // their handlers do nothing when no Heading or Section is selected.
            CommandBinding cbExpandAll    = new CommandBinding(_cmdExpandAll, exec_ExpandAll, avail_HasFile);
            CommandBinding cbCollapseAll  = new CommandBinding(_cmdCollapseAll, exec_CollapseAll, avail_HasFile);
            CommandBinding cbCheckBranch  = new CommandBinding(_cmdCheckBranch, exec_CheckBranch);
            CommandBinding cbUncheckBranch= new CommandBinding(_cmdUncheckBranch, exec_UncheckBranch);
            CommandBinding cbExpandBranch = new CommandBinding(_cmdExpandBranch, exec_ExpandBranch);
            CommandBinding cbCollapseBranch = new CommandBinding(_cmdCollapseBranch, exec_CollapseBranch);

            // Bindings sit on the control itself, so they catch commands routed up from elements
            // inside it.
            CommandBindings.Add(cbExpandAll);
            CommandBindings.Add(cbCollapseAll);
            CommandBindings.Add(cbCheckBranch);
            CommandBindings.Add(cbUncheckBranch);
            CommandBindings.Add(cbExpandBranch);
            CommandBindings.Add(cbCollapseBranch);
        }
        #endregion


        #region Public Properties

        /// <summary>
        /// XAML bindings call SetValue on EnableChecksProperty directly, so logic placed in this
        /// getter or setter would not run for bound changes.
        /// </summary>
        public bool EnableChecks
        {
            get
            {
                return (bool)GetValue(EnableChecksProperty);
            }
            set
            {
                SetValue(EnableChecksProperty, value);
            }
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Check if the text fields have correct values (numeric values for intergers, numeric or interval values for doubles).
        /// </summary>
        /// <returns>True if all values are correct. False when one or more values are incorrect.</returns>
        public bool ValidateDetails()
        {
            // Collects the TextBoxes under the detail panel through the shared helper; a null
            // result counts as valid.
            var fields = Common.Core.UIUtility.FindVisualChildren<TextBox>(IcConfigDetail);
            if (fields is null)
                return true;

            // checks if any text field has invalid input
            if (fields.OfType<TextBox>().Select(tb => tb.GetBindingExpression(TextBox.TextProperty)).Any(be => be is object && be.HasError))
            {
                // Each field is judged by the binding on its Text property. A field with no
                // binding gives null and is skipped; a field fails only when its binding reports
                // HasError, e.g. when a validation rule rejects "abc" for an integer. One warning
                // is shown no matter how many fields fail.
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, API.Localization.MCResources.Warning_InvalidFieldsTitle, API.Localization.MCResources.Warning_InvalidFields, AutodeskMessagebox.AutodeskMessageboxImages.Warning, null, AutodeskMessagebox.AutodeskMessageboxResults.OK);
                return false;
            }
            return true;
        }

        #endregion


        #region EventHandling

        ///<summary>selection changed event handler</summary>
        ///
        private void TV_Sections_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        ///<summary>mouse down event handler</summary>
        ///
        private void TV_Sections_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // With no CheckSet bound, presses pass through unchecked. Otherwise, marking the
            // Preview event handled keeps the press from reaching the TreeViewItem, so the
            // selection stays on the current item.
            if (DataContext is not CheckSet)
                return;

            //prevent UI from updating when current data is invalid
            e.Handled = !ValidateDetails();

        }

        ///<summary>ExpandAll command execution event handler</summary>
        ///
        private void exec_ExpandAll(object sender, ExecutedRoutedEventArgs e)
        {
            // Whole-tree expansion is delegated to the CheckSet model; the control only passes the
            // flag.
            if (DataContext is not CheckSet checkset)
                return;

            checkset.SetGlobalExpansion(true);
        }

        ///<summary>CollapseAll command execution event handler</summary>
        ///
        private void exec_CollapseAll(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataContext is not CheckSet checkset)
                return;

            checkset.SetGlobalExpansion(false);
        }

        ///<summary>CheckBranch command execution event handler</summary>
        ///
        private void exec_CheckBranch(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataContext is not CheckSet checkset)
                return;

            // Acts on the model's SelectedObject, not the TreeView's own selection. A selected
            // Check or a null selection matches no case, so the command does nothing.
            switch (checkset.SelectedObject)
            {
                case Heading heading:
                    heading.SetBranchCheckState(true);
                    break;
                case Section section:
                    section.SetBranchCheckState(true);
                    break;
            }
        }

        ///<summary>UncheckBranch command execution event handler</summary>
        ///
        private void exec_UncheckBranch(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataContext is not CheckSet checkset)
                return;

            // Same dispatch as exec_CheckBranch, clearing the check state of the selected branch
            // instead of setting it.
            switch (checkset.SelectedObject)
            {
                case Heading heading:
                    heading.SetBranchCheckState(false);
                    break;
                case Section section:
                    section.SetBranchCheckState(false);
                    break;
            }
        }

        ///<summary>ExpandBranch command execution event handler</summary>
        ///
        private void exec_ExpandBranch(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataContext is not CheckSet checkset)
                return;

            // Expands only the selected Heading or Section branch through the model; any other
            // selection is ignored.
            switch (checkset.SelectedObject)
            {
                case Heading node:
                    node.SetBranchExpandState(true);
                    break;
                case Section section:
                    section.SetBranchExpandState(true);
                    break;
            }
        }

        ///<summary>CollapseBranch command execution event handler</summary>
        ///
        private void exec_CollapseBranch(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataContext is not CheckSet checkset)
                return;

            // Mirror of exec_ExpandBranch with false, collapsing the selected branch.
            switch (checkset.SelectedObject)
            {
                case Heading node:
                    node.SetBranchExpandState(false);
                    break;
                case Section section:
                    section.SetBranchExpandState(false);
                    break;
            }
        }

        /// <summary>
        /// CanExecute handler for commands requiring a check set to have been read.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void avail_HasFile(object sender, CanExecuteRoutedEventArgs e)
        {
            // Expand-all and collapse-all stay disabled until the bound CheckSet reports HasRead.
            // With no CheckSet bound, or HasRead false, both are unavailable. Setting Handled ends
            // the CanExecute query here.
            e.CanExecute = DataContext is CheckSet checkset && checkset.HasRead;
            e.Handled = true;
        }


        ///<summary>handles the context menu opening for certain tree items</summary>
        ///
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var fwe = sender as FrameworkElement;
            // Returns early when the sender has no context menu or no CheckSet is bound.
            if (fwe is not { ContextMenu: not null } || DataContext is not CheckSet)
                return;

            // correct TreeItem Selection state 
            // (no SelectedItemChanged event gets fired when actually selecting
            switch (fwe.DataContext)
            {
                // Marking the model item selected before the menu shows points SelectedObject at
                // the right-clicked item, which the branch commands read. A Check is selected too,
                // but the branch commands ignore it.
                case Heading heading:
                    heading.IsSelected = true;
                    break;
                case Section section:
                    section.IsSelected = true;
                    break;
                case Check check:
                    check.IsSelected = true;
                    break;
            }

            //ensure to use the right command
            foreach (var item in fwe.ContextMenu.Items.OfType<MenuItem>())
            {
                // Commands are reassigned on every opening. A missing or unknown Tag leaves that
                // item's Command unchanged. Note that expandAll and collapseAll map to the
                // whole-tree commands, while expandBranch and collapseBranch act on the selection
                // only.
                switch (item.Tag as string)
                {
                    case "checkAll":
                        item.Command = _cmdCheckBranch; break;
                    case "uncheckAll":
                        item.Command = _cmdUncheckBranch; break;
                    case "expandAll":
                        item.Command = _cmdExpandAll; break;
                    case "collapseAll":
                        item.Command = _cmdCollapseAll; break;
                    case "expandBranch":
                        item.Command = _cmdExpandBranch; break;
                    case "collapseBranch":
                        item.Command = _cmdCollapseBranch; break;
                }
            }
        }

        ///<summary>handler for right button clicks for tree items</summary>
        ///
        private void TVI_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only TreeViewItem senders are handled; anything else is left unhandled.
            if (sender is not TreeViewItem tvi)
                return;

            // correct TreeItem Selection state 
            // (no SelectedItemChanged event gets fired when actually selecting
            switch (tvi.DataContext)
            {
                case Heading heading:
                    heading.IsSelected = true;
                    break;
                case Section section:
                    section.IsSelected = true;
                    break;
                case Check check:
                    check.IsSelected = true;
                    break;
            }
            // Stops the event from bubbling further, so an enclosing TreeViewItem using this same
            // handler does not mark its own item selected as well.
            e.Handled = true;
        }

        ///<summary>ensures tree scrolls even if there is no more space to scroll in.</summary>
        ///
        private void TvStructure_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is not TreeView tv)
                return;

            // Hands the wheel event to the shared helper with MouseWheelEvent as the event to pass
            // on, so a container around the tree receives the wheel input.
            Common.Core.UIUtility.PassScrollingEventToParent(tv, UIElement.MouseWheelEvent, e);
        }

        #endregion
    }
}
