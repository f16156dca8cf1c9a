using System;
using System.Windows;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Core.Modify
{
    /// <summary>
    /// Marks which types and instances, category by category, are exported to COBie.
    /// </summary>
    public partial class Wnd_Identify : Window
    {
        public Wnd_Identify(IdentifyVM vm)
        {
            InitializeComponent();
            DataContext = vm ?? throw new ArgumentNullException(nameof(vm));
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
