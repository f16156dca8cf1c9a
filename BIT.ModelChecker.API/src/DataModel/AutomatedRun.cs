using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>
    /// One unattended run file. Models starts empty and is filled by the caller after construction.
    /// </summary>
    public class AutomatedRun
    {
        /// <summary>
        ///   Full file path for the automated run file.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        public string FilePath { get; }

        /// <summary>
        ///   The cleanup option that was determined when opening up an automated run file.
        /// </summary>
        public Enums.AutomatedRunCleanupOptions CleanupOption { get; }

        /// <summary>
        ///   The models to be checked in the automated run
        /// </summary>
        [JetBrains.Annotations.NotNull]
        [JetBrains.Annotations.ItemNotNull]
        public List<AutomatedRunModel> Models { get; }

        /// <summary>
        /// The path is required; the cleanup option is fixed for the life of the object.
        /// </summary>
        public AutomatedRun([JetBrains.Annotations.NotNull] string filePath, Enums.AutomatedRunCleanupOptions cleanupOption)
        {
            FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            CleanupOption = cleanupOption;
            Models = new List<AutomatedRunModel>();
        }
    }
}
