/*
 * Shows an ErrorDialogVM as the data context of a window that closes when its OK button is
 * clicked; a null view model throws before any UI is built.
 */
using System;
using System.Windows;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    // ReSharper disable once RedundantExtendsListEntry
    public partial class Dlg_Errors : Window
    {
        public Dlg_Errors([NotNull] ErrorDialogVM vm)
        {
            if (vm == null)
                throw new ArgumentNullException(nameof(vm));

            InitializeComponent();
            DataContext = vm;
        }

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
