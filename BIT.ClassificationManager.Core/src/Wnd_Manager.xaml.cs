/*
 * Hosts a ManagerVM in a window that closes with the dialog result the view model reports, or
 * plainly through its close button.
 */
using System;
using System.Windows;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    /// Interaction logic for Wnd_Manager.xaml
    /// </summary>
    public partial class Wnd_Manager
    {
        #region Constructors

        // ReSharper disable once UnusedType.Global
        public Wnd_Manager([NotNull] ManagerVM vm)
        {
            if (vm == null) { throw new ArgumentNullException(nameof(vm)); }
            InitializeComponent();

            vm.CloseDialog += MyVm_CloseDialog;
            DataContext = vm;
            // SetCOBieParameters is forced off whenever ShowCOBieOptions is false, before the
            // window is displayed.
            if (!vm.ShowCOBieOptions) { vm.SetCOBieParameters = false; }
        }

        #endregion

        #region Methods

        private void MyVm_CloseDialog(bool dialogResult)
        {
            // Setting DialogResult hands the view model's result to the caller of ShowDialog.
            DialogResult = dialogResult;
            Close();
        }

        private void BtnClose_Click([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
