using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Interface for performing checks on file links.
    /// </summary>
    public interface ILinkChecks
    {
        /// <summary>
        /// Runs the raster image link check.
        /// </summary>
        void RasterImages(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the linked CAD link check.
        /// </summary>
        void LinkedCad(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the pinned links link check.
        /// </summary>
        void PinnedLinks(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the link method link check.
        /// </summary>
        void LinkMethod(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the imported SKP link check.
        /// </summary>
        void ImportedSkp(
            [NotNull]
            Check ck);
    }
}
