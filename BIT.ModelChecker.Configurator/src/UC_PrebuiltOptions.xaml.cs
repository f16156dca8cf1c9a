/*
 * Handles the buttons of a panel for editing a prebuilt check, passing each action to the
 * ConfiguratorVM held in the DataContext. If the DataContext is not that view model, every handler
 * returns without doing anything. Back, and an add that succeeds, both close the editor by
 * clearing the show and edit flags and the current prebuilt check. Reset, new and save only call
 * the matching view-model method.
 */
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.ModelChecker.API.Localization;


namespace JALRANIX.BIT.ModelChecker.Configurator
{
    /// <summary>
    /// Interaction logic for UC_PrebuiltOptions.xaml
    /// </summary>
    public partial class UC_PrebuiltOptions : UserControl
    {
        public UC_PrebuiltOptions()
        {
            InitializeComponent();
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            ConfiguratorVM vm = DataContext as ConfiguratorVM;
            if (vm is null)
                return;

            // Leaving this way calls no save or add, so the check being edited is simply dropped.
            vm.ShowPrebuiltEdit = false;
            vm.IsEditingPrebuilt = false;
            vm.PrebuiltCheck = null;
        }

        private void BtnAddToCheckset_Click(object sender, RoutedEventArgs e)
        {
            ConfiguratorVM vm = DataContext as ConfiguratorVM;
            if (vm is null)
                return;

            // When AddPrebuilt returns false, the editor stays open and no message is shown.
            if (!vm.AddPrebuilt())
                return;

            // Feedback
            AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Label_CheckAddedTitle, MCResources.Label_CheckAddedTextPrebuilt);

            // Go back
            vm.ShowPrebuiltEdit = false;
            vm.IsEditingPrebuilt = false;
            vm.PrebuiltCheck = null;
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            ConfiguratorVM vm = DataContext as ConfiguratorVM;
            if (vm is null)
                return;

            vm.ResetPrebuilt();
        }

        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            ConfiguratorVM vm = DataContext as ConfiguratorVM;
            if (vm is null)
                return;

            // This needs a current PrebuiltCheck, because the new check copies its CheckType.
            vm.NewPrebuilt(new API.DataModel.PrebuiltCheck(vm.PrebuiltCheck.CheckType));
        }

        private void BtnSaveCheckset_Click(object sender, RoutedEventArgs e)
        {
            ConfiguratorVM vm = DataContext as ConfiguratorVM;
            if (vm is null)
                return;

            vm.SavePrebuilt();
        }
    }
}
