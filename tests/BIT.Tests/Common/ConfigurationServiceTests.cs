/*
 * Tests the two services that list configurations for the tool code "ED". The local one reads
 * configuration files from given folders through an IConfigInfoService. The public one reads a
 * served JSON list. The ServiceContainer collection keeps these tests from running in parallel
 * with other classes of that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.API.Services.Implementation;
using Xunit;

namespace BIT.Tests.Common
{
    [Collection("ServiceContainer")]
    public class ConfigurationServiceTests
    {
        /// <summary>
        /// Builds a configuration only from a file whose whole text is "&lt;Config/&gt;" and titles
        /// it by its file name; any other content throws InvalidDataException, which shows whether
        /// the service passes over unreadable files.
        /// </summary>
        private class TitleFromFileName : IConfigInfoService
        {
            public Configuration GetConfigurationFromFile(string filePath)
            {
                if (File.ReadAllText(filePath) != "<Config/>") throw new InvalidDataException();
                return new Configuration { FilePath = filePath, Title = Path.GetFileNameWithoutExtension(filePath), ApplicationCode = "ED" };
            }
        }

        [Fact]
        public async Task LocalServiceListsTheConfigurationsOfItsFolders()
        {
            using (var temp = new TempFolder())
            {
                File.WriteAllText(temp.File("Pumps.xml"), "<Config/>");
                File.WriteAllText(temp.File("Broken.xml"), "not a configuration");
                File.WriteAllText(temp.File("Notes.txt"), "<Config/>");

                // Of the two folders, the second does not exist. The test expects neither that
                // folder nor the throwing Broken.xml to set HasError, and Notes.txt not to be
                // listed though its text is valid, so only "Pumps" is left.
                var result = await new ConfigurationServiceLocal(new[] { temp.Path, temp.File("missing") }, new TitleFromFileName()).GetConfigs("ED");

                Assert.False(result.HasError);
                Assert.Equal(new[] { "Pumps" }, result.ResultContent.Select(x => x.Title));
            }
        }

        [Theory]
        [InlineData("[{\"Title\":\"Pumps\",\"ApplicationCode\":\"ED\",\"FilePath\":\"http://x/p.xml\"},{\"Title\":\"Rooms\",\"ApplicationCode\":\"SD\"}]", false, "Pumps")]
        [InlineData("{ this is no list", true, null)]
        [InlineData(null, true, null)]
        public async Task PublicServiceListsTheServedConfigurationsOfOneTool(string list, bool hasError, string title)
        {
            using (var site = new PublicSite())
            {
                // With null no list is written. Both that case and invalid JSON must report
                // HasError with an empty but non-null ResultContent. Of the two valid entries,
                // only the one whose ApplicationCode is "ED" is returned.
                if (list != null) File.WriteAllText(site.Temp.File("configurations.json"), list);

                var result = await new ConfigurationService().GetConfigs("ED");

                Assert.Equal(hasError, result.HasError);
                Assert.Equal(title == null ? new string[0] : new[] { title }, result.ResultContent.Select(x => x.Title));
            }
        }
    }
}
