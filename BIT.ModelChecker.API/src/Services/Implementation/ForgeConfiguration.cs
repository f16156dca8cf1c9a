using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    /// <summary>
    /// The report service's addresses, from the Model Checker settings (ReportServiceUrl).
    /// </summary>
    internal class ForgeConfiguration : IForgeConfiguration
    {
        public string Name => "BIT Model Checker";

        public string ForgeAuthUrl => ApiUrl + "auth/";

        public string ClientId => "bit-model-checker";

        public string CallbackUrl => "http://localhost/bit-model-checker/callback";

        /// <summary>The service's base address, always ending with '/'.</summary>
        public string ApiUrl
        {
            get
            {
                var url = ServiceContainer.SettingService.GetSettings().ModelChecker.ReportServiceUrl ?? string.Empty;
                return url.EndsWith("/") ? url : url + "/";
            }
        }
    }
}
