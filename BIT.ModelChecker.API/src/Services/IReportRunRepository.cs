using System.Collections.Generic;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Abstraction layer for accessing stored data for run reports and run settings
    /// </summary>
    public interface IReportRunRepository
    {
        /// <summary>
        /// Retrieves the locally stored run reports
        /// </summary>
        [NotNull, ItemNotNull]
        IEnumerable<ReportRun> GetStoredRuns();

        /// <summary>
        /// Stores a single run
        /// </summary>
        void SaveRun(
            [NotNull]
            ReportRun run);
    }
}
