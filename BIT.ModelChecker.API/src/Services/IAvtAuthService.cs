using System.Threading.Tasks;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Service for handling AVT authorization
    /// </summary>
    public interface IAvtAuthService
    {
        /// <summary>
        /// Verifies if the user has currently logged in to AVT
        /// </summary>
        bool IsLoggedIn();

        /// <summary>
        /// Logs in to AVT with an explicit login action
        /// </summary>
        Task Login();

        /// <summary>
        /// Attempts to login to AVT using stored credentials, if available.
        /// </summary>
        Task<bool> AttemptStoredLogin();
    }
}
