using System.ComponentModel;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Repository containing various configuration parameters for connecting to Forge APIs.
    /// </summary>
    [Localizable(false)]
    internal interface IForgeConfiguration
    {
        /// <summary>
        /// Name of the Forge application
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Forge URL for authentication
        /// </summary>
        string ForgeAuthUrl { get; }

        /// <summary>
        /// Client ID for the Forge application
        /// </summary>
        string ClientId { get; }

        /// <summary>
        /// Callback URL for OAuth2 authentication
        /// </summary>
        string CallbackUrl { get; }

        /// <summary>
        /// Base URL of the API endpoint
        /// </summary>
        string ApiUrl { get; }
    }
}
