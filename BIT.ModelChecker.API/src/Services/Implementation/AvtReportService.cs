using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using JALRANIX.BIT.ModelChecker.API.Avt;
using JALRANIX.BIT.ModelChecker.API.Avt.Translators;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using Newtonsoft.Json;

namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    /// <summary>
    /// Reads a model's reports from the cloud report service: the summaries at
    /// models/{modelId}/reports.json and each report at reports/{id}.json, as JSON.
    /// </summary>
    public class AvtReportService : IAvtReportService
    {
        /// <summary>
        /// A single static client serves every instance and every request, so connections are
        /// reused.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();
        private readonly IForgeConfiguration _configuration;

        public AvtReportService() : this(new ForgeConfiguration()) { }

        internal AvtReportService(IForgeConfiguration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public async Task<ICollection<ItemReportSummaryDto>> GetReportSummariesAsync(string modelId)
        {
            if (modelId == null) throw new ArgumentNullException(nameof(modelId));

            // EscapeDataString keeps an id that holds "/", "?" or "#" inside one path segment.
            // ApiUrl must end with "/" because it is joined by concatenation.
            var json = await GetAsync($"models/{Uri.EscapeDataString(modelId)}/reports.json").ConfigureAwait(false);
            // An unknown model and a body of "null" both give an empty list, so callers never
            // receive null here.
            return json == null
                ? new List<ItemReportSummaryDto>()
                : JsonConvert.DeserializeObject<List<ItemReportSummaryDto>>(json) ?? new List<ItemReportSummaryDto>();
        }

        public async Task<ReportRun> GetReportAsync(string id)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));

            var json = await GetAsync($"reports/{Uri.EscapeDataString(id)}.json").ConfigureAwait(false);
            // An unknown report gives null instead of throwing.
            var report = json == null ? null : JsonConvert.DeserializeObject<ReportDto>(json);
            return report == null ? null : TranslateReport.GetReportFromApi(report);
        }

        /// <summary>The body of a GET, or null when the service has no such item.</summary>
        private async Task<string> GetAsync(string relativeUrl)
        {
            using (var response = await _client.GetAsync(_configuration.ApiUrl + relativeUrl).ConfigureAwait(false))
            {
                // Only 404 means "no such item". EnsureSuccessStatusCode turns every other failure
                // status into an HttpRequestException.
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    return null;
                }

                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
