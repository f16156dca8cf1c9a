using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Interface for performing workset checks.
    /// </summary>
    public interface IWorkShareChecks
    {
        /// <summary>
        /// Runs the workset naming check.
        /// </summary>
        void Worksets(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the workset placement check.
        /// </summary>
        void WorksetPlacement(
            [NotNull]
            Check ck);
    }
}
