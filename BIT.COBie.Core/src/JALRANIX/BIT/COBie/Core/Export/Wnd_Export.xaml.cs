using System;
using System.Windows;
using JALRANIX.BIT.COBie.API.DataModel;
using Microsoft.Win32;

namespace JALRANIX.BIT.COBie.Core.Export
{
    /// <summary>
    /// Picks the workbook, the sheets and the links to export.
    /// </summary>
    public partial class Wnd_Export : Window
    {
        private readonly ExportSettings _settings;

        public Wnd_Export(ExportSettings settings)
        {
            InitializeComponent();
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            DataContext = _settings;
        }

        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // A new workbook may be named freely; an existing one must be there.
            FileDialog dlg = _settings.CreateNew ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
            dlg.Filter = "Excel (*.xlsx)|*.xlsx";
            dlg.FileName = _settings.FilePath ?? string.Empty;
            if (dlg.ShowDialog(this) == true)
            {
                _settings.FilePath = dlg.FileName;
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_settings.FilePath))
            {
                DialogResult = true;
            }
        }
    }
}
