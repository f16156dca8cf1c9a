/*
 * Holds one check set entry of an automated run model: its path, fixed at construction, plus
 * settable export switches, export targets and a flag for checking links.
 */
using System;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    public class AutomatedRunCheckSet
    {
        [JetBrains.Annotations.NotNull]
        public string CheckSetPath { get; }

        public bool ExportHtml { get; set; }
        public bool ExportExcel { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? HtmlExportFolder { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? ExcelExportPath { get; set; }

        public bool CheckLinks { get; set; }

        /// <summary>
        /// This is an exact, case-sensitive match against the literal marker, so any other text,
        /// including a different casing, is treated as a file path.
        /// </summary>
        public bool IsAttachedCheckSet => CheckSetPath == "*Attached*";

        public AutomatedRunCheckSet([JetBrains.Annotations.NotNull] string filePath)
        {
            CheckSetPath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        }
    }
}
