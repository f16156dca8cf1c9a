/*
 * Stores COBie settings, a list of Revit IDs and zone data as XML strings in Revit extensible
 * storage on the document. Two XSManager instances split the data: one holds the settings and ID
 * fields, the other holds only zones. The Save methods write a document's OuterXml into a named
 * field, and the Get methods read the field back and parse it, returning null when the field is
 * empty. During construction the current settings schema is looked up first. If it is absent,
 * UpgradeOld reads older schemas from the project information element, writes their contents into
 * the new fields through both managers, and erases the old schemas.
 */
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.API.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Xml;
using BITRevitAPI = BIT.Common.RevitAPI;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    /// <summary>
    /// Provides data repository functionality using Revit's Extensible Storage.
    /// </summary>
    public class DataRepositoryExtensibleStorage : IDataRepository
    {
        /// <summary>
        /// Holds the COBieDataStore and IDList fields under the settings schema GUID; in this class
        /// only the upgrade path writes IDList.
        /// </summary>
        private readonly BITRevitAPI.XSManager _xsManager;
        /// <summary>
        /// A separate manager with its own schema GUID that holds just the Zones field.
        /// </summary>
        private readonly BITRevitAPI.XSManager _xsManagerZones;
        private readonly Document _doc;

        /// <summary>
        /// Initializes a new instance of the DataRepositoryExtensibleStorage class.
        /// </summary>
        /// <param name="doc">The Revit document to store data in.</param>
        public DataRepositoryExtensibleStorage(Document doc)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));

            // Check if we need to upgrade from old format
            bool isNew = (Schema.Lookup(new Guid("6f6a9a2a-414a-4973-9307-96b37b79878d")) == null);

            // Initialize XSManager for settings data
            Dictionary<string, string> atts = new Dictionary<string, string>
            {
                { "COBieDataStore", "The stored COBie settings data." },
                { "IDList", "List of all Revit ID's and their related contacts." }
            };

            _xsManager = new BITRevitAPI.XSManager(
                doc, 
                "6f6a9a2a-414a-4973-9307-96b37b79878d", 
                "", 
                "COBie_XS", 
                "Extensible storage data related to COBie extension.", 
                atts, 
                string.Format(CommonResources.TransactionName_AddExtensible, CobieResources.Label_COBie));

            // Initialize XSManager for zones data
            Dictionary<string, string> zoneAtts = new Dictionary<string, string>
            {
                { "Zones", "All zones stored in this project for COBie" }
            };

            _xsManagerZones = new BITRevitAPI.XSManager(
                doc, 
                "e0fc673a-2f54-4f88-b168-186716faaff4", 
                "", 
                "COBie_XS_Zones", 
                "Extensible storage data related to COBie extension Zones.", 
                zoneAtts, 
                string.Format(CommonResources.TransactionName_AddExtensible, CobieResources.ExtensibleStorage_Zones));

            // Upgrade old format if needed
            if (isNew)
            {
                // This runs last so that _xsManager and _xsManagerZones already exist, because the
                // upgrade writes through both; isNew was taken before either manager was
                // constructed.
                UpgradeOld(doc);
            }
        }

        /// <summary>
        /// Saves COBie settings data to the document.
        /// </summary>
        /// <param name="data">The XML document containing settings data.</param>
        public void SaveSettingsData(XmlDocument data)
        {
            // A null document is stored as an empty string, which GetSettingsData reports as null,
            // so saving null and reading it back gives null.
            _xsManager.SetFieldData("COBieDataStore", data?.OuterXml ?? string.Empty, 
                CommonResources.TransactionName_SetExtensible, "Set Extensible Storage");
        }

        /// <summary>
        /// Retrieves COBie settings data from the document.
        /// </summary>
        /// <returns>The XML document containing settings data, or null if not found.</returns>
        public XmlDocument GetSettingsData()
        {
            // The second argument is true only when the document is not a linked document.
            string settingsData = _xsManager.GetFieldData("COBieDataStore", !_doc.IsLinked, 
                CommonResources.TransactionName_SetExtensible);

            if (string.IsNullOrEmpty(settingsData))
                return null;

            XmlDocument data = new XmlDocument();
            // LoadXml throws XmlException if the stored text is not well-formed XML; nothing here
            // catches it, so the caller receives it.
            data.LoadXml(settingsData);

            return data;
        }

        /// <summary>
        /// Saves zone data to the document.
        /// </summary>
        /// <param name="data">The XML document containing zone data.</param>
        public void SaveZoneData(XmlDocument data)
        {
            // Null data is stored as an empty string, which GetZoneData then returns as null.
            _xsManagerZones.SetFieldData("Zones", data?.OuterXml ?? string.Empty, 
                CobieResources.TransactionName_UpgradeZones, "Set Extensible Storage");
        }

        /// <summary>
        /// Retrieves zone data from the document.
        /// </summary>
        /// <returns>The XML document containing zone data, or null if not found.</returns>
        public XmlDocument GetZoneData()
        {
            string zoneData = _xsManagerZones.GetFieldData("Zones", !_doc.IsLinked, 
                CommonResources.TransactionName_SetExtensible);

            if (string.IsNullOrEmpty(zoneData))
                return null;

            XmlDocument data = new XmlDocument();
            // As with settings, malformed stored XML makes LoadXml throw to the caller.
            data.LoadXml(zoneData);

            return data;
        }

        /// <summary>
        /// Upgrades old extensible storage format to new format.
        /// </summary>
        /// <param name="myDoc">The document containing old format data.</param>
        private void UpgradeOld(Document myDoc)
        {
            if (myDoc == null)
                throw new ArgumentNullException(nameof(myDoc));

            // Every old schema is read from this single ProjectInformation element.
            ProjectInfo projectInfo = myDoc.ProjectInformation;
            
            // Upgrade settings and ID data
            Schema schema = Schema.Lookup(new Guid("b17817ab-bebb-4b67-a256-2c5534eaa86c"))
                ?? Schema.Lookup(new Guid("9de4afdf-2410-4a07-bb5a-31533f8536e8"));

            // The first GUID is checked before the second; whichever schema is found is both read
            // here and erased later.
            if (schema != null)
            {
                Entity entity = projectInfo.GetEntity(schema);

                // An invalid entity means the element carries no data for this schema, so the
                // settings upgrade is skipped while zones are still processed below.
                if (entity.IsValid())
                {
                    // Get old data
                    string contacts = entity.Get<string>(schema.GetField("Contacts"));
                    string data = entity.Get<string>(schema.GetField("IDList"));
                    string settings = entity.Get<string>(schema.GetField("Settings"));

                    // Combine into new format
                    XmlDocument upgradedSettings = new XmlDocument();
                    XmlDeclaration xmldecl = upgradedSettings.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                    upgradedSettings.AppendChild(xmldecl);

                    // The new store wraps the old pieces in a COBieData root marked Version 2.0,
                    // giving for example <COBieData
                    // Version="2.0"><ContactList>…</ContactList><COBieSettings>…</COBieSettings></COBieData>.
                    XmlNode settingsElement = upgradedSettings.CreateElement("COBieData");
                    XmlAttribute versionAttribute = upgradedSettings.CreateAttribute("Version");
                    versionAttribute.Value = "2.0";
                    settingsElement.Attributes?.Append(versionAttribute);

                    // Import contacts
                    XmlDocument contactDocument = new XmlDocument();
                    try
                    {
                        // Any failure here, such as text that does not parse or has no ContactList
                        // element, is only logged, and the upgraded data then lacks contacts.
                        contactDocument.LoadXml(contacts);
                        XmlNode contactList = contactDocument.GetElementsByTagName("ContactList")[0];
                        XmlNode importedContactList = upgradedSettings.ImportNode(contactList, true);
                        settingsElement.AppendChild(importedContactList);
                    }
                    catch (Exception ex)
                    {
                        SharedData.Log.AddLine($"Exception reading old contacts: {ex}", true, "UpgradeOld");
                    }

                    // Import settings
                    XmlDocument cobieSettings = new XmlDocument();
                    try
                    {
                        // Like the contacts block, a parse failure or a missing COBieSettings
                        // element is logged and that section is left out.
                        cobieSettings.LoadXml(settings);
                        XmlNode settingsNode = cobieSettings.GetElementsByTagName("COBieSettings")[0];
                        XmlNode importedSettings = upgradedSettings.ImportNode(settingsNode, true);
                        settingsElement.AppendChild(importedSettings);
                    }
                    catch (Exception ex)
                    {
                        SharedData.Log.AddLine($"Exception reading old settings: {ex}", true, "UpgradeOld");
                    }

                    // The root is appended after its children are filled in and becomes the
                    // document's single element after the declaration.
                    upgradedSettings.AppendChild(settingsElement);

                    // Save new data
                    bool saved = true;
                    try
                    {
                        // IDList is copied unchanged; if either write throws, saved is set to
                        // false and the old schema is kept.
                        _xsManager.SetFieldData("IDList", data, 
                            CobieResources.TransactionName_UpgradeReferences, "Set Extensible Storage");
                        _xsManager.SetFieldData("COBieDataStore", upgradedSettings.OuterXml, 
                            CobieResources.TransactionName_UpgradeSettings, "Set Extensible Storage");
                    }
                    catch (Exception ex)
                    {
                        saved = false;
                        SharedData.Log.AddLine($"Exception saving field data: {ex}", true, "UpgradeOld");
                    }

                    // Remove old schema
                    if (saved)
                    {
                        try
                        {
                            // Erasing a schema needs an open transaction on the document; a failed
                            // erase is logged and the old data stays in place.
                            using (Transaction trx = new Transaction(myDoc, CobieResources.TransactionName_DeleteOldXs))
                            {
                                trx.Start();
                                // The old schema is erased only after the new fields were saved, so
                                // its data is kept if saving failed.
                                myDoc.EraseSchemaAndAllEntities(schema);
                                trx.Commit();
                            }
                        }
                        catch (Exception ex)
                        {
                            SharedData.Log.AddLine($"Exception erasing old schema: {ex}", true, "UpgradeOld");
                        }
                    }
                }
            }

            // Upgrade zones data
            Schema zoneSchema = Schema.Lookup(new Guid("aeccc270-1699-451a-a27f-ba7d9ddaa207"));
            // Without an old zone schema there is nothing more to upgrade.
            if (zoneSchema == null)
                return;

            Entity zoneEntity = projectInfo.GetEntity(zoneSchema);

            if (zoneEntity.IsValid())
            {
                string zoneData = zoneEntity.Get<string>(zoneSchema.GetField("Zones"));
                // This write sits outside any try block, so a failure propagates out of the
                // constructor before the old zone schema is erased.
                _xsManagerZones.SetFieldData("Zones", zoneData, 
                    CobieResources.TransactionName_UpgradeZones, "Set Extensible Storage");
            }

            // Remove old zone schema
            try
            {
                // This is reached whenever the old zone schema exists, even when the project
                // information held no valid entity for it.
                using (Transaction trx = new Transaction(myDoc, CobieResources.TransactionName_DeleteOldXs))
                {
                    trx.Start();
                    myDoc.EraseSchemaAndAllEntities(zoneSchema);
                    trx.Commit();
                }
            }
            catch (Exception ex)
            {
                SharedData.Log.AddLine($"Exception erasing old zone schema: {ex}", true, "UpgradeOld");
            }
        }
    }
}
