/*
 * Runs a setup dialog bound to a SetupVM whose result is its DialogResult: cancel closes with
 * false, and finish has the view model update recent files, then closes with true. Finish is
 * allowed only while the view model's CanFinish returns true, and a selection change in the
 * classification database list finishes at once when it does.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.StandardizedData.Core;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;

namespace JALRANIX.BIT.StandardizedData.Core.UI
{
    /// <summary>
    /// Interaction logic for Wnd_Setup.xaml
    /// </summary>
    public partial class Wnd_Setup : Window
    {
        private readonly RoutedCommand _cmdCancel = new RoutedCommand();
        private readonly RoutedCommand _cmdFinish = new RoutedCommand();
        private readonly SetupVM _vm;

        public Wnd_Setup(SetupVM vm)
        {
            InitializeComponent();

            _vm = vm;
            this.DataContext = _vm;

            var bindingCancel = new CommandBinding(_cmdCancel, Exec_Cancel);
            // The third argument is the CanExecute handler, which WPF re-queries to enable or
            // disable BtnFinish.
            var bindingFinish = new CommandBinding(_cmdFinish, Exec_Finish, Avail_Finish);

            this.CommandBindings.Add(bindingCancel);
            this.CommandBindings.Add(bindingFinish);

            BtnCancel.Command = _cmdCancel;
            BtnFinish.Command = _cmdFinish;
        }

        private void Exec_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Exec_Finish(object sender, ExecutedRoutedEventArgs e)
        {
            this._vm.UpdateRecentFiles();
            this.DialogResult = true;
            this.Close();
        }

        private void Avail_Finish(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _vm.CanFinish();
            // Marking the query handled stops it from routing further up the element tree.
            e.Handled = true;
        }

        private void UC_ClassificationDatabaseListSelection_OnSelectionChanged(object sender, EventArgs e)
        {
            // Exec_Finish never reads its arguments, so nulls are passed here, and this check
            // repeats the guard the button gets from Avail_Finish.
            if (_vm.CanFinish())
                Exec_Finish(null, null);
        }
    }
}
