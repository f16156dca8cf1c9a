using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Service for running checks against an open document
    /// </summary>
    public interface IDocumentCheckRunner
    {
        /// <summary>
        /// Event handling reporting of progress on multi-document checking.
        /// </summary>
        event ProgressChangedDelegate ProgressChanged;

        /// <summary>
        /// Runs a set of checks against an open document
        /// </summary>
        ReportRun RunChecks(
            bool checkLinks,
            [NotNull]
            CheckSet checkSet,
            ReportRun results = null,
            int curFileNum = 1,
            int totalFiles = 1);
    }

    /// <summary>
    /// Reports progress of a multi-document check.
    /// </summary>
    public delegate void ProgressChangedDelegate(ProgressData progress);
}
