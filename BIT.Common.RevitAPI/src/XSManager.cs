/*
 * Keeps named string values in Revit extensible storage on one host element: the project
 * information in a project, or the owner family in a family document. The constructor finds the
 * schema by GUID or creates it, and creating it also attaches an empty entity. GetFieldData and
 * SetFieldData attach an entity on demand when the host has none, and each write opens its own
 * transaction, retrying in a sub-transaction when that throws. DoesDocumentHaveFieldData is a
 * static, read-only check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Exceptions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace BIT.Common.RevitAPI
{
    public class XSManager
    {

        /// <summary>
        /// The schema GUID as text; new Guid parses it, so text that is not a GUID throws
        /// FormatException.
        /// </summary>
        private readonly string _myId;
        private readonly string _vendorId;
        private readonly string _schemaName;
        private readonly string _schemaDescription;
        /// <summary>
        /// Maps each field name to its documentation. Every field is created as a string, and
        /// AttachEntity clears these same names.
        /// </summary>
        private readonly Dictionary<string, string> _fields;
        private readonly Schema _schema;

        public Document RevitDoc { get; }

        /// <summary>
        /// Schema.Lookup searches schemas already loaded in the Revit session, so a schema created
        /// for one document is found for the next. When it is found, nothing is written and no
        /// transaction is opened.
        /// </summary>
        public XSManager(Document doc, [Localizable(false)] string myGuid, [Localizable(false)] string vendorId, [Localizable(false)] string schName, [Localizable(false)] string schDesc,
            Dictionary<string, string> fields, string transactionName = "Add Extensible Storage")
        {
            RevitDoc = doc ?? throw new ArgumentNullException(nameof(doc));
            _myId = myGuid ?? throw new ArgumentNullException(nameof(myGuid));
            _vendorId = vendorId;
            _schemaName = schName ?? throw new ArgumentNullException(nameof(schName));
            _schemaDescription = schDesc ?? throw new ArgumentNullException(nameof(schDesc));
            _fields = fields;
            if (transactionName == null)
            {
                throw new ArgumentNullException(nameof(transactionName));
            }

            var schema = Schema.Lookup(new Guid(_myId));
            if (schema != null)
            {
                _schema = schema;
            }
            else
            {
                try
                {
                    using (var trans = new Transaction(RevitDoc, transactionName))
                    {
                        if (trans.Start() != TransactionStatus.Started)
                        {
                            throw new TransactionFailureException("Transaction failed to start");
                        }

                        _schema = CreateSchema();
                        trans.Commit();
                    }
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
                {
                    // Starting a transaction throws this Revit exception in cases such as one
                    // already being open. The retry therefore uses a sub-transaction, which runs
                    // inside that open transaction.
                    ServiceContainer.CommonLogger.AddLine($"First chance InvalidOperation exception trying to create transaction for XS Manager: {ex}", true, ".ctor");
                    try
                    {
                        using (var trans = new SubTransaction(RevitDoc))
                        {
                            if (trans.Start() != TransactionStatus.Started)
                            {
                                throw new TransactionFailureException("Transaction failed to start", ex);
                            }

                            _schema = CreateSchema();
                            trans.Commit();
                        }
                    }
                    catch (Exception ex1)
                    {
                        ServiceContainer.CommonLogger.AddLine($"Exception trying to create sub-transaction for XS Manager: {ex1}", true, ".ctor");
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and rethrown unchanged.
                    ServiceContainer.CommonLogger.AddLine($"First chance General exception trying to create transaction for XS Manager: {ex}", true, ".ctor");
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads one field, with no transaction when an entity already exists. When the host has
        /// none and attachEntityIfInvalid is true, an entity with every field empty is attached
        /// first. A first read on a fresh document therefore returns an empty string but still
        /// changes the document.
        /// </summary>
        public string GetFieldData(string fieldName, bool attachEntityIfInvalid = true, string transactionName = "Set Extensible Storage")
        {
            // project family document must use other than Document.ProjectInformation
            var pi = RevitDoc.IsFamilyDocument ? (Element)RevitDoc.OwnerFamily : RevitDoc.ProjectInformation;
            var entity = pi.GetEntity(_schema);
            if (entity.IsValid())
            {
                return entity.Get<string>(_schema.GetField(fieldName));
            }

            // With attaching turned off, a missing entity reads as an empty string, the same as a
            // stored empty value.
            if (!attachEntityIfInvalid)
            {
                return string.Empty;
            }

            try
            {
                using (var trans = new Transaction(RevitDoc, transactionName))
                {
                    trans.Start();
                    AttachEntity(_schema);
                    trans.Commit();
                }
            }
            catch
            {
                // Any failure of the transaction path, not only an open transaction, leads to this
                // sub-transaction retry.
                using (var trans = new SubTransaction(RevitDoc))
                {
                    trans.Start();
                    AttachEntity(_schema);
                    trans.Commit();
                }
            }

            // The entity is fetched again because the earlier one reflects the state before
            // attaching.
            entity = pi.GetEntity(_schema);
            return entity.Get<string>(_schema.GetField(fieldName));
        }

        /// <summary>
        /// Makes sure the entity exists, then stores the value. Attaching and writing run in
        /// separate transactions, named setTransactionName and transactionName, so a first write to
        /// a host can leave two undo steps.
        /// </summary>
        public void SetFieldData(string fieldName, string fieldValue, string transactionName, string setTransactionName = "Set Extensible Storage")
        {
            var pi = RevitDoc.IsFamilyDocument ? (Element)RevitDoc.OwnerFamily : RevitDoc.ProjectInformation;
            var entity = pi.GetEntity(_schema);
            if (!entity.IsValid())
            {
                try
                {
                    using (var trans = new Transaction(RevitDoc, setTransactionName))
                    {
                        trans.Start();
                        AttachEntity(_schema);
                        trans.Commit();
                    }
                }
                catch
                {
                    using (var trans = new SubTransaction(RevitDoc))
                    {
                        trans.Start();
                        AttachEntity(_schema);
                        trans.Commit();
                    }
                }

                entity = pi.GetEntity(_schema);
            }

            var field = _schema.GetField(fieldName);
            try
            {
                using (var trans = new Transaction(RevitDoc, transactionName))
                {
                    trans.Start();
                    // A null value is stored as an empty string. The entity is a copy, so the
                    // change reaches the host only through SetEntity.
                    entity.Set(field, fieldValue ?? string.Empty);
                    pi.SetEntity(entity);
                    trans.Commit();
                }
            }
            catch
            {
                using (var trans = new SubTransaction(RevitDoc))
                {
                    trans.Start();
                    entity.Set(field, fieldValue ?? string.Empty);
                    pi.SetEntity(entity);
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Makes no changes. Returns false when the schema is not loaded in the session, when the
        /// host has no entity, or when the field holds null or empty text.
        /// </summary>
        public static bool DoesDocumentHaveFieldData(Document doc, string schemaId, string fieldName)
        {
            var schema = Schema.Lookup(new Guid(schemaId));
            if (schema == null)
            {
                return false;
            }

            var pi = doc.IsFamilyDocument ? (Element)doc.OwnerFamily : doc.ProjectInformation;
            var entity = pi.GetEntity(schema);
            if (!entity.IsValid())
            {
                return false;
            }

            return !string.IsNullOrEmpty(entity.Get<string>(schema.GetField(fieldName)));
        }

        /// <summary>
        /// Builds a fresh entity with every field in _fields set to empty text and sets it on the
        /// host, replacing any entity of that schema already there. Callers run it only when none
        /// is present, inside a transaction or sub-transaction.
        /// </summary>
        private void AttachEntity(Schema schema)
        {
            if (schema == null)
            {
                throw new ArgumentNullException(nameof(schema));
            }

            var entity = new Entity(schema);
            foreach (var field in _fields.Select(k => schema.GetField(k.Key)))
            {
                entity.Set(field, string.Empty);
            }

            if (RevitDoc.IsFamilyDocument)
            {
                RevitDoc.OwnerFamily.SetEntity(entity);
            }
            else
            {
                RevitDoc.ProjectInformation.SetEntity(entity);
            }
        }

        private Schema CreateSchema()
        {
            var sb = new SchemaBuilder(new Guid(_myId));
            // A vendor id limits reading and writing to add-ins with that vendor id; without one,
            // the schema is public.
            if (!string.IsNullOrEmpty(_vendorId))
            {
                sb.SetReadAccessLevel(AccessLevel.Vendor);
                sb.SetWriteAccessLevel(AccessLevel.Vendor);
                sb.SetVendorId(_vendorId);
            }
            else
            {
                sb.SetReadAccessLevel(AccessLevel.Public);
                sb.SetWriteAccessLevel(AccessLevel.Public);
            }

            sb.SetSchemaName(_schemaName);
            sb.SetDocumentation(_schemaDescription);
            foreach (var field in _fields)
            {
                sb.AddSimpleField(field.Key, typeof(string)).SetDocumentation(field.Value);
            }

            // Finish registers the schema, and the empty entity is attached at once inside the
            // constructor's transaction.
            var retSchema = sb.Finish();
            AttachEntity(retSchema);
            return retSchema;
        }
    }
}
