namespace JALRANIX.BIT.Common.API.DataModel
{
    public class SettingsModelChecker : BitToolSettingsBase
    {
        public override string ApplicationCode => "MC";

        public bool ShowConfigurator { get; set; }

        /// <summary>
        /// The address of the cloud report service, which keeps the reports of the models.
        /// </summary>
        public string ReportServiceUrl { get; set; } = "https://reports.example/api/";
        public SettingsModelChecker()
        {
            // The configurator is shown by default until a setting turns it off.
            ShowConfigurator = true;
        }
    }
}
