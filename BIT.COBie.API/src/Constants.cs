/*
 * Holds the help link, computed once from a fixed page through Utility.AddLanguageArgument.
 */
using JALRANIX.BIT.Common.Core;

namespace JALRANIX.BIT.COBie.API
{
    public static class Constants
    {
        public static readonly string HelpLink = Utility.AddLanguageArgument(@"https://knowledge.example/community/collection/cobie-extension-for-revit");
    }
}
