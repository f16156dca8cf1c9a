/*
 * Checks ManagerService and its view models: which databases are listed, how one loads into
 * groups, how Apply behaves in both dialog modes, how search and category narrow a system, how
 * options are saved and read back, and how a failed load is reported. Env builds settings in a
 * PublicSite temp folder and constructs ManagerService from the same parts as
 * ServiceManagerStandardizedData. Notes replaces the error window, so a test can await the
 * reported exceptions. Each Env.Save turns ShowPublicDbs off before the test's own change, so only
 * built-in and local databases are listed. The workbook comes from
 * ClassificationDatabaseTests.WriteWorkbook, and the tests take the last entry of DBs as the pick
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BIT.Tests.StandardizedData;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.StandardizedData.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core;
using JALRANIX.BIT.StandardizedData.Core.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using Xunit;

namespace BIT.Tests.StandardizedDataCore
{
    [Collection("ServiceContainer")]
    public class ManagerTests
    {
        /// <summary>
        /// Takes the place of NotifyService, which shows the errors in a window.
        /// </summary>
        private class Notes : INotifyService
        {
            /// <summary>
            /// Lets a test await errors raised by a load it did not await. TrySetResult keeps the
            /// first list and ignores later calls instead of throwing.
            /// </summary>
            public readonly TaskCompletionSource<List<Exception>> Errors = new TaskCompletionSource<List<Exception>>();
            /// <summary>
            /// Plain messages are dropped; only ShowErrors is observed.
            /// </summary>
            public void ShowMessageWithDescription(string title, string primaryMessage, string secondaryMessage) { }
            public void ShowMessageWithDescription(string title, string primaryMessage, string secondaryMessage, AutodeskMessagebox.AutodeskMessageboxImages image) { }
            public void ShowErrors(string message, List<Exception> errors) => Errors.TrySetResult(errors);
        }

        /// <summary>
        /// Settings in a temporary folder, with the public server on this machine.
        /// </summary>
        private sealed class Env : IDisposable
        {
            /// <summary>
            /// Owns the temp folder, the settings and the local server. Disposing Env disposes them
            /// together.
            /// </summary>
            private readonly PublicSite _site = new PublicSite();
            public readonly Notes Notes = new Notes();
            public TempFolder Temp => _site.Temp;
            public SettingsService Settings => _site.Settings;

            /// <summary>
            /// Reads the stored settings, turns public databases off, lets the caller change the
            /// StandardizedData part, then writes everything back. The caller runs last, so it
            /// could turn ShowPublicDbs back on.
            /// </summary>
            public void Save(Action<SettingsStandardizedData> set)
            {
                var settings = Settings.GetSettings();
                settings.StandardizedData.ShowPublicDbs = false;
                set(settings.StandardizedData);
                Settings.SaveSettings(settings);
            }

            /// <summary>
            /// As ServiceManagerStandardizedData builds it, with the notes in place of the error window.
            /// </summary>
            public ManagerService Service(Action<SettingsStandardizedData> set)
            {
                // Saves first, so the manager built below reads the new settings.
                Save(set);
                var cache = new LocalCacheService(new FileDownloader());
                var configurations = new ConfigurationService();
                return new ManagerService(cache, new SystemExtractor(new ClassificationSystemService()), new ExcelFileService(), new DbRepository(),
                    new SystemGrouper(), Notes, Settings, new ClassificationDatabaseService(new DbPublicDataService(configurations)),
                    new RecentFileService("CM", Temp.Path), configurations, new DownloadService(cache));
            }

            public void Dispose() => _site.Dispose();
        }

        /// <summary>
        /// Joins the keys in view order with single spaces. An empty view gives "", which the
        /// InlineData cases compare against.
        /// </summary>
        private static string Keys(ICollectionView view) => string.Join(" ", view.Cast<ValueEntry>().Select(x => x.Key));

        [Fact]
        public async Task ManagerShowsTheVisibleDatabasesAndLoadsOneIntoGroups()
        {
            using (var env = new Env())
            {
                // Only saves. GetManager below builds through ServiceManagerStandardizedData,
                // which is expected to read the same settings.
                env.Save(s => s.VisibleDatabases.AddRange(new[] { BuiltInDatabases.OmniClass, BuiltInDatabases.FICM }));
                var manager = ServiceManagerStandardizedData.ManagerService.GetManager();

                // The visible built-in databases keep the order in which they were saved, and the
                // pick list (None) follows them.
                Assert.Equal(new[] { BuiltInDatabases.OmniClass, BuiltInDatabases.FICM, BuiltInDatabases.None }, manager.DBs.Where(x => x.IsVisible).Select(x => x.DB.BuiltInType).ToArray());
                var omniClass = manager.DBs.Single(x => x.DB.BuiltInType == BuiltInDatabases.OmniClass);
                // LoadSystemGroups returns the errors it met, so an empty list means a clean load.
                // Afterwards its one group is selected, and the group's selected system has
                // entries.
                Assert.Empty(await omniClass.LoadSystemGroups());
                var group = Assert.Single(omniClass.SystemGroups);
                Assert.Same(group, omniClass.SelectedGroup);
                Assert.NotEmpty(group.SelectedSystem.System.AllEntries);
            }
        }

        /// <summary>
        /// With singleApply false, Apply raises ApplyValue with the chosen entry and leaves the
        /// dialog open. With true, ApplyValue is not raised, and CloseDialog reports true instead.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ApplyRaisesTheChosenValueOrClosesTheSingleApplyDialog(bool singleApply)
        {
            using (var env = new Env())
            {
                string path = ClassificationDatabaseTests.WriteWorkbook(env.Temp);
                var service = env.Service(s => s.CurrentPickListPath = path);
                var manager = service.GetManager();
                // DBs.Last() is the pick list, loaded from the fixture workbook.
                await manager.DBs.Last().LoadSystemGroups();
                ValueEntry applied = null;
                bool? closed = null;
                manager.ApplyValue += (sender, value) => applied = value;
                manager.CloseDialog += result => closed = result;

                // As Equipment Data asks for a value of an element.
                service.UpdateTabSelection(manager, true);
                manager.SetTabEnable(false, true, false, false, false, false);
                manager.SingleApplyMode = singleApply;
                Assert.Equal("Parts", manager.SelectedSystem.System.Title);
                // Apply stays disabled until a value is selected.
                Assert.False(manager.CmdApply.CanExecute(null));
                // AllEntries[1] is P1.1, the first child of P1.
                var value = manager.SelectedSystem.System.AllEntries[1];
                manager.SelectedSystem.SelectedValue = value;
                manager.CmdApply.Execute(null);

                Assert.Equal(singleApply ? null : value, applied);
                Assert.Equal(singleApply ? true : null, closed);
            }
        }

        /// <summary>
        /// The same Parts fixture as in ClassificationDatabaseTests, reached here through the view
        /// model. It also checks that changing either filter clears the selected value and that a
        /// non-empty search switches the view to a list.
        /// </summary>
        [Theory]
        [InlineData("Any", "door", "P1 P2 P4 P5", "P1 P1.1 P1.1.1")]
        [InlineData("Doors", "", "P1", "")]
        [InlineData("Walls", "door wall", "P2", "P2")]
        public async Task SearchAndCategoryNarrowTheValuesOfASystem(string category, string search, string tree, string found)
        {
            using (var env = new Env())
            {
                string path = ClassificationDatabaseTests.WriteWorkbook(env.Temp);
                var pickList = env.Service(s => s.CurrentPickListPath = path).GetManager().DBs.Last();
                await pickList.LoadSystemGroups();
                var parts = pickList.SystemGroups.SelectMany(x => x.ClassificationSystems).Single(x => x.System.Title == "Parts");
                // P1 is selected first, so the Null assertion shows that the filters cleared it.
                parts.SelectedValue = parts.System.AllEntries[0];

                parts.CategoryFilter = category;
                parts.SearchTerm = search;

                Assert.Equal(tree, Keys(parts.EntriesView));
                Assert.Equal(found, Keys(parts.SearchResults));
                // ShowAsList follows the search text only: "" shows the tree and any words show
                // the list.
                Assert.Equal(search != "", parts.ShowAsList);
                Assert.Null(parts.SelectedValue);
            }
        }

        [Fact]
        public async Task LoadWithARoomSelectedLeavesASystemWithoutAPickerWholeAndSearchSkipsEmptyWords()
        {
            using (var env = new Env())
            {
                string path = ClassificationDatabaseTests.WriteWorkbook(env.Temp);
                var manager = env.Service(s => s.CurrentPickListPath = path).GetManager();
                var pickList = manager.DBs.Last();
                // As CMApp passes the selection's categories when Classifications opens.
                manager.SetCategoryFilters(new List<string> { "Rooms" });
                await pickList.LoadSystemGroups();
                var systems = pickList.SystemGroups.SelectMany(x => x.ClassificationSystems).ToList();
                var parts = systems.Single(x => x.System.Title == "Parts");

                parts.SearchTerm = "door ";

                // The Rooms system still shows R2, which has no category, next to R1.
                Assert.Equal("R1 R2", Keys(systems.Single(x => x.System.Title == "Rooms").EntriesView));
                // The trailing space leaves an empty word, which is skipped, so the hits match
                // those for "door".
                Assert.Equal("P1 P1.1 P1.1.1", Keys(parts.SearchResults));
            }
        }

        [Fact]
        public void VisibleDatabasesPickListFoldersAndThePickListAreSavedAndReadBack()
        {
            using (var env = new Env())
            {
                // A and B are two pick-list folders. The workbook is moved into B, and A only gets
                // a copy named Old.xlsx.
                string a = Directory.CreateDirectory(env.Temp.File("A")).FullName;
                string b = Directory.CreateDirectory(env.Temp.File("B")).FullName;
                string codes = Path.Combine(b, "Codes.xlsx");
                File.Move(ClassificationDatabaseTests.WriteWorkbook(env.Temp), codes);
                // A folder deleted in the Options is no longer listed by the pick-list browser of the same manager.
                File.Copy(codes, Path.Combine(a, "Old.xlsx"));
                var manager = env.Service(s => s.LocalDbFolders.AddRange(new[] { a, b })).GetManager();
                var pickList = manager.DBs.Last();
                // No pick list was chosen, so the pick list starts as the default.
                Assert.True(pickList.IsDefault);

                manager.ClassificationOptions.Single(x => x.Value == BuiltInDatabases.FICM).IsChecked = true;
                // Deleting A before browsing leaves only Codes.xlsx in B, so CompanyDbs.Single()
                // succeeds only if the same manager already forgot A.
                manager.CmdDelete.Execute(a);
                pickList.CmdBrowse.Execute(null);
                pickList.Setup.SelectedCompany = pickList.Setup.CompanyDbs.Single();
                pickList.CmdSelectPickList.Execute(null);

                // A second manager built from the saved settings alone. It still turns public
                // databases off.
                var again = env.Service(s => { }).GetManager();
                Assert.Equal(new[] { BuiltInDatabases.FICM, BuiltInDatabases.None }, again.DBs.Where(x => x.IsVisible).Select(x => x.DB.BuiltInType).ToArray());
                Assert.Equal(new[] { b }, again.PickListPaths);
                // The chosen pick list is kept as the moved file in B.
                Assert.Equal(codes, again.DBs.Last().DB.FilePath);
            }
        }

        [Fact]
        public async Task DatabaseThatFailsToLoadIsReportedAndTheOthersStayUsable()
        {
            using (var env = new Env())
            {
                // Text with an .xlsx name, so the load fails inside the workbook reader.
                File.WriteAllText(env.Temp.File("Broken.xlsx"), "not a workbook");
                var manager = env.Service(s => s.CurrentPickListPath = env.Temp.File("Broken.xlsx")).GetManager();

                // CmdLoad is not awaited, so the test waits up to 30 seconds for Notes to receive
                // the errors. WhenAny returns the delay instead if nothing is reported in time.
                manager.DBs.Last().CmdLoad.Execute(null);
                Assert.Same(env.Notes.Errors.Task, await Task.WhenAny(env.Notes.Errors.Task, Task.Delay(30000)));
                // Exactly one error, whose message names the broken file.
                Assert.Contains("Broken", Assert.Single(env.Notes.Errors.Task.Result).Message);
                var ficm = manager.DBs.Single(x => x.DB.BuiltInType == BuiltInDatabases.FICM);
                // The failure leaves the other databases loadable.
                Assert.Empty(await ficm.LoadSystemGroups());
                Assert.NotEmpty(ficm.SystemGroups);
            }
        }
    }
}
