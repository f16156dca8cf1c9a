/*
 * Holds shared settings: the folder of the loaded assembly, from which the shared parameter file
 * path under Resources is built, a help link with a language argument added, sheet names to skip,
 * and a tolerance for comparing doubles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using JALRANIX.BIT.Common.Core;

namespace JALRANIX.BIT.ClassificationManager.API
{
    public class Constants
    {
        /// <summary>
        /// Resolved once, when the class is first used; if the assembly location yields no
        /// directory, the throw makes the type initializer fail.
        /// </summary>
        private static readonly string _pathBase =
            Path.GetDirectoryName(typeof(Constants).Assembly.Location) ??
            throw new InvalidOperationException("Failed to get base path");
        public static readonly string HelpUrl = Common.Core.Utility.AddLanguageArgument("https://knowledge.example/community/collection/classification-manager-for-revit");
        public static readonly string SharedParameterFilePath = Path.Combine(_pathBase, "Resources", "SP_ClassificationManager.txt");
        /// <summary>
        /// Sheets to ignore
        /// </summary>
        public static readonly List<string>
            IgnoredSheets = new List<string>
        {
            "Parameters",
            "Instructions"
        };

        public const double FloatingPointTolerance = 0.0001;
    }
}
