/*
 * Caches extensible storage managers per software title and Revit document, creating one on first
 * request. GetXSManager returns a cached manager whose document is still valid and equal to the
 * one passed. Otherwise it builds a new one from the fixed schema settings for that title and
 * appends it to that title's list. ForceRecreateManager drops the matching cached manager before
 * delegating to GetXSManager, so the caller receives a freshly built instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using Autodesk.Revit.DB;

namespace BIT.Common.RevitAPI.Services.Implementation
{
    public class XSManagerRepository : IXSManagerRepository
    {
        /// <summary>
        /// Keyed by software title; each list can hold managers for several documents. Managers
        /// whose document became invalid are skipped by lookup but stay in the list.
        /// </summary>
        private readonly Dictionary<SoftwareTitles, List<XSManager>> _managers = new Dictionary<SoftwareTitles, List<XSManager>>();

        /// <summary>
        /// A null document throws ArgumentNullException from FindManager; a creation exception
        /// propagates before anything is cached.
        /// </summary>
        public XSManager GetXSManager(Document doc, SoftwareTitles software)
        {
            //Check, if we already have a manager for this document and software title
            var manager = FindManager(doc, software);
            if (manager != null)
                return manager;
            manager = CreateManager(doc, software);

            //Look for list of managers for this software title
            if (_managers.ContainsKey(software))
            {
                _managers[software].Add(manager);
            }
            else
                _managers.Add(software, new List<XSManager> { manager });
            return manager;
        }

        public XSManager ForceRecreateManager(Document doc, SoftwareTitles software)
        {
            //Check, if we already have a manager for this document and software title
            var manager = FindManager(doc, software);

            //Remove existing manager
            if (manager != null)
            {
                // FindManager returns non-null only when this title's list exists, so this
                // indexing cannot miss the key.
                _managers[software].Remove(manager);
            }
            return GetXSManager(doc, software);
        }

        private XSManager FindManager(Document doc, SoftwareTitles software)
        {
            if (doc == null) { throw new ArgumentNullException(nameof(doc)); }
            if (!_managers.ContainsKey(software))
                return null;
            // IsValidObject is tested first, so a manager whose document is no longer valid is
            // passed over rather than compared.
            return _managers[software].FirstOrDefault(x => x.RevitDoc.IsValidObject && Equals(x.RevitDoc, doc));
        }

        /// <summary>
        /// Picks the field entries, GUID, schema name and description fixed for the title, then
        /// passes them with the document to XSManager.
        /// </summary>
        private XSManager CreateManager(Document doc, SoftwareTitles software)
        {
            var dataDict = new Dictionary<string, string>();
            string guid;
            string schemaName;
            string xsDescription;
            switch (software)
            {
                // Only ClassificationManager, EquipmentData and SpatialData get a manager here; other
                // titles throw.
                case SoftwareTitles.StandardizedData:
                    throw new InvalidOperationException("Standardized Data does not use extensible storage");
                case SoftwareTitles.Cobie:
                    throw new InvalidOperationException($"COBie needs several xs managers that are initialized individually");
                case SoftwareTitles.ModelChecker:
                    throw new InvalidOperationException($"Model Checker uses a different implementation of XS");
                case SoftwareTitles.ClassificationManager:
                    dataDict.Add(Constants.FnExcelPath, "The path to the classification database");
                    guid = "8f0d3c52-5b7e-4a61-9c2e-2d4f6a1b7e93";
                    schemaName = "ClassificationManager_XS";
                    xsDescription = "Extensible storage for Classification Manager";
                    break;
                case SoftwareTitles.EquipmentData:
                    dataDict.Add(Constants.FnConfigPath, "The path to the configuration file");
                    guid = "4e62a2dd-e2fb-471c-88a7-5686cf1928e6";
                    schemaName = "EquipmentData_XS";
                    xsDescription = "Extensible storage for Equipment Data";
                    break;
                case SoftwareTitles.SpatialData:
                    dataDict.Add(Constants.FnConfig, "The configuration data");
                    guid = "be53d31c-844b-4e1f-b65d-6191fb2a6700";
                    schemaName = "SpatialData_XS";
                    xsDescription = "Extensible storage for Spatial Data";
                    break;
                default:
                    // Reached for any enum value not listed above, including undefined numeric
                    // values.
                    throw new ArgumentOutOfRangeException(nameof(software), software, null);
            }
            // The transaction name comes from a localized resource with the title's enum name,
            // e.g. SpatialData, formatted in.
            return new XSManager(
                doc,
                guid,
                "JALRANIX",
                schemaName,
                xsDescription,
                dataDict,
                string.Format(CommonResources.TransactionName_AddExtensible, software));
        }
    }
}
