using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.SpatialData.API.DataModel;
using JALRANIX.BIT.SpatialData.API.Localization;
using XmlNode = System.Xml.XmlNode;

namespace JALRANIX.BIT.SpatialData.API.Services.Implementation
{
	/// <summary>
	/// <see cref="IConfigurationTranslator"/> implementation which translates configurations
	/// to and from text in XML format.
	/// </summary>
    public class ConfigurationTranslatorXml : IConfigurationTranslator
    {
		/// <summary>
		/// Used when parsing to resolve parameter ids against the shared-parameter file.
		/// </summary>
		private readonly ISharedParameterService _sharedParameterService;
		/// <summary>
		/// Used when parsing to map a stored grouping value back to a group object.
		/// </summary>
		private readonly IRevitParameterGroupService _revitParameterGroupService;

		/// <summary>
		/// Creates new instance of <see cref="ConfigurationTranslatorXml"/>.
		/// </summary>
		/// <param name="sharedParameterService">Service to get shared parameters.</param>
		/// <param name="revitParameterGroupService">Service to get information on Revit parameter groups.</param>
		/// <exception cref="ArgumentNullException">Argument was null.</exception>
		public ConfigurationTranslatorXml(ISharedParameterService sharedParameterService, IRevitParameterGroupService revitParameterGroupService)
		{
			_sharedParameterService = sharedParameterService ?? throw new ArgumentNullException(nameof(sharedParameterService));
			_revitParameterGroupService = revitParameterGroupService ?? throw new ArgumentNullException(nameof(revitParameterGroupService));
		}

		#region Xml Document and File Structure
		//XML Element name constants
		private const string _ndNameSharedParameterFile = "SharedParameterFile";
		/// <summary>
		/// Element and attribute names below define the file format; renaming one makes files
		/// written before the change unreadable for that value.
		/// </summary>
		private const string _ndNameSyncedParameters = "SyncedParameters";
		private const string _ndNameOtherParameters = "OtherParameters";
		private const string _ndNameSpaceSettings = "SpaceTypeSettings";
		private const string _ndNameSyncedParameter = "Parameter";
		private const string _ndNameParameterSetting = "ParameterSetting";

		//XML Attribute name constants
		private const string _atNameTitle = "Name";
		private const string _atNameAuthor = "Author";
		private const string _atNameDescription = "Description";
		private const string _atNameImagePath = "Image";

		private const string _atNameSpPath = "Path";

		private const string _atNameParameterSettingId = "ParameterId";
		private const string _atNameParameterSettingInstance = "IsInstance";
		private const string _atNameParameterSettingDefault = "Default";
		
		private const string _atNameRooms = "Rooms";
		private const string _atNameAreas = "Areas";
		
		private const string _atNameParameterSettingKey = "ClassificationKey";
		private const string _atNameParameterSettingDescription = "ClassificationDescription";
		private const string _atNameParameterSettingUseType = "UseType";
		private const string _atNameParameterSettingGrouping = "GroupUnder";
		private const string _atNameParameterUnitEnum = "PreferredDisplayUnit";
		#endregion

