/*
 * Code-behind of the manager window. It binds a ManagerVM, lets that view model close the window
 * with a result through CloseDialog, and passes tree selections and the browse and new clicks to
 * the view models that the clicked controls are bound to. A handler whose sender or data context
 * is of another type does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.StandardizedData.Core.UI
{
    /// <summary>
    /// Interaction logic for Wnd_Manager.xaml
    /// </summary>
    public partial class Wnd_Manager
    {
        #region Constructors

        public Wnd_Manager([NotNull] ManagerVM vm)
        {
            if (vm == null) { throw new ArgumentNullException(nameof(vm)); }
            InitializeComponent();

            // The manager outlives its windows, so each window lets go of it when it closes.
            vm.CloseDialog += MyVm_CloseDialog;
            Closed += (sender, e) => vm.CloseDialog -= MyVm_CloseDialog;
            DataContext = vm;
            // The assign step reads SetCOBieParameters, so forcing it off here keeps COBie values
            // from being written while the option is hidden.
            if (!vm.ShowCOBieOptions) { vm.SetCOBieParameters = false; }
        }

        #endregion

        #region Methods

        private void MyVm_CloseDialog(bool dialogResult)
        {
            DialogResult = dialogResult;
            Close();
        }

        private void BtnClose_Click([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            Close();
        }

        private void TvValues_SelectedItemChanged([NotNull] object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!(sender is TreeView tv) || !(tv.DataContext is ClassificationSystemVM vm)) { return; }

            // Selecting a node that is not a ValueEntry sets SelectedValue to null.
            vm.SelectedValue = e.NewValue as ValueEntry;
        }

        private void BtnBrowseFile_Click([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            if (!(sender is Button btn) || !(btn.DataContext is SetupVM vm)) { return; }

            vm.Browse();
        }

        private void BtnNew_Click([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            // The New button's data context is the database in the list, so the setup view model
            // reaches it through the button's Tag instead.
            if (!(sender is Button btn) || !(btn.DataContext is ClassificationDatabase db) || !(btn.Tag is SetupVM vm)) { return; }

            vm.New(db);
        }

        #endregion
    }
}
