/*
 * Dialog window bound to a SyncVM, which closes the window by raising its CloseDialog event.
 */
using System;
using System.Windows;
using JALRANIX.BIT.SpatialData.Core.UI.Execute;
using JALRANIX.BIT.SpatialData.Core.ViewModel.Execute;

namespace JALRANIX.BIT.SpatialData.Core.UI.Execute
{
    public partial class Wnd_Sync
    {
        public Wnd_Sync(SyncVM vm)
        {
            if (vm is null)
            {
                throw new ArgumentNullException(nameof(vm));
            }
            InitializeComponent();
            DataContext = vm;
            vm.CloseDialog += delegate(bool? result)
            {
                // A null result closes the window without touching DialogResult.
                if (result.HasValue)
                {
                    DialogResult = result;
                }

                Close();
            };
        }
    }
}