		/// <summary>
		/// Translate a <see cref="SpatialDataConfig" /> into a text representation to be written to a file
		/// </summary>
		/// <param name="config">The configuration to translate</param>
		/// <param name="relativePathRoot">The location the file will be written to, used when writing the path for a
		/// Shared Parameter File that is relative</param>
		/// <exception cref="System.InvalidOperationException">When converting the configuration to text failed.</exception>
		/// <returns>Configuration as text</returns>
		public string TranslateConfiguration(SpatialDataConfig config, string relativePathRoot)
        {
            // Both checks run before any XML is built, so a failure never produces partial text.
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            if (config.SharedParameterFile == null)
            {
                throw new InvalidOperationException(CommonResources.Error_SharedParameterFileNotSet);
            }

            XmlDocument document = new XmlDocument();
            XmlDeclaration xmlDeclaration =
                document.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            document.AppendChild(xmlDeclaration);

            XmlNode rootElement = document.CreateElement("SpatialDataConfig");
            XmlAttribute versionAttribute = document.CreateAttribute("Version");
            versionAttribute.Value = typeof(ConfigurationTranslatorXml).Assembly.GetName().Version.Major + "." +
                                     typeof(ConfigurationTranslatorXml).Assembly.GetName().Version.Minor;

            // Attributes is only null for nodes that are not elements; the check keeps the Append
            // calls below free of null handling.
            if (rootElement.Attributes == null)
            {
                throw new InvalidOperationException("Root element attributes were null");
            }

            rootElement.Attributes.Append(versionAttribute);

            XmlAttribute titleAttribute = document.CreateAttribute(_atNameTitle);
            titleAttribute.Value = config.Title;
            rootElement.Attributes.Append(titleAttribute);

            XmlAttribute authorAttribute = document.CreateAttribute(_atNameAuthor);
            authorAttribute.Value = config.Author;
            rootElement.Attributes.Append(authorAttribute);

            XmlAttribute descriptionAttribute = document.CreateAttribute(_atNameDescription);
            descriptionAttribute.Value = config.Description;
            rootElement.Attributes.Append(descriptionAttribute);

            XmlAttribute imageAttribute = document.CreateAttribute(_atNameImagePath);
            imageAttribute.Value = config.ImagePath;
            rootElement.Attributes.Append(imageAttribute);

            XmlElement sfNode = document.CreateElement(_ndNameSharedParameterFile);
            // The path is written relative only when a root is known and the file lies under it,
            // for example root C:\Cfg with file C:\Cfg\sp\params.txt; any other file keeps its
            // full path.
            string path = string.IsNullOrWhiteSpace(relativePathRoot) || !config.SharedParameterFile.FilePath.StartsWith(relativePathRoot)
	            ? config.SharedParameterFile.FilePath //Use full path
	            : UriUtility.GetRelativeUri(relativePathRoot, config.SharedParameterFile.FilePath); //Use relative path
            XmlUtility.AddXmlAttribute(sfNode, _atNameSpPath, path);
            rootElement.AppendChild(sfNode);

            // Save synced parameters (parameters are saved as shared parameter element Ids)
            XmlElement syncedParametersNode = document.CreateElement(_ndNameSyncedParameters);
            // Only ids are stored, so a parameter must still exist in the shared-parameter file
            // with the same id to be found again when loading.
            foreach (SharedParameterData parameter in config.SyncedParameters)
            {
                XmlElement parameterNode = document.CreateElement(_ndNameSyncedParameter);
                XmlUtility.AddXmlAttribute(parameterNode, _atNameParameterSettingId, parameter.Id.ToString());
                syncedParametersNode.AppendChild(parameterNode);
            }
            rootElement.AppendChild(syncedParametersNode);

			// Save space type settings
			XmlElement spaceTypeSettingsElement = document.CreateElement(_ndNameSpaceSettings);
	        // Both flags are always written, because parsing throws when either is missing.
	        XmlUtility.AddXmlAttribute(spaceTypeSettingsElement, _atNameRooms, config.ApplyToRooms.ToString());
	        XmlUtility.AddXmlAttribute(spaceTypeSettingsElement, _atNameAreas, config.ApplyToAreas.ToString());
			rootElement.AppendChild(spaceTypeSettingsElement);

			// Save other parameters (parameters are saved as shared parameter element Ids)
			XmlElement otherParametersNode = document.CreateElement(_ndNameOtherParameters);
            // Placeholder settings are skipped, so they never survive a save and reload.
            foreach (ParameterSetting parameter in config.OtherParameters.Where((x) => !x.IsPlaceholder))
            {
                XmlElement parameterNode = document.CreateElement(_ndNameParameterSetting);
                XmlUtility.AddXmlAttribute(parameterNode, _atNameParameterSettingId, parameter.Parameter.Id.ToString());
                // The instance flag is written with bool.ToString, giving "True" or "False", which
                // bool.Parse reads back.
                XmlUtility.AddXmlAttribute(parameterNode, _atNameParameterSettingInstance, parameter.Instance.ToString());
                XmlUtility.AddXmlAttribute(parameterNode, _atNameParameterSettingDefault, parameter.DefaultValue);
                XmlUtility.AddXmlAttribute(parameterNode, _atNameParameterSettingKey, parameter.ClassificationKey);
                XmlUtility.AddXmlAttribute(parameterNode, _atNameParameterSettingDescription, parameter.ClassificationDescription);
                XmlUtility.AddXmlAttribute(parameterNode, _atNameParameterSettingUseType, parameter.CMValueUseType.ToString());

                // A missing group throws mid-loop, so no text is returned even if earlier settings
                // were fine.
                if (parameter.RevitParameterGroup is null)
                {
	                throw new InvalidOperationException(SpatialDataResources.Error_RevitParameterGroupNull);
                }

                // A missing display unit gives a null value; parsing treats an absent or empty
                // unit as no unit.
                XmlUtility.AddXmlAttribute(parameterNode, _atNameParameterUnitEnum, parameter.DisplayUnit?.EnumValue);
                XmlUtility.AddXmlAttribute(parameterNode, _atNameParameterSettingGrouping, parameter.RevitParameterGroup.BipValue);
                otherParametersNode.AppendChild(parameterNode);
            }
            rootElement.AppendChild(otherParametersNode);

			//Convert to text
            document.AppendChild(rootElement);
            // Output goes to a string, so the UTF-8 in the declaration is a label only; the caller
            // decides the actual file encoding.
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            xw.Formatting = Formatting.Indented;
            document.WriteTo(xw);
            return sw.ToString();
        }

