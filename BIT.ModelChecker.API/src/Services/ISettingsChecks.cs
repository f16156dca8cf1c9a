using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Abstraction layer for project settings checks
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public interface ISettingsChecks
    {
        /// <summary>
        /// Runs a project information check
        /// </summary>
        void ProjectInformation(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs a design options check
        /// </summary>
        void DesignOptions(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs a object styles check
        /// </summary>
        void ObjectStyles(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs a line styles check
        /// </summary>
        void LineStyles(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs a area computation check
        /// </summary>
        void AreaComputation(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs a area scheme check
        /// </summary>
        void AreaSchemes(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs a browser organization check
        /// </summary>
        void BrowserOrganization(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs a project coordinates check
        /// </summary>
        void ProjectCoordinates(
            [NotNull]
            Check ck);
    }
}
