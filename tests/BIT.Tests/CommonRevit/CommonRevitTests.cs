/*
 * Exercises the Revit-side services against documents and applications created in memory. It
 * covers the per-document XSManager store, reading a shared parameter file, binding parameters to
 * project categories and families, saving and reopening a model with a link, and parsing values
 * without regard to culture. The shared parameter text defines one group holding a text and a
 * length parameter. Tests write that text to a temporary folder and point an Application at it.
 * Tests that swap CultureInfo.CurrentCulture or ServiceContainer.UnitConverter put the earlier
 * value back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using BIT.Common.RevitAPI;
using BIT.Common.RevitAPI.Services.Implementation;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using Xunit;

namespace BIT.Tests.CommonRevit
{
    [Collection("ServiceContainer")]
    public class CommonRevitTests
    {
        /// <summary>
        /// Guid of the Room Code parameter in the text below; lookups through FamilyManager and
        /// parameters use it to find that parameter.
        /// </summary>
        private static readonly Guid NameId = new Guid("5b1c8c2e-1111-4c3a-9d55-0a1b2c3d4e5f");

        /// <summary>
        /// Tab-separated shared parameter file with a META line, group 1 named Rooms, and two
        /// parameters in it: Room Code of type TEXT with a description, and Clear Height of type
        /// LENGTH. One test appends a further PARAM line to it.
        /// </summary>
        private const string SharedParameters =
            "# This is a Revit shared parameter file.\n*META\tVERSION\tMINVERSION\nMETA\t2\t1\n*GROUP\tID\tNAME\nGROUP\t1\tRooms\n" +
            "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\n" +
            "PARAM\t5b1c8c2e-1111-4c3a-9d55-0a1b2c3d4e5f\tRoom Code\tTEXT\t\t1\t1\tThe code\t1\n" +
            "PARAM\t77e0a7a1-2222-4c3a-9d55-0a1b2c3d4e5f\tClear Height\tLENGTH\t\t1\t1\t\t1\n";

        /// <summary>
        /// Settings for Room Code differ only in Instance, which decides whether the binding is
        /// expected as an instance or a type parameter.
        /// </summary>
        private static ParameterSetting Setting(bool instance) =>
            new ParameterSetting(new SharedParameterData(NameId, "Room Code", new SharedParameterGroupData("Rooms"), ParameterTypes.Text, ParameterGroups.PG_DATA, "x"))
            {
                Instance = instance,
                RevitParameterGroup = new RevitParameterGroupData("PG_IDENTITY_DATA", "Identity Data")
            };

        /// <summary>
        /// Model changes must happen between Start and Commit. If the action throws, the using
        /// block is left before Commit, and the disposed transaction is rolled back.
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

        [Fact]
        public void XSManagerKeepsAValueInTheModelForEveryManagerOfTheDocument()
        {
            var doc = new Document();
            var repository = new XSManagerRepository();
            // The value is written through the manager for Equipment Data and kept in the document
            // itself, so a new repository reads it back.
            repository.GetXSManager(doc, SoftwareTitles.EquipmentData).SetFieldData("ConfigPath", @"C:\ed.xml", "Set path");

            // Equipment Data and Electrical Design share one manager instance per document, while
            // Standardized Data has none and throws InvalidOperationException. A different
            // document that was never written reads the field as an empty string.
            Assert.Same(repository.GetXSManager(doc, SoftwareTitles.EquipmentData), repository.GetXSManager(doc, SoftwareTitles.ElectricalDesign));
            Assert.Equal(@"C:\ed.xml", new XSManagerRepository().GetXSManager(doc, SoftwareTitles.EquipmentData).GetFieldData("ConfigPath"));
            Assert.Equal(string.Empty, repository.GetXSManager(new Document(true), SoftwareTitles.EquipmentData).GetFieldData("ConfigPath"));
            Assert.Throws<InvalidOperationException>(() => repository.GetXSManager(doc, SoftwareTitles.StandardizedData));
        }

        [Fact]
        public void SharedParameterServiceReadsAFileAndRestoresTheApplicationsFile()
        {
            using (var temp = new TempFolder())
            {
                File.WriteAllText(temp.File("shared.txt"), SharedParameters);
                // The application starts with its own file name. The service points it at the
                // requested file only for the read and must put "own.txt" back afterwards, also
                // when reading fails.
                var app = new Application { SharedParametersFilename = "own.txt" };
                var service = new SharedParameterService(app);

                var data = service.GetSharedParameterData(temp.File("shared.txt"));

                var group = Assert.Single(data.Groups);
                Assert.Equal("Rooms", group.Name);
                // TEXT maps to Text and LENGTH to ValueDouble, in file order, and the description
                // column is kept.
                Assert.Equal(new[] { ParameterTypes.Text, ParameterTypes.ValueDouble }, group.Parameters.Select(x => x.ParameterType).ToArray());
                Assert.Equal("The code", group.Parameters[0].Description);
                Assert.Equal("own.txt", app.SharedParametersFilename);

                // A path with no file behind it throws InvalidDataException, and the application's
                // file name must still be restored.
                Assert.Throws<InvalidDataException>(() => service.GetSharedParameterData(temp.File("missing.txt")));
                Assert.Equal("own.txt", app.SharedParametersFilename);
            }
        }

        [Fact]
        public void BindingServiceBindsToProjectCategoriesAndToFamilies()
        {
            using (var temp = new TempFolder())
            {
                File.WriteAllText(temp.File("shared.txt"), SharedParameters);
                var app = new Application { SharedParametersFilename = temp.File("shared.txt") };
                // The definition from the opened file is what ProjectHasBoundParameter compares
                // against.
                var file = app.OpenSharedParameterFile();
                var definition = file.Groups.get_Item("Rooms").Definitions.get_Item("Room Code");
                var service = new SharedParameterBindingService();

                var project = new Document(false, app);
                var rooms = new CategorySet();
                rooms.Insert(project.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms));
                var roomsAndAreas = new CategorySet();
                roomsAndAreas.Insert(project.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms));
                roomsAndAreas.Insert(project.Settings.Categories.get_Item(BuiltInCategory.OST_Areas));
                // A binding counts as present only when it covers every category of the set. After
                // binding to Rooms alone, the check against Rooms and Areas is false.
                Assert.False(service.ProjectHasBoundParameter(project, definition, rooms));
                InTransaction(project, () => service.BindToProject(project, file, new[] { Setting(true) }, rooms));
                Assert.True(service.ProjectHasBoundParameter(project, definition, rooms));
                Assert.False(service.ProjectHasBoundParameter(project, definition, roomsAndAreas));

                // Binding again with the wider set extends the existing binding, so both
                // categories now pass.
                InTransaction(project, () => service.BindToProject(project, file, new[] { Setting(true) }, roomsAndAreas));
                Assert.True(service.ProjectHasBoundParameter(project, definition, roomsAndAreas));
                // Binding the same parameter as a type parameter where it is already bound as an
                // instance parameter throws InvalidOperationException. Assert.Throws catches it,
                // so the transaction still commits.
                InTransaction(project, () => Assert.Throws<InvalidOperationException>(() => service.BindToProject(project, file, new[] { Setting(false) }, rooms)));

                var family = new Document(true, app);
                // For a family the Instance flag of the setting decides the parameter kind: false
                // gives a type parameter, which IsInstance then confirms.
                InTransaction(family, () => service.BindToFamily(family, file, new[] { Setting(false) }));
                Assert.True(service.FamilyHasBoundParameter(family, Setting(false).Parameter));
                Assert.False(family.FamilyManager.get_Parameter(NameId).IsInstance);
            }
        }

        [Fact]
        public void AReopenedModelKeepsItsBoundParametersAndOpensItsLinks()
        {
            using (var temp = new TempFolder())
            {
                File.WriteAllText(temp.File("shared.txt"), SharedParameters);
                var app = new Application { SharedParametersFilename = temp.File("shared.txt") };
                var file = app.OpenSharedParameterFile();
                var service = new SharedParameterBindingService();
                // The annex is saved first so that the link created later points at an existing
                // model file.
                new Document(false, app).SaveAs(temp.File("Annex.rvt"));
                var project = new Document(false, app);
                var rooms = new CategorySet();
                rooms.Insert(project.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms));
                InTransaction(project, () =>
                {
                    service.BindToProject(project, file, new[] { Setting(true) }, rooms);
                    // The room gets the Rooms category so that the binding gives it Room Code,
                    // which is then set to R-101.
                    var room = project.AddElement(new Autodesk.Revit.DB.Architecture.Room(new XYZ(0, 0, 0), new XYZ(10, 10, 3)) { Category = rooms.Cast<Category>().Single() });
                    room.get_Parameter(NameId).Set("R-101");
                    // RevitLinkOptions(false) creates the link with an absolute path, so the
                    // reopened link reports the full annex path.
                    var link = RevitLinkType.Create(project, ModelPathUtils.ConvertUserVisiblePathToModelPath(temp.File("Annex.rvt")), new RevitLinkOptions(false));
                    RevitLinkInstance.Create(project, link.ElementId);
                });
                project.SaveAs(temp.File("Model.rvt"));

                // A fresh Application with no shared parameter file reads the saved model, so the
                // binding, the room value and the link must all come from Model.rvt.
                var reopenedApp = new Application();
                var read = reopenedApp.OpenDocumentFile(temp.File("Model.rvt"));
                Assert.True(service.ProjectHasBoundParameter(read, file.Groups.get_Item("Rooms").Definitions.get_Item("Room Code"), rooms));
                // Assert.Single requires exactly one parameter named Room Code on the single room.
                var parameter = Assert.Single(new FilteredElementCollector(read).OfClass(typeof(Autodesk.Revit.DB.Architecture.Room)).Single().GetParameters("Room Code"));
                Assert.Equal("R-101", parameter.AsString());
                var linked = new FilteredElementCollector(read).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().Single().GetLinkDocument();
                Assert.Equal(temp.File("Annex.rvt"), linked.PathName);
                Assert.True(linked.IsLinked);
            }
        }

        /// <summary>Setup Families writes the rows' invariant text: yes/no words and numbers, on a comma-decimal machine too.</summary>
        [Fact]
        public void AFamilyTakesYesNoWordsAndInvariantNumbersOnACommaDecimalMachine()
        {
            using (var temp = new TempFolder())
            {
                // A YESNO parameter named Fire Door is appended to the shared text for this test
                // only.
                File.WriteAllText(temp.File("shared.txt"), SharedParameters + "PARAM\t88e0a7a1-3333-4c3a-9d55-0a1b2c3d4e5f\tFire Door\tYESNO\t\t1\t1\t\t1\n");
                var app = new Application { SharedParametersFilename = temp.File("shared.txt") };
                var definitions = app.OpenSharedParameterFile().Groups.get_Item("Rooms").Definitions;
                var family = new Document(true, app);
                var manager = family.FamilyManager;
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                // de-DE uses a comma as decimal separator, so double.Parse("12.5") under it gives
                // 125. The earlier culture is restored in the finally block.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    InTransaction(family, () =>
                    {
                        var fireDoor = manager.AddParameter((ExternalDefinition)definitions.get_Item("Fire Door"), BuiltInParameterGroup.PG_DATA, false);
                        var height = manager.AddParameter((ExternalDefinition)definitions.get_Item("Clear Height"), BuiltInParameterGroup.PG_DATA, false);
                        // The word "Yes" must be stored as the integer 1 and "12.5" as the double
                        // 12.5, whatever the current culture.
                        ParameterUtilities.SetFamilyParameter(family, fireDoor, "Yes");
                        ParameterUtilities.SetFamilyParameter(family, height, "12.5");

                        Assert.Equal(1, manager.CurrentType.AsInteger(fireDoor));
                        Assert.Equal(12.5, manager.CurrentType.AsDouble(height));
                    });
                }
                finally
                {
                    System.Globalization.CultureInfo.CurrentCulture = culture;
                }
            }
        }

        /// <summary>The shown and the stored text are invariant, on a comma-decimal machine too.</summary>
        [Fact]
        public void ALengthIsShownInTheChosenUnitAndStoredInInternalUnits()
        {
            // Picks the meter entry from the display units that are valid for the length spec.
            var meters = new DisplayUnitService().GetValidDisplayUnits(SpecTypeId.Length.TypeId).Single(x => x.EnumValue == UnitTypeId.Meters.TypeId);
            var setting = new ParameterSetting(new SharedParameterData(NameId, "Clear Height", new SharedParameterGroupData("Rooms"), ParameterTypes.Number, ParameterGroups.PG_DATA, SpecTypeId.Length.TypeId));
            var before = ServiceContainer.UnitConverter;
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // A UnitConverter is installed in the static ServiceContainer for this test and the
            // earlier one restored in finally. The collection attribute keeps the other tests of
            // the collection from running meanwhile.
            ServiceContainer.UnitConverter = new UnitConverter();
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // The display unit is set before the display text, so "3.048" is read in meters.
                setting.DisplayUnit = meters;
                setting.ValueDisplay = "3.048";
                setting.DefaultValue = "12.5";

                // Value is kept in feet, the internal length unit: 3.048 m / 0.3048 gives 10. The
                // default of 12.5 ft shows as 12.5 × 0.3048 = 3.81 m. All three strings are parsed
                // with the invariant culture, so a comma-decimal text such as "3,048" would fail
                // here.
                Assert.Equal(10, double.Parse(setting.Value, System.Globalization.CultureInfo.InvariantCulture), 6);
                Assert.Equal(3.048, double.Parse(setting.ValueDisplay, System.Globalization.CultureInfo.InvariantCulture), 6);
                Assert.Equal(3.81, double.Parse(setting.DefaultValueDisplay, System.Globalization.CultureInfo.InvariantCulture), 6);
            }
            finally
            {
                ServiceContainer.UnitConverter = before;
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
