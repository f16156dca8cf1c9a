/*
 * Shows a settings model in a WPF window and saves it on request. The constructor binds the window
 * to the model, stores option lists built from enumerations as window resources, and feeds the
 * four naming settings to one items list. Save writes the settings and keeps the window open. OK
 * writes them and closes the window with a true result. A browse button hands the mapping field of
 * its row to the parameter map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;

namespace JALRANIX.BIT.COBie.Core.Settings
{
    /// <summary>
    /// Edits the COBie settings and the parameter map; Save raises the settings' SaveSettings, and
    /// a parameter field is browsed for through the map's BrowseParams.
    /// </summary>
    public partial class Wnd_Settings : Window
    {
        private readonly SettingManager _model;

        public Wnd_Settings(SettingManager model)
        {
            InitializeComponent();

            _model = model ?? throw new ArgumentNullException(nameof(model));
            DataContext = _model;

            // Each resource is a list of pairs of enum value and label, stored under a string key
            // in the window's resources.
            Resources["IDStyleOptions"] = Options(typeof(IDStyle));
            Resources["SystemCategoryOptions"] = Options(typeof(SystemCategoryOptions));
            Resources["PriorityOptions"] = Options(typeof(PriorityOptions));
            Resources["ListOptions"] = Options(typeof(ListOptions));
            Resources["LinearOptions"] = Options(typeof(LinearUnit));
            Resources["AreaOptions"] = Options(typeof(AreaUnit));
            Resources["VolumeOptions"] = Options(typeof(VolumeUnit));
            Resources["MeasurementOptions"] = Options(typeof(MeasurementStandards));
            Resources["NameFieldOptions"] = Options(typeof(NameFields));

            // The order here is the display order: spaces, system, type, then component.
            IcNaming.ItemsSource = new[] { _model.NamingSpaces, _model.NamingSystem, _model.NamingType, _model.NamingComponent };
        }

        /// <summary>
        /// Each value of an enumeration once (other names of a value are left out), with its label.
        /// </summary>
        private static List<KeyValuePair<object, string>> Options(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<object>().Distinct()
                .Select(x => new KeyValuePair<object, string>(x, x.GetDisplayValue())).ToList();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            _model.Save();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            _model.Save();
            DialogResult = true;
        }

        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the mapping field of its row; a click whose
            // sender or context is anything else does nothing.
            if ((sender as Button)?.DataContext is ParameterMappingField field)
            {
                _model.Map.Browse(field);
            }
        }
    }
}
