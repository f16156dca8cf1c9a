/*
 * Checks the Revit side of the add-in: opening the manager from CmdPickLists and
 * CmdClassifications, writing a chosen value to selected elements, their types, the COBie category
 * parameter and every family type, and the manager following the selection and the closing of a
 * document. Env resets the static manager through reflection, saves settings whose pick list is a
 * two-system workbook, and joins CMApp to a Window and Notes in place of the real UI. It also
 * hooks CMApp onto Idling and DocumentClosed, which the tests raise by hand. Env.Show runs a
 * ribbon command and then loads the selected database, so Apply has entries to pick from. Dispose
 * resets the manager and CMApp.UIManager, so the next test starts fresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BIT.Tests.StandardizedData;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.StandardizedData.Core;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using JALRANIX.BIT.StandardizedData.Revit;
using JALRANIX.BIT.StandardizedData.Revit.API.Services;
using JALRANIX.BIT.StandardizedData.Revit.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Revit.App;
using JALRANIX.BIT.StandardizedData.Revit.Commands;
using JALRANIX.BIT.StandardizedData.Revit.Services.Implementation;
using OfficeOpenXml;
using Xunit;
using static JALRANIX.BIT.ClassificationManager.API.Enums;

namespace BIT.Tests.StandardizedDataRevit
{
    [Collection("ServiceContainer")]
    public class StandardizedDataRevitTests
    {
        /// <summary>
        /// Takes the place of NotifyService's windows.
        /// </summary>
        private class Notes : INotifyService
        {
            /// <summary>
            /// Messages in the order they were shown, kept as text so tests can match fragments.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// Keeps the primary and the secondary text joined by a space.
            /// </summary>
            public void ShowMessageWithDescription(string title, string primaryMessage, string secondaryMessage) => Messages.Add(primaryMessage + " " + secondaryMessage);
            /// <summary>
            /// Keeps only the primary text.
            /// </summary>
            public void ShowMessageWithDescription(string title, string primaryMessage, string secondaryMessage, AutodeskMessagebox.AutodeskMessageboxImages image) => Messages.Add(primaryMessage);
            /// <summary>
            /// Keeps one message per exception.
            /// </summary>
            public void ShowErrors(string message, List<Exception> errors) => Messages.AddRange(errors.Select(x => x.Message));
        }

        /// <summary>
        /// Takes the place of the manager's window.
        /// </summary>
        private class Window : IUIManager
        {
            /// <summary>
            /// Show and Hide set this flag, and availability simply follows it.
            /// </summary>
            public bool IsUIOpen { get; private set; }
            public bool IsUIAvailable => IsUIOpen;
            public void ShowUI(IntPtr? mainWindowHandle = default) => IsUIOpen = true;
            public void HideUI() => IsUIOpen = false;
        }

        private class NoCobie : ICobieDataService
        {
            /// <summary>
            /// Names no COBie parameter for any type or document, so the default Env writes only
            /// the workbook's parameters.
            /// </summary>
            public string GetCobieParameterName(CobieParameterType paramType, Document doc) => null;
        }

        /// <summary>
        /// The pick list's settings, and CMApp joined as BitApp joins it; the shared manager is made
        /// anew for each test.
        /// </summary>
        private sealed class Env : IDisposable
        {
            private readonly PublicSite _site = new PublicSite();
            public readonly Notes Notes = new Notes();
            public readonly Window Window = new Window();
            public readonly UIControlledApplication Revit = new UIControlledApplication();

            /// <summary>
            /// The manager is reset first, and the settings are saved before any command runs, so
            /// the next manager reads this pick list.
            /// </summary>
            public Env()
            {
                NewManager();
                var settings = _site.Settings.GetSettings();
                settings.StandardizedData.ShowPublicDbs = false;
                settings.StandardizedData.CurrentPickListPath = Workbook(_site.Temp);
                _site.Settings.SaveSettings(settings);
                CMApp.UIManager = Window;
                // Assignment errors and warnings from ExtEventAssign go to Notes, where the tests
                // read them.
                CMApp.EventAssign = ExternalEvent.Create(new ExtEventAssign(new ApplyService(new NoCobie()), Notes));
                Revit.Idling += CMApp.Idling;
                Revit.ControlledApplication.DocumentClosed += CMApp.DocumentClosed;
            }

            /// <summary>
            /// Sets the private static _managerService to null, so the next ManagerService access
            /// builds a new manager. If the field is not found, GetField returns null and SetValue
            /// throws a NullReferenceException.
            /// </summary>
            private static void NewManager() =>
                typeof(ServiceManagerStandardizedData).GetField("_managerService", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            /// <summary>
            /// Runs the ribbon command and loads the database that it shows.
            /// </summary>
            public async Task<ManagerVM> Show(UIApplication app, IExternalCommand command)
            {
                string message = null;
                Assert.Equal(Result.Succeeded, command.Execute(new ExternalCommandData { Application = app }, ref message, new ElementSet()));
                var manager = ServiceManagerStandardizedData.ManagerService.GetManager();
                Assert.Empty(await ((ClassificationDatabaseVM)manager.SelectedMainTab).LoadSystemGroups());
                return manager;
            }

            /// <summary>
            /// Resets in reverse of the constructor and leaves CMApp without a window. The Idling
            /// and DocumentClosed handlers stay attached to this Env's own application object.
            /// </summary>
            public void Dispose()
            {
                NewManager();
                CMApp.UIManager = null;
                _site.Dispose();
            }
        }

        /// <summary>
        /// Two Parts entries carry the wall and door ids. The Parameters sheet binds "Parts Number"
        /// per instance and "Parts Description" per type, which is why the tests read the number on
        /// elements and the description on types. No Rooms parameter is listed.
        /// </summary>
        private static string Workbook(TempFolder temp)
        {
            using (var package = new ExcelPackage())
            {
                ClassificationDatabaseTests.AddSheet(package, "Parts", "Element",
                    new object[] { "Level", "Number", "Description", "Category" },
                    new object[] { 1, "P1", "Doors", -2000023 },
                    new object[] { 1, "P2", "Walls", -2000011 });
                ClassificationDatabaseTests.AddSheet(package, "Rooms", "Space", new object[] { "Level", "Number", "Description" }, new object[] { 1, "R1", "Office" });
                var parameters = package.Workbook.Worksheets.Add("Parameters");
                object[][] rows =
                {
                    new object[] { "*PARAM", "GUID", "NAME", "DATATYPE", "DATACATEGORY", "VISIBLE", "TYPE v INSTANCE" },
                    new object[] { "PARAM", Guid.NewGuid().ToString(), "Parts Number", "TEXT", "", 1, "Instance" },
                    new object[] { "PARAM", Guid.NewGuid().ToString(), "Parts Description", "TEXT", "", 1, "Type" }
                };
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        parameters.Cells[3 + r, 1 + c].Value = rows[r][c];
                package.SaveAs(new FileInfo(temp.File("Codes.xlsx")));
            }

            return temp.File("Codes.xlsx");
        }

        /// <summary>
        /// Opens the document in a new application with the given elements selected. No elements
        /// gives an empty selection.
        /// </summary>
        private static UIApplication Open(Document doc, params Element[] selection)
        {
            var app = new UIApplication(new Application(), doc);
            app.ActiveUIDocument.Selection.SetElementIds(selection.Select(x => x.Id).ToList());
            return app;
        }

        /// <summary>
        /// Selects the entry with this key in the selected system, where Single throws if it is
        /// missing, and then runs Apply.
        /// </summary>
        private static void Apply(ManagerVM manager, string key)
        {
            manager.SelectedSystem.SelectedValue = manager.SelectedSystem.System.AllEntries.Single(x => x.Key == key);
            manager.CmdApply.Execute(null);
        }

        [Fact]
        public async Task AssignBindsTheParametersAndWritesTheSelectionOrItsSimilarTypesBlankOnly()
        {
            using (var env = new Env())
            {
                var doc = new Document();
                var family = doc.AddElement(new Family { Name = "Basic", Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls) });
                var type = doc.AddElement(new FamilySymbol(family) { Name = "Generic" });
                var a = doc.AddElement(new FamilyInstance(type));
                var b = doc.AddElement(new FamilyInstance(type));
                var manager = await env.Show(Open(doc, a), new CmdPickLists());

                // With ApplyAll off, only the selected instance a is written.
                manager.ApplyAll = false;
                Apply(manager, "P1");
                // The instance parameter is set on a only, while the type parameter gets P1's
                // description "Doors".
                Assert.Equal(new[] { "P1", null }, new[] { a, b }.Select(x => x.LookupParameter("Parts Number").AsString()));
                Assert.Equal("Doors", type.LookupParameter("Parts Description").AsString());
                Assert.True(manager.SelectedSystem.SelectedValue.ShowApplied);

                // All instances of the type, where the value is blank.
                manager.ApplyAll = true;
                Apply(manager, "P2");
                Assert.Equal(new[] { "P1", "P2" }, new[] { a, b }.Select(x => x.LookupParameter("Parts Number").AsString()));
                Assert.Equal("Doors", type.LookupParameter("Parts Description").AsString());
                Assert.Empty(env.Notes.Messages);
            }
        }

        [Fact]
        public async Task AssignWritesKeyAndDescriptionToTheCOBieCategoryParameterOfTheDocumentsSettings()
        {
            using (var env = new Env())
            {
                // Replaces the event with one whose ApplyService can look up COBie parameter
                // names.
                CMApp.EventAssign = ExternalEvent.Create(new ExtEventAssign(new ApplyService(new CobieDataService()), env.Notes));
                var doc = new Document();
                // Sets up the COBie parameters on the document before the family exists, so its
                // type has "COBie.Type.Category".
                new JALRANIX.BIT.COBie.Revit.API.Services.Implementation.ModelSetupService().SetupModel(doc, out _);
                var family = doc.AddElement(new Family { Name = "Box", Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel) });
                var type = doc.AddElement(new FamilySymbol(family) { Name = "Small" });
                var box = doc.AddElement(new FamilyInstance(type));
                var manager = await env.Show(Open(doc, box), new CmdPickLists());

                manager.SetCOBieParameters = true;
                Apply(manager, "P1");

                // The value is the key, " : " and the description, written on the type.
                Assert.Equal("P1 : Doors", type.LookupParameter("COBie.Type.Category").AsString());
                Assert.Empty(env.Notes.Messages);
            }
        }

        [Fact]
        public async Task AssignInAFamilyWritesEveryType()
        {
            using (var env = new Env())
            {
                var doc = new Document(true);
                // The family type is added inside a transaction, so the family has two types
                // before the command runs.
                using (var t = new Transaction(doc, "Types"))
                {
                    t.Start();
                    doc.FamilyManager.NewType("Large");
                    t.Commit();
                }

                var manager = await env.Show(Open(doc), new CmdPickLists());
                // With no selection in this document, the Products group is selected.
                Assert.Equal(SystemFunctions.Products, manager.SelectedGroup.Function);
                Apply(manager, "P2");

                var fm = doc.FamilyManager;
                // Every family type, including the new "Large", gets both values.
                foreach (FamilyType type in fm.Types)
                    Assert.Equal(("P2", "Walls"), (type.AsString(fm.get_Parameter("Parts Number")), type.AsString(fm.get_Parameter("Parts Description"))));
                Assert.Empty(env.Notes.Messages);
            }
        }

        [Fact]
        public async Task AssignWarnsOfAnEmptySelectionAndReportsTheValuesItCannotSet()
        {
            using (var env = new Env())
            {
                var doc = new Document();
                var room = doc.AddElement(new SpatialElement { Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms) });
                var app = Open(doc);
                var manager = await env.Show(app, new CmdPickLists());
                // An empty selection only warns. The single message starts with the no-instances
                // warning.
                Apply(manager, manager.SelectedSystem.System.AllEntries[0].Key);
                Assert.StartsWith(CMResources.Warning_NoInstances, Assert.Single(env.Notes.Messages));

                // The workbook lists no parameters of the rooms' system.
                app.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { room.Id });
                // Idling lets CMApp pick up the new room selection before Apply runs.
                env.Revit.RaiseIdling();
                Apply(manager, "R1");
                // The workbook lists no "Rooms Number", so the value is reported as one that
                // cannot be set, and the entry is not marked applied.
                Assert.Contains(env.Notes.Messages, x => x.Contains("Rooms Number"));
                Assert.False(manager.SelectedSystem.SelectedValue.ShowApplied);
            }
        }

        [Fact]
        public async Task ManagerFollowsTheSelectionAndClosingTheDocumentClearsItsSearches()
        {
            using (var env = new Env())
            {
                var doc = new Document();
                var family = doc.AddElement(new Family { Name = "Basic", Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls) });
                var wall = doc.AddElement(new FamilyInstance(doc.AddElement(new FamilySymbol(family))));
                var room = doc.AddElement(new SpatialElement { Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms) });
                var app = Open(doc, wall);
                // With a wall selected, the command is reported available.
                Assert.True(new AvailManager().IsCommandAvailable(app, new CategorySet()));

                string message = null;
                new CmdClassifications().Execute(new ExternalCommandData { Application = app }, ref message, new ElementSet());
                // CmdClassifications opens on a built-in database, unlike CmdPickLists below,
                // which shows the pick list.
                Assert.NotEqual(BuiltInDatabases.None, ((ClassificationDatabaseVM)ServiceManagerStandardizedData.ManagerService.GetManager().SelectedMainTab).DB.BuiltInType);
                var manager = await env.Show(app, new CmdPickLists());
                Assert.True(env.Window.IsUIOpen);
                var parts = manager.SelectedSystem;
                // The wall selection preselects Parts and narrows its category filter to Walls.
                Assert.Equal(("Parts", "Walls"), (parts.System.Title, parts.CategoryFilter));

                parts.SearchTerm = "door";
                app.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { room.Id });
                env.Revit.RaiseIdling();
                // After selecting a room and raising Idling, the manager switches to the Spaces
                // group and resets the Parts filter to Any.
                Assert.Equal(SystemFunctions.Spaces, manager.SelectedGroup.Function);
                Assert.Equal("Any", parts.CategoryFilter);

                // Closing a document clears the search text that was set above.
                env.Revit.ControlledApplication.RaiseDocumentClosed(1);
                Assert.Equal(string.Empty, parts.SearchTerm);
            }
        }
    }
}
