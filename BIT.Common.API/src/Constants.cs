/*
 * Holds shared constant values: configuration key names, a tolerance for comparing doubles, text
 * forms accepted as true or false, and a default parameter group name.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace JALRANIX.BIT.Common.API
{
    public static class Constants
    {
        public const string FnConfigPath = @"ConfigPath";
        public const string FnConfig = @"Config";
        public const string FnExcelPath = @"ExcelPath";

        /// <summary>
        /// Set to 1e-5.
        /// </summary>
        public const double FloatingPointTolerance = 0.00001;

        public static List<bool> BooleanOptions = new List<bool>() { true, false };
        /// <summary>
        /// All entries are lowercase, and each has a matching entry in FalseOptions.
        /// </summary>
        [Localizable(false)]
        public static readonly List<string> TrueOptions = new List<string>() { "yes", "true", "1", "y" };
        [Localizable(false)]
        public static readonly List<string> FalseOptions = new List<string>() { "no", "false", "0", "n" };

        [Localizable(false)]
        public static string DefaultParameterGroup = @"PG_DATA";
    }
}
