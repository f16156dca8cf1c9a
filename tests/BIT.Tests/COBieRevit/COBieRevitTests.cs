/*
 * Tests the Revit side of COBie against the Revit API types: the repository kept in the model,
 * model setup binding COBie parameters and importing schedules, the update that fills COBie
 * parameters as the field settings say, unit conversion on export, and the zone manager storing
 * zones and finding spaces again after a save and reopen. Elements are built through the Add
 * helper, which sets category and name before adding, and model changes that the update makes run
 * inside InTransaction. The Spaces proxy serves the zone manager a fixed list of spaces without a
 * model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml;
using Autodesk.Revit.DB;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.Core.Zone_Manager;
using JALRANIX.BIT.COBie.Revit.API;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using Xunit;
using static JALRANIX.BIT.COBie.API.Enums;

namespace BIT.Tests.COBieRevit
{
    [Collection("ServiceContainer")]
    public class COBieRevitTests
    {
        /// <summary>
        /// The e-mail fills the first two arguments; every contact made here has the same remaining
        /// values.
        /// </summary>
        private static Contact NewContact(string email) =>
            new Contact(email, email, "Owner", "ACME", null, "555", "", "", "", "", "", "", "", "", "", "", "");

        /// <summary>
        /// If action throws, Commit is skipped and the using block disposes the started
        /// transaction.
        /// </summary>
        private static void InTransaction(Document doc, Action action)
        {
            using (var t = new Transaction(doc, "Test"))
            {
                t.Start();
                action();
                t.Commit();
            }
        }

        /// <summary>
        /// Category and name are set before the element is added, and the element AddElement
        /// returns is handed back so calls can be chained.
        /// </summary>
        private static T Add<T>(Document doc, T element, BuiltInCategory category, string name) where T : Element
        {
            element.Category = doc.Settings.Categories.get_Item(category);
            element.Name = name;
            return doc.AddElement(element);
        }

        [Fact]
        public void RepositoryStartsFromTheEmbeddedMapAndKeepsSettingsAndContactsInTheModel()
        {
            var doc = new Document();
            var repository = doc.GetDocumentRepository();

            // A new document has nothing stored, so all three parts load as defaults, the map
            // using the Extension parameter system.
            Assert.True(repository.SettingsLoadedAsDefault && repository.ContactsLoadedAsDefault && repository.ParameterMapLoadedAsDefault);
            Assert.Equal(ParameterSystems.Extension, repository.ParameterMap.System);
            Assert.Equal("COBie.Type.Name", repository.ParameterMap.GetSingleParamName("COBie.Type.Name"));
            Assert.Contains(repository.Settings.CategorySettings, x => x.BicId == (int)BuiltInCategory.OST_Doors);

            repository.Contacts.Contacts.Add(NewContact("owner@acme.com"));
            repository.Settings.Currency = "EUR";
            // Save writes into the document; a second repository over the same document then reads
            // the stored values back, while another new document still starts from defaults.
            repository.Save();

            var again = doc.GetDocumentRepository();
            Assert.False(again.SettingsLoadedAsDefault || again.ContactsLoadedAsDefault || again.ParameterMapLoadedAsDefault);
            Assert.Equal("EUR", again.Settings.Currency);
            Assert.Equal("owner@acme.com", Assert.Single(again.Contacts.Contacts).EmailText);
            Assert.True(new Document().GetDocumentRepository().SettingsLoadedAsDefault);
        }

        [Fact]
        public void ModelSetupBindsTheCOBieParametersToTheMappedCategoriesAndImportsTheSchedules()
        {
            var doc = new Document();
            // A door family, type and instance, plus a wall whose category has no COBie mapping.
            var family = Add(doc, new Family(), BuiltInCategory.OST_Doors, "Single");
            var doorType = Add(doc, new FamilySymbol(family), BuiltInCategory.OST_Doors, "900x2100");
            var door = doc.AddElement(new FamilyInstance(doorType));
            var wall = Add(doc, new Element(), BuiltInCategory.OST_Walls, "Wall");
            // The user's shared parameters file name is set first so the test can check that setup
            // gives it back afterwards.
            string userFile = doc.Application.SharedParametersFilename = "mine.txt";

            new ModelSetupService().SetupModel(doc, out var warnings);

            Assert.Empty(warnings);
            // The component parameter sits on the instance only, the type parameter on the type
            // only, and the wall gets no COBie parameter.
            Assert.NotNull(door.LookupParameter("COBie.Component.Name"));
            Assert.NotNull(doorType.LookupParameter("COBie.Type.Name"));
            Assert.Null(doorType.LookupParameter("COBie.Component.Name"));
            Assert.Null(wall.LookupParameter("COBie"));
            Assert.Equal("Feet", doc.ProjectInformation.LookupParameter("COBie.Facility.LinearUnits").AsString());
            Assert.Equal(userFile, doc.Application.SharedParametersFilename);

            var schedules = new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Select(x => x.Name).ToList();
            // Component schedules are named per category, here doors, while the type schedule has
            // a single name.
            Assert.Contains("COBie.Component (Doors)", schedules);
            Assert.Contains("COBie.Type", schedules);

            // A second setup finds the schedules there and copies none again.
            new ModelSetupService().SetupModel(doc, out _);
            // The schedule count is unchanged after the second setup.
            Assert.Equal(schedules.Count, new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Count());
        }

        [Fact]
        public void UpdateFillsCreatorDatesIdsAndNamesAsTheFieldSettingsSay()
        {
            var doc = new Document();
            // Setup runs on the empty document, before any of the elements below are added.
            new ModelSetupService().SetupModel(doc, out _);
            var repository = doc.GetDocumentRepository();
            var family = Add(doc, new Family(), BuiltInCategory.OST_Doors, "Single");
            var doorType = Add(doc, new FamilySymbol(family), BuiltInCategory.OST_Doors, "900x2100");
            var door = doc.AddElement(new FamilyInstance(doorType));
            var ground = Add(doc, new Level(), BuiltInCategory.OST_Levels, "Level 0");
            var first = Add(doc, new Level(), BuiltInCategory.OST_Levels, "Level 1");
            // A door with a room on one side only.
            door.FromRoom = doc.AddElement(new Autodesk.Revit.DB.Architecture.Room(new XYZ(0, 0, 0), new XYZ(10, 10, 3)) { Name = "Office", Number = "101", Level = ground });

            var fields = new FieldsVM(new[] { NewContact("owner@acme.com") }, true, false) { COBieElementsOnly = false };
            foreach (var field in fields.AllFields)
            {
                // Chosen fields: every field of the All sheet, Name on every sheet but Facility
                // and System, Space on Component and Manufacturer on Type. SetAll and SetNone are
                // set as exact opposites.
                bool wanted = field.SheetType == CobieSheets.All || field.FieldType == ColumnTypes.Name && field.SheetType != CobieSheets.Facility && field.SheetType != CobieSheets.System
                    || field.SheetType == CobieSheets.Component && field.FieldType == ColumnTypes.Space
                    || field.SheetType == CobieSheets.Type && field.FieldType == ColumnTypes.Manufacturer;
                field.SetAll = wanted;
                field.SetNone = !wanted;
            }

            // Floor Name is filled only where blank, so the ground level keeps the name set below
            // while Level 1 receives its own name.
            fields.AllFields.Single(x => x.SheetType == CobieSheets.Floor && x.FieldType == ColumnTypes.Name).SetBlank = true;
            var parameterErrors = new List<string>();
            var categoryErrors = new List<string>();
            InTransaction(doc, () =>
            {
                // The ground floor name is written in the same transaction, just before the update
                // reads it.
                ground.LookupParameter("COBie.Floor.Name").Set("Ground floor");
                new UpdateService(doc, new RoomLocationService()).UpdateModel(fields, repository.ParameterMap, repository.Settings, parameterErrors, categoryErrors);
            });

            Assert.Empty(parameterErrors);
            Assert.Equal("owner@acme.com", door.LookupParameter("COBie.CreatedBy").AsString());
            Assert.Equal("owner@acme.com", doorType.LookupParameter("COBie.Type.CreatedBy").AsString());
            Assert.True(DateTime.TryParse(door.LookupParameter("COBie.CreatedOn").AsString(), out _));
            // External identifiers are the element ids; the component name joins the category name
            // and the id, e.g. "Doors-" followed by the door's id.
            Assert.Equal(door.Id.ToString(), door.LookupParameter("COBie.ExternalIdentifier").AsString());
            Assert.Equal(doorType.Id.ToString(), doorType.LookupParameter("COBie.Type.ExternalIdentifier").AsString());
            Assert.Equal("Doors-" + door.Id, door.LookupParameter("COBie.Component.Name").AsString());
            // The door has a room only on its FromRoom side, and its COBie space is copied from
            // that room's COBie space name.
            Assert.Equal(door.FromRoom.LookupParameter("COBie.Space.Name").AsString(), door.LookupParameter("COBie.Component.Space").AsString());
            Assert.Equal("Ground floor", ground.LookupParameter("COBie.Floor.Name").AsString());
            Assert.Equal("Level 1", first.LookupParameter("COBie.Floor.Name").AsString());
            // The door type has no manufacturer of its own, so its COBie manufacturer stays blank.
            Assert.Equal("", doorType.LookupParameter("COBie.Type.Manufacturer").AsString());
        }

        [Theory]
        [InlineData(UnitTypes.Area, AreaUnit.SqKm, 1e6 / 0.09290304, 1)]
        [InlineData(UnitTypes.Area, AreaUnit.Default, 10, 10)]
        [InlineData(UnitTypes.Linear, LinearUnit.mm, 1, 304.8)]
        public void ValuesAreExportedInTheUnitsTheSettingsName(UnitTypes type, object unit, double internalValue, double expected)
        {
            var settings = new SettingManager();
            // The unit comes in as object because the rows mix two enum types; the pattern match
            // picks which setting to change.
            if (unit is AreaUnit area) settings.Area = area;
            if (unit is LinearUnit linear) settings.Linear = linear;

            Assert.Equal(expected, UtilityRevit.GetConvertedUnit(type, internalValue, new Document(), settings), 4);
        }

        [Fact]
        public void ZoneManagerSavesTheSpacesOfItsZonesInTheStoredZoneXml()
        {
            var doc = new Document();
            // Two spaces on the same level id 7, served through the Spaces proxy.
            var connector = Spaces.Of(new SpaceData("Office", "101") { ID = "a-1", LevelID = 7 }, new SpaceData("Store", "102") { ID = "a-2", LevelID = 7 });
            // With UnassignedOnly set, ContextSpaces lists only spaces that belong to no zone.
            var vm = new ZoneManagerVM(connector, false) { UnassignedOnly = true };

            var zone = new ZoneData("Zone1", "") { Category = "Circulation", CreatedBy = "owner@acme.com" };
            vm.Zones.Add(zone);
            zone.Spaces.Add(vm.AllSpaces[0]);
            // The view model is told of the added space, which marks it dirty and leaves only a-2
            // unassigned.
            vm.ZoneSpacesChanged();

            Assert.True(vm.Dirty);
            Assert.Equal(new[] { "a-2" }, vm.ContextSpaces.Cast<SpaceData>().Select(x => x.ID));
            // SaveTempData fills TempSaveData and clears the dirty flag; the XML is then stored in
            // and read back from the document.
            vm.SaveTempData();
            Assert.False(vm.Dirty);
            var repository = new DataRepositoryExtensibleStorage(doc);
            repository.SaveZoneData(vm.TempSaveData);

            var stored = (XmlElement)repository.GetZoneData().GetElementsByTagName("Zone")[0];
            Assert.Equal("Zone1", stored.GetAttribute("Name"));
            Assert.Equal("Circulation", stored.GetAttribute("Category"));
            Assert.Equal(zone.ID, stored.GetAttribute("ID"));
            Assert.Equal("a-1", ((XmlElement)stored.SelectSingleNode("Space")).GetAttribute("ID"));
        }

        [Fact]
        public void AReopenedModelKeepsItsRoomsSpaceAndDoorsAndItsZonesFindThem()
        {
            using (var temp = new TempFolder())
            {
                var doc = new Document();
                // Two rooms side by side on one level, one space covering both, and one door
                // inside each room.
                var level = doc.AddElement(new Level { Name = "Level 1" });
                doc.AddElement(new Autodesk.Revit.DB.Architecture.Room(new XYZ(0, 0, 0), new XYZ(10, 10, 3)) { Name = "101 Office", Number = "101", Level = level, Area = 100 });
                doc.AddElement(new Autodesk.Revit.DB.Architecture.Room(new XYZ(10, 0, 0), new XYZ(20, 10, 3)) { Name = "102 Store", Number = "102", Level = level, Area = 100 });
                doc.AddElement(new Autodesk.Revit.DB.Mechanical.Space(new XYZ(0, 0, 0), new XYZ(20, 10, 3)) { Name = "S1 Supply", Number = "S1", Level = level, Area = 200 });
                var symbol = doc.AddElement(new FamilySymbol(Add(doc, new Family(), BuiltInCategory.OST_Doors, "Single Door")) { Name = "900 x 2100" });
                doc.AddElement(new FamilyInstance(symbol) { Location = new LocationPoint(new XYZ(5, 5, 0)) });
                doc.AddElement(new FamilyInstance(symbol) { Location = new LocationPoint(new XYZ(15, 5, 0)) });
                var repository = new DataRepositoryExtensibleStorage(doc);
                var vm = new ZoneManagerVM(new JALRANIX.BIT.COBie.Revit.Zone_Manager.ZoneConnector(doc, repository), false);
                var zone = new ZoneData("Zone1", "") { Category = "Circulation", CreatedBy = "owner@acme.com" };
                vm.Zones.Add(zone);
                // The zone takes every space but room 102, i.e. room 101 and space S1.
                vm.AllSpaces.Where(x => x.Number != "102").ToList().ForEach(zone.Spaces.Add);
                vm.SaveTempData();
                repository.SaveZoneData(vm.TempSaveData);
                // The model is written to a file and opened by a second Application, so everything
                // asserted below comes from what was saved.
                doc.SaveAs(temp.File("Model.rvt"));

                var read = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(temp.File("Model.rvt"));
                var reopened = new ZoneManagerVM(new JALRANIX.BIT.COBie.Revit.Zone_Manager.ZoneConnector(read, new DataRepositoryExtensibleStorage(read)), false);

                // Rooms and the space come back with names split from their numbers, IsRoom false
                // only for the space, the same level, and valid outlines.
                Assert.Equal(new[] { ("Office", "101", true, level.Id.IntegerValue, true), ("Store", "102", true, level.Id.IntegerValue, true), ("Supply", "S1", false, level.Id.IntegerValue, true) },
                    reopened.AllSpaces.Select(x => (x.Name, x.Number, x.IsRoom, x.LevelID, x.HasValidOutline)));
                Assert.Equal(new[] { "101", "S1" }, reopened.Zones.Single().Spaces.Select(x => x.Number));
                var doors = new FilteredElementCollector(read).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>();
                // Each door is found in the room that contains it and in the space spanning both
                // rooms.
                Assert.Equal(new[] { ("Single Door", "900 x 2100", "101", "S1"), ("Single Door", "900 x 2100", "102", "S1") },
                    doors.Select(x => (x.Symbol.Family.Name, x.Symbol.Name, x.Room.Number, x.Space.Number)));
            }
        }

        /// <summary>
        /// The model side of the zone manager, over a fixed list of rooms and spaces and no stored zones
        /// (a proxy, since the connector's preview names WPF types that the tests don't load).
        /// </summary>
        private sealed class Spaces : RealProxy
        {
            private readonly SpaceData[] _spaces;

            /// <summary>
            /// Passing the interface type makes GetTransparentProxy return an object that can be
            /// cast to IZoneConnectorService.
            /// </summary>
            private Spaces(SpaceData[] spaces) : base(typeof(IZoneConnectorService)) => _spaces = spaces;

            public static IZoneConnectorService Of(params SpaceData[] spaces) => (IZoneConnectorService)new Spaces(spaces).GetTransparentProxy();

            /// <summary>
            /// Calls are dispatched by method name; any other member called on the proxy gets a
            /// null return value.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = null;
                switch (call.MethodName)
                {
                    case nameof(IZoneConnectorService.GetSpaces):
                        result = _spaces;
                        break;
                    case nameof(IZoneConnectorService.GetZones):
                        result = new List<ZoneData>();
                        break;
                    case nameof(IZoneConnectorService.GetLevelGroupings):
                        // Spaces are grouped by level id, each grouping named with that id as text
                        // and given the zones collection passed as the call's second argument.
                        result = ((IEnumerable<SpaceData>)call.Args[0]).GroupBy(x => x.LevelID).Select(g =>
                        {
                            var grouping = new LevelGrouping(g.Key, g.Key.ToString(), (ObservableCollection<ZoneData>)call.Args[1]);
                            g.ToList().ForEach(grouping.Spaces.Add);
                            return grouping;
                        }).ToList();
                        break;
                }

                // The result goes back with no out arguments and the caller's call context.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
