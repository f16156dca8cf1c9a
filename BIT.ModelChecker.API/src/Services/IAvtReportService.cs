using System.Collections.Generic;
using System.Threading.Tasks;
using JALRANIX.BIT.ModelChecker.API.Avt;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Abstraction layer for accessing reports in AVT
    /// </summary>
    public interface IAvtReportService
    {
        /// <summary>
        /// Retrieves the report summaries for a given model in AVT
        /// </summary>
        [NotNull]
        [ItemNotNull]
        Task<ICollection<ItemReportSummaryDto>> GetReportSummariesAsync([NotNull] string modelId);

        /// <summary>
        /// Retrieves the latest version of a given report in AVT
        /// </summary>
        [NotNull]
        [ItemCanBeNull]
        Task<ReportRun> GetReportAsync([NotNull] string id);
    }
}
