using JALRANIX.BIT.ModelChecker.API.Avt;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Local storage for the refresh token for AVT authorization.
    /// </summary>
    public interface ITokenRepository
    {
        /// <summary>
        /// Stores the token data to local storage.
        /// </summary>
        void StoreRefreshToken(AvtAuthData authData);

        /// <summary>
        /// Retrieves the stored token data
        /// </summary>
        [CanBeNull]
        AvtAuthData GetRefreshToken();
    }
}
