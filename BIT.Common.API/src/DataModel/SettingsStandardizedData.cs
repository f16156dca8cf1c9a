/*
 * Settings with application code "CM", an initially empty list of visible built-in databases, and
 * a settable current pick-list path.
 */
using System.Collections.Generic;

namespace JALRANIX.BIT.Common.API.DataModel
{
    public class SettingsStandardizedData : BitToolSettingsBase
    {
        public override string ApplicationCode => "CM";
        public List<Enums.BuiltInDatabases> VisibleDatabases { get; }

        public string CurrentPickListPath { get; set; }

        public SettingsStandardizedData()
        {
            VisibleDatabases = new List<Enums.BuiltInDatabases>();
        }
    }
}
