using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Abstraction layer for storing and retrieving data in the client
    /// </summary>
    public interface ICheckSetLocationRepository
    {
        /// <summary>
        /// Retrieves the location of the most recently opened checkset
        /// </summary>
        [CanBeNull]
        string GetCurrentCheckSetLocation();

        /// <summary>
        /// Stores the location of the currently opened checkset for future retrieval
        /// </summary>
        void SaveCheckSetLocation(
            [NotNull]
            string path);
    }
}
