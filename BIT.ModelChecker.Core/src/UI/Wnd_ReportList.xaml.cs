/*
 * Shows a ReportListVM in a window that closes itself whenever the view model raises CloseDialog,
 * whatever result it carries. A null view model throws before any UI is built.
 */
using System;
using JetBrains.Annotations;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.ModelChecker.API;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    /// <summary>
    /// Interaction logic for Wnd_ReportList.xaml
    /// </summary>
    public partial class Wnd_ReportList : System.Windows.Window
    {
        public Wnd_ReportList([NotNull]ReportListVM vm)
        {
            if (vm == null) throw new ArgumentNullException("vm");

            InitializeComponent();

            DataContext = vm;

            vm.CloseDialog += delegate { this.Close(); };
        }
    }
}
