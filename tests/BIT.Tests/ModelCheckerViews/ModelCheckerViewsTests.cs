/*
 * Tests the model checker's view models by calling their commands and methods directly: the setup
 * window's ConfigureWindowVM, OpenVM's lists of company and public check sets, ConfiguratorVM and
 * its wizard, BatchVM's run options, and ReportListVM. SavedSet saves and reads back a small
 * two-heading set, so each test works on a set as it comes from disk. Wizard tests walk WizardVM
 * page by page through Answer and Choose, which assert the current page id, act on that page and
 * wait for the next one to become current. Auth and Reports implement the cloud sign-in and report
 * interfaces with fixed behaviour defined in the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.Avt;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Services;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;
using JALRANIX.BIT.ModelChecker.Configurator;
using JALRANIX.BIT.ModelChecker.Core;
using JALRANIX.BIT.ModelChecker.Core.UI;
using JALRANIX.BIT.ModelChecker.Core.Wizard;
using Xunit;
using static JALRANIX.BIT.ModelChecker.API.Enums;

namespace BIT.Tests.ModelCheckerViews
{
    /// <summary>
    /// Shares the xUnit collection of that name, so these tests do not run in parallel with others
    /// in it.
    /// </summary>
    [Collection("ServiceContainer")]
    public class ModelCheckerViewsTests
    {
        static ModelCheckerViewsTests()
        {
            // A WPF host registers the pack: scheme at start-up; the wizard names its icons by it.
            _ = System.IO.Packaging.PackUriHelper.UriSchemePack;
        }

        /// <summary>
        /// One static service, shared by every test, saves and reads the check set files.
        /// </summary>
        private static readonly CheckSetService Service = new CheckSetService(new PreBuiltOptionsService());

        /// <summary>A saved and read-back set: heading "Walls" with checks "Rated" and "Tagged", heading "Doors" with "Doors rated".</summary>
        private static CheckSet SavedSet(TempFolder temp)
        {
            var cs = new CheckSet { Title = "Project", Author = "QA" };
            // Each tuple gives a heading title and the names of its checks; the heading's one
            // section takes the same name.
            foreach (var (title, checks) in new[] { ("Walls", new[] { "Rated", "Tagged" }), ("Doors", new[] { "Doors rated" }) })
            {
                var heading = new Heading(title, cs, "", "");
                var section = new Section(heading) { Name = title };
                heading.AddSection(section);
                cs.Headings.Add(heading);
                foreach (var name in checks)
                    section.AddCheck(new Check(cs) { Name = name, CheckType = CheckTypes.Custom, IsChecked = true });
            }
            // The set is returned as read from set.xml, not the built object, and later saves
            // write back to that file.
            Service.SaveCheckSet(cs, temp.File("set.xml"));
            return Service.GetCheckSet(temp.File("set.xml"));
        }

        private static Check Find(CheckSet cs, string name) =>
            cs.Headings.SelectMany(h => h.Sections).SelectMany(s => s.Checks).Single(c => c.Name == name);

        [Fact]
        public void SetupTurnsChecksOffAndOnAndHandsTheChoiceOnWhenFinished()
        {
            using (var temp = new TempFolder())
            {
                var cs = SavedSet(temp);
                var vm = new ConfigureWindowVM(cs, Service, new ConfigurationService(), new SettingsModelChecker());
                SaveCheckSetArguments saved = null;
                // SaveCheckSet carries the finished choice out of the view model; the handler
                // keeps its arguments.
                vm.SaveCheckSet += args => saved = args;

                // As the tree's check box and its "Uncheck All" / "Check All" menu do.
                Find(cs, "Tagged").IsChecked = false;
                // Turning the Doors heading's branch off clears "Doors rated"; turning the Walls
                // section's branch on sets "Tagged" again after it was cleared just above.
                cs.Headings.Single(h => h.HeaderValue == "Doors").SetBranchCheckState(false);
                cs.Headings.Single(h => h.HeaderValue == "Walls").Sections[0].SetBranchCheckState(true);
                Assert.True(vm.CmdFinish.CanExecute(null));
                vm.CmdFinish.Execute(null);

                // The event carries the same set object that was edited, and does not ask to
                // cancel the window close.
                Assert.Same(cs, saved.CheckSet);
                Assert.False(saved.CancelWindowClose);
                // What the command stores in the model and lays over the set on the next run.
                var next = Service.GetCheckSet(temp.File("set.xml"));
                // The run state taken from the finished set is laid over a fresh read of the file,
                // as the next run does; only the checks that were on come out with RunCheck set.
                Utility.SetCheckSetFromRunState(next, Utility.GetRunStateFromCheckSet(saved.CheckSet));
                Assert.True(Find(next, "Rated").RunCheck);
                Assert.True(Find(next, "Tagged").RunCheck);
                Assert.False(Find(next, "Doors rated").RunCheck);
            }
        }

        [Fact]
        public void OpenListsTheCompanyAndPublicCheckSetsAndClosesOnTheChosenOne()
        {
            using (var site = new PublicSite())
            {
                Directory.CreateDirectory(site.Temp.File("company"));
                Service.SaveCheckSet(new CheckSet { Title = "Company set" }, site.Temp.File("company/company.xml"));
                // The public list is served from the site: one entry whose FilePath is a URL on
                // the local server.
                File.WriteAllText(site.Temp.File("configurations.json"), "[{\"Title\":\"Public set\",\"ApplicationCode\":\"MC\",\"FilePath\":\"" + site.Server.BaseUrl + "public.xml\"}]");
                var settings = new SettingsModelChecker { ShowPublicDbs = true };
                // ShowPublicDbs turns the public list on, and LocalDbFolders names the folder the
                // company sets are read from.
                settings.LocalDbFolders.Add(site.Temp.File("company"));

                var vm = new OpenVM(Service, new ConfigurationService(), "Model Checker", settings);
                bool? closed = null;
                vm.CloseDialog += result => closed = result;
                // The public list fills in the background; this waits up to 500 × 10 ms for it.
                for (var i = 0; i < 500 && vm.PublicChecksets.Count == 0; i++) Thread.Sleep(10);

                Assert.Equal("Company set", vm.LocalChecksets.Single().Title);
                vm.SelectedCompany = vm.LocalChecksets[0];
                vm.SelectedPublic = vm.PublicChecksets.Single(x => x.Title == "Public set");
                // SelectedDb follows the most recent choice, and choosing a public set clears the
                // company selection.
                Assert.Same(vm.SelectedPublic, vm.SelectedDb);
                Assert.Null(vm.SelectedCompany);
                vm.CmdOk.Execute(null);
                // OK closes the dialog with true.
                Assert.True(closed);
            }
        }

        [Fact]
        public void ConfiguratorAddsAHeadingAndACustomCheckAndSavesThem()
        {
            using (var temp = new TempFolder())
            {
                // The view model is given the saved set, so Save writes to set.xml, which is then
                // read again.
                var vm = new ConfiguratorVM(Service, new ConfigurationService(), new SettingsModelChecker());
                vm.ActiveCheckSet = SavedSet(temp);

                // As the structure tab's "Add Heading" does.
                vm.ActiveCheckSet.Headings.Add(new Heading("Rooms", vm.ActiveCheckSet, "", ""));
                // As the custom check tab does.
                vm.AdvancedCheck.Name = "Unnamed rooms";
                vm.AdvancedCheck.ResultCondition = ResultConditions.FailMatchingElements;
                vm.AdvancedCheck.Filters.Add(new Filter(vm.AdvancedCheck, "") { Category = Categories.Category, Property = "OST_Rooms", Condition = Conditions.SetEquals, Value = "True" });
                vm.AdvancedCheck.Filters.Add(new Filter(vm.AdvancedCheck, "") { Category = Categories.Parameter, Property = "Name", Condition = Conditions.IsEmpty, Value = "True" });
                // AddAdvanced returns true once the check under construction has been added to the
                // active set.
                Assert.True(vm.AddAdvanced());
                vm.Save();

                var read = Service.GetCheckSet(temp.File("set.xml"));
                Assert.Contains(read.Headings, h => h.HeaderValue == "Rooms");
                // A check added this way sits in the set's UnusedSection, not under any heading.
                var check = read.UnusedSection.Checks.Single();
                Assert.Equal("Unnamed rooms", check.Name);
                Assert.Equal(CheckTypes.CustomCheck, check.CheckType);
                Assert.Equal(new[] { "OST_Rooms", "Name" }, check.Filters.Select(f => f.Property));
                Assert.Equal(Conditions.IsEmpty, check.Filters[1].Condition);
            }
        }

        /// <summary>
        /// Fails at once if the wizard is on another page, so a wrong turn shows as the page id it
        /// stopped on. If the next page never comes, the wait ends after about three seconds and
        /// the next Answer's assertion fails.
        /// </summary>
        private static void Answer(WizardVM vm, string pageId, Action<OptionPageVM> answer)
        {
            Assert.Equal(pageId, vm.CurrentPage.PageId);
            var left = vm.CurrentPage;
            answer(left);
            // The next page slides in and becomes the current one when it is there.
            for (var i = 0; i < 300 && vm.CurrentPage == left; i++) Thread.Sleep(10);
        }

        /// <summary>
        /// Picks the first option the predicate accepts on a question page and chooses it.
        /// </summary>
        private static void Choose(WizardVM vm, string pageId, Func<Option, bool> which) =>
            Answer(vm, pageId, pg => ((PageQuestions)pg).Choose(((PageQuestions)pg).Options.First(which)));

        [Fact]
        public void WizardBuildsAParameterCheckWithTheFiltersTheRunnerHandles()
        {
            var vm = new WizardVM();
            Check built = null;
            // WizardComplete hands over the built check when Finish is called.
            vm.WizardComplete += (s, ck) => built = ck;

            // The START answer sets the result condition through the option's AnswerArgs; Exists
            // is expected to end up as ResultConditions.Individual.
            Choose(vm, "START", o => (ResultConditions)o.AnswerArgs == ResultConditions.Exists);
            Choose(vm, "S100", o => Equals(o.AnswerArgs, WizardEnums.S100PageOptions.ElementCheck));
            Choose(vm, "E001", o => Equals(o.AnswerArgs, WizardEnums.CategoryOptions.Architectural));
            Answer(vm, "ELEMENT", pg =>
            {
                ((PageListSelect)pg).ListItems.Single(x => (string)x.Id == "OST_Walls").IsChecked = true;
                pg.CompletePage();
            });
            Choose(vm, "E110", o => Equals(o.AnswerArgs, true));
            Choose(vm, "FILTER", o => Equals(o.AnswerArgs, false));
            // Options can also be matched by the page they lead to, here E210.
            Choose(vm, "MODEL", o => o.NextPageId == "E210");
            Answer(vm, "E210", pg =>
            {
                var param = (PageParameter)pg;
                param.ParameterName = "Fire Rating";
                // The condition is picked from the page's Items by its Id.
                param.SelectedItem = param.Items.First(x => (Conditions)x.Id == Conditions.Equals);
                param.ParameterValue = "60";
                pg.CompletePage();
            });
            Choose(vm, "REPEAT", o => o.NextPageId == "DONE");
            // The DONE page cannot continue; Finish is what ends the wizard.
            Assert.False(vm.CurrentPage.CanContinue);
            ((PageDone)vm.CurrentPage).Name = "Walls rated 60";
            vm.Finish();

            Assert.Equal("Walls rated 60", built.Name);
            Assert.Equal(CheckTypes.CustomCheck, built.CheckType);
            Assert.Equal(ResultConditions.Individual, built.ResultCondition);
            var walls = built.Filters[0];
            // The element page becomes a Category filter with SetEquals on "OST_Walls" and value
            // "True".
            Assert.Equal((Categories.Category, Conditions.SetEquals, "OST_Walls", "True"), (walls.Category, walls.Condition, walls.Property, walls.Value));
            var rating = built.Filters[1];
            // The parameter page becomes a Parameter filter carrying the chosen condition and
            // value, with Operator set to Not.
            Assert.Equal((Categories.Parameter, Conditions.Equals, "Fire Rating", "60", Operators.Not), (rating.Category, rating.Condition, rating.Property, rating.Value, rating.Operator));
            // Only these two filters are added; the other pages add none for this path.
            Assert.Equal(2, built.Filters.Count);
        }

        [Fact]
        public void WizardGoingBackTakesThePagesFiltersOut()
        {
            var vm = new WizardVM();
            Choose(vm, "START", o => (ResultConditions)o.AnswerArgs == ResultConditions.Count);
            Choose(vm, "S100", o => o.NextPageId == "M240");
            Choose(vm, "M240", o => Equals(o.AnswerArgs, WizardEnums.CoordinationOptions.InPlace));
            // For a count check, the DONE page comes named with the resource text for the chosen
            // option and hides the failure text.
            Assert.Equal(JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Wizard_Checks_InPlace_Name, ((PageDone)vm.CurrentPage).Name);
            Assert.False(((PageDone)vm.CurrentPage).ShowFailureText);

            // Going back from DONE returns to M240 and is expected to drop the filters that page
            // had added.
            Answer(vm, "DONE", _ => vm.GoBack());
            Choose(vm, "M240", o => Equals(o.AnswerArgs, WizardEnums.CoordinationOptions.ModelGroup));
            Check built = null;
            // The handler is attached only now because only the second Finish matters.
            vm.WizardComplete += (s, ck) => built = ck;
            vm.Finish();

            // Only the model group's filter: the in-place filter and its instance filter went with the step back.
            var filter = built.Filters.Single();
            Assert.Equal((Categories.TypeOf, "Autodesk.Revit.DB.Group"), (filter.Category, filter.Value));
            Assert.Equal(ResultConditions.CountOnly, built.ResultCondition);
        }

        [Fact]
        public void ConfiguratorStartsOnANewCheckSetThatNewAndTheWizardWorkOn()
        {
            // CreateViewModel takes no arguments here; New gives the configurator a fresh set, and
            // the wizard's finished check goes into that set's UnusedSection.
            var vm = JALRANIX.BIT.ModelChecker.Revit.ExCommands.CmdConfigurator.CreateViewModel();
            vm.New();
            Choose(vm.Wizard, "START", o => (ResultConditions)o.AnswerArgs == ResultConditions.Count);
            Choose(vm.Wizard, "S100", o => o.NextPageId == "M240");
            Choose(vm.Wizard, "M240", o => Equals(o.AnswerArgs, WizardEnums.CoordinationOptions.InPlace));
            vm.Wizard.Finish();

            Assert.Equal(JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Wizard_Checks_InPlace_Name, vm.ActiveCheckSet.UnusedSection.Checks.Single().Name);
        }

        [Fact]
        public void RunOptionsAddTheCurrentModelBackAndRunTheListedFiles()
        {
            // The current model and the list of its links.
            var vm = new BatchVM(@"C:\Models\Tower.rvt", new List<string> { @"C:\Models\Link.rvt" });
            bool? closed = null;
            vm.CloseDialog += result => closed = result;

            // As the row's X button does.
            vm.FileList.Remove(vm.FileList[0]);
            // Once the first row is removed, CmdAddCurrent is expected to be available, to append
            // the current model to the end of the list, and then to be unavailable; the final
            // order, Link then Tower, follows from that.
            Assert.True(vm.CmdAddCurrent.CanExecute(null));
            vm.CmdAddCurrent.Execute(null);
            Assert.False(vm.CmdAddCurrent.CanExecute(null));
            // CmdAllLinks turns CheckLinks on for every listed file.
            vm.CmdAllLinks.Execute(null);
            // Run closes the dialog with true.
            vm.CmdRun.Execute(null);

            Assert.True(closed);
            Assert.Equal(new[] { @"C:\Models\Link.rvt", @"C:\Models\Tower.rvt" }, vm.FileList.Select(x => x.FilePath));
            Assert.All(vm.FileList, x => Assert.True(x.CheckLinks));
        }

        /// <summary>
        /// Login always succeeds; AttemptStoredLogin sets LoggedIn to Stored and returns it, so
        /// Stored decides whether a stored sign-in works.
        /// </summary>
        private class Auth : IAvtAuthService
        {
            public bool Stored;
            public bool LoggedIn;
            public bool IsLoggedIn() => LoggedIn;
            public Task Login() { LoggedIn = true; return Task.CompletedTask; }
            public Task<bool> AttemptStoredLogin() => Task.FromResult(LoggedIn = Stored);
        }

        private class Reports : IAvtReportService
        {
            /// <summary>
            /// Summaries keyed by model id; an unknown id gives an empty list, and GetReportAsync
            /// returns null because the list test never opens a cloud report.
            /// </summary>
            public readonly Dictionary<string, ICollection<ItemReportSummaryDto>> ByModel = new Dictionary<string, ICollection<ItemReportSummaryDto>>();
            public Task<ICollection<ItemReportSummaryDto>> GetReportSummariesAsync(string modelId) =>
                Task.FromResult(ByModel.TryGetValue(modelId, out var list) ? list : new List<ItemReportSummaryDto>());
            public Task<ReportRun> GetReportAsync(string id) => Task.FromResult<ReportRun>(null);
        }

        [Fact]
        public void ReportListOffersTheLocalRunUntilSignInThenTheModelsCloudReports()
        {
            var reports = new Reports();
            reports.ByModel["urn:model"] = new List<ItemReportSummaryDto> { new ItemReportSummaryDto { Summary = new ReportSummaryDto { ReportId = "r1" } } };
            // A second model's summary is set up so the list must keep to the model id given to
            // the view model.
            reports.ByModel["urn:other"] = new List<ItemReportSummaryDto> { new ItemReportSummaryDto { Summary = new ReportSummaryDto { ReportId = "r2" } } };
            var local = new ReportRun(new CheckSet(), DateTime.Now);
            ReportRun shown = null;

            var vm = new ReportListVM(new Auth(), reports, "urn:model") { LocalReportRun = local };
            vm.ShowReport += run => shown = run;

            // Before sign-in, the login prompt shows, no summaries are listed and Refresh is
            // disabled, but the local run can still be opened.
            Assert.True(vm.ShowAvtLogin);
            Assert.Empty(vm.AvtSummaries);
            Assert.False(vm.CmdRefresh.CanExecute(null));
            vm.CmdOpenLocal.Execute(vm.LocalReportRun);
            Assert.Same(local, shown);

            // Auth.Login completes at once, so the summaries are in place as soon as the command
            // returns, with no wait.
            vm.CmdLogin.Execute(null);
            Assert.True(vm.AvtLoggedIn);
            Assert.False(vm.ShowAvtLogin);
            Assert.Equal(new[] { "r1" }, vm.AvtSummaries.Select(x => x.ApiSummary.Summary.ReportId));

            // A stored sign-in lists them at once.
            var signedIn = new ReportListVM(new Auth { Stored = true }, reports, "urn:model");
            Assert.Equal(new[] { "r1" }, signedIn.AvtSummaries.Select(x => x.ApiSummary.Summary.ReportId));
        }
    }
}
