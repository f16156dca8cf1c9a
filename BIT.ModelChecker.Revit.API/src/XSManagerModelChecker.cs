/*
 * Keeps three string fields (config path, last report, check data) in an extensible storage entity
 * on a DataStorage element of the document. The constructor finds the schema by its fixed GUID. If
 * the schema is not registered yet, the constructor builds it in a transaction and copies data
 * from two older schemas. If that transaction cannot start, StartupError is set and both accessors
 * do nothing. GetFieldData only reads and never creates storage. SetFieldData finds or creates the
 * storage element, caches it in _storageElement, and writes each value in its own transaction.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Localization;

#endregion

namespace JALRANIX.BIT.ModelChecker.Revit.API {
    internal class XSManagerModelChecker {
        // Unique ID for model checker schema, preferred format here is {ProductName}_{YourName}_{Year}{Month}_XS_V{Version}
        private readonly Guid _currentSchemaGuid = new Guid("74c21ea7-ca15-45ea-a4a4-352d891475fb");
        // Revit Document
        private readonly Document _revitDoc;
        // Current Schema
        private Schema _schema;

        // Current StorageElement
        private DataStorage _storageElement;

        // Error OnStartup
        private bool _startupError;

        public XSManagerModelChecker(Document doc) {
            _revitDoc = doc;
            // Schema setup runs during construction, so the document must accept a new transaction
            // whenever the schema has not been registered yet.
            InitializeXs();
        }


        public bool StartupError => _startupError;

        // Get data as string from specificed field
        public string GetFieldData([Localizable(false)] string fieldName) {
            if( !StartupError ) {
                // A missing storage element leaves the cache null, so the next call searches
                // again. Reading never adds an element to the document.
                _storageElement = _storageElement ?? GetDataStorage();
                if( _storageElement != null ) {
                    var theEntity = _storageElement.GetEntity(_schema);
                    var theField = _schema.GetField(fieldName);
                    // An invalid entity means the element carries no data for this schema, and
                    // that reads as an empty string.
                    return !theEntity.IsValid() ? string.Empty : theEntity.Get<string>(theField);
                }
            }

            return string.Empty;
        }

        // Store string with specified field
        public bool SetFieldData([Localizable(false)] string fieldName, string fieldValue) {
            if(StartupError) {
                return false;
            }

            try {
                // CreateDataStorage commits its own transaction before this method opens the one
                // that writes the field.
                _storageElement = _storageElement ?? GetDataStorage() ?? CreateDataStorage();

                // Get existing entity from data storage
                var theEntity = _storageElement.GetEntity(_schema);
                // A found element carries a valid entity by GetDataStorage's filter, and a created
                // one is initialized with one. Either way this guard normally passes.
                if( !theEntity.IsValid() ) {
                    return false;
                }

                var theField = _schema.GetField(fieldName);
                // The same transaction name is used whichever field is being written.
                using( var tx = new Transaction(
                    _revitDoc, MCResources.TransactionNames_StoreConfigPath) ) {
                    tx.Start();
                    // Set name in entity
                    theEntity.Set(theField, fieldValue);

                    // Finally set the entity on the datastorage element object

                    _storageElement.SetEntity(theEntity);
                    tx.Commit();
                }

                return true;
            }
            catch {
                // Any exception, such as a failed field lookup or transaction, is reported only as
                // false.
                return false;
            }
        }

        private void InitializeXs() {
            // Current Initialize Routine
            var v7Schema = Schema.Lookup(_currentSchemaGuid);
            // When the schema already exists, the method returns here, so the upgrades below run
            // only in the call that builds the schema.
            if( v7Schema != null ) {
                _schema = v7Schema;
                return;
            }

            // Create Schema
            using( var schTrans = new Transaction(
                _revitDoc,
                string.Format(
                    CommonResources.TransactionName_AddExtensible,
                    CommonResources.Application_Title_MC_Short)) ) {
                // A transaction that does not start leaves _schema null, and StartupError then
                // blocks every later read and write.
                if( schTrans.Start() != TransactionStatus.Started ) {
                    _startupError = true;
                    return;
                }

                // Build the Schema object
                var b = new SchemaBuilder(_currentSchemaGuid);
                // Allow anyone to read the object
                b.SetReadAccessLevel(AccessLevel.Public);

                // Allow anyone to write the object
                b.SetWriteAccessLevel(AccessLevel.Public);

                // Required by Revit to begin with a letter, underscores and numbers allowed but nothing else.
                b.SetSchemaName("ModelChecker_XS_V7_2");

                // optional :: requires .NET 4.0
                b.SetDocumentation(
                    "The extensible storage data related to the Revit Model Checker starting at version 7.2.");

                // create a field to store an xml string
                b.AddSimpleField(UtilityRevit.XsNameConfigPath, typeof(string)).SetDocumentation(
                    "The current path to the configuration file.");

                b.AddSimpleField(UtilityRevit.XsNameLastReport, typeof(string)).SetDocumentation(
                    "The xml string giving data from the last report in this file");

                b.AddSimpleField(UtilityRevit.XsNameCheckData, typeof(string)).SetDocumentation(
                    "The xml string that stored check states and ids for this model");

                // Finish registers the schema and returns it. The fields must be added before this
                // call.
                _schema = b.Finish();
                schTrans.Commit();
            }

            // Upgrade Old versions
            try {
                // The upgrades need _schema to be set, so they run after the schema exists. The v6
                // copy runs first, so values from the newer private schema overwrite it when both
                // are present. Failures are logged, not thrown.
                CheckPreviousVersionUpgrade();
                CheckV7PrivateUpgrade();
            }
            catch( Exception ex ) {
                ModelChecker.API.SharedData.Log.AddLine(
                    $"Error upgrading old schema data: {ex}", true);
            }
        }

        private void CheckPreviousVersionUpgrade() {
            // Check if a v6 schema exists, and upgrade it if so
            var v6Schema = Schema.Lookup(
                new Guid("57b85df3-1346-4183-8d82-c0dc6d29f443"));
            if( v6Schema == null ) {
                return;
            }

            // The v6 data lives on the project information element rather than on a DataStorage
            // element.
            var theEntity =
                _revitDoc.ProjectInformation?.GetEntity(v6Schema);
            if( theEntity == null || !theEntity.IsValid() ) {
                return;
            }

            var authoritativeConfigPath =
                theEntity.Get<string>(
                    v6Schema.GetField(
                        UtilityRevit.XsNameConfigPath));
            var lastReport = theEntity.Get<string>(
                v6Schema.GetField(
                    UtilityRevit.XsNameLastReport));
            // The v6 schema supplies only the config path and the last report; the check data
            // field keeps its current value.
            SetFieldData(
                UtilityRevit.XsNameConfigPath, authoritativeConfigPath);
            SetFieldData(UtilityRevit.XsNameLastReport, lastReport);
        }

        private void CheckV7PrivateUpgrade() {
            // Check if a V7 EXT schema exists, and upgrade it if so
            var sOld = Schema.Lookup(
                new Guid("db15bdfa-23ba-4e05-bcf6-4637dcd1c74a"));
            if( sOld == null ) {
                return;
            }

            // The old data is taken from the first DataStorage element carrying a valid entity of
            // the old schema.
            var theElement =
                new FilteredElementCollector(_revitDoc).OfClass(
                    typeof(DataStorage)).Cast<DataStorage>().FirstOrDefault(
                    x => x.GetEntity(sOld).IsValid());

            // check if theElement is null before accessing entity
            if (theElement == null) {
                return;
            }

            var theEnt =
                theElement.GetEntity(sOld);
            if( theEnt == null
                || !theEnt.IsValid() ) {
                return;
            }

            var authoritativeConfigPath =
                theEnt.Get<string>(
                    sOld.GetField(UtilityRevit.XsNameConfigPath));
            var lastReport = theEnt.Get<string>(
                sOld.GetField(UtilityRevit.XsNameLastReport));
            var authoritativeCheckData = theEnt.Get<string>(
                sOld.GetField(UtilityRevit.XsNameCheckData));
            // All three fields are copied, and each SetFieldData call runs its own transaction.
            SetFieldData(
                UtilityRevit.XsNameConfigPath, authoritativeConfigPath);
            SetFieldData(UtilityRevit.XsNameLastReport, lastReport);
            SetFieldData(
                UtilityRevit.XsNameCheckData, authoritativeCheckData);
        }


        // Returns current DataStorage Element
        private DataStorage GetDataStorage() {
            // The storage element is identified only by carrying a valid entity of the current
            // schema. If several carry one, the first returned by the collector is used.
            return new FilteredElementCollector(_revitDoc).OfClass(typeof(DataStorage)).Cast<DataStorage>()
                .FirstOrDefault(x => x.GetEntity(_schema).IsValid());
        }

        // Creates new DataStorage Element and returns it
        private DataStorage CreateDataStorage() {
            using( var tx = new Transaction(
                _revitDoc, MCResources.TransactionName_CreateDataStorage) ) {
                tx.Start();
                var newStorageElement = DataStorage.Create(_revitDoc);

                // Every field starts empty so the entity is valid, which lets SetFieldData accept
                // the new element.
                var ent = new Entity(_schema);
                var cfgPathField =
                    _schema.GetField(UtilityRevit.XsNameConfigPath);
                var lastFileDataField =
                    _schema.GetField(UtilityRevit.XsNameLastReport);
                var checkDataField =
                    _schema.GetField(UtilityRevit.XsNameCheckData);
                ent.Set(cfgPathField, string.Empty);
                ent.Set(lastFileDataField, string.Empty);
                ent.Set(checkDataField, string.Empty);
                newStorageElement.SetEntity(ent);
                // The element is returned after commit. SetFieldData stores it in the cache so
                // later calls reuse it.
                tx.Commit();
                return newStorageElement;
            }
        }
    }
}
