using System;
using System.Net.Http;
using System.Threading.Tasks;
using JALRANIX.BIT.ModelChecker.API.Avt;
using Newtonsoft.Json;

namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    /// <summary>
    /// The login to the cloud report service. A login asks the service's token endpoint
    /// (auth/token.json) for a refresh token and keeps it, encrypted, for the next session.
    /// </summary>
    public class AvtAuthService : IAvtAuthService
    {
        /// <summary>
        /// A single static client serves every instance, so repeated logins reuse connections
        /// instead of opening new sockets.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();
        private readonly IForgeConfiguration _configuration;
        private readonly ITokenRepository _tokens;
        private AvtAuthData _login;

        public AvtAuthService() : this(new ForgeConfiguration(), new TokenRepository(new EntropyRepository())) { }

        internal AvtAuthService(IForgeConfiguration configuration, ITokenRepository tokens)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _tokens = tokens ?? throw new ArgumentNullException(nameof(tokens));
        }

        /// <summary>
        /// ToUniversalTime treats an expiry of unspecified kind as local time. A login whose expiry
        /// has passed counts as logged out even while it is held.
        /// </summary>
        public bool IsLoggedIn() => _login != null && _login.RefreshTokenExpiry.ToUniversalTime() > DateTime.UtcNow;

        public async Task Login()
        {
            // ForgeAuthUrl is joined by plain concatenation, so it must end with "/".
            var json = await _client.GetStringAsync(_configuration.ForgeAuthUrl + "token.json").ConfigureAwait(false);
            var login = JsonConvert.DeserializeObject<AvtAuthData>(json);
            // The token is stored before it becomes the current login, so if storing throws, the
            // previous login stays in place.
            _tokens.StoreRefreshToken(login);
            _login = login;
        }

        public Task<bool> AttemptStoredLogin()
        {
            // Replaces the current login even when the stored one is missing or expired; in both
            // cases IsLoggedIn then gives false.
            _login = _tokens.GetRefreshToken();
            return Task.FromResult(IsLoggedIn());
        }
    }
}
