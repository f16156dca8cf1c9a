/*
 * Tests that drive the COBie commands and services against an in-memory Document, checking both
 * what they write into the model and what they write to disk. Settings go from one project to an
 * XML file and into another. Selection flags land in the "COBie" and "COBie.Type" parameters.
 * Family setup runs on an open family and on a folder of family files. The export's private sheet
 * builders are called through reflection and their sheets written into the shipped workbook
 * template. The QC application's ribbon is checked last. Each test builds its own document, but
 * all share the "ServiceContainer" collection, so xUnit never runs them alongside the other tests
 * that keep COBie data in one extensible storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using JALRANIX.BIT.COBie.API.Services.Implementation;
using OfficeOpenXml;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.Revit.API;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using JALRANIX.BIT.COBie.Revit.Shell;
using Xunit;
using static JALRANIX.BIT.COBie.API.Enums;

namespace BIT.Tests.COBieCommands
{
    /// <summary>In the collection of the other tests that keep COBie data in a model (one extensible storage).</summary>
    [Collection("ServiceContainer")]
    public class COBieCommandsTests
    {
        /// <summary>
        /// Passes the same address as the first two arguments; the import test later tells contacts
        /// apart by reading it back through EmailText.
        /// </summary>
        private static Contact NewContact(string email) =>
            new Contact(email, email, "Owner", "ACME", null, "555", "", "", "", "", "", "", "", "", "", "", "");

        /// <summary>
        /// The category is taken from the document's own categories, so that parameters SetupModel
        /// bound to that category reach the element. The element is returned as T, which lets a
        /// call nest inside another, as the door type does further down.
        /// </summary>
        private static T Add<T>(Document doc, T element, BuiltInCategory category, string name) where T : Element
        {
            element.Category = doc.Settings.Categories.get_Item(category);
            element.Name = name;
            return doc.AddElement(element);
        }

        [Fact]
        public void SettingsExportedFromOneProjectAreImportedIntoAnother()
        {
            // Both XML files live in the temporary folder, which goes away when the using block
            // ends.
            using (var folder = new TempFolder())
            {
                var source = new Document();
                var repository = source.GetDocumentRepository();
                repository.Contacts.Contacts.Add(NewContact("owner@acme.com"));
                repository.Settings.Currency = "EUR";
                // Save stores the contact and currency in the model; ExportSettings reads from
                // there, not from this repository object.
                repository.Save();
                var config = new SettingsConfiguration { Title = "Office", Author = "Me", Date = new DateTime(2024, 1, 2) };
                CmdExportSettings.ExportSettings(source, folder.File("a.xml"), config);
                Assert.Equal("Office", JALRANIX.BIT.COBie.Core.UIUtility.GetSettingsConfiguration(folder.File("a.xml")).Title);

                var target = new Document();
                var own = target.GetDocumentRepository();
                own.Contacts.Contacts.Add(NewContact("fm@acme.com"));
                own.Save();
                // With AddIgnore, the target keeps its own contact first and gains the imported
                // one after it, but its currency stays as it was.
                CmdImportSettings.ImportSettings(target, folder.File("a.xml"), ImportMode.AddIgnore);
                var merged = target.GetDocumentRepository();
                Assert.Equal(new[] { "fm@acme.com", "owner@acme.com" }, merged.Contacts.Contacts.Select(x => x.EmailText));
                Assert.NotEqual("EUR", merged.Settings.Currency);

                // Replace takes the file's settings as they are. Exporting the target again with
                // the same configuration must then give text equal to the first file, which shows
                // nothing of the target's own data survived.
                CmdImportSettings.ImportSettings(target, folder.File("a.xml"), ImportMode.Replace);
                CmdExportSettings.ExportSettings(target, folder.File("b.xml"), config);
                Assert.Equal("EUR", target.GetDocumentRepository().Settings.Currency);
                Assert.Equal(File.ReadAllText(folder.File("a.xml")), File.ReadAllText(folder.File("b.xml")));
            }
        }

        [Fact]
        public void SelectMarksTheCheckedTypesAndInstancesOnly()
        {
            var doc = new Document();
            // SetupModel binds the COBie parameters that the flags and names below are written to;
            // its out value is not needed here.
            new ModelSetupService().SetupModel(doc, out _);
            var family = Add(doc, new Family(), BuiltInCategory.OST_Doors, "Single");
            var kept = Add(doc, new FamilySymbol(family), BuiltInCategory.OST_Doors, "900x2100");
            var dropped = Add(doc, new FamilySymbol(family), BuiltInCategory.OST_Doors, "800x2100");
            // door1 and door2 are of the kept type, door3 of the type that gets unchecked.
            var door1 = doc.AddElement(new FamilyInstance(kept));
            var door2 = doc.AddElement(new FamilyInstance(kept));
            var door3 = doc.AddElement(new FamilyInstance(dropped));
            var map = doc.GetDocumentRepository().ParameterMap;

            var vm = new IdentifyVMService(doc).GetIdentifyVM(map, CmdSelect.FlagParameters);
            var doors = vm.Categories.Single(x => x.BicId == (int)BuiltInCategory.OST_Doors);
            // A fresh view model starts with every door type checked.
            Assert.All(doors.Types, x => Assert.True(x.IsChecked));
            doors.Types.Single(x => x.ElemID == dropped.Id.IntegerValue).IsChecked = false;
            doors.Types.SelectMany(x => x.Instances).Single(x => x.ElemID == door2.Id.IntegerValue).IsChecked = false;

            // Expected flags: the kept type 1 and the dropped type 0. Instances follow only their
            // own check box, so door3 still gets 1 although its type was unchecked, while door2
            // gets 0.
            var result = new SetExportElementsService(doc).SetCurrentElements(vm, map);

            Assert.Empty(result.StorageTypeErrors);
            Assert.Equal(1, kept.LookupParameter("COBie.Type").AsInteger());
            Assert.Equal(0, dropped.LookupParameter("COBie.Type").AsInteger());
            Assert.Equal(new[] { 1, 0, 1 }, new[] { door1, door2, door3 }.Select(x => x.LookupParameter("COBie").AsInteger()));
            // A view model built again reads the stored flags, so the unchecked type comes back
            // unchecked.
            Assert.False(new IdentifyVMService(doc).GetIdentifyVM(map, CmdSelect.FlagParameters).Categories
                .Single(x => x.BicId == (int)BuiltInCategory.OST_Doors).Types.Single(x => x.ElemID == dropped.Id.IntegerValue).IsChecked);
        }

        [Fact]
        public void FamilySetupAddsTheCOBieParametersAndTypeValuesToTheFamily()
        {
            // Passing true gives a family document, whose FamilyManager holds the types; NewType
            // has to run inside a started transaction.
            var doc = new Document(true) { Title = "Single" };
            doc.OwnerFamily.FamilyCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Doors);
            using (var t = new Transaction(doc, "Types"))
            {
                t.Start();
                doc.FamilyManager.NewType("900x2100");
                t.Commit();
            }

            // Every field is reset to its default, and all but the name fields are then set to
            // none, so only the name parameters are added.
            var vm = new FamilyProcessVM(true);
            foreach (var field in vm.Fields.AllFields)
            {
                field.SetToDefault();
                field.SetNone = field.FieldType != ColumnTypes.Name;
            }

            // Both the application and the open document are passed, so the family is set up in
            // place rather than read from a folder.
            var errors = CmdFamilySetup.SetupFamilies(doc.Application, doc, vm);

            Assert.Empty(errors);
            Assert.True(doc.FamilyManager.get_Parameter("COBie.Component.Name").IsInstance);
            var typeName = doc.FamilyManager.get_Parameter("COBie.Type.Name");
            Assert.False(typeName.IsInstance);
            Assert.All(doc.FamilyManager.Types.Cast<FamilyType>(), x => Assert.False(string.IsNullOrEmpty(x.AsString(typeName))));
            // The application's shared parameter file name is expected to be empty once setup is
            // over.
            Assert.Equal(string.Empty, doc.Application.SharedParametersFilename);
        }

        [Fact]
        public void FamilySetupOnAFolderFillsBlankCostsAndLeavesEarlierBackupsAlone()
        {
            using (var temp = new TempFolder())
            {
                // A door family with the built-in cost and manufacturer, which the COBie cost and manufacturer take, and a type whose cost is 1200.
                File.WriteAllText(temp.File("Single.rfa"), "{ \"Family\": true, \"Parameters\": [ { \"Name\": \"Cost\", \"DataType\": \"CURRENCY\", \"BuiltIn\": \"ALL_MODEL_COST\" }, " +
                    "{ \"Name\": \"Manufacturer\", \"DataType\": \"TEXT\", \"BuiltIn\": \"ALL_MODEL_MANUFACTURER\" } ], " +
                    "\"Types\": [ { \"Name\": \"900x2100\", \"Values\": { \"Cost\": 1200.0, \"Manufacturer\": \"ACME\" } } ], \"Elements\": [ { \"Class\": \"Autodesk.Revit.DB.Family\", \"Id\": 1001, \"Category\": -2000023 } ] }");
                // With false and a FamilyPath, the view model works on the family files in that
                // folder, so no document is passed below.
                var vm = new FamilyProcessVM(false) { FamilyPath = temp.Path };
                vm.Settings.UseDescFromTypeProps = false;
                foreach (var field in vm.Fields.AllFields)
                {
                    field.SetToDefault();
                    // Only replacement cost, manufacturer and description stay active.
                    field.SetNone = field.FieldType is not (ColumnTypes.ReplacementCost or ColumnTypes.Manufacturer or ColumnTypes.Description);
                }

                // The first run leaves exactly one backup folder next to the family, which Single
                // checks.
                Assert.Empty(CmdFamilySetup.SetupFamilies(new Autodesk.Revit.ApplicationServices.Application(), null, vm));
                var backup = Directory.GetDirectories(temp.Path).Single();
                // The backup is moved to a fixed name so that its file can be read and compared
                // after the second run.
                Directory.Move(backup, temp.File("PreCOBie 2026_01_01 09_00"));
                var backupText = File.ReadAllText(temp.File("PreCOBie 2026_01_01 09_00/Single.rfa"));
                // The second run makes a backup folder of its own and must leave the renamed one
                // untouched.
                Assert.Empty(CmdFamilySetup.SetupFamilies(new Autodesk.Revit.ApplicationServices.Application(), null, vm));

                var setUp = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(temp.File("Single.rfa"));
                var type = setUp.FamilyManager.Types.Cast<FamilyType>().Single();
                // The COBie cost takes the built-in cost of the type: 1200 in the file, 1200 here.
                Assert.Equal(1200, type.AsDouble(setUp.FamilyManager.get_Parameter("COBie.Type.ReplacementCost")));
                // Without the description from the type properties, the description is the family and type name; the manufacturer stays the family's.
                Assert.Equal("ACME", type.AsString(setUp.FamilyManager.get_Parameter("COBie.Type.Manufacturer")));
                // The family name "Single" and the type name "900x2100" are joined by an
                // underscore.
                Assert.Equal("Single_900x2100", type.AsString(setUp.FamilyManager.get_Parameter("COBie.Type.Description")));
                Assert.Equal(backupText, File.ReadAllText(temp.File("PreCOBie 2026_01_01 09_00/Single.rfa")));
                // Two folders: the renamed first backup and the new one.
                Assert.Equal(2, Directory.GetDirectories(temp.Path).Length);
            }
        }

        /// <summary>
        /// Runs one of the export command's sheet builders (what Execute runs per sheet once its window
        /// closes) without attributes or coordinates; returns the validation results.
        /// </summary>
        private static List<ValidationResult> Collect(CmdExport cmd, string builder, SheetModel sheet, Document doc, SettingsAndMap repo)
        {
            // The builders are private instance methods. Their argument order differs by builder,
            // so the array is built to match each one. The validation list is always the last
            // argument.
            var method = typeof(CmdExport).GetMethod(builder, BindingFlags.NonPublic | BindingFlags.Instance);
            var validation = new List<ValidationResult>();
            object[] args = builder == "CollectTypes"
                ? new object[] { sheet, doc, repo.Settings, repo.Map, false, validation }
                : builder == "CollectFacility"
                ? new object[] { sheet, doc, repo.Settings, false, repo.Map, validation }
                : new object[] { sheet, doc, repo.Map, repo.Settings, false, false, validation };
            // Invoke returns null for a void method, so this also checks that the builder returned
            // normally.
            Assert.Null(method.Invoke(cmd, args));
            // The builder fills the list it was handed, and the same list is read back from the
            // array.
            return (List<ValidationResult>)args[args.Length - 1];
        }

        /// <summary>
        /// Carries the repository's settings and parameter map together into Collect.
        /// </summary>
        private sealed class SettingsAndMap
        {
            public SettingManager Settings;
            public ParameterMap Map;
        }

        private static List<string> Column(ExcelWorksheet sheet, string header)
        {
            // Row 1 holds the headers. First throws if no header matches exactly.
            int col = Enumerable.Range(1, sheet.Dimension.Columns).First(c => (string)sheet.Cells[1, c].Value == header);
            // Data rows start at 2; with Dimension.Rows of 3, this reads rows 2 and 3.
            return Enumerable.Range(2, sheet.Dimension.Rows - 1).Select(r => sheet.Cells[r, col].Text).ToList();
        }

        [Fact]
        public void ExportWritesFloorsSpacesTypesAndComponentsUnderTheTemplatesHeadersAndReportsMissingNames()
        {
            var doc = new Document();
            new ModelSetupService().SetupModel(doc, out _);
            var level = Add(doc, new Level(), BuiltInCategory.OST_Levels, "Level 0");
            // The two rooms are boxes lying side by side along X.
            var office = Add(doc, new Room(new XYZ(0, 0, 0), new XYZ(10, 10, 3)), BuiltInCategory.OST_Rooms, "Office");
            var store = Add(doc, new Room(new XYZ(10, 0, 0), new XYZ(20, 10, 3)), BuiltInCategory.OST_Rooms, "Store");
            office.Level = store.Level = level;
            var family = Add(doc, new Family(), BuiltInCategory.OST_Doors, "Single");
            var type = Add(doc, new FamilySymbol(family), BuiltInCategory.OST_Doors, "900x2100");
            var doors = new[] { doc.AddElement(new FamilyInstance(type)), doc.AddElement(new FamilyInstance(type)) };
            using (var t = new Transaction(doc, "Names"))
            {
                t.Start();
                // Every element is flagged for export. Names are set for all of them except the
                // store's space name, which is left empty.
                foreach (var e in new Element[] { level, office, store }.Concat(doors)) e.LookupParameter("COBie").Set(1);
                type.LookupParameter("COBie.Type").Set(1);
                level.LookupParameter("COBie.Floor.Name").Set("Ground");
                office.LookupParameter("COBie.Space.Name").Set("101");
                type.LookupParameter("COBie.Type.Name").Set("Door 900");
                doors[0].LookupParameter("COBie.Component.Name").Set("D1");
                doors[1].LookupParameter("COBie.Component.Name").Set("D2");
                t.Commit();
            }

            var repository = doc.GetDocumentRepository();
            var repo = new SettingsAndMap { Settings = repository.Settings, Map = repository.ParameterMap };
            var cmd = new CmdExport();
            // The sheets are listed in the same order as the builder names below, which pairs them
            // by index.
            var sheets = new[] { CobieSheets.Floor, CobieSheets.Space, CobieSheets.Type, CobieSheets.Component }.Select(x => new SheetModel(x) { Export = true }).ToList();
            var validation = new[] { "CollectFloors", "CollectSpaces", "CollectTypes", "CollectComponents" }
                .SelectMany((b, i) => Collect(cmd, b, sheets[i], doc, repo)).ToList();

            // Only one element lacks a name: the store room, which is reported under its space
            // name parameter.
            var missing = Assert.Single(validation);
            Assert.Equal(new[] { store.Id.IntegerValue }, missing.RelatedElements);
            Assert.Contains("COBie.Space.Name", missing.Message);

            using (var folder = new TempFolder())
            {
                var template = Path.Combine(Path.GetDirectoryName(typeof(CmdExport).Assembly.Location), "Resources", "COBie.Extension.Template.USA.xlsx");
                // The exporter writes the filled sheets under the headers of the template; its out
                // value is not checked.
                new CobieExporter(template).Export(new ExportModel(new ExportSettings { FilePath = folder.File("out.xlsx") }, sheets), out _);
                using (var package = new ExcelPackage(new FileInfo(folder.File("out.xlsx"))))
                {
                    var book = package.Workbook.Worksheets;
                    Assert.Equal(new[] { "Ground" }, Column(book[GetSpreadsheetTabName(CobieSheets.Floor)], "Name"));
                    // The unnamed store still gets a row, with "n/a" as its name; both rooms take
                    // their floor name from the shared level.
                    Assert.Equal(new[] { "101", "n/a" }, Column(book[GetSpreadsheetTabName(CobieSheets.Space)], "Name"));
                    Assert.Equal(new[] { "Ground", "Ground" }, Column(book[GetSpreadsheetTabName(CobieSheets.Space)], "FloorName"));
                    Assert.Equal(new[] { "Door 900" }, Column(book[GetSpreadsheetTabName(CobieSheets.Type)], "Name"));
                    Assert.Equal(new[] { "D1", "D2" }, Column(book[GetSpreadsheetTabName(CobieSheets.Component)], "Name"));
                    // Each component's TypeName is the COBie name of its type, not the Revit type
                    // name.
                    Assert.Equal(new[] { "Door 900", "Door 900" }, Column(book[GetSpreadsheetTabName(CobieSheets.Component)], "TypeName"));
                }
            }
        }

        [Fact]
        public void ExportOfAProjectThatSetupAndUpdatePreparedFindsTheFacilitysCreatorAndDate()
        {
            var doc = new Document();
            new ModelSetupService().SetupModel(doc, out _);
            // The door type gets the built-in cost of 250, which the update should copy into its
            // COBie replacement cost.
            var type = Add(doc, new FamilySymbol(Add(doc, new Family(), BuiltInCategory.OST_Doors, "Single")), BuiltInCategory.OST_Doors, "900x2100");
            type.AddParameter(new InternalDefinition("Cost", SpecTypeId.Currency, BuiltInParameter.ALL_MODEL_COST), 250.0);
            var repository = doc.GetDocumentRepository();
            // The single contact given here is what CreatedBy is filled from. The type is never
            // flagged for COBie, yet its cost is expected to be written.
            var fields = new FieldsVM(new[] { NewContact("owner@acme.com") }, true, false) { COBieElementsOnly = false };
            foreach (var field in fields.AllFields)
            {
                // The && binds tighter than ||. So a field is wanted when it is CreatedBy or
                // CreatedOn on the All sheet, or when it is ReplacementCost on any sheet.
                bool wanted = field.SheetType == CobieSheets.All && (field.FieldType == ColumnTypes.CreatedBy || field.FieldType == ColumnTypes.CreatedOn) || field.FieldType == ColumnTypes.ReplacementCost;
                field.SetAll = wanted;
                field.SetNone = !wanted;
            }

            var parameterErrors = new List<string>();
            using (var t = new Transaction(doc, "Update"))
            {
                t.Start();
                // UpdateModel writes into the model, so it runs inside a started transaction.
                // Parameter errors are collected, not thrown.
                new UpdateService(doc, new RoomLocationService()).UpdateModel(fields, repository.ParameterMap, repository.Settings, parameterErrors, new List<string>());
                t.Commit();
            }

            Assert.Empty(parameterErrors);
            Assert.Equal(250.0, type.LookupParameter("COBie.Type.ReplacementCost").AsDouble());
            var sheet = new SheetModel(CobieSheets.Facility) { Export = true };
            // Collect asserts that no parameter is reported missing.
            Collect(new CmdExport(), "CollectFacility", sheet, doc, new SettingsAndMap { Settings = repository.Settings, Map = repository.ParameterMap });
            using (var folder = new TempFolder())
            {
                var template = Path.Combine(Path.GetDirectoryName(typeof(CmdExport).Assembly.Location), "Resources", "COBie.Extension.Template.USA.xlsx");
                new CobieExporter(template).Export(new ExportModel(new ExportSettings { FilePath = folder.File("out.xlsx") }, new List<SheetModel> { sheet }), out _);
                using (var package = new ExcelPackage(new FileInfo(folder.File("out.xlsx"))))
                {
                    var facility = package.Workbook.Worksheets[GetSpreadsheetTabName(CobieSheets.Facility)];
                    // CreatedBy holds the contact's address, and CreatedOn a value that parses as
                    // a date.
                    Assert.Equal(new[] { "owner@acme.com" }, Column(facility, "CreatedBy"));
                    Assert.True(DateTime.TryParse(Column(facility, "CreatedOn").Single(), out _));
                }
            }
        }

        [Fact]
        public void SelectListsAndFlagsRoomsAndSpacesThatHaveNoType()
        {
            var doc = new Document();
            new ModelSetupService().SetupModel(doc, out _);
            // Rooms made without corners have no type; the view model still lists them, under one
            // entry per category.
            var office = doc.AddElement(new Room { Name = "Office" });
            var store = doc.AddElement(new Room { Name = "Store" });
            var space = doc.AddElement(new Autodesk.Revit.DB.Mechanical.Space { Name = "Supply" });
            var map = doc.GetDocumentRepository().ParameterMap;

            var vm = new IdentifyVMService(doc).GetIdentifyVM(map, CmdSelect.FlagParameters);
            TypeData Entry(IdentifyVM select, BuiltInCategory category) => select.Categories.Single(x => x.BicId == (int)category).Types.Single();
            var rooms = Entry(vm, BuiltInCategory.OST_Rooms);
            Assert.Equal(new[] { "Office", "Store" }, rooms.Instances.Select(x => x.ElemName));
            Assert.Equal("Supply", Entry(vm, BuiltInCategory.OST_MEPSpaces).Instances.Single().ElemName);
            // Unchecking one instance unchecks its entry, and checking the entry checks every
            // instance again.
            rooms.Instances[1].IsChecked = false;
            Assert.False(rooms.IsChecked);
            rooms.IsChecked = true;
            Assert.All(rooms.Instances, x => Assert.True(x.IsChecked));
            rooms.Instances[1].IsChecked = false;
            // This leaves only the office checked: the store is unchecked and the spaces' entry as
            // a whole.
            Entry(vm, BuiltInCategory.OST_MEPSpaces).IsChecked = false;

            var result = new SetExportElementsService(doc).SetCurrentElements(vm, map);

            Assert.Empty(result.TypeErrors);
            Assert.Empty(result.StorageTypeErrors);
            // The flags follow the checks: office 1, store 0, space 0.
            Assert.Equal(new[] { 1, 0, 0 }, new Element[] { office, store, space }.Select(x => x.LookupParameter("COBie").AsInteger()));
            var reopened = new IdentifyVMService(doc).GetIdentifyVM(map, CmdSelect.FlagParameters);
            // A rooms entry with an unflagged instance shows unchecked, as it did when the store
            // was unchecked above.
            Assert.False(Entry(reopened, BuiltInCategory.OST_Rooms).IsChecked || Entry(reopened, BuiltInCategory.OST_MEPSpaces).IsChecked);
        }

        [Fact]
        public void QCApplicationPutsItsFourCommandsOnTheAddInsTab()
        {
            var revit = new Autodesk.Revit.UI.UIControlledApplication();
            // OnStartup builds the QC ribbon on this application object, which the assertions then
            // read back.
            Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, new JALRANIX.BIT.COBie.Revit.QC.QCApp().OnStartup(revit));

            // A panel made on the built-in Add-Ins tab is filed under the tab name "Add-Ins".
            var panel = Assert.Single(revit.GetRibbonPanels("Add-Ins"));
            Assert.Equal("COBie QC Tools", panel.Name);
            // Each button's class name must resolve to a type in the command assembly, and each
            // such type must be an external command.
            var commands = panel.GetItems().Cast<Autodesk.Revit.UI.PushButton>().Select(x => typeof(CmdExport).Assembly.GetType(x.ClassName)).ToList();
            Assert.Equal(4, commands.Count);
            Assert.All(commands, x => Assert.True(typeof(Autodesk.Revit.UI.IExternalCommand).IsAssignableFrom(x)));
        }
    }
}
