/*
 * These tests build small in-memory Revit models and check sets, then run them through the
 * document runner, the batch runner, the filter service, the model repositories and the automation
 * handler, and assert on pass/fail results and listed element ids. NewCheckSet and NewModel are
 * the shared builders, and several tests add their own checks to the check set's single section.
 * CheckNamed finds results by check name. Id lists are compared as ordered sequences, so results
 * must follow element creation order. Tests that write files use a TempFolder, which deletes its
 * folder on dispose.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;
using JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation;
using Xunit;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using Filter = JALRANIX.BIT.ModelChecker.API.DataModel.Filter;
using Categories = JALRANIX.BIT.ModelChecker.API.Enums.Categories;

namespace BIT.Tests.ModelCheckerRevit
{
    /// <summary>
    /// xUnit runs classes that share this collection name one after another, so these tests never
    /// overlap with others that change ServiceContainer state.
    /// </summary>
    [Collection("ServiceContainer")]
    public class CheckRunnerTests
    {
        /// <summary>
        /// One shared definition is used for every element's parameter. The custom checks find it
        /// only by the name string "Fire Rating", so that string must match this name.
        /// </summary>
        private static readonly InternalDefinition FireRating = new InternalDefinition("Fire Rating", SpecTypeId.String.Text);

        /// <summary>
        /// A check set with a custom check that fails on walls without a fire rating and the
        /// prebuilt check of the file name.
        /// </summary>
        private static CheckSet NewCheckSet()
        {
            var cs = new CheckSet { Title = "Walls", Author = "QA", Description = "Fire ratings", LastUpdate = new DateTime(2026, 2, 1) };
            // Later tests find this heading by the header value "Architecture" and call
            // Sections.Single(), so it must keep exactly one section.
            var heading = new Heading("Architecture", cs, "Walls", "");
            var section = new Section(heading) { Name = "A1", Title = "Walls" };
            heading.AddSection(section);
            cs.Headings.Add(heading);

            // With FailMatchingElements, the elements that pass every filter are listed as
            // failures. Here those are walls whose Fire Rating has no value.
            var custom = new Check(cs) { Name = "Unrated walls", CheckType = CheckTypes.Custom, ResultCondition = ResultConditions.FailMatchingElements };
            custom.Filters.Add(new Filter(custom, "") { Category = Categories.Category, Property = "OST_Walls", Condition = Conditions.Equals, Value = "True" });
            // HasNoValue must cover both a null and an empty rating, because the first test
            // expects both of those walls to fail.
            custom.Filters.Add(new Filter(custom, "") { Category = Categories.Parameter, Property = "Fire Rating", Condition = Conditions.HasNoValue, Value = "True" });
            section.AddCheck(custom);
            // The pattern is matched against the file name, not the full path.
            // "/models/TWR-01.rvt" passes even though the path starts with "/", while "Annex.rvt"
            // fails.
            section.AddCheck(new Check(cs) { Name = "File name", CheckType = CheckTypes.FileName, PrebuiltOptions = new OptionsFileName { FileNamePattern = "^TWR-" } });
            return cs;
        }

        /// <summary>A model with two unrated walls, a rated one and an unrated door.</summary>
        private static Document NewModel(Application app, string path, out int[] unrated)
        {
            // The path is set directly, so the file-name check can run without the model being
            // saved. Callers pass "" when they later give the model a path with SaveAs.
            var doc = new Document(false, app) { PathName = path };
            // Every element is built as a Wall and only its category differs, so the door is kept
            // out by the category filter, not by its class.
            Element Add(BuiltInCategory category, string rating)
            {
                var e = doc.AddElement(new Wall { Category = doc.Settings.Categories.get_Item(category), Name = "Basic Wall" });
                e.AddParameter(FireRating, rating);
                return e;
            }

            // The two unrated walls are created first, one with a null rating and one with an
            // empty rating. Their ids are kept in this order to compare with the runner's list.
            unrated = new[] { Add(BuiltInCategory.OST_Walls, null).Id.IntegerValue, Add(BuiltInCategory.OST_Walls, "").Id.IntegerValue };
            Add(BuiltInCategory.OST_Walls, "60");
            // The door has the same null rating as the first wall, so only its category separates
            // it from the failures.
            Add(BuiltInCategory.OST_Doors, null);
            return doc;
        }

        /// <summary>
        /// Single throws when a name is missing or repeated, so check names within a set must be
        /// unique.
        /// </summary>
        private static Check CheckNamed(FileReport report, string name) => report.GetAllChecks().Single(x => x.Name == name);

        [Fact]
        public void DocumentRunGivesThePassesAndFailuresTheModelHolds()
        {
            var doc = NewModel(new Application(), "/models/TWR-01.rvt", out var unrated);

            // Passing false leaves linked models out, so the run holds one file result. The link
            // test passes true and gets two.
            var run = new DocumentCheckRunner(doc).RunChecks(false, NewCheckSet());

            var report = run.FileResults.Single();
            Assert.Equal("/models/TWR-01.rvt", report.RevitFile);
            var custom = CheckNamed(report, "Unrated walls");
            Assert.Equal(CheckResults.Fail, custom.CheckResult.Result);
            // The order must match as well as the ids: the null-rated wall first, then the
            // empty-rated wall.
            Assert.Equal(unrated, custom.CheckResult.ListItems.Cast<ElementDataRevit>().Select(x => x.ID));
            // "TWR-01.rvt" matches "^TWR-", so the prebuilt check passes.
            Assert.Equal(CheckResults.Pass, CheckNamed(report, "File name").CheckResult.Result);
        }

        [Fact]
        public void ExclusionFilterLeavesTheExcludedElementsOutOfTheFailures()
        {
            var doc = NewModel(new Application(), "/models/TWR-01.rvt", out var unrated);
            var cs = NewCheckSet();
            var custom = new Check(cs) { Name = "Walls not rated 60", CheckType = CheckTypes.Custom, ResultCondition = ResultConditions.FailMatchingElements };
            custom.Filters.Add(new Filter(custom, "") { Category = Categories.Category, Property = "OST_Walls", Condition = Conditions.Equals, Value = "True" });
            // As the wizard writes a parameter exclusion: one rule, which starts the excluded group.
            custom.Filters.Add(new Filter(custom, "") { Category = Categories.ParameterInformation, Property = "Fire Rating", Condition = Conditions.Equals, Value = "60", Operator = Operators.Not });
            // The check joins the two from NewCheckSet in the only section, so its distinct name
            // is what CheckNamed relies on.
            cs.Headings.Single(x => x.HeaderValue == "Architecture").Sections.Single().AddCheck(custom);

            var check = CheckNamed(new DocumentCheckRunner(doc).RunChecks(false, cs).FileResults.Single(), "Walls not rated 60");

            Assert.Equal(unrated, check.CheckResult.ListItems.Cast<ElementDataRevit>().Select(x => x.ID));
        }

        /// <summary>
        /// An API property that is null on some elements, one that is blank or whitespace, duplicates
        /// that need the same point, and each view's count of hidden elements.
        /// </summary>
        [Fact]
        public void HostPropertyDuplicateLocationsAndHiddenElementCountsFollowTheModel()
        {
            var doc = new Document();
            int[] hosted, unhosted, unnamed, duplicates;
            using (var t = new Transaction(doc, "Model"))
            {
                t.Start();
                // Each symbol gets a family named after the category and carries that category.
                // The type-or-instance filter below is what keeps these symbols out of the
                // category matches.
                FamilySymbol Symbol(BuiltInCategory category) => doc.AddElement(new FamilySymbol(doc.AddElement(new Family { Name = category.ToString() })) { Category = doc.Settings.Categories.get_Item(category) });
                var doorType = Symbol(BuiltInCategory.OST_Doors);
                var wall = doc.AddElement(new Wall());
                // The three doors are: D1 hosted by the wall; " ", which has no host; and an
                // unnamed door hosted by the wall.
                var doors = new[] { new FamilyInstance(doorType, wall) { Name = "D1" }, new FamilyInstance(doorType) { Name = " " }, new FamilyInstance(doorType, wall) }.Select(doc.AddElement).ToList();
                hosted = new[] { doors[0].Id.IntegerValue, doors[2].Id.IntegerValue };
                unhosted = new[] { doors[1].Id.IntegerValue };
                // The blank name " " and the missing name both count as empty or whitespace. "D1"
                // does not.
                unnamed = new[] { doors[1].Id.IntegerValue, doors[2].Id.IntegerValue };
                var deskType = Symbol(BuiltInCategory.OST_Furniture);
                // Desks 2 and 3 share the point (5,5,0). The other desks each stand alone.
                var desks = new[] { new XYZ(1, 12, 0), new XYZ(11, 2, 0), new XYZ(5, 5, 0), new XYZ(5, 5, 0), new XYZ(20, 30, 0) }
                    .Select(p => doc.AddElement(new FamilyInstance(deskType) { Location = new LocationPoint(p) })).ToList();
                // Benches laid on the very same line are duplicates too; one on a line beside them is not.
                var benches = new[] { (0, 0, 10, 0), (0, 0, 10, 0), (0, 5, 10, 5) }
                    .Select(l => doc.AddElement(new FamilyInstance(deskType) { Location = new LocationCurve(Line.CreateBound(new XYZ(l.Item1, l.Item2, 0), new XYZ(l.Item3, l.Item4, 0))) })).ToList();
                // Expected duplicates are in creation order: the two desks at (5,5,0), then the
                // two benches on the same y=0 line. The bench on y=5 is not a duplicate.
                duplicates = new[] { desks[2].Id.IntegerValue, desks[3].Id.IntegerValue, benches[0].Id.IntegerValue, benches[1].Id.IntegerValue };
                // Level 1 hides three desks and Level 2 hides one, so the hidden-element counts
                // are 3 then 1, in view creation order.
                doc.AddElement(new ViewPlan { Name = "Level 1" }).HideElements(desks.Take(3).Select(x => x.Id).ToList());
                doc.AddElement(new ViewPlan { Name = "Level 2" }).HideElements(new[] { desks[4].Id });
                t.Commit();
            }

            var cs = NewCheckSet();
            var section = cs.Headings.Single(x => x.HeaderValue == "Architecture").Sections.Single();
            // Each custom check combines a category rule, a rule that keeps instances only, and
            // the rule under test.
            Check Custom(string name, BuiltInCategory category, Filter rule)
            {
                var check = new Check(cs) { Name = name, CheckType = CheckTypes.Custom, ResultCondition = ResultConditions.FailMatchingElements };
                check.Filters.Add(new Filter(check, "") { Category = Categories.Category, Property = category.ToString(), Condition = Conditions.Equals, Value = "True" });
                check.Filters.Add(new Filter(check, "") { Category = Categories.TypeOrInstance, Property = "Is Element Type", Condition = Conditions.Equals, Value = "False" });
                // The rule is built with a null owner, so it is tied to the check here before it
                // is added.
                rule.Check = check;
                check.Filters.Add(rule);
                section.AddCheck(check);
                return check;
            }

            // The host is compared by its full class name. Doors 0 and 2 are hosted by the Wall,
            // so they match.
            Custom("Hosted", BuiltInCategory.OST_Doors, new Filter(null, "") { Category = Categories.NotAllowedApi, Property = "Host", Condition = Conditions.Equals, Value = "Autodesk.Revit.DB.Wall" });
            // Door 1 has no host, so NotEquals matches it. This shows an API property that is null
            // still counts as not equal.
            Custom("Unhosted", BuiltInCategory.OST_Doors, new Filter(null, "") { Category = Categories.NotAllowedApi, Property = "Host", Condition = Conditions.NotEquals, Value = "Autodesk.Revit.DB.Wall" });
            Custom("Unnamed", BuiltInCategory.OST_Doors, new Filter(null, "") { Category = Categories.NotAllowedApi, Property = "Name", Condition = Conditions.IsEmptyOrWhitespace, Value = "True" });
            // A Context rule on Location matches instances that share an identical point, or an
            // identical curve, with another instance.
            Custom("Duplicates", BuiltInCategory.OST_Furniture, new Filter(null, "") { Category = Categories.Context, Property = "Location", Condition = Conditions.Equals, Value = "True" });
            section.AddCheck(new Check(cs) { Name = "Hidden", CheckType = CheckTypes.ViewsWithHiddenElements });

            var report = new DocumentCheckRunner(doc).RunChecks(false, cs).FileResults.Single();

            int[] Ids(string check) => CheckNamed(report, check).CheckResult.ListItems.Cast<ElementDataRevit>().Select(x => x.ID).ToArray();
            Assert.Equal(hosted, Ids("Hosted"));
            Assert.Equal(unhosted, Ids("Unhosted"));
            Assert.Equal(unnamed, Ids("Unnamed"));
            Assert.Equal(duplicates, Ids("Duplicates"));
            // These items are views, not elements, so only ItemsCount is read from them.
            Assert.Equal(new[] { 3, 1 }, CheckNamed(report, "Hidden").CheckResult.ListItems.Select(x => x.ItemsCount));
        }

        [Fact]
        public void RunWithLinksChecksTheLinkedModelAndPrebuiltChecksReadTheModel()
        {
            using (var temp = new TempFolder())
            {
                // Annex is saved before the link is made, so the link type can load it from disk.
                // Its own name fails "^TWR-".
                NewModel(new Application(), "", out _).SaveAs(temp.File("Annex.rvt"));
                var doc = NewModel(new Application(), temp.File("TWR-01.rvt"), out _);
                using (var t = new Transaction(doc, "Model"))
                {
                    t.Start();
                    // The link type is created from the file path, and the instance placed from it
                    // is the one the Pinned check lists by file name.
                    var link = RevitLinkType.Create(doc, ModelPathUtils.ConvertUserVisiblePathToModelPath(temp.File("Annex.rvt")), new RevitLinkOptions(false));
                    RevitLinkInstance.Create(doc, link.ElementId);
                    // Worksharing creates two worksets with these names. The Worksets check lists
                    // them in this order.
                    doc.EnableWorksharing("Shared Levels and Grids", "Workset1");
                    // The posted failure becomes the one warning listed, because ShowList is set
                    // on the check's options.
                    doc.PostFailure(new FailureMessage("Highlighted walls overlap."));
                    // This view is not placed on a sheet. The Views check names it with its view
                    // type prefix, "Floor Plan - Level 1".
                    doc.AddElement(new ViewPlan { Name = "Level 1" });
                    t.Commit();
                }

                var cs = NewCheckSet();
                var section = cs.Headings.Single(x => x.HeaderValue == "Architecture").Sections.Single();
                section.AddCheck(new Check(cs) { Name = "Worksets", CheckType = CheckTypes.Worksets, PrebuiltOptions = new OptionsWorksets() });
                section.AddCheck(new Check(cs) { Name = "Warnings", CheckType = CheckTypes.Warnings, PrebuiltOptions = new OptionsWarnings { ShowList = true } });
                section.AddCheck(new Check(cs) { Name = "Views", CheckType = CheckTypes.ViewsNotOnSheets });
                section.AddCheck(new Check(cs) { Name = "Pinned", CheckType = CheckTypes.PinnedLinks });

                // Passing true adds a result for each linked model after the host model, so
                // FileResults[0] is the host and FileResults[1] is Annex.
                var run = new DocumentCheckRunner(doc).RunChecks(true, cs);

                Assert.Equal(new[] { doc.PathName, temp.File("Annex.rvt") }, run.FileResults.Select(x => x.RevitFile));
                string Names(string check) => string.Join("|", CheckNamed(run.FileResults[0], check).CheckResult.ListItems.Cast<ElementDataRevit>().Select(x => x.Name));
                Assert.Equal("Shared Levels and Grids|Workset1", Names("Worksets"));
                Assert.Equal("Highlighted walls overlap.", Names("Warnings"));
                Assert.Equal("Floor Plan - Level 1", Names("Views"));
                Assert.Equal("Annex.rvt", Names("Pinned"));
                // The linked model is checked with the same check set, and "Annex.rvt" fails the
                // "^TWR-" file-name pattern.
                Assert.Equal(CheckResults.Fail, CheckNamed(run.FileResults[1], "File name").CheckResult.Result);
            }
        }

        /// <summary>Each kind of filter matches the elements on the level, phase, family, workset or class it names.</summary>
        [Fact]
        public void FilterServiceMatchesByLevelPhaseFamilyWorksetAndClass()
        {
            var doc = new Document();
            Element desk, chair, wall;
            using (var t = new Transaction(doc, "Model"))
            {
                t.Start();
                doc.EnableWorksharing("Shared Levels and Grids", "Workset1");
                // Worksets[0] is the one whose name contains "Levels". The chair is put on it, and
                // the desk on worksets[1].
                var worksets = new FilteredWorksetCollector(doc).ToList();
                var l1 = doc.AddElement(new Level { Name = "L1", Elevation = 0 });
                var l2 = doc.AddElement(new Level { Name = "L2", Elevation = 10 });
                var existing = doc.AddElement(new Phase { Name = "Existing" });
                var newPhase = doc.AddElement(new Phase { Name = "New Construction" });
                var family = doc.AddElement(new Family { Name = "Desk", Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Furniture) });
                var symbol = doc.AddElement(new FamilySymbol(family) { Name = "Desk 1" });
                // The desk is created in Existing and demolished in New Construction, which sets
                // it apart in the demolished-phase and phase-status filters.
                desk = doc.AddElement(new FamilyInstance(symbol) { LevelId = l1.Id, CreatedPhaseId = existing.Id, DemolishedPhaseId = newPhase.Id, WorksetId = worksets[1].Id });
                chair = doc.AddElement(new FamilyInstance(doc.AddElement(new FamilySymbol(doc.AddElement(new Family { Name = "Chair" })))) { LevelId = l2.Id, CreatedPhaseId = newPhase.Id, WorksetId = worksets[0].Id });
                wall = doc.AddElement(new Wall { LevelId = l2.Id, CreatedPhaseId = existing.Id });
                t.Commit();
            }

            var service = new RevitFilterService(doc);
            Filter F(Categories category, string property, Conditions condition, string value) =>
                new Filter(null, "") { Category = category, Property = property, Condition = condition, Value = value };
            // Element types such as the family symbols are left out, so only placed elements are
            // returned by each filter.
            int[] Ids(ElementFilter filter) => new FilteredElementCollector(doc).WhereElementIsNotElementType().WherePasses(filter).Select(x => x.Id.IntegerValue).ToArray();

            // L2 has elevation 10 and L1 has 0, so "Elevation greater than 5" matches the chair
            // and the wall, which are both on L2.
            Assert.Equal(new[] { chair.Id.IntegerValue, wall.Id.IntegerValue }, Ids(service.GetLevelFilter(F(Categories.Level, "Elevation", Conditions.GreaterThan, "5"))));
            Assert.Equal(new[] { desk.Id.IntegerValue, wall.Id.IntegerValue }, Ids(service.GetPhaseFilter(F(Categories.PhaseCreated, "Name", Conditions.Equals, "Existing"))));
            Assert.Equal(new[] { desk.Id.IntegerValue }, Ids(service.GetPhaseFilter(F(Categories.PhaseDemolished, "Name", Conditions.Begins, "New"))));
            // In New Construction, the wall (created in Existing, never demolished) has status
            // Existing. The desk is demolished there and the chair is new, so only the wall
            // matches.
            Assert.Equal(new[] { wall.Id.IntegerValue }, Ids(service.GetPhaseStatusFilter(F(Categories.PhaseStatus, "New Construction", Conditions.Equals, "Existing"))));
            Assert.Equal(new[] { desk.Id.IntegerValue }, Ids(service.GetFamilyFilter(F(Categories.Family, "Name", Conditions.Equals, "Desk"))));
            Assert.Equal(new[] { chair.Id.IntegerValue }, Ids(service.GetWorksetFilter(F(Categories.Workset, "Name", Conditions.Contains, "Levels"))));
            // The desk and the chair are FamilyInstances, so only the wall matches the Wall class
            // name.
            Assert.Equal(new[] { wall.Id.IntegerValue }, Ids(service.GetApiTypeFilter(F(Categories.TypeOf, "Full Class Name", Conditions.Equals, "Autodesk.Revit.DB.Wall"))));
            var unknown = F(Categories.Category, "Nothing", Conditions.Equals, "True");
            // The owning check is set because an unknown category is reported through that check's
            // result, not thrown.
            unknown.Check = new Check();
            // A category name that is not known gives no filter. Its name is written into the
            // check's error message.
            Assert.Null(service.GetCategoryFilter(unknown));
            Assert.Contains("Nothing", unknown.Check.CheckResult.ErrorMessage);
        }

        [Fact]
        public void BatchRunReportsEachFileAndListsOneThatCantBeOpened()
        {
            using (var temp = new TempFolder())
            {
                // The current model is opened in this application. The other model uses a separate
                // one, so app holds only the current model.
                var app = new Application();
                var current = NewModel(app, temp.File("TWR-01.rvt"), out _);
                var other = NewModel(new Application(), "", out _);
                other.SaveAs(temp.File("Annex.rvt"));
                // The input list holds the open model, a saved file and a path that does not
                // exist.
                var files = new[] { current.PathName, temp.File("Annex.rvt"), temp.File("Missing.rvt") }
                    .Select(x => new FileCheckSetting(x)).ToList();

                // Files that cannot be opened are passed back through errors instead of being
                // added to the results.
                var run = new BatchCheckRunner(app).RunChecks(files, NewCheckSet(), out var errors);

                // Results keep the input order, and the missing file has no entry.
                Assert.Equal(new[] { current.PathName, temp.File("Annex.rvt") }, run.FileResults.Select(x => x.RevitFile));
                Assert.Equal(CheckResults.Fail, CheckNamed(run.FileResults[1], "File name").CheckResult.Result);
                // Exactly one error is expected, and its message names the missing file.
                Assert.Contains(temp.File("Missing.rvt"), Assert.Single(errors).Message);
                // The model the run opened is closed again; the one open before stays open.
                Assert.Equal(new[] { current }, app.Documents.Cast<Document>());
            }
        }

        [Fact]
        public void CheckSetLocationRunStateAndReportRunStoredInTheModelReadBackFromItsFile()
        {
            using (var temp = new TempFolder())
            {
                var app = new Application();
                var doc = NewModel(app, "", out _);
                var checkSet = NewCheckSet();
                var run = new DocumentCheckRunner(doc).RunChecks(false, checkSet);
                var runState = Utility.GetRunStateFromCheckSet(checkSet);
                // The first item is unchecked so that the round trip must carry a value that
                // differs from the one the check set gives.
                runState.StructureItems[0].IsChecked = false;
                var service = new CheckSetService(new PreBuiltOptionsService());

                new CheckSetLocationRepository(doc).SaveCheckSetLocation("/checks/walls.xml");
                new RunStateRepository(doc).SaveRunState(runState);
                new ReportRunRepository(doc, service).SaveRun(run);
                // Saving and reopening through the same application makes the asserts read what
                // was stored in the file.
                doc.SaveAs(temp.File("Stored.rvt"));
                var read = app.OpenDocumentFile(temp.File("Stored.rvt"));

                Assert.Equal("/checks/walls.xml", new CheckSetLocationRepository(read).GetCurrentCheckSetLocation());
                var state = new RunStateRepository(read).GetRunState();
                // IDs and checked flags are compared as pairs, in order.
                Assert.Equal(runState.StructureItems.Select(x => (x.ID, x.IsChecked)), state.StructureItems.Select(x => (x.ID, x.IsChecked)));
                var stored = new ReportRunRepository(read, service).GetStoredRuns().Single().FileResults.Single();
                // The stored run keeps the list items: the two unrated walls.
                Assert.Equal(2, stored.GetAllChecks().Single(x => x.Name == "Unrated walls").CheckResult.ListItems.Count);
            }
        }

        [Fact]
        public void AutomatedRunRunsTheModelsCheckSetStoresTheRunExportsAndLogsAnUnreadableRunFile()
        {
            using (var temp = new TempFolder())
            {
                NewModel(new Application(), "", out _).SaveAs(temp.File("TWR-01.rvt"));
                var service = new CheckSetService(new PreBuiltOptionsService());
                service.SaveCheckSet(NewCheckSet(), temp.File("walls.xml"));
                Directory.CreateDirectory(temp.File("runs"));
                // This run file names the model, the check set and an Excel export. It also asks
                // for the run file to be deleted afterwards.
                File.WriteAllText(temp.File("runs/a.xml"),
                    $"<AutomatedRun Cleanup=\"DeleteRunFile\"><Model Path=\"{temp.File("TWR-01.rvt")}\">" +
                    $"<CheckSet Path=\"{temp.File("walls.xml")}\" ExportExcel=\"true\" ExcelExportPath=\"{temp.File("Tower.xlsx")}\" /></Model></AutomatedRun>");
                // This run file is cut off and is not valid XML, so it should be logged, not run.
                File.WriteAllText(temp.File("runs/b.xml"), "<AutomatedRun><Model>");
                // The log is written to the folder root as AutomatedRun.log.
                var log = new AutomatedRunLogger(temp.Path);
                var app = new Application();

                new AutomationHandler(app, new AutomatedRunRepository(log, temp.File("runs")), new ResultExporterExcel(), new ResultExporterHtml(), log, service).RunAutomation();

                // The model is reopened from disk, so the stored run must have been saved into the
                // file.
                var model = app.OpenDocumentFile(temp.File("TWR-01.rvt"));
                var stored = new ReportRunRepository(model, service).GetStoredRuns().Single().FileResults.Single();
                Assert.Equal(CheckResults.Fail, stored.GetAllChecks().Single(x => x.Name == "Unrated walls").CheckResult.Result);
                // The export name begins with "Tower " and has more text after it, so the test
                // matches it with a wildcard.
                Assert.Single(Directory.GetFiles(temp.Path, "Tower *.xlsx"));
                // Only the unreadable run file is left. The file that ran was deleted, as its
                // Cleanup setting asks.
                Assert.Equal(new[] { temp.File("runs/b.xml") }, Directory.GetFiles(temp.File("runs")));
                Assert.Contains("b.xml could not be read", File.ReadAllText(temp.File("AutomatedRun.log")));
            }
        }
    }
}
