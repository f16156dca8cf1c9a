using System;
using System.Linq;
using System.Windows;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Core.Settings
{
    /// <summary>
    /// A COBie settings file: on export its title, author and description are entered; on import
    /// they are shown and how the file's data joins the project's is chosen.
    /// </summary>
    public partial class Dlg_SettingsFile : Window
    {
        public Dlg_SettingsFile(SettingsConfiguration configuration, bool import)
        {
            InitializeComponent();
            DataContext = configuration ?? throw new ArgumentNullException(nameof(configuration));
            TbTitle.IsReadOnly = TbAuthor.IsReadOnly = TbDescription.IsReadOnly = import;
            SpMode.Visibility = import ? Visibility.Visible : Visibility.Collapsed;
            CbMode.ItemsSource = Enum.GetValues(typeof(Enums.ImportMode)).Cast<Enums.ImportMode>().Select(x => Enums.GetDisplayValue(x)).ToList();
            CbMode.SelectedIndex = 0;
        }

        /// <summary>How the imported data joins the project's.</summary>
        public Enums.ImportMode Mode => (Enums.ImportMode)CbMode.SelectedIndex;

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
