using System;
using System.Collections.Generic;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Service class for running checks against Revit documents through an app session.
    /// </summary>
    public interface IBatchCheckRunner
    {
        /// <summary>
        /// Event handling reporting of progress on multi-document checking.
        /// </summary>
        event ProgressChangedDelegate ProgressChanged;

        /// <summary>
        /// Runs a set of checks against a set of Revit documents.
        /// </summary>
        [NotNull]
        ReportRun RunChecks(
            [NotNull]
            IEnumerable<FileCheckSetting> files,
            [NotNull]
            CheckSet checkSet,
            [NotNull]
            out List<Exception> errors);
    }
}
