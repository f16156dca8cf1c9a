/*
 * Tests the COBie API outside Revit: settings, contacts and parameter map written to and read back
 * from an in-memory store, the embedded parameter map, contact validation before saving, and the
 * Excel exporter filling a template. The Revit-side services come from FakeCategories and
 * FakeModelStore. Both test classes share one FakeCategories per test, so category ids stay
 * consistent between serializing and deserializing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.API.Services.Implementation;
using OfficeOpenXml;
using Xunit;

namespace BIT.Tests.COBie
{
    [Collection("ServiceContainer")]
    public class CobieApiTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test numbers category ids afresh, in
        /// first-use order.
        /// </summary>
        private readonly FakeCategories _categories = new FakeCategories();

        /// <summary>
        /// A new serializer on every call; both category services come from the same fake, so ids
        /// written by one serializer resolve in another.
        /// </summary>
        private XmlSerializer Serializer() => new XmlSerializer(_categories, _categories);

        [Fact]
        public void StoredSettingsContactsAndMapReadBackEqual()
        {
            // The store starts with no settings XML, so the first service falls back to defaults
            // for settings and contacts.
            var store = new FakeModelStore(_categories);
            var first = new SettingsService(store, Serializer(), store, store);
            Assert.True(first.SettingsLoadedAsDefault && first.ContactsLoadedAsDefault);

            // Values of several kinds are changed away from their defaults (contact e-mail, enums,
            // text, naming fields, category and attribute flags) so that anything dropped on the
            // round trip shows in the XML comparison below.
            first.Contacts.CreateNewContact();
            first.Contacts.Contacts[0].AllFields.First(x => x.DataType == Enums.ColumnTypes.Email).Value = "a@b.c";
            var s = first.Settings;
            s.IDType = Enums.IDStyle.Mapped;
            s.Linear = Enums.LinearUnit.mm;
            s.Currency = "EUR";
            s.SystemCategoryOption = Enums.SystemCategoryOptions.CMUniFormat;
            s.NamingType.Fields[2].FieldValue = Enums.NameFields.Custom;
            s.NamingType.Fields[2].FieldText = "Model";
            s.CategorySettings[0].AsRoom = false;
            s.Attributes[0].ParamLists[1].Params[0].IsChecked = true;
            var map = new ParameterMap();
            // Four mappings; only COBie.Space.Name is bound to rooms, the other three to
            // assemblies.
            foreach (var root in new[] { "COBie", "COBie.ExternalIdentifier", "COBie.Type.ExternalIdentifier", "COBie.Space.Name" })
            {
                var m = new ParameterMapping(root, true, Enums.CobieSheets.Space, Enums.ColumnTypes.Name, Enums.DataTypes.Text);
                m.Fields.Add(new ParameterMappingField { Text = root });
                m.BICategories.Add(_categories.GetBuiltInCategoryId(root == "COBie.Space.Name" ? "OST_Rooms" : "OST_Assemblies"));
                map.Mappings.Add(m);
            }
            // The fourth mapping, COBie.Space.Name, gets a second field that is plain text, so a
            // mix of parameter and text fields is stored.
            map.Mappings[3].Fields.Add(new ParameterMappingField { Text = " - ", IsPlainText = true });
            first.ParameterMap = map;
            first.Save();
            Assert.Equal("COBieData", store.Settings.DocumentElement.Name);

            // A second service over the same store must read back everything the first saved, with
            // no part loaded as default.
            var second = new SettingsService(store, Serializer(), store, store);
            Assert.False(second.SettingsLoadedAsDefault || second.ContactsLoadedAsDefault || second.ParameterMapLoadedAsDefault);
            // The contact keeps its ID through the round trip rather than receiving a new one.
            Assert.Equal(first.Contacts.Contacts[0].ID, second.Contacts.Contacts[0].ID);
            // One date is passed to both serializations so the time of writing cannot make the two
            // XML strings differ.
            var date = DateTime.Today;
            Assert.Equal(Serializer().SerializeData(first.Contacts, first.Settings, first.ParameterMap, date: date).OuterXml,
                Serializer().SerializeData(second.Contacts, second.Settings, second.ParameterMap, date: date).OuterXml);
        }

        [Fact]
        public void EmbeddedParameterMapLoadsAndAnswersSingleParameters()
        {
            var doc = new XmlDocument();
            doc.LoadXml(SharedData.GetXmlFromEmbeddedFile(typeof(SharedData).Namespace + ".Resources.COBieParameterMap.xml"));
            var map = Serializer().DeSerializeParameterMap(doc);

            // A parameter without a custom mapping answers its own name.
            Assert.Equal("COBie.Facility.LinearUnits", map.GetSingleParamName("COBie.Facility.LinearUnits"));
            Assert.Contains(_categories.GetBuiltInCategoryId("OST_Doors"), map.Mappings.First(x => x.RootParameterName == "COBie").BICategories);
            Assert.False(map.ParameterHasCustomMapping("COBie.Type.Name"));

            // Adding a field turns COBie.Type.Name into a custom mapping and marks the map dirty;
            // from then on asking it for a single name throws, as it does for a name the map
            // lacks.
            map.Mappings.First(x => x.RootParameterName == "COBie.Type.Name").Fields.Add(new ParameterMappingField { Text = "Type Mark" });
            Assert.True(map.IsDirty && map.ParameterHasCustomMapping("COBie.Type.Name"));
            Assert.Throws<InvalidOperationException>(() => map.GetSingleParamName("COBie.Type.Name"));
            Assert.Throws<InvalidOperationException>(() => map.GetSingleParamName("COBie.Nothing"));
        }

        [Fact]
        public void ContactsAreSavedOnlyWhenValid()
        {
            var vm = new ContactDialogVM();
            var validator = new ContactValidator(new FieldRequirementService(new SettingManager()));
            // The view model asks for validation through this event and reports a successful save
            // through SaveContacts with itself as argument.
            vm.ValidateContacts += () => validator.DoContactValidation(vm.Contacts);
            ContactDialogVM saved = null;
            vm.SaveContacts += x => saved = x;

            vm.CreateNewContact();
            var contact = vm.EditingContact;
            // A new, empty contact fails validation: nothing is saved, and the text names the
            // missing Company field and the invalid e-mail.
            Assert.False(vm.SaveCurrent());
            Assert.Null(saved);
            Assert.Contains(Enums.GetDisplayValue(Enums.ColumnTypes.Company), contact.ValidationText);
            Assert.Contains(CobieResources.Warning_Contact_InvalidEmail, contact.ValidationText);

            // The contacts list shows the new contact by its e-mail as it is typed.
            var changed = new List<string>();
            contact.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // One e-mail-shaped value in every field satisfies both the required-field check and
            // the e-mail check.
            foreach (var f in contact.AllFields) { f.Value = "x@y.z"; }
            Assert.Equal(new[] { nameof(Contact.EmailText) }, changed);
            Assert.True(vm.SaveCurrent());
            Assert.Same(vm, saved);
            // A successful save clears both the dirty flag and the contact's validation error.
            Assert.False(vm.IsDirty || contact.HasValidationError);

            // A contact without a CreatedBy field (an older stored one) is refused by that name.
            contact.AllFields.Remove(contact.AllFields.First(x => x.DataType == Enums.ColumnTypes.CreatedBy));
            Assert.False(vm.SaveCurrent());
            Assert.Contains(Enums.GetDisplayValue(Enums.ColumnTypes.CreatedBy), contact.ValidationText);
        }

        [Fact]
        public void ExporterFillsTheTemplateAndAppends()
        {
            using (var tmp = new TempFolder())
            {
                // The template is built here: a Contact sheet with the headers Email and
                // ExtIdentifier in row 1 and an empty Zone sheet.
                var template = tmp.File("template.xlsx");
                using (var p = new ExcelPackage(new FileInfo(template)))
                {
                    var contact = p.Workbook.Worksheets.Add("Contact");
                    contact.Cells[1, 1].Value = "Email";
                    contact.Cells[1, 2].Value = "ExtIdentifier";
                    p.Workbook.Worksheets.Add("Zone");
                    p.Save();
                }

                var progress = new List<double>();
                var exporter = new CobieExporter(template);
                // Every reported percentage is kept so the run can check that none is infinite or
                // NaN, including in the call that exports only the empty Zone sheet.
                exporter.ExportProgressChanged += (pct, msg) => progress.Add(pct);
                var settings = new ExportSettings { FilePath = tmp.File("out.xlsx") };
                // The contact carries a Phone value, a column the template lacks, and an empty
                // external identifier.
                SheetModel Contacts() => new SheetModel(Enums.CobieSheets.Contact)
                {
                    Export = true,
                    ExportObjects = { new ExportObjectModel(new Dictionary<Enums.ColumnTypes, string> { { Enums.ColumnTypes.Email, "a@b.c" }, { Enums.ColumnTypes.ExternalId, "" }, { Enums.ColumnTypes.Phone, "1" } }) }
                };

                // After the first call CreateNew is false, so each later export appends to the
                // same output file instead of starting a new one.
                string Export(params SheetModel[] sheets)
                {
                    exporter.Export(new ExportModel(settings, sheets.ToList()), out var error);
                    settings.CreateNew = false;
                    return error;
                }
                SheetModel EmptyZone() => new SheetModel(Enums.CobieSheets.Zone) { Export = true };

                // The first export reports Phone as a problem yet still writes the file; the
                // second appends the same contact again; an export of the empty Zone sheet alone
                // returns no error.
                Assert.Contains("Phone", Export(Contacts(), EmptyZone()));
                Export(Contacts(), EmptyZone());
                Assert.Null(Export(EmptyZone()));

                Assert.All(progress, x => Assert.False(double.IsInfinity(x) || double.IsNaN(x)));
                using (var p = new ExcelPackage(new FileInfo(settings.FilePath)))
                {
                    var sheet = p.Workbook.Worksheets["Contact"];
                    // Row 1 holds the headers and row 2 the first contact, so the e-mail in row 3
                    // is the one appended by the second export.
                    Assert.Equal("a@b.c", sheet.Cells[3, 1].Value);
                    // The empty external identifier of the first contact is written as the
                    // not-applicable text.
                    Assert.Equal(CobieResources.DefaultText_NA, sheet.Cells[2, 2].Value);
                }
            }
        }
    }
}
