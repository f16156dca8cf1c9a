using System;
using System.Windows;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure;

namespace JALRANIX.BIT.EquipmentData.Core.UI.Configure
{
    /// <summary>
    /// Interaction logic for Wnd_Configure.xaml
    /// </summary>
    public partial class Wnd_Configure
    {
        public Wnd_Configure(ConfigureVM vm)
        {
            vm = vm ?? throw new ArgumentNullException(nameof(vm));

            InitializeComponent();
            DataContext = vm;

            // Setting DialogResult closes the window and becomes ShowDialog's return value.
            vm.CloseDialog += result =>
            {
                DialogResult = result;
            };
        }
    }
}
