using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Core.Zone_Manager
{
    /// <summary>
    /// Edits the fields of one zone (its DataContext). OK asks the window to validate the zone and
    /// saves it when valid; Cancel hands the zone back.
    /// </summary>
    public partial class UC_ZoneData : UserControl
    {
        public delegate void ZoneDelegate(ZoneData sender);

        public event ZoneDelegate ValidateZone;
        public event ZoneDelegate SaveZone;
        public event ZoneDelegate Cancel;

        public UC_ZoneData()
        {
            InitializeComponent();
        }

        public void ScrollToTop()
        {
            SvFields.ScrollToTop();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ZoneData zone)) { return; }

            ValidateZone?.Invoke(zone);
            if (zone.ValidForReturn)
            {
                SaveZone?.Invoke(zone);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is ZoneData zone)
            {
                Cancel?.Invoke(zone);
            }
        }
    }
}
