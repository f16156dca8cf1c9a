/*
 * Holds the help page link, built once via Utility.AddLanguageArgument.
 */
using JALRANIX.BIT.Common.Core;

namespace JALRANIX.BIT.SpatialData.Core
{
    public static class Constants
    {
        public static readonly string HelpLink = Utility.AddLanguageArgument("https://help.example/community/collection/spatial-data-tool-for-revit");
    }
}
