/*
 * Runs a setup dialog around a SetupVM with cancel and finish commands. Cancel closes with a false
 * result; finish records recent files in the view model and closes with true. Finish is enabled
 * only while CanFinish allows it, and a database selection change can trigger the same finish path
 * directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JALRANIX.BIT.Common.Core;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    ///     Interaction logic for Wnd_Setup.xaml
    /// </summary>
    public partial class Wnd_Setup
    {
        #region Fields
        private readonly RoutedCommand _cmdCancel = new RoutedCommand();
        private readonly RoutedCommand _cmdFinish = new RoutedCommand();

        private readonly SetupVM _vm;
        #endregion Fields

        #region Constructors

        public Wnd_Setup(SetupVM vm)
        {
            InitializeComponent();

            _vm = vm;

            DataContext = _vm;

            var cbCancel = new CommandBinding(_cmdCancel, Exec_Cancel);
            // Only the finish binding supplies a CanExecute handler, so the cancel button is
            // always enabled.
            var cbFinish = new CommandBinding(_cmdFinish, Exec_Finish, Avail_Finish);

            CommandBindings.Add(cbCancel);
            CommandBindings.Add(cbFinish);

            BtnCancel.Command = this._cmdCancel;
            BtnFinish.Command = _cmdFinish;
        }

        #endregion

        #region Methods

        private void Exec_Cancel([NotNull] object sender, [NotNull] ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Exec_Finish([NotNull] object sender, [NotNull] ExecutedRoutedEventArgs e)
        {
            // Recent files are updated before DialogResult is set, while the dialog is still open.
            _vm.UpdateRecentFiles();
            DialogResult = true;
            Close();
        }

        private void Avail_Finish([NotNull] object sender, [NotNull] CanExecuteRoutedEventArgs e)
        {
            // WPF requeries this on its own input events, so the button tracks CanFinish without a
            // manual refresh.
            e.CanExecute = _vm.CanFinish();
            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// A selection change in the database list finishes the dialog at once when CanFinish
        /// allows it.
        /// </summary>
        private void UC_ClassificationDatabaseListSelection_OnSelectionChanged(object sender, System.EventArgs e)
        {
            if (_vm.CanFinish())
                Exec_Finish(null, null);
        }
    }
}
