/*
 * Exercises the check-set and report layer without a model. A small check set is built in code,
 * saved and read back through CheckSetService, and cloned. It is then marked as run, and the
 * resulting ReportRun goes through the HTML and Excel exporters and the ReportRunService storage
 * round trip. NewCheckSet builds the tree most tests share and hands back its two checks through
 * out parameters, so a caller can fill in their results; NewRun lays one run over that tree. One
 * test feeds ReadStorage the older report XML layout, and the last checks unit conversion and
 * imperial formatting.
 */
using System;
using System.IO;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;
using OfficeOpenXml;
using Xunit;
using static JALRANIX.BIT.ModelChecker.API.Enums;

namespace BIT.Tests.ModelChecker
{
    /// <summary>
    /// Puts the class in the xUnit collection of that name, so its tests do not run in parallel
    /// with other classes in the same collection.
    /// </summary>
    [Collection("ServiceContainer")]
    public class CheckSetAndReportTests
    {
        /// <summary>
        /// A check set with one heading and section: a custom check that fails on walls without a
        /// fire rating, and the prebuilt file name check.
        /// </summary>
        private static CheckSet NewCheckSet(out Check custom, out Check fileName)
        {
            var cs = new CheckSet { Title = "Walls", Author = "QA", Description = "Fire ratings", LastUpdate = new DateTime(2026, 2, 1) };
            // The first argument is the value the tests later find the heading by, through
            // HeaderValue.
            var heading = new Heading("Architecture", cs, "Walls and doors", "");
            var section = new Section(heading) { Name = "A1", Title = "Walls" };
            // The section is given its heading through the constructor and joins the heading's
            // Sections list through AddSection; the readback and clone tests reach it through
            // heading.Sections.
            heading.AddSection(section);
            cs.Headings.Add(heading);

            // FailMatchingElements makes the check fail on whatever elements its filters match:
            // here, walls (first filter) whose Fire Rating has no value (second filter).
            custom = new Check(cs) { Name = "Unrated walls", CheckType = CheckTypes.Custom, ResultCondition = ResultConditions.FailMatchingElements, FailureMessage = "Rate the walls" };
            // The custom check is written with CheckTypes.Custom, and its second filter uses
            // Categories.ParameterInformation and Conditions.HasNoValue; the readback test expects
            // these to come back as CustomCheck, Parameter and IsEmpty.
            custom.Filters.Add(new Filter(custom, "") { Category = Categories.Category, Property = "OST_Walls", Condition = Conditions.Equals, Value = "True" });
            custom.Filters.Add(new Filter(custom, "") { Category = Categories.ParameterInformation, Property = "Fire Rating", Condition = Conditions.HasNoValue, Value = "True" });
            section.AddCheck(custom);

            // A prebuilt check carries its settings in PrebuiltOptions; the pattern "^TWR-" must
            // survive the save, and Prebuilt_FileName is expected to read back as
            // CheckTypes.FileName.
            fileName = new Check(cs) { Name = "File name", CheckType = CheckTypes.Prebuilt_FileName, PrebuiltOptions = new OptionsFileName { FileNamePattern = "^TWR-" } };
            section.AddCheck(fileName);
            return cs;
        }

        [Fact]
        public void CheckSetWrittenBySaveReadsBackWithItsTreeFiltersAndOptions()
        {
            // temp.File builds a path inside the scratch folder, which the using block scopes to
            // this test.
            using (var temp = new TempFolder())
            {
                var service = new CheckSetService(new PreBuiltOptionsService());
                // The checks handed back through the out parameters are discarded, because only
                // the saved file matters here.
                service.SaveCheckSet(NewCheckSet(out _, out _), temp.File("walls.xml"));

                var read = service.GetCheckSet(temp.File("walls.xml"));

                var heading = read.Headings.Single(x => x.HeaderValue == "Architecture");
                var section = heading.Sections.Single();
                // A section's HeaderValue joins its Name and Title with " - ": "A1" and "Walls"
                // give "A1 - Walls".
                Assert.Equal("A1 - Walls", section.HeaderValue);
                // Reading rebuilds the parent links as well as the children, so the section points
                // back at the very heading object that lists it.
                Assert.Same(heading, section.Heading);
                var custom = section.Checks[0];
                Assert.Equal(CheckTypes.CustomCheck, custom.CheckType);
                // The filters come back in their saved order, with ParameterInformation read as
                // Parameter; the enums are compared as their integer values.
                Assert.Equal(new[] { (int)Categories.Category, (int)Categories.Parameter }, custom.Filters.Select(x => (int)x.Category));
                Assert.Equal(Conditions.IsEmpty, custom.Filters[1].Condition);
                // The upgraded filter is expected to have ShowOperator set, and its Check to be
                // the owning check object.
                Assert.True(custom.Filters[1].ShowOperator);
                Assert.Same(custom, custom.Filters[1].Check);
                // IsType both asserts and casts, so the pattern can be read from the typed
                // options.
                var options = Assert.IsType<OptionsFileName>(section.Checks[1].PrebuiltOptions);
                Assert.Equal("^TWR-", options.FileNamePattern);
                Assert.Equal(CheckTypes.FileName, section.Checks[1].CheckType);
            }
        }

