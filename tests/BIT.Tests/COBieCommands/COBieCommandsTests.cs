using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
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
        private static Contact NewContact(string email) =>
            new Contact(email, email, "Owner", "ACME", null, "555", "", "", "", "", "", "", "", "", "", "", "");

        private static T Add<T>(Document doc, T element, BuiltInCategory category, string name) where T : Element
        {
            element.Category = doc.Settings.Categories.get_Item(category);
            element.Name = name;
            return doc.AddElement(element);
        }

        [Fact]
        public void SettingsExportedFromOneProjectAreImportedIntoAnother()
        {
            using (var folder = new TempFolder())
            {
                var source = new Document();
                var repository = source.GetDocumentRepository();
                repository.Contacts.Contacts.Add(NewContact("owner@acme.com"));
                repository.Settings.Currency = "EUR";
                repository.Save();
                var config = new SettingsConfiguration { Title = "Office", Author = "Me", Date = new DateTime(2024, 1, 2) };
                CmdExportSettings.ExportSettings(source, folder.File("a.xml"), config);
                Assert.Equal("Office", JALRANIX.BIT.COBie.Core.UIUtility.GetSettingsConfiguration(folder.File("a.xml")).Title);

                var target = new Document();
                var own = target.GetDocumentRepository();
                own.Contacts.Contacts.Add(NewContact("fm@acme.com"));
                own.Save();
                CmdImportSettings.ImportSettings(target, folder.File("a.xml"), ImportMode.AddIgnore);
                var merged = target.GetDocumentRepository();
                Assert.Equal(new[] { "fm@acme.com", "owner@acme.com" }, merged.Contacts.Contacts.Select(x => x.EmailText));
                Assert.NotEqual("EUR", merged.Settings.Currency);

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
            new ModelSetupService().SetupModel(doc, out _);
            var family = Add(doc, new Family(), BuiltInCategory.OST_Doors, "Single");
            var kept = Add(doc, new FamilySymbol(family), BuiltInCategory.OST_Doors, "900x2100");
            var dropped = Add(doc, new FamilySymbol(family), BuiltInCategory.OST_Doors, "800x2100");
            var door1 = doc.AddElement(new FamilyInstance(kept));
            var door2 = doc.AddElement(new FamilyInstance(kept));
            var door3 = doc.AddElement(new FamilyInstance(dropped));
            var map = doc.GetDocumentRepository().ParameterMap;

            var vm = new IdentifyVMService(doc).GetIdentifyVM(map, CmdSelect.FlagParameters);
            var doors = vm.Categories.Single(x => x.BicId == (int)BuiltInCategory.OST_Doors);
            Assert.All(doors.Types, x => Assert.True(x.IsChecked));
            doors.Types.Single(x => x.ElemID == dropped.Id.IntegerValue).IsChecked = false;
            doors.Types.SelectMany(x => x.Instances).Single(x => x.ElemID == door2.Id.IntegerValue).IsChecked = false;

            var result = new SetExportElementsService(doc).SetCurrentElements(vm, map);

            Assert.Empty(result.StorageTypeErrors);
            Assert.Equal(1, kept.LookupParameter("COBie.Type").AsInteger());
            Assert.Equal(0, dropped.LookupParameter("COBie.Type").AsInteger());
            Assert.Equal(new[] { 1, 0, 1 }, new[] { door1, door2, door3 }.Select(x => x.LookupParameter("COBie").AsInteger()));
            Assert.False(new IdentifyVMService(doc).GetIdentifyVM(map, CmdSelect.FlagParameters).Categories
                .Single(x => x.BicId == (int)BuiltInCategory.OST_Doors).Types.Single(x => x.ElemID == dropped.Id.IntegerValue).IsChecked);
        }

        [Fact]
        public void FamilySetupAddsTheCOBieParametersAndTypeValuesToTheFamily()
        {
            var doc = new Document(true) { Title = "Single" };
            doc.OwnerFamily.FamilyCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Doors);
            using (var t = new Transaction(doc, "Types"))
            {
                t.Start();
                doc.FamilyManager.NewType("900x2100");
                t.Commit();
            }

            var vm = new FamilyProcessVM(true);
            foreach (var field in vm.Fields.AllFields)
            {
                field.SetToDefault();
                field.SetNone = field.FieldType != ColumnTypes.Name;
            }

            var errors = CmdFamilySetup.SetupFamilies(doc.Application, doc, vm);

            Assert.Empty(errors);
            Assert.True(doc.FamilyManager.get_Parameter("COBie.Component.Name").IsInstance);
            var typeName = doc.FamilyManager.get_Parameter("COBie.Type.Name");
            Assert.False(typeName.IsInstance);
            Assert.All(doc.FamilyManager.Types.Cast<FamilyType>(), x => Assert.False(string.IsNullOrEmpty(x.AsString(typeName))));
            Assert.Equal(string.Empty, doc.Application.SharedParametersFilename);
        }
    }
}
