using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Stores and retrieves run states from string
    /// </summary>
    internal interface IRunStateTranslator
    {
        /// <summary>
        /// Converts a storage value into a runstate object.
        /// </summary>
        [NotNull]
        RunState GetRunStateFromStorage(
            [NotNull] 
            string storageValue);

        /// <summary>
        /// Converts a runstate object into a storable string.
        /// </summary>
        [NotNull]
        string GetStorageValue(
            [NotNull] 
            RunState runState);
    }
}
