/*
 * Adds the COBie shared parameters that the embedded default map binds to a family's category, and
 * fills chosen type parameters with values built from the family. It works either on an open
 * family document or on a .rfa file that it opens, saves and closes. SetupFamily(Document) does
 * every edit in one transaction and collects per-parameter problems in errors instead of stopping.
 * GetParameterValue picks a value for each field type, ConstructName and GetFieldValue build names
 * from the naming settings, and SetParameterValue writes to the family's current type.
 * CreateBackups copies files into a timestamped folder, and GetInvalidFiles lists files not saved
 * in the running Revit version.
 */
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.API.Services;
using JALRANIX.BIT.COBie.API.Services.Implementation;
using JALRANIX.BIT.Common.API.Localization;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    public class FamilySetupService : IFamilySetupService
    {
        private readonly Autodesk.Revit.ApplicationServices.Application _revitApp;

        public FamilySetupService(Autodesk.Revit.ApplicationServices.Application app)
        {
            // The application is needed to open family files by path, so a null one is refused
            // here rather than at first use.
            _revitApp = app ?? throw new ArgumentNullException(nameof(app));
        }

        /// <summary>
        /// Method to add parameters to an existing .rfa file
        /// </summary>
        public void SetupFamily(string famPath, FamilyProcessVM vm, DefinitionFile df, out List<string> errors)
        {
            Document doc;
            try
            {
                // The read-only check throws inside the try, so its message reaches the caller as
                // the inner message of the open-failed exception built below.
                if (new FileInfo(famPath).IsReadOnly)
                {
                    throw new Exception(string.Format(CobieResources.Warning_FileReadOnly, famPath));
                }

                doc = _revitApp.OpenDocumentFile(famPath);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(CobieResources.Warning_FamilyOpenFailed, famPath, e.Message), e);
            }

            // The file is saved and closed only after the overload returns, and errors collected
            // in the list do not prevent the save.
            SetupFamily(doc, vm, df, out errors);

            doc.Save();
            doc.Close(false);
        }

        public void SetupFamily(Document doc, FamilyProcessVM vm, DefinitionFile df, out List<string> errors)
        {
            errors = new List<string>();

            // The map always comes from the embedded default resource, so mapping changes stored
            // elsewhere play no part in family setup.
            var defaultMapping = SharedData.GetXmlFromEmbeddedFile(typeof(SharedData).Namespace + ".Resources.COBieParameterMap.xml");
            var xmlSerializer = new XmlSerializer(new BuiltInCategoryService(), new CategoryDataService(doc));
            var xDoc = new XmlDocument();
            xDoc.LoadXml(defaultMapping);

            // Retrieve mapping
            var map = xmlSerializer.DeSerializeParameterMap(xDoc);
            // A null map means the embedded XML gave no parameter map, so nothing is changed and
            // the caller gets an exception.
            if (map == null)
            {
                throw new InvalidOperationException("No parameter map was found in the embedded default");
            }

            // Get the mappings which are applicable to this family
            var mappings = map.Mappings.Where(x => (x.SheetType == CobieSheets.Component || x.SheetType == CobieSheets.Type ||
            x.SheetType == CobieSheets.System || x.SheetType == CobieSheets.Zone)
                && x.BICategories.Contains(doc.OwnerFamily.FamilyCategoryId.IntegerValue));

            // All parameter additions and value writes share this transaction. It commits even
            // when errors were collected, but an exception that escapes the loop skips Commit, so
            // disposing the transaction rolls everything back.
            using (Transaction t = new Transaction(doc, CobieResources.TransactionName_InsertParameters))
            {
                t.Start();
                foreach (var pm in mappings)
                {
                    // Find the family parameter for the given mapping
                    var param = doc.FamilyManager.get_Parameter(pm.RootParameterName);

                    // Component mappings become instance parameters and Type mappings become type
                    // parameters. For Zone and System mappings the name decides,
                    // case-insensitively: for example COBie.Type.Name contains type and becomes a
                    // type parameter, while COBie.System.Name becomes an instance one.
                    bool instanceParam = pm.SheetType == CobieSheets.Zone || pm.SheetType == CobieSheets.System ? !pm.RootParameterName.ToLower().Contains("type") : pm.SheetType != CobieSheets.Type;
                    // Create the parameter if it doesn't exist
                    if (param == null)
                    {
                        // The shared parameter is looked up by exact name across every group of
                        // the definition file, and the first match is taken. A missing one becomes
                        // an error naming the parameter and the family file, and that mapping is
                        // skipped.
                        var sp = df.Groups.SelectMany(x => x.Definitions).Where(x => x.Name == pm.RootParameterName).Cast<ExternalDefinition>().FirstOrDefault();
                        if (sp == null)
                        {
                            errors.Add(string.Format(CobieResources.Warning_SharedParameterNotFound, pm.RootParameterName, string.IsNullOrEmpty(doc.PathName) ? CommonResources.DefaultText_UnsavedFile :
                                Path.GetFileNameWithoutExtension(doc.PathName)));
                            continue;
                        }

                        try
                        {
                            // New parameters go under the Data group, as instance or type
                            // parameters as decided above. A failed add is recorded and the
                            // mapping is skipped.
                            param = doc.FamilyManager.AddParameter(sp, BuiltInParameterGroup.PG_DATA, instanceParam);
                        }
                        catch (Exception e)
                        {
                            errors.Add(string.Format(CobieResources.Warning_ParameterAddFailedFamily, pm.RootParameterName, string.IsNullOrEmpty(doc.PathName) ? CommonResources.DefaultText_UnsavedFile :
                                Path.GetFileNameWithoutExtension(doc.PathName), e.Message));
                            continue;
                        }
                    }

                    // Check if the mapping has settings
                    var fd = vm.Fields.AllFields.FirstOrDefault(x => x.RootParameterName == pm.RootParameterName);
                    // Values are written only to type parameters that have a matching field in the
                    // view model. Instance parameters and mappings with no field stop here,
                    // whether they were just added or already existed.
                    if (fd == null || instanceParam)
                    {
                        continue;
                    }

                    // Now evaluate value behaviour
                    IEnumerable<FamilyType> types;
                    switch (fd.FieldSetting)
                    {
                        case FieldSettings.None:
                            continue;
                        case FieldSettings.SetIfUnSetOnly:
                            // SetIfUnSetOnly keeps only the types whose value counts as unset: a
                            // double that is missing or within 0.0001 of zero (for example
                            // 0.00005), or an empty string. Other storage types always count as
                            // unset.
                            types = doc.FamilyManager.Types.Cast<FamilyType>().Where(x =>
                            {
                                switch (param.StorageType)
                                {
                                    case StorageType.Double:
                                        var value = x.AsDouble(param);
                                        return !value.HasValue || Math.Abs(value.Value) < 0.0001;
                                    case StorageType.String:
                                        return string.IsNullOrEmpty(x.AsString(param));
                                    default:
                                        // Cant Evaluate if its set, so recommend we just set it
                                        return true;
                                }
                            });
                            break;
                        case FieldSettings.SetAlways:
                            types = doc.FamilyManager.Types.Cast<FamilyType>();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    foreach (var typ in types)
                    {
                        // Determine value based on Parameter Type
                        var newVal = GetParameterValue(fd, doc, typ, vm.Settings);
                        // A null value, from a field type with no rule or from a source parameter
                        // the family lacks, leaves that type unchanged.
                        if (newVal != null)
                        {
                            // Apply on all the types
                            doc.FamilyManager.CurrentType = typ;
                            // FamilyManager.Set writes to the current type, which is switched to
                            // this type first, so each type gets its own value. A storage mismatch
                            // is recorded and the loop goes on with the next type.
                            try
                            {
                                SetParameterValue(doc, param, newVal); // We use document for seemless transaction
                            }
                            catch (Exception e)
                            {
                                errors.Add(e.Message);
                            }
                        }
                    }
                }

                t.Commit();
            }
        }

        /// <summary>
        /// Every backup goes into one folder under baseFolder named after the current minute, so
        /// two runs within the same minute share that folder.
        /// </summary>
        public void CreateBackups(string baseFolder, IEnumerable<string> files)
        {
            // Create main backup folder
            var backupFolder = Path.Combine(baseFolder, "PreCOBie " + DateTime.Now.ToString("yyyy_MM_dd HH_mm"));

            if (!Directory.Exists(backupFolder))
            {
                Directory.CreateDirectory(backupFolder);
            }

            foreach (var file in files)
            {
                // Determine file backup path
                var fn = file.Replace(baseFolder, backupFolder);
                // Each file keeps its path relative to baseFolder because that prefix is swapped
                // for the backup folder, and missing subfolders are created. For example,
                // baseFolder\Mech\Pump.rfa is copied to Mech\Pump.rfa inside the backup folder.
                var dirName = Path.GetDirectoryName(fn);
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName ?? throw new InvalidOperationException(string.Format(CommonResources.Error_GetDirectoryFailed, fn)));
                }

                // File.Copy is called without overwrite, so it throws when the target path already
                // holds a file, and that stops the remaining copies.
                File.Copy(file, fn);
            }
        }

        /// <summary>
        /// Every file is checked even after one fails. A file saved in another version is listed as
        /// its format and file name, and a file whose info cannot be read is listed with the error
        /// message.
        /// </summary>
        public List<string> GetInvalidFiles(IEnumerable<string> files)
        {
            var invalidFiles = new List<string>();

            foreach (var file in files)
            {
                try
                {
                    var b = BasicFileInfo.Extract(file);
                    if (!b.IsSavedInCurrentVersion)
                    {
                        invalidFiles.Add(b.Format + " : " + Path.GetFileName(file));
                    }
                }
                catch (Exception e)
                {
                    invalidFiles.Add(string.Format(CobieResources.Warning_FileInfoExtractFailed, e.Message, Path.GetFileName(file)));
                }
            }

            return invalidFiles;
        }

        #region Private Helpers

        /// <summary>
        /// Returns the value for a type parameter by field type, or null when there is none. The
        /// caller skips null, and SetParameterValue then needs a double or a string that matches
        /// the parameter's storage.
        /// </summary>
        private object GetParameterValue(FieldData fd, Document famDoc, FamilyType typ, SettingManager settings)
        {
            string documentName = string.IsNullOrEmpty(famDoc.PathName) ? CommonResources.DefaultText_UnsavedFile : Path.GetFileNameWithoutExtension(famDoc.PathName);
            switch (fd.FieldType)
            {
                // The type sheet's fields are its Name and Category (FieldsVM), the names the component sheet gives them TypeName and AssetType.
                case ColumnTypes.Name:
                case ColumnTypes.TypeName:
                    return ConstructName(typ, settings.NamingType, famDoc);
                case ColumnTypes.Category:
                case ColumnTypes.AssetType:
                    return ExportValueUtilities.GetExportCategory(typ, settings, famDoc);
                case ColumnTypes.Manufacturer:
                    // Manufacturer and model number are copied from the family's own built-in
                    // parameters for this type, or null when the family lacks that parameter.
                    return famDoc.FamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER) is FamilyParameter manufacturer ? typ.AsString(manufacturer) : null;
                case ColumnTypes.ModelNumber:
                    return famDoc.FamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL) is FamilyParameter model ? typ.AsString(model) : null;
                case ColumnTypes.Description:
                    // Without UseDescFromTypeProps the description joins the file name and the
                    // type name with an underscore; for example Pump and Large give Pump_Large.
                    if (!settings.UseDescFromTypeProps)
                    {
                        return (documentName + "_" + typ.Name);
                    }
                    else
                    {
                        return famDoc.FamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION) is FamilyParameter description ? typ.AsString(description) : null;
                    }
                case ColumnTypes.ReplacementCost:
                    // AsDouble returns a nullable double. A present value boxes as a plain double,
                    // which SetParameterValue accepts, and an empty one gives null, which is
                    // skipped.
                    return famDoc.FamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_COST) is FamilyParameter cost ? typ.AsDouble(cost) : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The value's runtime type must match the parameter's storage: a double for Double and a
        /// string for String. A mismatch, or any other storage type, throws a message naming the
        /// parameter and the file, and the caller records it as an error.
        /// </summary>
        private void SetParameterValue(Document famDoc, FamilyParameter p, object value)
        {
            string documentName = string.IsNullOrEmpty(famDoc.PathName) ? CommonResources.DefaultText_UnsavedFile : Path.GetFileNameWithoutExtension(famDoc.PathName);
            switch (p.StorageType)
            {
                case StorageType.Double:
                    if (value is double d1)
                    {
                        famDoc.FamilyManager.Set(p, d1);
                    }
                    else
                    {
                        throw new Exception(string.Format(CobieResources.Warning_FamilyParameterMismatchDouble, p.Definition.Name, documentName));
                    }

                    break;
                case StorageType.String:
                    if (value is string s)
                    {
                        famDoc.FamilyManager.Set(p, s);
                    }
                    else
                    {
                        throw new Exception(string.Format(CobieResources.Warning_FamilyParameterMismatchString, p.Definition.Name, documentName));
                    }

                    break;
                default:
                    throw new Exception(string.Format(CobieResources.Warning_FamilyParameterStorageType, p.Definition.Name, documentName));
            }
        }

        /// <summary>
        /// Joins the non-empty field values in their configured order, adding the separator after
        /// each one when UseSeparator is set, then trims one trailing separator. For example, Pump,
        /// an empty value and Large with the separator - give Pump-Large- and then Pump-Large.
        /// </summary>
        private string ConstructName(FamilyType e, NamingConfiguration cfg, Document famDoc)
        {
            string result = string.Empty;

            foreach (var f in cfg.Fields)
            {
                var val = GetFieldValue(f, e, famDoc);
                if (string.IsNullOrEmpty(val))
                {
                    continue;
                }

                result += cfg.UseSeparator ? val + cfg.Separator : val;
            }

            if (cfg.UseSeparator && !string.IsNullOrEmpty(cfg.Separator) && result.EndsWith(cfg.Separator))
            {
                result = result.Substring(0, result.Length - cfg.Separator.Length);
            }

            return result;
        }

        /// <summary>
        /// A built-in or named parameter that the family lacks yields an empty string, which
        /// ConstructName skips.
        /// </summary>
        private string GetFieldValue(NamingFieldData field, FamilyType e, Document famDoc)
        {
            switch (field.FieldValue)
            {
                case NameFields.FileName:
                    return string.IsNullOrEmpty(famDoc.PathName) ? CommonResources.DefaultText_UnsavedFile : Path.GetFileNameWithoutExtension(famDoc.PathName);
                case NameFields.Manual:
                    return field.FieldText;
                case NameFields.Description:
                    // The Description field reads this type's Mark parameter.
                    var p = famDoc.FamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (p == null)
                    {
                        return string.Empty;
                    }

                    return e.AsString(p);
                case NameFields.Category:
                    return famDoc.OwnerFamily?.Category != null ? famDoc.OwnerFamily.Category.Name : string.Empty;
                case NameFields.FamilyName:
                    // FamilyName returns the name of the family type being set.
                    return e.Name;
                case NameFields.Manufacturer:
                    var m = famDoc.FamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER);
                    if (m == null)
                    {
                        return string.Empty;
                    }

                    return e.AsString(m);
                case NameFields.Model:
                    // The Model field reads this type's Type Mark parameter.
                    var d = famDoc.FamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                    if (d == null)
                    {
                        return string.Empty;
                    }

                    return e.AsString(d);
                case NameFields.Parameter:
                    // The Parameter field looks up a family parameter by the name held in
                    // FieldText.
                    var rawP = famDoc.FamilyManager.get_Parameter(field.FieldText);
                    if (rawP != null)
                    {
                        return GetParameterRawValue(rawP, e);
                    }

                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        private string GetParameterRawValue(FamilyParameter p, FamilyType typ)
        {
            switch (p.StorageType)
            {
                case StorageType.None:
                    return typ.AsString(p);
                case StorageType.Integer:
                    return typ.AsInteger(p).ToString();
                case StorageType.Double:
                    return typ.AsDouble(p).ToString();
                case StorageType.String:
                    return typ.AsString(p);
                case StorageType.ElementId:
                    // An element id is written as its integer value. The invalid id gives null,
                    // which ConstructName treats as empty and skips.
                    var eId = typ.AsElementId(p);
                    if (eId != ElementId.InvalidElementId)
                    {
                        return eId.IntegerValue.ToString();
                    }

                    return null;
                default:
                    // Any other storage type throws. GetParameterValue is called outside the try
                    // in SetupFamily, so this exception escapes the setup transaction before
                    // Commit.
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }

}