		/// <summary>
		/// Parse text in XML format into a <see cref="SpatialDataConfig" />
		/// </summary>
		/// <param name="configText">Configuration in text format</param>
		/// <param name="rootPath">The location the file containing the <paramref name="configText"/> is stored, used
		/// to get the path for a Shared Parameter File that is specified as a relative path</param>
		/// <exception cref="InvalidOperationException">Configuration specified a relative path to the Shared Parameter file
		/// while <paramref name="rootPath"/> was not specified.</exception>
		/// <exception cref="InvalidDataException">The configuration did not define the SharedParameterFile.
		/// <para/>Or a parameter defined in the configuration could not be found in the Shared Parameter File.
		/// <para/>Or the configuration does not define whether rooms or areas are synced.
		/// <para/>Or the configuration defines no value for determining whether a parameter is treated as an instance or type parameter in a Revit project.</exception>
		public SpatialDataConfig ParseConfiguration(string configText, string rootPath)
        {
            // No resolver is set, so external entities and DTDs referenced by the text are not
            // fetched while loading.
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(configText);
            var config = new SpatialDataConfig();

	        // The root element is taken as the last child of the document, which follows the
	        // declaration when the file has one.
	        XmlNode rootElement = document.LastChild;

			//Read top-level info
			config.Title = XmlUtility.GetAttributeValue(rootElement, _atNameTitle);
			config.Author = XmlUtility.GetAttributeValue(rootElement, _atNameAuthor);
			config.Description = XmlUtility.GetAttributeValue(rootElement, _atNameDescription);
			config.ImagePath = XmlUtility.GetAttributeValue(rootElement, _atNameImagePath);

			//Get shared parameter file
            string sharedParameterFilePath = XmlUtility.GetAttributeValue(document.GetElementsByTagName(_ndNameSharedParameterFile)[0], _atNameSpPath);
            // A relative path is resolved against the configuration's directory, for example
            // sp\params.txt under C:\Cfg gives C:\Cfg\sp\params.txt.
            if (!Path.IsPathRooted(sharedParameterFilePath))
            {
	            // Without a root there is no base for a relative path, so this is an error rather
	            // than a silent guess.
	            if (string.IsNullOrWhiteSpace(rootPath))
	            {
		            throw new InvalidOperationException(CommonResources.Error_RelativeSPWithoutRootPath);
	            }

	            sharedParameterFilePath = UriUtility.CombinePaths(rootPath, sharedParameterFilePath);
            }

	        // A path that is still null at this point is reported as not set instead of being
	        // passed to the service.
	        SharedParameterFileData sharedParameterFile = _sharedParameterService.GetSharedParameterData(sharedParameterFilePath ?? throw new InvalidDataException(CommonResources.Error_SharedParametersPathNotSet));
			// Display of the shared-parameter path is tied to the configuration's folder only when
			// that folder is known.
			if (!string.IsNullOrWhiteSpace(rootPath))
			{
				//Set the root path for the display of the Shared parameter file since it should be relative to the configuration and can otherwise not be calculated.
				sharedParameterFile.SetDisplayRootPath(rootPath);
			}
			config.SharedParameterFile = sharedParameterFile;

			// The groups are fetched once and reused for every setting below.
			List<RevitParameterGroupData> allGroups = _revitParameterGroupService.GetGroups();

	        // Get synced parameters
	        foreach (var parameterIdNode in document.GetElementsByTagName(_ndNameSyncedParameters)[0].ChildNodes.Cast<XmlNode>())
            {
                // Ids are compared as strings, so the text in the file must match Id.ToString
                // exactly.
                string paramId = XmlUtility.GetAttributeValue(parameterIdNode, _atNameParameterSettingId);
                SharedParameterData parameter = sharedParameterFile.Groups
                                                                   .SelectMany(x => x.Parameters)
                                                                   .FirstOrDefault(x => x.Id.ToString() == paramId);
                // A single unknown id stops the whole load; no partial configuration is returned.
                if (parameter == null)
                {
                    throw new InvalidDataException(CommonResources.Error_ParameterSettingParameterNotFound);
                }
                config.SyncedParameters.Add(parameter);
            }

            // Get space type settings
            var spaceTypeSettings = document.GetElementsByTagName(_ndNameSpaceSettings)[0];
	        // A missing flag throws, and a value that is not "true" or "false" in any letter case
	        // throws from bool.Parse.
	        config.ApplyToAreas = bool.Parse(XmlUtility.GetAttributeValue(spaceTypeSettings, _atNameAreas) ?? throw new InvalidDataException(SpatialDataResources.Error_AreasNotSet));
	        config.ApplyToRooms = bool.Parse(XmlUtility.GetAttributeValue(spaceTypeSettings, _atNameRooms) ?? throw new InvalidDataException(SpatialDataResources.Error_RoomsNotSet));

            // Get other parameters
            foreach (var node in document.GetElementsByTagName(_ndNameOtherParameters)[0].ChildNodes.Cast<XmlNode>())
            {
				// Each setting must refer to a parameter in the shared-parameter file, using the
				// same string match as the synced parameters.
				string settingParamId = XmlUtility.GetAttributeValue(node, _atNameParameterSettingId);
                var parameter = sharedParameterFile.Groups.SelectMany(x => x.Parameters).FirstOrDefault(x => x.Id.ToString() == settingParamId);
                if (parameter == null)
                {
                    throw new InvalidDataException(CommonResources.Error_ParameterSettingParameterNotFound);
                }
                ParameterSetting parameterSetting = new ParameterSetting(parameter);
                // Unlike the other attributes, the instance flag is required.
                bool instance = bool.Parse(XmlUtility.GetAttributeValue(node, _atNameParameterSettingInstance) ?? throw new InvalidDataException(CommonResources.Error_InvalidInstanceValue));
                parameterSetting.Instance = instance;

                string defaultValue = XmlUtility.GetAttributeValue(node, _atNameParameterSettingDefault);
                parameterSetting.DefaultValue = defaultValue;

                string classificationKey = XmlUtility.GetAttributeValue(node, _atNameParameterSettingKey);
                parameterSetting.ClassificationKey = classificationKey;

                string classificationDescription = XmlUtility.GetAttributeValue(node, _atNameParameterSettingDescription);
                parameterSetting.ClassificationDescription = classificationDescription;

				string useTypeText = XmlUtility.GetAttributeValue(node, _atNameParameterSettingUseType);
	            // Files without a use type load with the UseExclusivelyAsTypeOrInstance value; any
	            // other text must match an enum name exactly or Enum.Parse throws.
	            if (string.IsNullOrEmpty(useTypeText))
	            {
		            parameterSetting.CMValueUseType = ClassificationValueUseTypes.UseExclusivelyAsTypeOrInstance;
	            }
	            else
	            {
		            parameterSetting.CMValueUseType = (ClassificationValueUseTypes)Enum.Parse(typeof(ClassificationValueUseTypes), useTypeText);
	            }

				string settingGrouping = XmlUtility.GetAttributeValue(node, _atNameParameterSettingGrouping);
                // An unknown or missing grouping leaves the group null, and saving then throws for
                // that setting, so such a file loads but cannot be saved back unchanged.
                parameterSetting.RevitParameterGroup = allGroups.FirstOrDefault(x => x.BipValue == settingGrouping);

				string unitText = XmlUtility.GetAttributeValue(node, _atNameParameterUnitEnum);
				if (!string.IsNullOrEmpty(unitText))
				{
					// Only the stored enum text is known here, so the display name is built from a
					// resource format around it.
					parameterSetting.DisplayUnit = new DisplayUnitData(unitText, 
						string.Format(CommonResources.Default_NotDisplayUnit, unitText));
				}

                config.OtherParameters.Add(parameterSetting);
            }
            return config;
        }
    }
}
