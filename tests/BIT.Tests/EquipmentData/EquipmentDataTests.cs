/*
 * Drives the Equipment Data configuration wizard page by page, saves its result and reads it back,
 * and runs family setup on saved family files. A temporary folder holds a shared parameter file
 * with Equipment Class and, optionally, Manufacturer; an Excel workbook with one classification
 * system; and a configuration XML that refers to both by relative name. Repository builds the
 * configuration repository from the same services for writing and reading. Setup repeats the setup
 * steps on families for the classification value 21.10. The tests check both the values written
 * into each family type and what stays untouched when a parameter cannot be resolved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using BIT.Common.RevitAPI.Services.Implementation;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.Common.Core.ViewModel;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.Localization;
using JALRANIX.BIT.EquipmentData.API.Services.Implementation;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure;
using JALRANIX.BIT.EquipmentData.Revit.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core;
using JALRANIX.BIT.StandardizedData.Core.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using OfficeOpenXml;
using Xunit;

namespace BIT.Tests.EquipmentData
{
    [Collection("ServiceContainer")]
    public class EquipmentDataTests
    {
        /// <summary>
        /// Guids of the two shared parameters, used in the XML configuration and in the family
        /// checks.
        /// </summary>
        private const string ClassId = "3a1c8c2e-1111-4c3a-9d55-0a1b2c3d4e5f";
        private const string MakerId = "3a1c8c2e-2222-4c3a-9d55-0a1b2c3d4e5f";

        /// <summary>
        /// Passing false leaves out the Manufacturer line, so a configuration that names that
        /// parameter no longer matches the file.
        /// </summary>
        private static string SharedParameters(bool withMaker) =>
            "*META\tVERSION\tMINVERSION\nMETA\t2\t1\n*GROUP\tID\tNAME\nGROUP\t1\tEquipment\n" +
            "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\n" +
            $"PARAM\t{ClassId}\tEquipment Class\tTEXT\t\t1\t1\t\t1\n" +
            (withMaker ? $"PARAM\t{MakerId}\tManufacturer\tTEXT\t\t1\t1\t\t1\n" : "");

        /// <summary>
        /// The shared parameter file and a classification workbook of one Element sheet: 21 Pumps
        /// with two pumps below it.
        /// </summary>
        private static void WriteData(TempFolder temp)
        {
            File.WriteAllText(temp.File("shared.txt"), SharedParameters(true));
            using (var package = new ExcelPackage())
            {
                var sheet = package.Workbook.Worksheets.Add("Equipment");
                // Row 1 holds the title "Equipment", rows 4 to 6 in column B hold further labels,
                // and the table starts at row 8. The tests expect this layout to give a single
                // system titled Equipment.
                sheet.Cells[1, 2].Value = "Equipment";
                sheet.Cells[4, 2].Value = "Element";
                sheet.Cells[5, 2].Value = "Equipment Number";
                sheet.Cells[6, 2].Value = "Equipment Description";
                object[][] rows =
                {
                    new object[] { "Level", "Number", "Description" },
                    new object[] { 1, "21", "Pumps" },
                    new object[] { 2, "21.10", "Centrifugal pumps" },
                    new object[] { 2, "21.20", "Screw pumps" }
                };
                // Rows are written from row 8, column A: a header, then value 21 at level 1 and
                // two level 2 values under it, which become the lowest-level values 21.10 and
                // 21.20.
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        sheet.Cells[8 + r, 1 + c].Value = rows[r][c];
                package.SaveAs(new FileInfo(temp.File("codes.xlsx")));
            }
        }

        /// <summary>
        /// The configuration repository as the commands build it.
        /// </summary>
        private static ConfigurationRepository Repository(Application app, out ClassificationDatabaseService dbService)
        {
            // The same dbService instance goes into the repository and is handed out, so the
            // wizard's workbook choice and the repository use one database service.
            dbService = new ClassificationDatabaseService(new DbPublicDataService(new ConfigurationService()));
            return new ConfigurationRepository(new ConfigurationTranslatorXml(new SharedParameterService(app), dbService,
                new SystemExtractor(new ClassificationSystemService()), new LocalCacheService(new FileDownloader()), new ExcelFileService(), new RevitParameterGroupService()));
        }

        private static async Task<object> Next(ConfigureVM vm)
        {
            // Fails at once if the current page cannot go on, instead of waiting for a page change
            // that would never come.
            Assert.True(vm.CmdNext.CanExecute(null));
            var changed = new TaskCompletionSource<object>();
            // TrySetResult is used because the page may change more than once, and only the first
            // change completes the task.
            PropertyChangedEventHandler handler = (_, e) => { if (e.PropertyName == nameof(vm.CurrentPageVM)) changed.TrySetResult(vm.CurrentPageVM); };
            vm.PropertyChanged += handler;
            vm.CmdNext.Execute(null);
            // Waits at most 20 seconds. A timeout does not throw; the current page is returned as
            // it is, so a stalled step shows up as a failing cast in the caller.
            await Task.WhenAny(changed.Task, Task.Delay(20000));
            // The handler is removed so that later steps cannot complete this call's task.
            vm.PropertyChanged -= handler;
            return vm.CurrentPageVM;
        }

        [Fact]
        public async Task ConfigureWalksFromStartToFinishAndTheSavedConfigurationReadsBack()
        {
            using (var site = new PublicSite())
            {
                var temp = site.Temp;
                WriteData(temp);
                var settings = site.Settings.GetSettings().EquipmentData;
                // ShowPublicDbs is turned off on the settings that both the setup and the wizard
                // view models receive.
                settings.ShowPublicDbs = false;
                // The unit converter is placed in the static ServiceContainer before any view
                // model is created.
                ServiceContainer.UnitConverter = new UnitConverter();
                var app = new Application();
                var repository = Repository(app, out var dbService);
                var configServicePublic = new ConfigurationService();
                var downloadService = new DownloadService(new LocalCacheService(new FileDownloader()));
                // The classification page view model is built outside the wizard and passed in,
                // and the wizard shows this same instance as one of its pages.
                var classificationVM = new ClassificationDatabaseSelectionVM(new SetupVM(string.Empty, new NotifyService(), dbService, settings,
                    new RecentFileService("CM", temp.Path), configServicePublic, downloadService), dbService, "Create");
                var infoService = new ConfigInfoService(repository);
                // The local lookup reads settings.LocalDbFolders and builds each entry through the
                // repository-backed ConfigInfoService.
                var vm = new ConfigureVM(configServicePublic, new ConfigurationServiceLocal(settings.LocalDbFolders, infoService), new RecentFileService("ED", temp.Path),
                    settings, new SharedParameterService(app), classificationVM, new LocalCacheService(new FileDownloader()), new ExcelFileService(),
                    new SystemExtractor(new ClassificationSystemService()), repository, new RevitParameterGroupService(), infoService, new DisplayUnitService(),
                    downloadService, ServiceManagerStandardizedData.ManagerService);
                bool? closed = null;
                // CloseDialog passes on the dialog result; null here means it was never raised.
                vm.CloseDialog += result => closed = result;

                ((StartVM)vm.CurrentPageVM).StartFromScratch = true;
                var spVM = (SelectSharedParameterFileVM)await Next(vm);
                // The page receives the parsed shared parameter file before moving on, and the
                // next page lists its groups.
                spVM.SharedParameterFile = new SharedParameterService(app).GetSharedParameterData(temp.File("shared.txt"));
                var subVM = (SubcategoryParameterSelectionVM)await Next(vm);
                // Subcategory choice: Equipment Class as a type parameter, with key and name
                // joined by " - ", under the identity data group.
                subVM.SelectedParameter = subVM.SharedParameterFile.Groups[0].Parameters.Single(x => x.Name == "Equipment Class");
                subVM.ApplyAsInstance = false;
                subVM.UseType = ClassificationValueUseTypes.KeyName;
                subVM.ConcatenationValue = " - ";
                subVM.RevitParameterGroup = subVM.GroupOptions.First(x => x.BipValue == "PG_IDENTITY_DATA");
                Assert.Same(classificationVM, await Next(vm));
                // The workbook is chosen through the same database service that the repository
                // uses.
                classificationVM.SetupVM.SelectedBrowse = dbService.GetDb(temp.File("codes.xlsx"));
                var sheetVM = (WorksheetSelectionVM)await Next(vm);
                sheetVM.SelectedSystem = sheetVM.AllSystems.Single();
                var otherVM = (OtherParametersVM)await Next(vm);

                // One placeholder row per lowest value; the add-parameter dialog's choice replaces
                // the first one with the manufacturer.
                Assert.Equal(new[] { "21.10 - Centrifugal pumps", "21.20 - Screw pumps" }, otherVM.Parameters.Select(x => x.GroupingDisplay));
                // No row carries a real parameter yet.
                Assert.True(otherVM.Parameters.All(x => x.IsPlaceholder));
                // The Manufacturer setting is tied to 21.10 through GroupingKey and shows the same
                // display text as the row it replaces, with a default value and the PG_DATA group.
                var maker = new ParameterSetting(spVM.SharedParameterFile.Groups[0].Parameters.Single(x => x.Name == "Manufacturer"))
                {
                    GroupingKey = "21.10", GroupingDisplay = "21.10 - Centrifugal pumps", DefaultValue = "Acme",
                    RevitParameterGroup = otherVM.GroupOptions.First(x => x.BipValue == "PG_DATA")
                };
                // The indexer replaces the first row in place, so the 21.20 placeholder stays.
                otherVM.Parameters[0] = maker;
                var finishVM = (FinishVM)await Next(vm);
                // The finish page warning is expected to be the resource text formatted with the
                // count 1.
                Assert.Equal(string.Format(EquipmentDataResources.Warning_OtherParametersNotApplied, 1), finishVM.WarningDisplay);
                // Finishing closes the dialog with the result true.
                vm.CmdFinish.Execute(null);
                Assert.True(closed);

                // As the command does it after the window: saved beside the data, the path stored in the family.
                string path = temp.File("ed.xml");
                // SetDisplayRootPath receives the folder that ed.xml is saved to before SaveConfig
                // writes it.
                vm.CurrentConfig.SharedParameterFile.SetDisplayRootPath(temp.Path);
                repository.SaveConfig(vm.CurrentConfig, path);
                var family = new Document(true, app);
                // The path is stored in the family through the XSManager for Equipment Data,
                // inside a transaction.
                var pathRepository = new DBPathRepositoryExtensible(family, SoftwareTitles.EquipmentData, new XSManagerRepository());
                using (var t = new Transaction(family, "Save path"))
                {
                    t.Start();
                    pathRepository.StoreValue(path);
                    t.Commit();
                }

                // A repository on a new Application reads the file back, so nothing carries over
                // from the objects that wrote it.
                var read = Repository(new Application(), out _).GetConfig(path);
                Assert.Equal(("Equipment Class", false, ClassificationValueUseTypes.Both, " - ", "PG_IDENTITY_DATA"),
                    (read.SubcategoryParameter.Name, read.SubCategoryParameterIsInstance, read.SubcategoryUseType, read.ConcatenationString, read.SubcategoryGroup.BipValue));
                // The workbook path read back is the full path in the temporary folder.
                Assert.Equal(("Equipment", temp.File("codes.xlsx")), (read.SelectedSystem.Title, read.ClassificationDatabase.FilePath));
                var setting = Assert.Single(read.OtherParameters);
                // Only the real Manufacturer setting is saved; the remaining placeholder row is
                // not among OtherParameters.
                Assert.Equal(("Manufacturer", "Acme", "21.10", "PG_DATA"), (setting.Name, setting.DefaultValue, setting.GroupingKey, setting.RevitParameterGroup.BipValue));
                Assert.Equal(path, pathRepository.GetStoredValue());
            }
        }

        /// <summary>
        /// A hand-written configuration in the saved format. It names files relatively, makes
        /// Equipment Class a type subcategory parameter joining key and name with " - ", and ties
        /// one Manufacturer default to value 21.10.
        /// </summary>
        private const string Config =
            "<EquipmentDataConfig Name=\"Pumps\"><SharedParameterFile Path=\"shared.txt\" />" +
            "<SubcategoryParameter ID=\"" + ClassId + "\" IsInstance=\"False\" UseType=\"Both\" ConcatenationString=\" - \" GroupUnder=\"PG_IDENTITY_DATA\" />" +
            "<ClassificationDatabase Path=\"codes.xlsx\" SelectedSystemTitle=\"Equipment\" /><OtherParameters>" +
            "<ParameterSetting ParameterId=\"" + MakerId + "\" IsInstance=\"False\" Default=\"Acme\" SubcategoryValue=\"21.10\" GroupUnder=\"PG_DATA\" />" +
            "</OtherParameters></EquipmentDataConfig>";

        /// <summary>
        /// A family file with the given types, saved and closed, or left open.
        /// </summary>
        private static FamilyData Family(Application app, TempFolder temp, string name, bool keepOpen, params string[] types)
        {
            // A family document whose types are added in one transaction before it is saved.
            var doc = new Document(true, app);
            using (var t = new Transaction(doc, "Types"))
            {
                t.Start();
                foreach (var type in types) doc.FamilyManager.NewType(type);
                t.Commit();
            }

            doc.SaveAs(temp.File(name + ".rfa"));
            // keepOpen leaves the document open in the application, so setup meets one family that
            // is already open and one that is on disk only.
            if (!keepOpen) doc.Close(false);
            return new FamilyData(temp.File(name + ".rfa"), name);
        }

        /// <summary>
        /// Runs the setup on the families as CmdSetup does once its window closes, with the values
        /// that its window's pages fill in for the chosen classification value.
        /// </summary>
        private static Dictionary<FamilyData, Exception> Setup(Application app, EquipmentDataConfig config, List<FamilyData> families, Action<FamilyParameterSetting> edit = null)
        {
            // Type errors are asserted empty, so a failed type read cannot pass unnoticed into the
            // setup results.
            new FamilyTypeService(app).PopulateTypes(families, out var typeErrors);
            Assert.Empty(typeErrors);
            // Only value 21.10 is used; its key selects the other parameters whose GroupingKey
            // matches it.
            var value = Utility.GetLowestLevelValues(config.SelectedSystem.TopLevelEntries).Single(x => x.Key == "21.10");
            // One FamilyParameterSetting is made per family, per type and per matching parameter.
            // With Manufacturer as the only parameter for 21.10, a family with types Project1,
            // Small and Large gives three.
            var settings = families.SelectMany(f => f.Types.SelectMany(t => config.OtherParameters.Where(x => x.GroupingKey == value.Key)
                .Select(p => FamilyParameterSetting.GetFamilyParameterSetting(f.Name, t.Name, p)))).ToList();
            // Each value starts from its configured default, as the window's pages would fill it,
            // and edit may then change single entries.
            settings.ForEach(x => x.ParameterSetting.Value = x.ParameterSetting.DefaultValue);
            settings.ForEach(x => edit?.Invoke(x));
            // Failures come back per family in errors; the tests expect no exception from this
            // call.
            new FamilySetupService(app, new SharedParameterBindingService()).ProcessFamilies(families, config, value, settings, out var errors);
            return errors;
        }

        [Fact]
        public void PopulatingAFamilysTypesAgainListsEachTypeOnce()
        {
            using (var temp = new TempFolder())
            {
                var app = new Application();
                var family = Family(app, temp, "Pump A", false, "Small", "Large");
                var service = new FamilyTypeService(app);

                // Populating twice must not duplicate anything. The list holds Project1, which the
                // helper never added, followed by Small and Large in creation order.
                service.PopulateTypes(family);
                service.PopulateTypes(family);

                Assert.Equal(new[] { "Project1", "Small", "Large" }, family.Types.Select(x => x.Name));
            }
        }

        [Fact]
        public void SetupWritesEachTypesValuesAndTheConfigurationPathIntoClosedAndOpenFamilies()
        {
            using (var temp = new TempFolder())
            {
                WriteData(temp);
                File.WriteAllText(temp.File("ed.xml"), Config);
                // The application's own shared parameter file name must be back in place after
                // setup.
                var app = new Application { SharedParametersFilename = "own.txt" };
                var config = Repository(app, out _).GetConfig(temp.File("ed.xml"));
                // Pump A is saved and closed, while Pump B stays open, so both ways of reaching a
                // family document are covered.
                var families = new List<FamilyData> { Family(app, temp, "Pump A", false, "Small", "Large"), Family(app, temp, "Pump B", true) };

                // edit sets the Large type's Manufacturer value to "Other", and every other type
                // keeps the default.
                var errors = Setup(app, config, families, x => { if (x.TypeName == "Large") x.ParameterSetting.Value = "Other"; });

                Assert.Empty(errors);
                Assert.Equal("own.txt", app.SharedParametersFilename);
                // Only Pump B, which was open before setup, is still open after it.
                Assert.Equal(new[] { "Pump B" }, app.Documents.Cast<Document>().Select(x => x.Title));
                foreach (var family in families)
                {
                    // Each family is opened through the application to check every one of its
                    // types.
                    var doc = app.OpenDocumentFile(family.FilePath);
                    var manager = doc.FamilyManager;
                    var values = manager.Types.Cast<FamilyType>().Select(t => $"{t.Name}: {t.AsString(manager.get_Parameter(new Guid(ClassId)))}, {t.AsString(manager.get_Parameter(new Guid(MakerId)))}");
                    // Every type gets the subcategory text built from key, separator and name:
                    // "21.10" + " - " + "Centrifugal pumps".
                    Assert.Equal(family.Types.Select(t => $"{t.Name}: 21.10 - Centrifugal pumps, {(t.Name == "Large" ? "Other" : "Acme")}"), values);
                    // The configuration path is stored in each family, whether it was open or
                    // closed.
                    Assert.Equal(temp.File("ed.xml"), new DBPathRepositoryExtensible(doc, SoftwareTitles.EquipmentData, new XSManagerRepository()).GetStoredValue());
                }
            }
        }

        [Fact]
        public void SetupReportsAFamilyWhoseParameterTheSharedParameterFileLacksAndLeavesItsFile()
        {
            using (var temp = new TempFolder())
            {
                WriteData(temp);
                File.WriteAllText(temp.File("ed.xml"), Config);
                var app = new Application();
                // The configuration is read while the shared file still has Manufacturer. The file
                // is then rewritten without it, so only setup sees the difference.
                var config = Repository(app, out _).GetConfig(temp.File("ed.xml"));
                File.WriteAllText(temp.File("shared.txt"), SharedParameters(false));
                var families = new List<FamilyData> { Family(app, temp, "Pump A", false, "Small") };
                // The family file's text before setup, kept to show afterwards that a failed
                // family is not saved.
                string before = File.ReadAllText(families[0].FilePath);

                var errors = Setup(app, config, families);

                // The single error's message must contain the Manufacturer Guid.
                Assert.Contains(MakerId, Assert.Single(errors).Value.Message);
                Assert.Equal(before, File.ReadAllText(families[0].FilePath));
                // No document stays open after the failed family.
                Assert.Empty(app.Documents.Cast<Document>());
                // The warning that CmdSetup shows, from the same text and list, names the family and the parameter.
                string message = string.Format(EquipmentDataResources.Error_FamilyProcessingFailed_Description,
                    string.Join("\n", errors.Select(x => x.Key.Name + " - " + x.Value.Message)));
                Assert.Contains("Pump A - ", message);
                Assert.Contains(MakerId, message);
            }
        }
    }
}
