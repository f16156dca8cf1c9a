/*
 * Text settings for the HTML report: the app name and image for the header, and the labels used
 * for headings, report details and result columns. Every property is an optional string that
 * starts null, and nothing here checks a value or supplies a default.
 */
namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    public class HtmlExportOptions
    {
        //App Header Properties
        [JetBrains.Annotations.CanBeNull]
        public string? AppName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? AppImage { get; set; }

        //Labels and Reporting Metrics
        [JetBrains.Annotations.CanBeNull]
        public string? LabelTitle { get; set; }

        /// <summary>
        /// The date, author and description labels sit with the title among the report detail
        /// labels, and an unset label stays null.
        /// </summary>
        [JetBrains.Annotations.CanBeNull]
        public string? LabelDate { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelAuthor { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelDescription { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelCheckSummary { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelReportDate { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelRevitFilePath { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelCheckSetFile { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelCount { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelResultTitle { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelError { get; set; }

        /// <summary>
        /// Category through Value match the names of ElementDataRevit's properties, and LabelId
        /// goes with its ID, so these label the Revit result columns.
        /// </summary>
        [JetBrains.Annotations.CanBeNull]
        public string? LabelCategory { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelFamily { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelType { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelId { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelValue { get; set; }

        /// <summary>
        /// FileName through ObjectHandle match ElementDataCad's properties one for one and name the
        /// CAD result columns.
        /// </summary>
        [JetBrains.Annotations.CanBeNull]
        public string? LabelFileName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelFilePath { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelPropertySetName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelPropertyName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelPropertyValue { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelSoftwareObjectType { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelObjectType { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelObjectName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? LabelObjectHandle { get; set; }
    }
}
