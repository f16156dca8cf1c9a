namespace JALRANIX.BIT.Common.API.DataModel
{
    /// <summary>
    /// The settings of all tools, kept together in one file.
    /// </summary>
    public class BITSettings
    {
        /// <summary>
        /// Where the list of public configurations and databases is read from.
        /// </summary>
        public string PublicConfigurationsUrl { get; set; } = "https://interoperability.example/configurations/list.json";

        public SettingsStandardizedData StandardizedData { get; set; } = new SettingsStandardizedData();
        public SettingsEquipmentData EquipmentData { get; set; } = new SettingsEquipmentData();
        public SettingsSpatialData SpatialData { get; set; } = new SettingsSpatialData();
        public SettingsModelChecker ModelChecker { get; set; } = new SettingsModelChecker();
        public SettingsCOBie COBie { get; set; } = new SettingsCOBie();
    }
}
