/*
 * Drives the spatial data add-in end to end against an in-memory Revit document. Each test builds
 * a Model with two rooms and two areas, walks the configuration wizard's view model page by page,
 * stores and applies the result, then checks what reached the elements, an exported file, a folder
 * listing, or a sync between rooms and areas. Model owns a PublicSite, so
 * ServiceContainer.SettingService is the test's own for the model's lifetime and the previous one
 * is restored on dispose. WalkWizard runs before Apply, and Apply runs before any sync, because
 * the sync view model reads the stored configuration's parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using BIT.Common.RevitAPI;
using BIT.Common.RevitAPI.Services.Implementation;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.Common.Core.ViewModel;
using JALRANIX.BIT.SpatialData.API.DataModel;
using JALRANIX.BIT.SpatialData.API.Services;
using JALRANIX.BIT.SpatialData.API.Services.Implementation;
using JALRANIX.BIT.SpatialData.Core.ViewModel.Configure;
using JALRANIX.BIT.SpatialData.Core.ViewModel.Execute;
using JALRANIX.BIT.SpatialData.Revit;
using JALRANIX.BIT.SpatialData.Revit.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using Xunit;

namespace BIT.Tests.SpatialData
{
    /// <summary>
    /// Tests in this named xUnit collection run one at a time, which matters because each one
    /// replaces the process-wide ServiceContainer.SettingService while it runs.
    /// </summary>
    [Collection("ServiceContainer")]
    public class SpatialDataTests
    {
        /// <summary>
        /// Equals the GUID on the "Space Code" line of SharedParameters, so the bound parameter can
        /// be found by id on any element or wizard row.
        /// </summary>
        private static readonly Guid CodeId = new Guid("0c8f1e2a-3333-4c3a-9d55-0a1b2c3d4e5f");
        /// <summary>
        /// Equals the GUID on the "Occupancy" line of SharedParameters.
        /// </summary>
        private static readonly Guid OccupancyId = new Guid("0c8f1e2a-4444-4c3a-9d55-0a1b2c3d4e5f");

        /// <summary>
        /// Written to spaces.txt: one group "Spaces" with two TEXT parameters. Space Code comes
        /// before Occupancy, and that is the order the stored configuration is expected to keep.
        /// </summary>
        private const string SharedParameters =
            "# This is a Revit shared parameter file.\n*META\tVERSION\tMINVERSION\nMETA\t2\t1\n*GROUP\tID\tNAME\nGROUP\t1\tSpaces\n" +
            "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\n" +
            "PARAM\t0c8f1e2a-3333-4c3a-9d55-0a1b2c3d4e5f\tSpace Code\tTEXT\t\t1\t1\t\t1\n" +
            "PARAM\t0c8f1e2a-4444-4c3a-9d55-0a1b2c3d4e5f\tOccupancy\tTEXT\t\t1\t1\t\t1\n";

        /// <summary>
        /// Takes the place of the shared Standardized Data manager, which the walks here don't open.
        /// </summary>
        private class NoManager : IManagerService
        {
            /// <summary>
            /// Throws if anything asks for the manager, so a walk that reaches it fails instead of
            /// passing quietly.
            /// </summary>
            public ManagerVM GetManager() => throw new NotSupportedException();
            public void UpdateTabSelection(ManagerVM mgr, bool? isPickList = null) { }
        }

        /// <summary>
        /// A project with two rooms on a level and, in the scheme "Gross", an area inside the office
        /// and one outside every room; the services built as the two commands build them.
        /// </summary>
        private sealed class Model : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so the temporary settings
            /// service and folder exist before anything below reads them.
            /// </summary>
            private readonly PublicSite _site = new PublicSite();
            public readonly Document Doc;
            public readonly Room Office;
            public readonly Room Store;
            public readonly Area OfficeArea;
            public readonly Area LoneArea;
            public readonly SharedParameterService SharedParameterService;
            public readonly ConfigurationTranslatorXml Translator;
            public readonly ConfigDataRepositoryExtensible ConfigRepository;
            public readonly ModelSetupService ModelSetupService;
            public readonly SpatialElementService SpatialElementService;

            public TempFolder Temp => _site.Temp;
            public string SharedParameterFile => Temp.File("spaces.txt");

            public Model()
            {
                // Written first, because the wizard walk loads the shared parameter data from this
                // path.
                File.WriteAllText(SharedParameterFile, SharedParameters);
                Doc = new Document(false, new Application());
                var level = Doc.AddElement(new Level { Name = "Level 1" });
                var gross = Doc.AddElement(new AreaScheme { Name = "Gross" });
                // Office's box spans (0,0,0) to (10,10,3), with its location at the centre
                // (5,5,0); Store's box starts 20 units along x, so the two boxes do not overlap.
                Office = Doc.AddElement(new Room(new XYZ(0, 0, 0), new XYZ(10, 10, 3)) { Name = "Office", Number = "101", Level = level, Location = new LocationPoint(new XYZ(5, 5, 0)) });
                Store = Doc.AddElement(new Room(new XYZ(20, 0, 0), new XYZ(30, 10, 3)) { Name = "Store", Number = "102", Level = level, Location = new LocationPoint(new XYZ(25, 5, 0)) });
                // (4,4,0) lies inside Office's box (0 ≤ 4 ≤ 10 on x and y), so this area pairs
                // with Office.
                OfficeArea = Doc.AddElement(new Area { Name = "Area", Number = "A1", Level = level, AreaScheme = gross, Location = new LocationPoint(new XYZ(4, 4, 0)) });
                // (50,50,0) lies outside both rooms' boxes, so this area has no room.
                LoneArea = Doc.AddElement(new Area { Name = "Yard", Number = "B1", Level = level, AreaScheme = gross, Location = new LocationPoint(new XYZ(50, 50, 0)) });

                // Built in dependency order: the translator needs the shared parameter service,
                // the repository needs the translator, and model setup needs the spatial element
                // service.
                SharedParameterService = new SharedParameterService(Doc.Application);
                Translator = new ConfigurationTranslatorXml(SharedParameterService, new RevitParameterGroupService());
                ConfigRepository = new ConfigDataRepositoryExtensible(Doc, new XSManagerRepository(), Translator);
                SpatialElementService = new SpatialElementService(Doc);
                ModelSetupService = new ModelSetupService(Doc, new SharedParameterBindingService(), SpatialElementService);
            }

            /// <summary>
            /// The wizard's view model, as CmdConfigure.DoConfigure builds it from the configuration in the model.
            /// </summary>
            public ConfigureVM ConfigureVM()
            {
                // Reads whatever settings service PublicSite installed, so LocalDbFolders come
                // from the temporary Settings.json.
                var settings = ServiceContainer.SettingService.GetSettings().SpatialData;
                var infoService = new ConfigInfoService(new ConfigurationRepositoryFile(Translator));
                // The last argument is the configuration stored in the document. On a fresh model
                // the wizard opens on a start page set to scratch; after Apply it opens pre-filled
                // from that configuration.
                return new ConfigureVM(new ConfigurationService(), new ConfigurationServiceLocal(settings.LocalDbFolders, infoService),
                    new RecentFileService("SD", Temp.Path), settings, SharedParameterService, new ConfigurationRepositoryFile(Translator),
                    new ConfigurationRepositoryFile(Translator), new RevitParameterGroupService(), infoService, new DisplayUnitService(),
                    new NoManager(), ConfigRepository.GetConfig(null));
            }

            /// <summary>
            /// What CmdConfigure.DoConfigure does once the wizard is finished: the configuration is
            /// stored and its parameters bound in one transaction, the defaults written in the next.
            /// </summary>
            public void Apply(SpatialDataConfig config)
            {
                // Saving and binding share one transaction. SetDefaults runs in a second
                // transaction, started only after the first commits, so it fills parameters that
                // are already bound.
                InTransaction(() =>
                {
                    ConfigRepository.SaveConfig(config, null);
                    ModelSetupService.ValidateBoundParameters(config);
                });
                InTransaction(() => ModelSetupService.SetDefaults(config));
            }

            /// <summary>
            /// If the action throws, Commit is skipped and the exception leaves the using block
            /// with the transaction disposed.
            /// </summary>
            public void InTransaction(Action action)
            {
                using (var transaction = new Transaction(Doc, "Test"))
                {
                    transaction.Start();
                    action();
                    transaction.Commit();
                }
            }

            /// <summary>
            /// Returns null when the element lacks the parameter, because of the null-conditional
            /// call; otherwise returns the value as GetParameterValue renders it.
            /// </summary>
            public string Value(Element element, Guid id) => element.get_Parameter(id)?.GetParameterValue();

            /// <summary>
            /// Restores the previous settings service, then disposes the server and the temporary
            /// folder.
            /// </summary>
            public void Dispose() => _site.Dispose();
        }

        /// <summary>
        /// Walks the wizard as a user does: from scratch, the shared parameter file, its group for
        /// rooms and areas, a group and a default for the parameters, finish.
        /// </summary>
        private static SpatialDataConfig WalkWizard(Model model)
        {
            // Nothing is stored in a fresh model, so the first page is the start page.
            var vm = model.ConfigureVM();
            // Assert.IsType returns the page typed, so the flag is set on the live page object.
            Assert.IsType<StartVM>(vm.CurrentPageVM).StartFromScratch = true;
            vm.CmdNext.Execute(null);
            // What the Browse button does with the file the user picks.
            Assert.IsType<SelectSharedParameterFileVM>(vm.CurrentPageVM).SharedParameterFile = model.SharedParameterService.GetSharedParameterData(model.SharedParameterFile);
            vm.CmdNext.Execute(null);
            var parameters = Assert.IsType<SelectParametersVM>(vm.CurrentPageVM);
            // Single asserts the file has exactly one group, "Spaces". Adding it selects both of
            // that group's parameters.
            parameters.CmdAddGroup.Execute(parameters.Groups.Single());
            parameters.ApplyRooms = parameters.ApplyAreas = true;
            vm.CmdNext.Execute(null);
            var other = Assert.IsType<OtherParametersVM>(vm.CurrentPageVM);
            // Next stays disabled on this page until the parameters have a Revit group, which the
            // loop below supplies to each one.
            Assert.False(vm.CmdNext.CanExecute(null));
            foreach (var setting in other.Parameters)
            {
                // The option is matched by its BipValue string. First throws if no option carries
                // "PG_DATA".
                setting.RevitParameterGroup = other.GroupOptions.First(x => x.BipValue == "PG_DATA");
            }

            // Only Space Code gets a default, so the finish page counts exactly one.
            other.Parameters.Single(x => x.Parameter.Id == CodeId).DefaultValue = "SC-0";
            vm.CmdNext.Execute(null);
            var finish = Assert.IsType<FinishVM>(vm.CurrentPageVM);
            Assert.Equal("Total Default Values: 1", finish.DefaultValuesDisplay);
            bool? result = null;
            // The dialog result arrives through CloseDialog. True means finish was accepted.
            vm.CloseDialog += x => result = x;
            vm.CmdFinish.Execute(null);
            Assert.True(result);
            // This is the configuration Apply stores and binds.
            return vm.CurrentConfig;
        }

        [Fact]
        public void ConfigureStoresTheConfigurationBindsTheParametersFillsTheDefaultsAndExports()
        {
            using (var model = new Model())
            {
                var config = WalkWizard(model);
                model.Apply(config);

                var stored = model.ConfigRepository.GetConfig(null);
                // Names keep the shared parameter file's order.
                Assert.Equal(new[] { "Space Code", "Occupancy" }, stored.OtherParameters.Select(x => x.Name));
                Assert.True(stored.ApplyToRooms && stored.ApplyToAreas);
                // All four elements get SC-0, including LoneArea outside every room, because both
                // ApplyRooms and ApplyAreas were set. Occupancy had no default, so it stays
                // without a value.
                foreach (var element in new SpatialElement[] { model.Office, model.Store, model.OfficeArea, model.LoneArea })
                {
                    Assert.Equal("SC-0", model.Value(element, CodeId));
                    Assert.False(element.get_Parameter(OccupancyId).HasValue);
                }

                // What the finish page's export does with the file the user names.
                var export = model.Temp.File("export/spaces.xml");
                // Makes the shared parameter path relative to the export folder. The assertion
                // below compares full paths, so a relative form that resolves to the same file
                // still matches.
                config.SharedParameterFile.SetDisplayRootPath(Path.GetDirectoryName(export));
                new ConfigurationRepositoryFile(model.Translator).SaveConfig(config, export);
                var read = new ConfigurationRepositoryFile(model.Translator).GetConfig(export);
                Assert.Equal(Path.GetFullPath(model.SharedParameterFile), Path.GetFullPath(read.SharedParameterFile.FilePath));
                // A missing default reads as null or empty; the ?? "" accepts either for
                // Occupancy.
                Assert.Equal(new[] { "SC-0", "" }, read.OtherParameters.Select(x => x.DefaultValue ?? ""));
                Assert.All(read.OtherParameters, x => Assert.Equal("PG_DATA", x.RevitParameterGroup.BipValue));
            }
        }

        [Fact]
        public void AStoredConfigurationIsContinuedWithoutAFile()
        {
            using (var model = new Model())
            {
                model.Apply(WalkWizard(model));

                // A configuration is stored now, so the start page does not default to scratch and
                // the later pages come pre-filled.
                var vm = model.ConfigureVM();
                var start = Assert.IsType<StartVM>(vm.CurrentPageVM);
                Assert.False(start.StartFromScratch);
                vm.CmdNext.Execute(null);
                Assert.Equal(model.SharedParameterFile, Assert.IsType<SelectSharedParameterFileVM>(vm.CurrentPageVM).SharedParameterFile.FilePath);
                vm.CmdNext.Execute(null);
                var parameters = Assert.IsType<SelectParametersVM>(vm.CurrentPageVM);
                Assert.True(parameters.ApplyRooms && parameters.ApplyAreas);
                // The selected view lists the names in a different order from the stored list, so
                // the expected order differs from the one checked in the first test.
                Assert.Equal(new[] { "Occupancy", "Space Code" }, parameters.SelectedView.Cast<SharedParameterData>().Select(x => x.Name));
                vm.CmdNext.Execute(null);
                var other = Assert.IsType<OtherParametersVM>(vm.CurrentPageVM);
                Assert.Equal("SC-0", other.Parameters.Single(x => x.Parameter.Id == CodeId).DefaultValue);
            }
        }

        [Fact]
        public void ABrokenConfigurationFileIsLeftOutOfTheListAndReadsAsItsError()
        {
            using (var model = new Model())
            {
                var repository = new ConfigurationRepositoryFile(model.Translator);
                var folder = model.Temp.File("company");
                repository.SaveConfig(WalkWizard(model), Path.Combine(folder, "Good.xml"));
                // The broken copy differs from the good one only by the removed Rooms attribute,
                // so it fails when read.
                File.WriteAllText(Path.Combine(folder, "Broken.xml"), File.ReadAllText(Path.Combine(folder, "Good.xml")).Replace("Rooms=\"True\"", ""));
                var info = new ConfigInfoService(repository);

                // Result blocks on the asynchronous listing.
                var listed = new ConfigurationServiceLocal(new[] { folder }, info).GetConfigs("SD").Result;

                // One unreadable file does not turn the whole listing into an error; it is only
                // absent from it, and the good file is titled by its name without extension.
                Assert.False(listed.HasError);
                Assert.Equal(new[] { "Good" }, listed.ResultContent.Select(x => x.Title));
                var error = Assert.Throws<InvalidDataException>(() => info.GetConfigurationFromFile(Path.Combine(folder, "Broken.xml")));
                Assert.Equal("Rooms were not set on the config.", error.Message);
            }
        }

        /// <summary>
        /// What EventSync does with the window's choices when the sync window's Update reaches it
        /// through SpatialDataApp.DoSync; the handler's progress dialog and message boxes are WPF windows.
        /// </summary>
        private static void RunSync(Model model, SyncVM vm, IEnumerable<ParameterSetting> otherParameters, ISpatialDataSyncService service, out List<string> notSynced)
        {
            // These start null and are set by the out parameters of whichever sync call runs. A
            // lambda cannot assign RunSync's own out parameter, so failed is copied out after the
            // transaction.
            List<string> warnings = null;
            List<string> failed = null;
            model.InTransaction(() =>
            {
                // Only checked rows are synced. The query is deferred and enumerated inside the
                // service call.
                var mappings = vm.Mappings.Where(x => x.IsChecked).Select(x => x.Mapping);
                // PushToRooms picks the direction: true copies from areas to rooms, false from
                // rooms to areas.
                if (vm.PushToRooms)
                    service.SyncFromAreasToRooms(mappings, otherParameters, vm.BlanksOnly, vm.SyncOtherValues, out failed, out warnings);
                else
                    service.SyncFromRoomsToAreas(mappings, otherParameters, vm.BlanksOnly, vm.SyncOtherValues, out failed, out warnings);
            });
            // Refreshes the window's data after the transaction has committed.
            vm.UpdateSpatialData();
            Assert.Empty(warnings);
            notSynced = failed;
        }

        [Fact]
        public void SyncCopiesNamesNumbersAndValuesBetweenPairedRoomsAndAreas()
        {
            using (var model = new Model())
            {
                model.Apply(WalkWizard(model));
                model.InTransaction(() =>
                {
                    // The room and its area get different codes, so each assertion shows which
                    // side won.
                    model.Office.get_Parameter(CodeId).Set("R-101");
                    model.OfficeArea.get_Parameter(CodeId).Set("A-1");
                });

                // As CmdSync builds the window's view model, and as its Update reaches the handler.
                var vm = new SyncVM(model.SpatialElementService, new SpatialMappingService(model.Doc), new AreaSchemeService(model.Doc), model.ConfigRepository.GetConfig(null)?.OtherParameters);
                var syncService = new SpatialDataSyncService(model.Doc);
                // Update goes through SpatialDataApp.StartSync, which reaches the static DoSync
                // event, whose handler below runs the sync in a transaction.
                vm.Update += sender => SpatialDataApp.StartSync(sender, sender.OtherParameterSettings, syncService);
                List<string> notSynced = null;
                SpatialDataApp.DoSyncDelegate handler = (syncVM, otherParameters, service) => RunSync(model, syncVM, otherParameters, service, out notSynced);
                // DoSync is static, so the handler is removed in finally to keep it from firing
                // for a later test's model.
                SpatialDataApp.DoSync += handler;
                try
                {
                    vm.AreaScheme = vm.AreaSchemes.Single(x => x.Name == "Gross");
                    // Three rows: Office paired with the area inside it, Store with no area, and
                    // Yard with no room. The unpaired side shows a message instead of a name.
                    Assert.Equal(new[] { "Office|Area", "Store|No Area with Number: '102' found in Area scheme 'Gross'.", "No Room with Number: 'B1' found|Yard" },
                        vm.Mappings.Select(x => x.RoomName + "|" + x.AreaName));
                    // Update is disabled until some row is checked.
                    Assert.False(vm.CmdUpdate.CanExecute(null));
                    vm.GlobalCheck = true;
                    // GlobalCheck checks only the complete pair; rows missing a room or an area
                    // stay unchecked.
                    Assert.Equal(new[] { true, false, false }, vm.Mappings.Select(x => x.IsChecked));

                    // Rooms to areas, everything: the area takes the room's name, number and code.
                    vm.SyncOtherValues = true;
                    vm.CmdUpdate.Execute(null);
                    Assert.Empty(notSynced);
                    Assert.Equal(("Office", "101", "R-101"), (model.OfficeArea.Name, model.OfficeArea.Number, model.Value(model.OfficeArea, CodeId)));
                    // Yard and Store keep their names, because their rows were not checked.
                    Assert.Equal(("Yard", "B1", "Store"), (model.LoneArea.Name, model.LoneArea.Number, model.Store.Name));
                    // The document is no longer modifiable here, because the sync transaction has
                    // been committed.
                    Assert.False(model.Doc.IsModifiable);

                    // Areas to rooms, blanks only: only the room's empty occupancy is filled.
                    model.InTransaction(() =>
                    {
                        model.OfficeArea.get_Parameter(CodeId).Set("A-2");
                        model.OfficeArea.get_Parameter(OccupancyId).Set("40");
                    });
                    // Checks the office row for this second run.
                    vm.Mappings[0].IsChecked = true;
                    vm.PushToRooms = vm.BlanksOnly = vm.SyncOtherValues = true;
                    vm.CmdUpdate.Execute(null);
                    // With BlanksOnly, Office's non-empty code R-101 is kept rather than replaced
                    // by A-2, while its empty occupancy takes 40.
                    Assert.Equal(("R-101", "40"), (model.Value(model.Office, CodeId), model.Value(model.Office, OccupancyId)));
                }
                finally
                {
                    SpatialDataApp.DoSync -= handler;
                }
            }
        }

        [Fact]
        public void EachRoomTakesTheNearestAreaOfTheSchemeInsideIt()
        {
            using (var model = new Model())
            {
                // A second scheme whose area sits at the office's centre; GetAreas(gross) must
                // leave it out.
                var other = model.Doc.AddElement(new AreaScheme { Name = "Rentable" });
                // Near at (5,6,0) is 1 unit from the office location (5,5,0), while A1 at (4,4,0)
                // is √2 ≈ 1.41 away; the expected mapping gives Office to Near.
                var near = model.Doc.AddElement(new Area { Name = "Near", Number = "A2", Level = model.Office.Level, AreaScheme = model.OfficeArea.AreaScheme, Location = new LocationPoint(new XYZ(5, 6, 0)) });
                // This area has no level and no location, so it is listed as "Unplaced element"
                // and pairs with no room.
                model.Doc.AddElement(new Area { Name = "Unplaced", Number = "A3", AreaScheme = model.OfficeArea.AreaScheme });
                model.Doc.AddElement(new Area { Name = "Other", Number = "R1", AreaScheme = other, Location = new LocationPoint(new XYZ(5, 5, 0)) });
                var elements = model.SpatialElementService;
                var gross = new AreaSchemeService(model.Doc).GetAreaSchemes().Single(x => x.Name == "Gross");

                var areas = elements.GetAreas(gross).ToList();
                var mappings = new SpatialMappingService(model.Doc).GetMappings(elements.GetRooms(), areas).ToList();

                // Areas come back in the order they were added to the scheme, and the Rentable
                // area is excluded.
                Assert.Equal(new[] { "A1", "B1", "A2", "A3" }, areas.Select(x => x.Number));
                Assert.Equal(new[] { "Level 1", "Level 1", "Level 1", "Unplaced element" }, areas.Select(x => x.LevelName));
                // Rooms come first in room order, then each area no room took. A1 loses Office to
                // A2, so it appears with an empty room side.
                Assert.Equal(new[] { "101|A2", "102|", "|A1", "|B1", "|A3" }, mappings.Select(x => x.Room?.Number + "|" + x.Area?.Number));
                // The pairing holds Near's element id, not just an area numbered A2.
                Assert.Equal(near.Id.IntegerValue, mappings[0].Area.ElementId);
            }
        }
    }
}
