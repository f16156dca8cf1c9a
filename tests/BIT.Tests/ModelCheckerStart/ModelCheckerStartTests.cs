/*
 * Drives the Revit-side commands end to end, against Revit Application and Document objects
 * created in the test: setup through CmdConfigure's view model, a run through CmdRunCheck, the
 * report list through CmdViewReport, and the automated run at startup through MCApp. SaveCheckSet
 * writes a set whose walls and doors checks each fail on any element of their category. NewModel
 * saves a model with one wall. Setup opens that set, turns the doors check off and finishes, so
 * later steps expect the walls check to fail and the doors check not to run. The cloud test and
 * the startup test also use a PublicSite and a swapped automation folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;
using JALRANIX.BIT.ModelChecker.Revit;
using JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation;
using JALRANIX.BIT.ModelChecker.Revit.ExCommands;
using Xunit;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using Categories = JALRANIX.BIT.ModelChecker.API.Enums.Categories;
using Filter = JALRANIX.BIT.ModelChecker.API.DataModel.Filter;

namespace BIT.Tests.ModelCheckerStart
{
    /// <summary>
    /// Shares the xUnit collection of that name, so these tests do not run in parallel with others
    /// in it.
    /// </summary>
    [Collection("ServiceContainer")]
    public class ModelCheckerStartTests
    {
        /// <summary>
        /// One static service, shared by every test, saves and reads the check set files.
        /// </summary>
        private static readonly CheckSetService Service = new CheckSetService(new PreBuiltOptionsService());

        /// <summary>A check set file whose two checks fail on the model's walls and doors.</summary>
        private static string SaveCheckSet(TempFolder temp)
        {
            var cs = new CheckSet { Title = "Walls", Author = "QA" };
            var heading = new Heading("Architecture", cs, "", "");
            var section = new Section(heading) { Name = "A1" };
            heading.AddSection(section);
            cs.Headings.Add(heading);
            foreach (var category in new[] { "OST_Walls", "OST_Doors" })
            {
                // Each check is named after its category string, which is how Find and Result look
                // it up later.
                var check = new Check(cs) { Name = category, CheckType = CheckTypes.Custom, ResultCondition = ResultConditions.FailMatchingElements, IsChecked = true };
                // A Category filter equal to "True" selects the elements of that category; with
                // FailMatchingElements, any such element makes the check fail.
                check.Filters.Add(new Filter(check, "") { Category = Categories.Category, Property = category, Condition = Conditions.Equals, Value = "True" });
                section.AddCheck(check);
            }

            Service.SaveCheckSet(cs, temp.File("walls.xml"));
            return temp.File("walls.xml");
        }

        /// <summary>A model file with one wall, open in the application.</summary>
        private static Document NewModel(Application app, TempFolder temp, out int wallId)
        {
            var doc = new Document(false, app);
            // The wall's integer id is kept to compare against the report's list items and the UI
            // selection.
            wallId = doc.AddElement(new Wall { Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls), Name = "Basic Wall" }).Id.IntegerValue;
            // The model is saved as TWR-01.rvt; the startup test names this path in its run file.
            doc.SaveAs(temp.File("TWR-01.rvt"));
            return doc;
        }

        /// <summary>
        /// Single throws unless exactly one check in the set has the given name.
        /// </summary>
        private static Check Find(CheckSet cs, string name) => cs.Headings.SelectMany(h => h.Sections).SelectMany(s => s.Checks).Single(c => c.Name == name);

        private static CheckResult Result(FileReport report, string name) => report.GetAllChecks().Single(c => c.Name == name).CheckResult;

        /// <summary>Setup as its window ends: the check set opened, the doors check turned off, Finish.</summary>
        private static void Setup(Document doc, string checkSetPath)
        {
            // A model with no stored setup gives a view model with no check set, which the
            // assertion confirms before one is chosen.
            var vm = CmdConfigure.CreateViewModel(doc);
            Assert.Null(vm.CheckSet);
            vm.CheckSet = Service.GetCheckSet(checkSetPath);
            Find(vm.CheckSet, "OST_Doors").IsChecked = false;
            // Finish stores the chosen set and the checked states in the model.
            vm.CmdFinish.Execute(null);
        }

        private static async Task WaitFor(Func<bool> done)
        {
            // Polls every 25 ms, at most 400 times (about ten seconds), then asserts; if the
            // condition never holds, the test fails on that assertion.
            for (var i = 0; i < 400 && !done(); i++) await Task.Delay(25);
            Assert.True(done());
        }

        [Fact]
        public void SetupStoresTheChosenCheckSetAndChecksInTheModelAndReadsThemBack()
        {
            using (var temp = new TempFolder())
            {
                var doc = NewModel(new Application(), temp, out _);
                // Metric display units are set before Setup, which is expected to leave
                // SharedData.UseMetric true.
                doc.DisplayUnitSystem = DisplayUnit.METRIC;

                Setup(doc, SaveCheckSet(temp));
                Assert.True(SharedData.UseMetric);
                // The model is saved and then opened through a fresh Application, so the setup is
                // read back from the file, not from the open document.
                doc.Save();
                var read = CmdConfigure.CreateViewModel(new Application().OpenDocumentFile(doc.PathName)).CheckSet;

                Assert.Equal(temp.File("walls.xml"), read.FilePath);
                Assert.True(Find(read, "OST_Walls").IsChecked);
                Assert.False(Find(read, "OST_Doors").IsChecked);
                // Read straight from the model, the set should not be marked as changed.
                Assert.False(read.AreAnyDirty());
            }
        }

        [Fact]
        public void RunStoresTheRunInTheModelAndViewListsItAsTheLastLocalReportAndShowsItsElements()
        {
            using (var temp = new TempFolder())
            {
                var doc = NewModel(new Application(), temp, out var wallId);
                Setup(doc, SaveCheckSet(temp));

                var options = CmdRunCheck.CreateViewModel(doc, Service);
                // RunChecks reports problems through errors; none are expected for this model.
                CmdRunCheck.RunChecks(doc, options, Service, null, out var errors);
                var uiDoc = new UIDocument(doc);
                // The view model gets a token repository whose file does not exist yet, so there
                // is no stored sign-in.
                var list = CmdViewReport.CreateViewModel(uiDoc,
                    new AvtAuthService(new ForgeConfiguration(), new TokenRepository(new EntropyRepository(), temp.File("details.dat"))), new AvtReportService());

                Assert.Equal(new[] { doc.PathName }, options.FileList.Select(x => x.FilePath));
                Assert.Empty(errors);
                // Unlike the cloud test, this model has no CloudModelUrn, and the list is expected
                // to leave the cloud side off.
                Assert.False(list.AllowAvt);
                var report = list.LocalReportRun.FileResults.Single();
                Assert.Equal(CheckResults.Fail, Result(report, "OST_Walls").Result);
                Assert.Equal(new[] { wallId }, Result(report, "OST_Walls").ListItems.Cast<ElementDataRevit>().Select(x => x.ID));
                // The doors check was turned off in Setup, so it is expected to have no run
                // result.
                Assert.False(Result(report, "OST_Doors").CheckWasRun);

                // ShowElement is expected to leave exactly the given element selected in the UI
                // document.
                CmdViewReport.ShowElement(uiDoc, wallId);
                Assert.Equal(new[] { wallId }, uiDoc.Selection.GetElementIds().Select(x => x.IntegerValue));
            }
        }

        [Fact]
        public async Task ViewListsTheCloudReportsOnlyAfterSignInAndOpensAndImportsOne()
        {
            using (var site = new PublicSite())
            {
                var settings = site.Settings.GetSettings();
                settings.ModelChecker.ReportServiceUrl = site.Server.BaseUrl;
                site.Settings.SaveSettings(settings);
                // The server folders hold the summaries for model urn-1, report R1, and the auth
                // token file.
                foreach (var dir in new[] { "models/urn-1", "reports", "auth" }) Directory.CreateDirectory(site.Temp.File(dir));
                File.WriteAllText(site.Temp.File("models/urn-1/reports.json"), "[{\"summary\":{\"reportId\":\"R1\",\"totalChecks\":1,\"failChecks\":1}}]");
                File.WriteAllText(site.Temp.File("reports/R1.json"),
                    "{\"checkSet\":{\"name\":\"Walls\",\"url\":\"\",\"lastUpdate\":\"2026-02-01T00:00:00\"},\"runDate\":\"2026-03-01T09:30:00\",\"dateDisplay\":\"1 March 2026\",\"fileResults\":[{\"revitFile\":\"Tower.rvt\",\"headings\":[" +
                    "{\"id\":\"5f1c3b1e-0000-4000-8000-000000000001\",\"headerValue\":\"Architecture\",\"sections\":[{\"id\":\"5f1c3b1e-0000-4000-8000-000000000002\",\"name\":\"A1\",\"checks\":[" +
                    "{\"id\":\"5f1c3b1e-0000-4000-8000-000000000003\",\"checkType\":\"Custom\",\"name\":\"Unrated walls\",\"resultCondition\":\"FailMatchingElements\"," +
                    "\"checkResult\":{\"checkWasRun\":true,\"listItems\":[{\"id\":101,\"name\":\"Basic Wall\"}]}}]}]}]}]}");
                File.WriteAllText(site.Temp.File("auth/token.json"),
                    "{\"RefreshToken\":\"abc\",\"RefreshTokenExpiry\":\"" + DateTime.UtcNow.AddDays(1).ToString("o") + "\",\"UserId\":\"u1\"}");
                // The model's CloudModelUrn matches the models/urn-1 folder, so the list asks the
                // server for that model's reports.
                var doc = new Document(false, new Application()) { CloudModelUrn = "urn-1" };
                var auth = new AvtAuthService(new ForgeConfiguration(), new TokenRepository(new EntropyRepository(), site.Temp.File("details.dat")));

                var vm = CmdViewReport.CreateViewModel(new UIDocument(doc), auth, new AvtReportService());
                ReportRun shown = null;
                // ShowReport hands over the run to display; the handler keeps it for the
                // assertions.
                vm.ShowReport += run => shown = run;

                // Before sign-in, the login prompt shows, no cloud summaries are listed, and there
                // is no local run, because this model was never checked.
                Assert.True(vm.ShowAvtLogin);
                Assert.Empty(vm.AvtSummaries);
                Assert.Null(vm.LocalReportRun);

                // The commands start asynchronous work, so each outcome is awaited through
                // WaitFor.
                vm.CmdLogin.Execute(null);
                await WaitFor(() => vm.AvtSummaries.Count == 1);
                vm.CmdOpenAvt.Execute(vm.AvtSummaries[0]);
                await WaitFor(() => shown != null);
                Assert.Equal("Tower.rvt", shown.ActiveResult.RevitFile);

                // Import stores the cloud report in the model; LocalReportRun is set once that is
                // done, and the stored run is then read back from the document.
                vm.CmdImportAvt.Execute(vm.AvtSummaries[0]);
                await WaitFor(() => vm.LocalReportRun != null);
                var stored = new ReportRunRepository(doc, Service).GetStoredRuns().Single().FileResults.Single();
                Assert.Equal(101, stored.GetAllChecks().Single().CheckResult.ListItems.Cast<ElementDataRevit>().Single().ID);
            }
        }

        [Fact]
        public void FirstIdleAfterStartupRunsTheWaitingRunFileOnceASecondIdleDoesNot()
        {
            // DefaultFolder is static, so the old value is kept here and restored in finally for
            // the other tests.
            var folder = AutomatedRunRepository.DefaultFolder;
            using (var temp = new TempFolder())
            {
                try
                {
                    AutomatedRunRepository.DefaultFolder = temp.Path;
                    // The model is saved and closed, so the automated run has to open it from
                    // disk.
                    NewModel(new Application(), temp, out _).Close(false);
                    // The run file names the model and the check set to run on it.
                    File.WriteAllText(temp.File("run.xml"),
                        $"<AutomatedRun><Model Path=\"{temp.File("TWR-01.rvt")}\"><CheckSet Path=\"{SaveCheckSet(temp)}\" /></Model></AutomatedRun>");
                    var app = new Application();

                    // Startup, then two Idling events: the waiting run file is expected to run on
                    // the first and not again on the second.
                    MCApp.OnStartup(new UIControlledApplication());
                    MCApp.Idling(new UIApplication(app), new IdlingEventArgs());
                    MCApp.Idling(new UIApplication(app), new IdlingEventArgs());

                    // The log must hold the completion line exactly once; a second run on the
                    // later Idling event would add another.
                    Assert.Single(Regex.Matches(File.ReadAllText(temp.File("AutomatedRun.log")), "Completed automation file"));
                    // The model is opened again to read the run that the automation stored in it.
                    var model = new Application().OpenDocumentFile(temp.File("TWR-01.rvt"));
                    var run = new ReportRunRepository(model, Service).GetStoredRuns().Single().FileResults.Single();
                    Assert.Equal(CheckResults.Fail, Result(run, "OST_Walls").Result);
                }
                finally
                {
                    AutomatedRunRepository.DefaultFolder = folder;
                }
            }
        }
    }
}
