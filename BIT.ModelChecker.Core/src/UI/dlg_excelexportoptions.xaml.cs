/*
 * Hosts an ExcelExportVM in a window and turns its CloseDialog event into DialogResult, which ends
 * ShowDialog and hands the result to the caller. A null view model throws before any UI is built.
 */
using System;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    /// <summary>
    /// Interaction logic for Dlg_ExcelExportOptions.xaml
    /// </summary>
    public partial class Dlg_ExcelExportOptions : System.Windows.Window
    {
        public Dlg_ExcelExportOptions([NotNull]ExcelExportVM vm)
        {
            if (vm == null) throw new ArgumentNullException("vm");

            InitializeComponent();

            //needed to send back values
            vm.CloseDialog += delegate(bool? result) { this.DialogResult = result; };
            this.DataContext = vm;
        }
    }
}
