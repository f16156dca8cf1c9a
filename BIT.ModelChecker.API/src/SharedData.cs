using System;
using System.Collections.Generic;
using System.IO;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Logger;
using JALRANIX.BIT.ModelChecker.API.DataModel;

namespace JALRANIX.BIT.ModelChecker.API
{
    /// <summary>
    /// Values shared by the Model Checker's layers for the session.
    /// </summary>
    public static class SharedData
    {
        /// <summary>
        /// Writes under the roaming AppData folder of the current user.
        /// </summary>
        public static readonly ILogger Log = new Logger(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Autodesk\Model Checker"), "ModelCheckerLog", "Model Checker");

        /// <summary>
        /// Whether lengths show and are entered in metric units; set from the model's units when a
        /// check set is configured or run.
        /// </summary>
        public static bool UseMetric { get; set; }

        public static readonly ColorData PassColor = new ColorData(0, 153, 51);
        public static readonly ColorData WarningColor = new ColorData(255, 153, 0);
        public static readonly ColorData FailColor = new ColorData(204, 0, 0);
        public static readonly ColorData ErrorColor = new ColorData(153, 0, 153);

        /// <summary>
        /// Prebuilt checks that take long on a large model; switching one on warns the user.
        /// </summary>
        public static readonly List<Enums.CheckTypes> LongRunningChecks = new List<Enums.CheckTypes>
        {
            Enums.CheckTypes.Purge,
            Enums.CheckTypes.TenLargestFamilies,
            Enums.CheckTypes.ViewsWithHiddenElements
        };

        /// <summary>
        /// The code under which the public configurations and recent files of the Model Checker are kept.
        /// </summary>
        public static string PublicConfigCode => new SettingsModelChecker().ApplicationCode;

        /// <summary>
        /// The folder that the last HTML export went to, offered again for the next one.
        /// </summary>
        public static string HtmlExportLocation { get; set; } = string.Empty;
    }
}
