/*
 * Downloads the public configuration list as UTF-8 JSON from the address in the shared settings.
 * It deserializes the list and keeps only the entries whose application code matches. Any failure,
 * such as a bad address, a network error or unreadable JSON, is logged and returned as an error
 * result with an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using JALRANIX.BIT.Common.API.DataModel;
using Newtonsoft.Json;

namespace JALRANIX.BIT.Common.API.Services.Implementation
{
    /// <summary>
    /// Lists the public configurations that the vendor's server offers. The list is a JSON array of
    /// <see cref="Configuration"/> read from the address in <see cref="BITSettings.PublicConfigurationsUrl"/>.
    /// </summary>
    public class ConfigurationService : IConfigurationService
    {
        public async Task<RetrievalResult> GetConfigs(string applicationCode)
        {
            try
            {
                string url = ServiceContainer.SettingService.GetSettings().PublicConfigurationsUrl;
                string json;
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    json = await client.DownloadStringTaskAsync(new Uri(url)).ConfigureAwait(false);
                }

                // A JSON "null" deserializes to null, and the throw sends that case to the catch,
                // so callers get an error result instead of a null list.
                var all = JsonConvert.DeserializeObject<List<Configuration>>(json) ?? throw new FormatException("The list of public configurations is empty.");
                // The == comparison is ordinal and case-sensitive, so "ed" doesn't match "ED".
                return new RetrievalResult { ResultContent = all.Where(x => x.ApplicationCode == applicationCode).ToList() };
            }
            catch (Exception ex)
            {
                ServiceContainer.CommonLogger.AddLine($"Public configurations could not be read: {ex}", true);
                return new RetrievalResult { HasError = true, ErrorMessage = ex.Message, ResultContent = new List<Configuration>() };
            }
        }
    }
}
