using System.Collections.Generic;

namespace JALRANIX.BIT.StandardizedData.API
{
    /// <summary>
    /// Standardized Data reads the same workbooks and shares the help pages of the Classification
    /// Manager, so these are the Classification Manager's values.
    /// </summary>
    public static class Constants
    {
        public static readonly string HelpUrl = ClassificationManager.API.Constants.HelpUrl;

        /// <summary>
        /// Sheets of a database workbook that hold no classification system.
        /// </summary>
        public static readonly List<string> IgnoredSheets = ClassificationManager.API.Constants.IgnoredSheets;
    }
}
