namespace JALRANIX.BIT.Common.API.DataModel
{
    public class SettingsModelChecker : BitToolSettingsBase
    {
        public override string ApplicationCode => "MC";

        public bool ShowConfigurator { get; set; }
        public SettingsModelChecker()
        {
            // The configurator is shown by default until a setting turns it off.
            ShowConfigurator = true;
        }
    }
}
