using System;
using System.Windows;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Core.Modify
{
    /// <summary>
    /// Picks which COBie fields the update fills and how, and the contact named as their creator.
    /// </summary>
    public partial class Dlg_Update : Window
    {
        private readonly FieldsVM _vm;

        public Dlg_Update(FieldsVM vm)
        {
            InitializeComponent();
            _vm = vm ?? throw new ArgumentNullException(nameof(vm));
            DataContext = _vm;
        }

        private void BtnContacts_Click(object sender, RoutedEventArgs e)
        {
            _vm.ShowContacts();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (_vm.ValidateClose())
            {
                DialogResult = true;
            }
        }
    }
}
