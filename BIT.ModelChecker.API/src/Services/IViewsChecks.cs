using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Interface for performing view checks.
    /// </summary>
    public interface IViewsChecks
    {
        /// <summary>
        /// Runs the views not on sheets check.
        /// </summary>
        void ViewsNotOnSheets(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the views with hidden elements check.
        /// </summary>
        void ViewsHiddenElements(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the legends check.
        /// </summary>
        void Legends(
            [NotNull]
            Check ck);
    }
}
