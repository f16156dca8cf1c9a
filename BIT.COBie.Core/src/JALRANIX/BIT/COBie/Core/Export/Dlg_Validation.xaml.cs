using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Core.Export
{
    /// <summary>
    /// Lists what the validation of an exported workbook found; a result's elements are shown in the
    /// model through <see cref="ShowElements"/>. The window is modeless.
    /// </summary>
    public partial class Dlg_Validation : Window
    {
        public delegate void ShowElementsDelegate(ValidationResult result);

        public event ShowElementsDelegate ShowElements;

        public Dlg_Validation(List<ValidationResult> results, string filePath)
        {
            InitializeComponent();
            TbFile.Text = filePath;
            DgResults.ItemsSource = results;
        }

        private void ShowSelected()
        {
            if (DgResults.SelectedItem is ValidationResult result)
            {
                ShowElements?.Invoke(result);
            }
        }

        private void BtnShow_Click(object sender, RoutedEventArgs e)
        {
            ShowSelected();
        }

        private void DgResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ShowSelected();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
