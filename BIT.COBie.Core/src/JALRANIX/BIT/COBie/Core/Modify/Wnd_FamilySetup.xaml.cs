using System;
using System.Windows;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Core.Modify
{
    /// <summary>
    /// Chooses the families (the current one or a folder of them) that get the COBie parameters,
    /// and which values are set on their types.
    /// </summary>
    public partial class Wnd_FamilySetup : Window
    {
        private readonly FamilyProcessVM _vm;

        public Wnd_FamilySetup(FamilyProcessVM vm)
        {
            InitializeComponent();
            _vm = vm ?? throw new ArgumentNullException(nameof(vm));
            DataContext = _vm;
        }

        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = _vm.FamilyPath ?? string.Empty })
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _vm.FamilyPath = dlg.SelectedPath;
                }
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (_vm.CurrentFamilyOnly || System.IO.Directory.Exists(_vm.FamilyPath))
            {
                DialogResult = true;
            }
        }
    }
}
