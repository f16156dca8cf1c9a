/*
 * A settings type that adds only the application code "SD" to its base.
 */
namespace JALRANIX.BIT.Common.API.DataModel
{
    public class SettingsSpatialData : BitToolSettingsBase
    {
        public override string ApplicationCode => "SD";
    }
}
