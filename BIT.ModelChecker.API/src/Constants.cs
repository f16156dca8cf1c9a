using System.Collections.Generic;

namespace JALRANIX.BIT.ModelChecker.API
{
    public static class Constants
    {
        /// <summary>
        /// The help index of the Model Checker, from ModelChecker.ini or its default.
        /// </summary>
        public static string HelpFile => new SetupData().HelpFile;

        /// <summary>
        /// The texts that a filter value reads as true (lowercase).
        /// </summary>
        public static List<string> TrueValues => Common.API.Constants.TrueOptions;
    }
}
