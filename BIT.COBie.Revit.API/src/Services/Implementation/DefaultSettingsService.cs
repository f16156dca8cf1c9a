using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Services;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    /// <summary>
    /// Provides default settings and configuration for COBie export functionality.
    /// </summary>
    public class DefaultSettingsService : IDefaultSettingsService
    {
        private readonly Document _doc;
        private readonly ICategoryDataService _categoryDataService;

        /// <summary>
        /// Initializes a new instance of the DefaultSettingsService class.
        /// </summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="categoryDataService">The service for category data operations.</param>
        public DefaultSettingsService(Document doc, ICategoryDataService categoryDataService)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
            _categoryDataService = categoryDataService ?? throw new ArgumentNullException(nameof(categoryDataService));
        }

        /// <summary>
        /// Gets default contact settings.
        /// </summary>
        /// <returns>Default contact dialog view model.</returns>
        public ContactDialogVM GetDefaultContacts()
        {
            // Defaults come from the view model's own constructor; no document data is read.
            return new ContactDialogVM();
        }

        /// <summary>
        /// Gets default settings manager with categories populated from document.
        /// </summary>
        /// <param name="attributeTemplate">Attribute template to apply to the settings.</param>
        /// <returns>Default settings manager.</returns>
        public SettingManager GetDefaultSettings(IEnumerable<CategoryParameterData> attributeTemplate)
        {
            // Create new settings manager with categories
            SettingManager settings = new SettingManager(new System.Collections.ObjectModel.ObservableCollection<CategoryData>(_categoryDataService.GetCategories()));

            // Apply attribute template
            settings.Attributes.AddRange(attributeTemplate.Select(x => x.Clone()));

            return settings;
        }

        /// <summary>
        /// Gets default parameter map from embedded resources.
        /// </summary>
        /// <returns>Default parameter map.</returns>
        public ParameterMap GetDefaultParameterMap()
        {
            // Check if project uses Toolkit or COBie parameters
            bool usesToolkit = ProjectUsesToolkit(_doc);
            // The detected parameter system decides both the embedded file that is loaded and the
            // System value set on the result.
            ParameterSystems parameterSystem = (usesToolkit ? ParameterSystems.ToolkitParam : ParameterSystems.COBieParam);

            // Load embedded parameter map
            string xml = SharedData.GetXmlFromEmbeddedFile(usesToolkit ? typeof(SharedData).Namespace + ".Resources.ToolkitParameterMap.xml" : typeof(SharedData).Namespace + ".Resources.COBieParameterMap.xml");

            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);

            // Create a serializer to deserialize the parameter map
            JALRANIX.BIT.COBie.API.Services.Implementation.XmlSerializer serializer = new JALRANIX.BIT.COBie.API.Services.Implementation.XmlSerializer(new BuiltInCategoryService(), new CategoryDataService(_doc));
            ParameterMap pMap = serializer.DeSerializeParameterMap(document);
            if (pMap == null)
            {
                // A missing embedded map is a build or packaging error, so this throws instead of
                // returning a fallback.
                throw new InvalidDataException("No parameter map was found in embedded default");
            }

            // This overrides any System value that was stored in the embedded XML.
            pMap.System = parameterSystem;

            return pMap;
        }

        /// <summary>
        /// Returns true if the project information has any one of four COBie-named parameters.
        /// Their presence selects the Toolkit map, not the COBie map.
        /// </summary>
        private bool ProjectUsesToolkit(Document doc)
        {
            // Check for COBie-specific project parameters
            Element projectInfo = doc.ProjectInformation;
            Parameter siteNameParam = projectInfo.LookupParameter("COBieSiteName");
            Parameter facilityAreaParam = projectInfo.LookupParameter("COBieFacilityAreaMeasurement");
            Parameter projectDescParam = projectInfo.LookupParameter("COBieProjectDescription");
            Parameter siteDescParam = projectInfo.LookupParameter("COBieSiteDescription");

            return siteNameParam != null || facilityAreaParam != null || projectDescParam != null || siteDescParam != null;
        }
    }
}
