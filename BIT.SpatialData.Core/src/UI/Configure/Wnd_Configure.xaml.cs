/*
 * Configuration dialog window that uses a required ConfigureVM as its data context and sets its
 * DialogResult whenever the view model raises CloseDialog.
 */
using System;
using System.Windows;
using JALRANIX.BIT.SpatialData.Core.ViewModel.Configure;

namespace JALRANIX.BIT.SpatialData.Core.UI.Configure
{
    /// <summary>
    /// Wnd_Configure.xaml 的交互逻辑
    /// </summary>
    public partial class Wnd_Configure : Window
    {
        public Wnd_Configure(ConfigureVM vm)
        {
            // A null view model is rejected before the window is built.
            if (vm == null)
            {
                throw new ArgumentNullException(nameof(vm));
            }
            InitializeComponent();
            DataContext = vm;
            // 解决ShowDialog不能关闭窗体
            vm.CloseDialog += (result)=>DialogResult = result;
        }
    }
}
