using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Abstraction layer for storing and retrieving run states.
    /// </summary>
    public interface IRunStateRepository
    {
        /// <summary>
        /// Stores a run state for future retrieval
        /// </summary>
        void SaveRunState(
            [NotNull]
            RunState runState);

        /// <summary>
        /// Retrieves a run state from storage, if current data is available
        /// </summary>
        [CanBeNull]
        RunState GetRunState();
    }
}
