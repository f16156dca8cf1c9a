/*
 * Tests three things: reading the per-application ini into SetupData, the round trip of user
 * settings through a JSON file, and the recent file list kept per application code. Each test
 * removes the files it writes, whether they sit in a temporary folder or, for the ini, beside the
 * assembly.
 */
using System;
using System.IO;
using System.Linq;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Services.Implementation;
using Xunit;

namespace BIT.Tests.Common
{
    public class SettingsTests
    {
        /// <summary>
        /// SetupData reads its ini from the folder of the assembly that contains it, so the tests
        /// write the file there.
        /// </summary>
        private static readonly string IniPath = Path.Combine(Path.GetDirectoryName(typeof(SetupData).Assembly.Location), "ClassificationManager.ini");

        [Theory]
        [InlineData("[Defaults]\nShowPublicDbs=false\nLocalDbFolder=C:\\Db", false, "C:\\Db")]
        [InlineData("[Defaults]\nShowPublicDbs=yes", true, "")]
        [InlineData(null, true, "")]
        public void SetupDataReadsTheIniBesideTheAssembly(string ini, bool showPublic, string folder)
        {
            // The finally block deletes the ini even when an assertion fails, so a leftover file
            // cannot change the next case. File.Delete does not throw when no file exists, which
            // covers the null case.
            try
            {
                if (ini != null) File.WriteAllText(IniPath, ini);
                var setup = new SetupData("CM");
                // Both the text "yes" and the absence of any ini are expected to give true, and an
                // absent LocalDbFolder key is expected to give an empty string.
                Assert.Equal(showPublic, setup.ShowPublicDbs);
                Assert.Equal(folder, setup.LocalDbFolder);
            }
            finally
            {
                File.Delete(IniPath);
            }
        }

        [Fact]
        public void SetupDataRefusesAnUnknownApplication()
        {
            // Only known application codes are accepted: "CM" works above, while an unknown code
            // throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new SetupData("XX"));
        }

        [Fact]
        public void SavedSettingsAreReadBackByANewService()
        {
            using (var temp = new TempFolder())
            {
                var service = new SettingsService(temp.File("Settings.json"));
                var settings = service.GetSettings();
                settings.StandardizedData.VisibleDatabases.Add(BuiltInDatabases.OmniClass);
                settings.StandardizedData.LocalDbFolders.Add(@"C:\PickLists");
                settings.ModelChecker.ShowConfigurator = false;
                service.SaveSettings(settings);

                // A second service on the same file must see the saved changes. SpatialData was
                // never touched, so it is expected to keep ShowPublicDbs true.
                var read = new SettingsService(temp.File("Settings.json")).GetSettings();
                Assert.Equal(BuiltInDatabases.OmniClass, Assert.Single(read.StandardizedData.VisibleDatabases));
                Assert.Equal(new[] { @"C:\PickLists" }, read.StandardizedData.LocalDbFolders);
                Assert.False(read.ModelChecker.ShowConfigurator);
                Assert.True(read.SpatialData.ShowPublicDbs);
            }
        }

        [Fact]
        public void RecentFilesAreListedMostRecentFirstWithoutRepeats()
        {
            using (var temp = new TempFolder())
            {
                var recent = new RecentFileService("ED", temp.Path);
                recent.AddRecent(new Configuration { FilePath = "a.xml", Title = "A" });
                recent.AddRecent(new Configuration { FilePath = "b.xml", Title = "B" });
                // Adding a path that is already listed replaces its entry and moves it to the
                // front, so the list reads A2, B. A service for "SD" in the same folder sees none
                // of the "ED" entries.
                recent.AddRecent(new Configuration { FilePath = "a.xml", Title = "A2" });

                var listed = new RecentFileService("ED", temp.Path).GetRecentFiles();
                Assert.Equal(new[] { "A2", "B" }, listed.Select(x => x.Title));
                Assert.Empty(new RecentFileService("SD", temp.Path).GetRecentFiles());
            }
        }
    }
}
