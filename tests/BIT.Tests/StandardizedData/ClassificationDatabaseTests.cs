/*
 * Checks that a classification workbook is read into systems, entry trees, parameters and error
 * reports, that a loaded system narrows its views by category and search, and that template,
 * built-in and public databases load. WriteWorkbook uses EPPlus to lay out sheets the way the
 * reader expects, plus a Parameters sheet, and the tests read the result back through
 * ExcelFileService and SystemExtractor. The static constructor fills Utility.CategoryIdMap before
 * any test runs, so the category ids in the rows have names to match. The class shares the
 * "ServiceContainer" xUnit collection, so its tests never run in parallel with the other classes
 * in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.Services.Implementation;
using OfficeOpenXml;
using Xunit;

namespace BIT.Tests.StandardizedData
{
    [Collection("ServiceContainer")]
    public class ClassificationDatabaseTests
    {
        /// <summary>
        /// Runs once, before the first test of the class. It names only the three ids that the
        /// sheets use, so 999 in the Parts sheet stays unknown.
        /// </summary>
        static ClassificationDatabaseTests()
        {
            // Filled from the Revit document in the add-in.
            Utility.CategoryIdMap[-2000023] = "Doors";
            Utility.CategoryIdMap[-2000011] = "Walls";
            Utility.CategoryIdMap[-2000160] = "Rooms";
        }

        /// <summary>
        /// Reads the workbook into the file model first, then groups its sheets into systems. The
        /// returned result carries both the systems and the errors.
        /// </summary>
        private static async Task<ExcelParseResult> Load(string path)
        {
            var file = await new ExcelFileService().ReadFile(path);
            return await new SystemExtractor(new ClassificationSystemService()).GetSystemGroups(file);
        }

        /// <summary>
        /// Writes one classification sheet: the title in B1, the function text in B4, and the names
        /// of the number and description parameters in B5 and B6, for example "Rooms Number". Rows
        /// start at A8, so rows[0] is the header row and each later row is Level, Number,
        /// Description, Category and then any mapped value.
        /// </summary>
        internal static void AddSheet(ExcelPackage package, string name, string function, params object[][] rows)
        {
            var sheet = package.Workbook.Worksheets.Add(name);
            sheet.Cells[1, 2].Value = name;
            sheet.Cells[4, 2].Value = function;
            sheet.Cells[5, 2].Value = name + " Number";
            sheet.Cells[6, 2].Value = name + " Description";
            // The rows are jagged. A shorter row leaves its trailing cells empty, which is how a
            // missing category or mapping is written.
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    sheet.Cells[8 + r, 1 + c].Value = rows[r][c];
        }

        /// <summary>
        /// Builds the shared fixture workbook in the temp folder and returns its path. ManagerTests
        /// also uses it. The Parts rows cover each case the reader must handle: a three-level tree
        /// P1 &gt; P1.1 &gt; P1.1.1, a level-3 row P2.9 with no level-2 parent, a non-numeric level
        /// "x", a text category "abc", and an id 999 that is missing from CategoryIdMap.
        /// </summary>
        internal static string WriteWorkbook(TempFolder temp)
        {
            using (var package = new ExcelPackage())
            {
                // The fifth header column is named after the Rooms sheet, so R1 on P1 and R2 on P2
                // become mappings to entries of the Rooms system.
                AddSheet(package, "Parts", "Element",
                    new object[] { "Level", "Number", "Description", "Category", "Rooms" },
                    new object[] { 1, "P1", "Doors", null, "R1" },
                    new object[] { 2, "P1.1", "Single door", -2000023 },
                    new object[] { 3, "P1.1.1", "Glazed door", -2000023 },
                    new object[] { 1, "P2", "Walls", -2000011, "R2" },
                    new object[] { 3, "P2.9", "Below a missing level" },
                    new object[] { "x", "P3", "Without a level" },
                    new object[] { 1, "P4", "Category no number", "abc" },
                    new object[] { 1, "P5", "Category unknown", 999 });
                // The function "Furnishing" is not accepted, so this sheet is dropped and reported
                // by its quoted name.
                AddSheet(package, "Furniture", "Furnishing", new object[] { "Level", "Number" }, new object[] { 1, "F1" });
                // The lower-case "space" still reads as the Space function. R2 has no category, so
                // the Rooms tree has one categorised entry and one without.
                AddSheet(package, "Rooms", "space", new object[] { "Level", "Number", "Description", "Category" }, new object[] { 1, "R1", "Office", -2000160 }, new object[] { 1, "R2", "Meeting room" });
                // The header row starts with "*PARAM" in A3, and each parameter row starts with
                // "PARAM". "Rooms Number" leaves TYPE v INSTANCE empty, which the test expects to
                // read back as a null Instance.
                var parameters = package.Workbook.Worksheets.Add("Parameters");
                object[][] rows =
                {
                    new object[] { "*PARAM", "GUID", "NAME", "DATATYPE", "DATACATEGORY", "VISIBLE", "TYPE v INSTANCE" },
                    new object[] { "PARAM", Guid.NewGuid().ToString(), "Parts Number", "TEXT", "", 1, "Instance" },
                    new object[] { "PARAM", Guid.NewGuid().ToString(), "Rooms Number", "TEXT", "", 0 }
                };
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        parameters.Cells[3 + r, 1 + c].Value = rows[r][c];
                package.SaveAs(new FileInfo(temp.File("Codes.xlsx")));
            }

            // Returns the same path that SaveAs wrote to.
            return temp.File("Codes.xlsx");
        }

        [Fact]
        public async Task WorkbookLoadsItsSystemsWithTheirTreesAndParametersAndReportsWhatItCannotRead()
        {
            using (var temp = new TempFolder())
            {
                var file = await new ExcelFileService().ReadFile(WriteWorkbook(temp));
                var provider = new ParameterDataProvider();
                // Single() expects one parameter group, holding the sheet's parameters in row
                // order.
                var parameters = provider.GetParameters(file).Single().Parameters;
                // The result is keyed by function. Element yields the two names from B5 and B6 of
                // the Parts sheet, even though "Parts Description" has no row in the Parameters
                // sheet.
                var required = provider.GetParametersRequiredBySystems(file);
                var result = await new SystemExtractor(new ClassificationSystemService()).GetSystemGroups(file);

                Assert.Equal(new[] { "Parts Number", "Rooms Number" }, parameters.Select(x => x.Name));
                Assert.Equal(new bool?[] { true, null }, parameters.Select(x => x.Instance));
                Assert.Equal(new[] { "Parts Number", "Parts Description" }, required[Enums.SystemFunctions.Element]);

                // The expected order lists Rooms ahead of Parts, although Parts was written first.
                // Furniture is absent because of its invalid function.
                Assert.Equal(new[] { "Rooms", "Parts" }, result.Systems.Select(x => x.Title));
                var rooms = result.Systems[0];
                var parts = result.Systems[1];
                Assert.Equal(Enums.SystemFunctions.Space, rooms.Function);
                Assert.Equal("Parts Number", parts.ParameterNameNumber);
                // P2.9 and P3 are dropped, so the top level is P1 P2 P4 P5. AllEntries counts 6:
                // P1, P1.1, P1.1.1, P2, P4 and P5.
                Assert.Equal(new[] { "P1", "P2", "P4", "P5" }, parts.TopLevelEntries.Select(x => x.Key));
                Assert.Equal(6, parts.AllEntries.Count);
                // Walks P1 → its only child P1.1 → its only child P1.1.1, which checks that
                // parents are found by level across two steps.
                var glazed = parts.TopLevelEntries[0].Children.Single().Children.Single();
                Assert.Equal(("P1.1.1", "Glazed door", 3, "P1.1"), (glazed.Key, glazed.Description, glazed.Level, glazed.Parent.Key));
                // P1 has a single mapping. Its value R1 comes from the "Rooms" column and points
                // at the same Rooms system object that the result holds.
                var mapping = parts.TopLevelEntries[0].MappedValues.Single();
                Assert.Equal(("R1", rooms), (mapping.Value, mapping.MappedSystem));
                // The options are "Any" plus the names of the known ids used in Parts. "Rooms" is
                // in the map but not used here, and 999 is unknown, so neither appears.
                Assert.Equal(new[] { "Any", "Doors", "Walls" }, parts.CategoryOptions);
                // P1 (empty category) and P4 ("abc") get -1. P5 keeps 999 even though it is also
                // reported as an error.
                Assert.Equal(new[] { -1, -2000011, -1, 999 }, parts.TopLevelEntries.Select(x => x.CategoryId));

                // The sheet without a valid function, the rows without a level or a parent, and the
                // two categories that can't be taken.
                Assert.Equal(5, result.Errors.Count);
                // Each error is found by a fragment: the quoted sheet name, the two dropped keys,
                // the quoted bad text and the unknown id.
                foreach (string text in new[] { "\"Furniture\"", "P2.9", "P3", "\"abc\"", "999" })
                    Assert.Contains(result.Errors, x => x.Message.Contains(text));
            }
        }

        /// <summary>
        /// The columns are the category filter, the search text, the expected top-level keys, P1's
        /// visible children and the search hits. Search matches any word, ignoring case, within the
        /// category: with Walls and "DOOR wall" only P2 is found. Search never narrows the trees:
        /// "door" under Any still shows all four top-level keys. Under Doors, P1 stays although its
        /// own category is empty, because its children are doors, while P4 is hidden.
        /// </summary>
        [Theory]
        [InlineData("Any", null, "P1 P2 P4 P5", "P1.1", "")]
        [InlineData("Doors", "", "P1", "P1.1", "")]
        [InlineData("Walls", null, "P2", "", "")]
        [InlineData("Any", "door", "P1 P2 P4 P5", "P1.1", "P1 P1.1 P1.1.1")]
        [InlineData("Walls", "DOOR wall", "P2", "", "P2")]
        public async Task LoadedSystemFiltersByCategoryAndSearch(string category, string search, string tree, string underP1, string found)
        {
            using (var temp = new TempFolder())
            {
                var parts = (await Load(WriteWorkbook(temp))).Systems.Single(x => x.Title == "Parts");

                // Both filters are set before any view is read. The assertions depend only on the
                // final pair.
                parts.CategoryFilter = category;
                parts.SearchTerm = search;

                Assert.Equal(tree, string.Join(" ", parts.EntriesView.Cast<ValueEntry>().Select(x => x.Key)));
                Assert.Equal(underP1, string.Join(" ", parts.TopLevelEntries[0].ChildView.Cast<ValueEntry>().Select(x => x.Key)));
                // An empty or null search gives no hits.
                Assert.Equal(found, string.Join(" ", parts.SearchResults.Cast<ValueEntry>().Select(x => x.Key)));
            }
        }

        [Fact]
        public async Task NewDatabaseFromTheTemplateLoadsBack()
        {
            using (var temp = new TempFolder())
            {
                var service = new ClassificationDatabaseService(new DbPublicDataService(new ConfigurationService()));
                // The file sits in a "New" folder that does not exist yet. The test passes only if
                // creating the database also makes that folder.
                string path = Path.Combine(temp.Path, "New", "Codes.xlsx");

                service.CreateDefaultDB(path);
                // GetDb turns the path into a database record, and the cache resolves that record
                // to the file it will read.
                var result = await Load(new LocalCacheService(new FileDownloader()).GetLocalPathLocation(service.GetDb(path)));

                Assert.Empty(result.Errors);
                // The default template holds two systems, Spaces and Components, and Components
                // has three entries.
                Assert.Equal(new[] { "Spaces", "Components" }, result.Systems.Select(x => x.Title));
                Assert.Equal(3, result.Systems[1].AllEntries.Count);
            }
        }

        [Fact]
        public async Task BuiltInDatabaseFallsBackToItsWorkbookAndPublicOneIsDownloadedAndCached()
        {
            using (var site = new PublicSite())
            {
                var temp = site.Temp;
                var server = site.Server;
                // A fresh name on each run, so the public database points at a file of its own.
                string name = "Codes" + Guid.NewGuid().ToString("N") + ".xlsx";
                new ClassificationDatabaseService(new DbPublicDataService(new ConfigurationService())).CreateDefaultDB(temp.File(name));
                // Lists one public database in the temp folder's configurations.json, titled
                // "Public codes", whose FilePath is the workbook's URL on the local server.
                File.WriteAllText(temp.File("configurations.json"), $"[{{\"Title\":\"Public codes\",\"ApplicationCode\":\"SDT\",\"FilePath\":\"{server.BaseUrl}{name}\"}}]");

                var cache = new LocalCacheService(new FileDownloader());

                // The server has no workbook of the built-in database.
                var builtIn = new DbRepository().GetBuiltInDatabases().Single(x => x.BuiltInType == BuiltInDatabases.Uniclass2015);
                // Because the download fails, the cache is expected to give the workbook bundled
                // for Uniclass 2015, which holds one system.
                Assert.Equal("Uniclass 2015 Systems", (await Load(cache.GetLocalPathLocation(builtIn))).Systems.Single().Title);

                var publicData = new DbPublicDataService(new ConfigurationService());
                // The record is known only by its URL. GetPublicData must find its title by
                // matching that URL in configurations.json.
                var db = new ClassificationDatabase("", "", DateTime.Now, server.BaseUrl + name, "");
                string path = cache.GetLocalPathLocation(db);
                Assert.Equal("Public codes", (await publicData.GetPublicData(db)).Title);
                // A second lookup returns the same path, so the first call left a cached copy
                // under the system temp folder.
                Assert.Equal(path, cache.GetLocalPathLocation(db));
                Assert.StartsWith(Path.GetTempPath(), path);
                Assert.Equal(2, (await Load(path)).Systems.Count);

                // Removing the cache deletes the downloaded file itself.
                cache.RemoveLocalCache(db);
                Assert.False(File.Exists(path));
            }
        }
    }
}
