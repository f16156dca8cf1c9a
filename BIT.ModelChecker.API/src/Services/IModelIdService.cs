using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Service for retrieving model IDs.
    /// </summary>
    public interface IModelIdService
    {
        /// <summary>
        /// Retrieves the ID for the currently open model, if applicable
        /// </summary>
        [CanBeNull]
        string GetCurrentModelId();
    }
}