        [Fact]
        public void HeadingSwitchesItsBranchAndCloneKeepsTheTree()
        {
            var cs = NewCheckSet(out var custom, out _);
            var heading = cs.Headings.Single(x => x.HeaderValue == "Architecture");

            // SetBranchCheckState pushes the state down the tree: after false on the heading, the
            // custom check has both IsChecked and RunCheck cleared.
            heading.SetBranchCheckState(false);
            Assert.False(custom.IsChecked);
            Assert.False(custom.RunCheck);
            // Setting IsChecked on the heading directly is expected not to flow down; its section
            // stays unchecked.
            heading.IsChecked = true;
            Assert.False(custom.ParentSection.IsChecked);

            // The clone is deep: checks keep their Id but are new objects, each with its own copy
            // of the filters.
            var copy = new CheckSetService(new PreBuiltOptionsService()).CloneCheckSet(cs);
            var copied = copy.Headings.Single(x => x.HeaderValue == "Architecture").Sections.Single();
            Assert.Equal(custom.Id, copied.Checks[0].Id);
            Assert.NotSame(custom, copied.Checks[0]);
            Assert.Equal(2, copied.Checks[0].Filters.Count);
        }

        /// <summary>
        /// A run on one model: the custom check failed on two walls, the file name check passed.
        /// </summary>
        private static ReportRun NewRun()
        {
            var cs = NewCheckSet(out var custom, out var fileName);
            // CheckWasRun is set on both checks so the exporters count them. The custom check's
            // two listed walls make it fail, and the file name check, with an empty list, passes:
            // one pass of two, the 50% the exporters are expected to show.
            custom.CheckResult.CheckWasRun = true;
            custom.CheckResult.ListItems.Add(new ElementDataRevit { ID = 101, Name = "Basic Wall 200", CategoryName = "Walls" });
            custom.CheckResult.ListItems.Add(new ElementDataRevit { ID = 102, Name = "Basic Wall 300", CategoryName = "Walls" });
            fileName.CheckResult.CheckWasRun = true;

            var run = new ReportRun(cs, new DateTime(2026, 3, 1, 9, 30, 0));
            // The report for one model file; the HTML exporter is expected to name its output
            // after this file, as Tower.html.
            run.FileResults.Add(new FileReport(cs, @"C:\Models\Tower.rvt"));
            // ActiveResult points at the only file report.
            run.ActiveResult = run.FileResults[0];
            return run;
        }

        [Fact]
        public void ReportExportsToHtmlWithItsPlaceholdersFilledAndFailuresListed()
        {
            using (var temp = new TempFolder())
            {
                // For HTML, ExportLocation is a folder; the file name comes from the model.
                new ResultExporterHtml().ExportReport(NewRun(), new ExportOptions { ExportLocation = temp.Path });

                var html = File.ReadAllText(temp.File("Tower.html"));
                // No "**" marker may remain, meaning every placeholder in the HTML template was
                // filled.
                Assert.DoesNotContain("**", html);
                Assert.Contains("Unrated walls", html);
                Assert.Contains("Rate the walls", html);
                Assert.Contains("Basic Wall 300", html);
                Assert.Contains("50%", html);
            }
        }

        [Fact]
        public void ReportExportsToExcelUnderTheTemplatesHeaders()
        {
            using (var temp = new TempFolder())
            {
                // For Excel, ExportLocation is the workbook file itself, not a folder.
                new ResultExporterExcel().ExportReport(NewRun(), new ExportOptions { ExportLocation = temp.File("report.xlsx") });

                using (var excel = new ExcelPackage(new FileInfo(temp.File("report.xlsx"))))
                {
                    // ExcelPackage cells are 1-based, and row 1 holds the template's headers, so
                    // the first data row is 2.
                    var files = excel.Workbook.Worksheets["Files"];
                    Assert.Equal(@"C:\Models\Tower.rvt", files.Cells[2, 2].Value);
                    // The pass rate is written as the text "50", not as a number.
                    Assert.Equal("50", files.Cells[2, 8].Value);
                    var checks = excel.Workbook.Worksheets["Checks"];
                    // Rows 2 and 3 of Checks follow the check order in the set: the failing custom
                    // check, then the passing file name check.
                    Assert.Equal("Unrated walls", checks.Cells[2, 3].Value);
                    Assert.Equal("Fail", checks.Cells[2, 5].Value);
                    Assert.Equal("Pass", checks.Cells[3, 5].Value);
                    var elements = excel.Workbook.Worksheets["Elements"];
                    // A run on a Revit model is expected to produce no Elements_ACAD sheet, only
                    // Elements.
                    Assert.Null(excel.Workbook.Worksheets["Elements_ACAD"]);
                    Assert.NotNull(elements.Cells[1, 1].Value);
                    // Element ids land in column 2 as text, one row per listed element, under the
                    // header row.
                    Assert.Equal(new object[] { "101", "102" }, new[] { elements.Cells[2, 2].Value, elements.Cells[3, 2].Value });
                }
            }
        }

