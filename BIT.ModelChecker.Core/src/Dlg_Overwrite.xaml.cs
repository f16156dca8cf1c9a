/*
 * Shows a prompt listing the given file names and reports the user's yes or no through
 * DialogResult. Setting DialogResult requires the window to have been opened with ShowDialog.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.ModelChecker.Core
{
    /// <summary>
    /// Interaction logic for Dlg_Overwrite.xaml
    /// </summary>
    public partial class Dlg_Overwrite
    {
        public ObservableCollection<string> FileList { get; }

        public string DialogTitle => string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_MC_Short);

        public Dlg_Overwrite(IEnumerable<string> duplicates)
        {
            InitializeComponent();

            // The names are copied into the collection before DataContext is assigned, so bindings
            // read a filled list.
            FileList = new ObservableCollection<string>(duplicates);
            // Binding to itself lets the XAML reach FileList and DialogTitle directly.
            DataContext = this;
        }

        void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
