/*
 * A settings type whose only addition to its base is the application code "CE".
 */
using System.ComponentModel;

namespace JALRANIX.BIT.Common.API.DataModel
{
    public class SettingsCOBie : BitToolSettingsBase
    {
        [Localizable(false)]
        public override string ApplicationCode => "CE";
    }
}