        [Fact]
        public void StoredReportReadsBack()
        {
            var service = new ReportRunService(new CheckSetService(new PreBuiltOptionsService()));
            var run = NewRun();
            // A model whose report holds no headings reads back too.
            run.FileResults.Add(new FileReport(new CheckSet { LastUpdate = run.RunDate }, @"C:\Models\Empty.rvt"));

            // GetStorageValue turns the run into the string kept in storage, and ReadStorage
            // parses it back, so this is a full round trip.
            var read = service.ReadStorage(service.GetStorageValue(run));

            Assert.Equal(run.RunDate, read.RunDate);
            var file = read.FileResults[0];
            // One pass and one fail: the counts come from the two checks' stored results, not from
            // a new run.
            Assert.Equal(1, file.PassCount);
            Assert.Equal(1, file.FailCount);
            // The first check is the custom check, with its two wall elements intact.
            Assert.Equal(2, file.GetAllChecks().First().CheckResult.ListItems.Count);
            Assert.Empty(read.FileResults[1].Headings);
        }

        [Fact]
        public void StoredReportOfTheOlderLayoutUpgrades()
        {
            // The older layout has a Report root holding Section elements, each with Failures and
            // ReportingResults children instead of headings and checks.
            const string older =
                "<Report RevitFile=\"C:\\Models\\Old.rvt\" RunDate=\"2019-05-02\" ConfigFile=\"\">" +
                "<Section SectionName=\"F1\" Title=\"Rooms\" Description=\"\" SectionResult=\"Fail\">" +
                "<Failures Name=\"Rooms\" Description=\"\" AllowShow=\"True\"><Failure Description=\"Room without number\" />" +
                "<ElementData ID=\"7\" Family=\"\" Category=\"Rooms\" Type=\"\" Name=\"Office\" /></Failures>" +
                "<ReportingResults Name=\"Room count\" Description=\"All rooms\" Override=\"\">" +
                "<Result Type=\"Primary\" ShowValues=\"False\" ShowCount=\"True\">" +
                "<Item ElementName=\"Rooms\" ElementID=\"-1\" Count=\"12\" AllowShow=\"False\" Value=\"\" /></Result></ReportingResults>" +
                "</Section></Report>";

            var read = new ReportRunService(new CheckSetService(new PreBuiltOptionsService())).ReadStorage(older);

            var file = read.FileResults.Single();
            // The whole older report is expected to become one heading with this HeaderValue.
            Assert.Equal("Attachment F Sections", file.Headings.Single().HeaderValue);
            var checks = file.GetAllChecks().ToList();
            // Both results become checks: the reporting result keeps its Name and comes first, and
            // the failure group takes the resource's default upgraded-check name.
            Assert.Equal(new[] { "Room count", MCResourcesUpgradedName() }, checks.Select(x => x.Name));
            // Every upgraded check carries the Report result, whether it came from a failure or a
            // reporting result; ReportCount therefore counts 2.
            Assert.All(checks, x => Assert.Equal(CheckResults.Report, x.CheckResult.Result));
            // The Failure element's Description becomes the check's FailureMessage.
            Assert.Equal("Room without number", checks[1].FailureMessage);
            Assert.Equal(2, file.ReportCount);
        }

        [Fact]
        public void LengthsAndAnglesConvertByTheirUnitsAndANegativeLengthKeepsItsSign()
        {
            // 30.48 decimeters is 3.048 meters, or 10 feet, so 10 database units here means feet;
            // the comparison is to six decimal places.
            Assert.Equal(10, UnitConverter.ConvertToDbUnits(30.48, Units.Decimenters), 6);
            // 180 database units is π radians and 200 grads, so database angles are in degrees.
            Assert.Equal(Math.PI, UnitConverter.ConvertFromDbUnits(180, Units.Radians), 6);
            Assert.Equal(200, UnitConverter.ConvertFromDbUnits(180, Units.Grads), 6);
            // -0.5 feet formats as zero feet and six inches, with the minus sign kept in front
            // even though the foot part is zero.
            Assert.Equal("-0'-6\"", UnitConverter.GetFormattedValue(-0.5, UnitTypes.Imperial));
        }

        /// <summary>
        /// Reads the localized default so the upgrade test follows the resource text instead of a
        /// copy of it.
        /// </summary>
        private static string MCResourcesUpgradedName() => JALRANIX.BIT.ModelChecker.API.Localization.MCResources.DefaultText_UpgradedCheckName;
    }
}
