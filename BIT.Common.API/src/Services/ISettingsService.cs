using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.Common.API.Services
{
    /// <summary>
    /// Interface for services that allow the application to save and retrieve bit tool settings. The format and storage method may vary, depending on the implementation. 
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// Gets the current setting object, instantiating a new one if none exists. 
        /// </summary>
        BITSettings GetSettings();
        /// <summary>
        /// Saves the provided <see cref="BITSettings"/> object.
        /// </summary>
        void SaveSettings(BITSettings settings);
    }
}
