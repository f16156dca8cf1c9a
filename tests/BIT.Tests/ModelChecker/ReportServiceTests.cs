/*
 * Tests the two services that talk to the online report store, AvtReportService and
 * AvtAuthService, against a PublicSite whose server answers from files the test writes under its
 * temp folder. NewReportSite points the saved model checker settings at that server before any
 * service is made. Each test then writes the JSON it wants served and calls the service.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;
using Xunit;
using static JALRANIX.BIT.ModelChecker.API.Enums;

namespace BIT.Tests.ModelChecker
{
    /// <summary>
    /// Shares the xUnit collection of that name, so these tests do not run in parallel with others
    /// in it.
    /// </summary>
    [Collection("ServiceContainer")]
    public class ReportServiceTests
    {
        private static PublicSite NewReportSite()
        {
            var site = new PublicSite();
            var settings = site.Settings.GetSettings();
            // The report service URL is the local server's base address.
            settings.ModelChecker.ReportServiceUrl = site.Server.BaseUrl;
            site.Settings.SaveSettings(settings);
            return site;
        }

        [Fact]
        public async Task ReportListReadsTheSummariesAndAReportOfAModel()
        {
            using (var site = NewReportSite())
            {
                // Summaries are served per model id from models/<id>/reports.json, and each report
                // from reports/<reportId>.json.
                Directory.CreateDirectory(site.Temp.File("models/M1"));
                File.WriteAllText(site.Temp.File("models/M1/reports.json"),
                    "[{\"summary\":{\"reportId\":\"R1\",\"totalChecks\":2,\"passChecks\":0,\"failChecks\":1,\"countChecks\":1}}]");
                Directory.CreateDirectory(site.Temp.File("reports"));
                File.WriteAllText(site.Temp.File("reports/R1.json"),
                    "{\"checkSet\":{\"name\":\"Walls\",\"url\":\"\"},\"runDate\":\"2026-03-01T09:30:00\",\"dateDisplay\":\"1 March 2026\",\"fileResults\":[{\"revitFile\":\"Tower.rvt\",\"headings\":[" +
                    "{\"id\":\"5f1c3b1e-0000-4000-8000-000000000001\",\"headerValue\":\"Architecture\",\"sections\":[{\"id\":\"5f1c3b1e-0000-4000-8000-000000000002\",\"name\":\"A1\",\"checks\":[" +
                    "{\"id\":\"5f1c3b1e-0000-4000-8000-000000000003\",\"checkType\":\"Custom\",\"name\":\"Unrated walls\",\"resultCondition\":\"FailMatchingElements\"," +
                    "\"checkResult\":{\"checkWasRun\":true,\"listItems\":[{\"id\":101,\"name\":\"Basic Wall\"}]}}," +
                    "{\"id\":\"5f1c3b1e-0000-4000-8000-000000000004\",\"checkType\":\"WarningCount\",\"name\":\"Warnings\",\"resultCondition\":\"Count\"," +
                    "\"checkResult\":{\"checkWasRun\":true,\"listItems\":[]}}]}]}]}]}");
                var service = new AvtReportService();

                // The summary's ReportId is what GetReportAsync is then asked for, so the two
                // files must agree on "R1".
                var summary = (await service.GetReportSummariesAsync("M1")).Single().Summary;
                var run = await service.GetReportAsync(summary.ReportId);

                Assert.Equal(1, summary.FailChecks);
                var checks = run.FileResults.Single().GetAllChecks().ToList();
                // A FailMatchingElements check with one listed element is expected to read back
                // with the Fail result.
                Assert.Equal(CheckResults.Fail, checks[0].CheckResult.Result);
                // The JSON check type "WarningCount" is expected to map to CheckTypes.Warnings.
                Assert.Equal(CheckTypes.Warnings, checks[1].CheckType);
                // A model with no summaries file gives an empty list rather than an error.
                Assert.Empty(await service.GetReportSummariesAsync("M2"));
            }
        }

        [Fact]
        public async Task LoginAsksTheServiceForATokenAndStoresIt()
        {
            using (var site = NewReportSite())
            {
                Directory.CreateDirectory(site.Temp.File("auth"));
                // The served token file holds a refresh token that expires a day after now,
                // written in round-trip "o" format.
                File.WriteAllText(site.Temp.File("auth/token.json"),
                    "{\"RefreshToken\":\"abc\",\"RefreshTokenExpiry\":\"" + DateTime.UtcNow.AddDays(1).ToString("o") + "\",\"UserId\":\"u1\"}");
                // details.dat does not exist yet, so there is no stored sign-in, and
                // AttemptStoredLogin is expected to return false.
                var tokens = new TokenRepository(new EntropyRepository(), site.Temp.File("details.dat"));
                var first = new AvtAuthService(new ForgeConfiguration(), tokens);
                Assert.False(await first.AttemptStoredLogin());

                // After Login, the service reports itself signed in and has written details.dat.
                await first.Login();

                Assert.True(first.IsLoggedIn());
                Assert.True(File.Exists(site.Temp.File("details.dat")));
            }
        }
    }
}
