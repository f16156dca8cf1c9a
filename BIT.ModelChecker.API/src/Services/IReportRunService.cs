using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.DataModel;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Provides services for saving reports.
    /// </summary>
    public interface IReportRunService
    {
        /// <summary>
        /// Converts a report run into a string.
        /// </summary>
        [NotNull]
        string GetStorageValue(
            [NotNull]
            ReportRun allResults);

        /// <summary>
        /// Converts a string into a report run.
        /// </summary>
        [CanBeNull]
        ReportRun ReadStorage(
            [CanBeNull]
            string storageText);
    }
}
