using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.DataModel;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Core service for running checks defined by the check tool
    /// </summary>
    public interface ICheckRunnerCore
    {
        /// <summary>
        /// Runs a single check against an open Revit document
        /// </summary>
        void RunCheck(
            [NotNull] 
            Check check);
    }
}
