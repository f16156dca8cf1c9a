using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Interface for performing general checks
    /// </summary>
    public interface IGeneralChecks
    {
        /// <summary>
        /// Runs the file name check
        /// </summary>
        void FileName(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the file size check.
        /// </summary>
        void FileSize(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the keynotes check.
        /// </summary>
        void Keynotes(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the phase elements check.
        /// </summary>
        void PhaseElements(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the unused elements check.
        /// </summary>
        void Purge(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the revit version check
        /// </summary>
        void RevitVersion(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the shared parameters file check.
        /// </summary>
        void SharedParametersFile(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the ten largest families check.
        /// </summary>
        void TenLargestFamilies(
            [NotNull]
            Check ck);

        /// <summary>
        /// Runs the warning count check.
        /// </summary>
        void Warnings(
            [NotNull]
            Check ck);
    }   
}
