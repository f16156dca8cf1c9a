/*
 * Checks that StartVM fills its recent, public and company lists and selects the configuration
 * whose path was stored. It is built from public and local lookups that have already finished, a
 * recent file list, and a stored path. The test runs both with and without a served public list.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.Common.Core.ViewModel;
using Xunit;

namespace BIT.Tests.Core
{
    [Collection("ServiceContainer")]
    public class StartVMTests
    {
        private class TitleFromFileName : IConfigInfoService
        {
            /// <summary>
            /// Titles each configuration by its file name without reading the file.
            /// </summary>
            public Configuration GetConfigurationFromFile(string filePath) => new Configuration { FilePath = filePath, Title = Path.GetFileNameWithoutExtension(filePath), ApplicationCode = "ED" };
        }

        /// <summary>
        /// Hands on the finished result of a real service, so that StartVM's loaders end within its
        /// constructor.
        /// </summary>
        private class Finished : IConfigurationService
        {
            private readonly Task<RetrievalResult> _task;
            public Finished(Task<RetrievalResult> task) => _task = task;
            public Task<RetrievalResult> GetConfigs(string applicationCode) => _task;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task StartVMListsRecentPublicAndCompanyConfigurationsAndSelectsTheStoredOne(bool serverHasList)
        {
            using (var site = new PublicSite())
            {
                var temp = site.Temp;
                // A list is written only when serverHasList is true, holding one ED entry. Without
                // it, the public list is expected to be empty and HasPublic false.
                if (serverHasList) File.WriteAllText(temp.File("configurations.json"), "[{\"Title\":\"Pumps\",\"ApplicationCode\":\"ED\",\"FilePath\":\"http://x/Pumps.xml\"}]");
                Directory.CreateDirectory(temp.File("company"));
                File.WriteAllText(temp.File("company/Fans.xml"), "<Config/>");
                var recent = new RecentFileService("ED", temp.Path);
                recent.AddRecent(new Configuration { Title = "Valves", FilePath = temp.File("Valves.xml") });
                var settings = new SettingsEquipmentData();
                var publicTask = new ConfigurationService().GetConfigs(settings.ApplicationCode);
                var localTask = new ConfigurationServiceLocal(new[] { temp.File("company") }, new TitleFromFileName()).GetConfigs(settings.ApplicationCode);
                // Task.WhenAll waits for both lookups, and a failure in either would surface here
                // rather than inside StartVM.
                await Task.WhenAll(publicTask, localTask);

                // The last argument is the stored path. SelectedConfig must be the very object
                // listed for that company file, and StartFromScratch must stay false.
                var vm = new StartVM(SoftwareTitles.EquipmentData, new Finished(publicTask), new Finished(localTask), recent, settings, new TitleFromFileName(), "Setup", temp.File("company/Fans.xml"));

                // Valves comes only from the recent list written above; no file is created for it.
                Assert.Equal(new[] { "Valves" }, vm.RecentConfigs.Select(x => x.Title));
                Assert.Equal(serverHasList ? new[] { "Pumps" } : new string[0], vm.PublicConfigs.Select(x => x.Title));
                Assert.Equal(serverHasList, vm.HasPublic);
                Assert.Equal(new[] { "Fans" }, vm.PrivateConfigs.Select(x => x.Title));
                Assert.Same(vm.PrivateConfigs[0], vm.SelectedConfig);
                Assert.False(vm.StartFromScratch);
            }
        }
    }
}
