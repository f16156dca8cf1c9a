using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.DataModel;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Abstraction layer for exporting a report.
    /// </summary>
    public interface IResultExporter
    {
        /// <summary>
        /// Exports a report
        /// </summary>
        void ExportReport(
            [NotNull]
            ReportRun report, 
            [NotNull]
            ExportOptions options);
    }
}
