using System.Collections.Generic;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Abstraction layer for accessing files for automated runs
    /// </summary>
    public interface IAutomatedRunRepository
    {
        /// <summary>
        /// Accesses stored values for automated runs to track completed and in-progress runs
        /// </summary>
        [NotNull, ItemNotNull]
        IEnumerable<AutomatedRun> GetAutomatedRuns();

        /// <summary>
        /// Cleans up the automated run when complete
        /// </summary>
        void CleanUpRun(
            [NotNull]
            string runLocation, 
            AutomatedRunCleanupOptions cleanupOption);
    }
}
