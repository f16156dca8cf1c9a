/*
 * Converts an EquipmentDataConfig to and from XML. The root element holds version, title, author,
 * description and image attributes, with child elements for the shared parameter file, the
 * subcategory parameter, the classification database and the other parameter settings.
 * TranslateConfiguration checks the required parts, writes paths relative to a root when they lie
 * under it, and returns indented text. ParseConfiguration resolves relative paths against a root
 * and loads the shared parameter file. It matches parameter ids and group values against that
 * data, then reads the classification database through a local cache, an Excel reader and a system
 * extractor to find the selected system by title.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.Localization;
using JALRANIX.BIT.StandardizedData.API.Services;
using JALRANIX.BIT.ClassificationManager.API.Services;
using IExcelFileService = JALRANIX.BIT.StandardizedData.API.Services.IExcelFileService;

namespace JALRANIX.BIT.EquipmentData.API.Services.Implementation
{
    /// <inheritdoc cref="IConfigurationTranslator" />
    public class ConfigurationTranslatorXml : IConfigurationTranslator
    {
        /// <summary>
        /// All six services are used only by ParseConfiguration, to load shared parameters, look up
        /// the database, cache it locally, read it as Excel, extract system groups and list Revit
        /// parameter groups.
        /// </summary>
        private readonly ISharedParameterService _sharedParameterService;
        private readonly IClassificationDatabaseService _classificationDatabaseService;
        private readonly ISystemExtractor _systemGroupExtractor;
        private readonly ILocalCacheService _localCacheService;
        private readonly IExcelFileService _excelFileService;
        private readonly IRevitParameterGroupService _revitParameterGroupService;

        #region XML Attribute Names

        /// <summary>
        /// Element names (the _nd prefix) and attribute names (the _at prefix) are shared by
        /// writing and parsing, so the two stay in step. Several attribute names, such as Path,
        /// IsInstance, UseType and GroupUnder, repeat on different elements.
        /// </summary>
        private const string _ndNameSharedParameterFile = "SharedParameterFile";
        private const string _ndNameSubcategoryParameter = "SubcategoryParameter";
        private const string _ndNameDB = "ClassificationDatabase";
        private const string _ndNameOtherParameters = "OtherParameters";
        private const string _ndNameParameterSetting = "ParameterSetting";

        private const string _atNameTitle = "Name";
        private const string _atNameAuthor = "Author";
        private const string _atNameDescription = "Description";
        private const string _atNameImagePath = "Image";
        private const string _atNameSpPath = "Path";
        private const string _atNameSubcategoryId = "ID";
        private const string _atNameSubcategoryInstance = "IsInstance";
        private const string _atNameUseType = "UseType";
        private const string _atNameConcatenation = "ConcatenationString";
        private const string _atNameGrouping = "GroupUnder";
        private const string _atNameDBPath = "Path";
        private const string _atNameSystemTitle = "SelectedSystemTitle";
        private const string _atNameParameterSettingId = "ParameterId";
        private const string _atNameParameterSettingInstance = "IsInstance";
        private const string _atNameParameterSettingDefault = "Default";
        private const string _atNameParameterSettingKey = "ClassificationKey";
        private const string _atNameParameterSettingDescription = "ClassificationDescription";
        private const string _atNameParameterSettingUseType = "UseType";
        private const string _atNameParameterSettingSubcategoryValue = "SubcategoryValue";
        private const string _atNameParameterSettingGrouping = "GroupUnder";
        private const string _atNameParameterUnitEnum = "PreferredDisplayUnit";

        #endregion

        /// <summary>
        /// Every dependency is required. A null argument throws ArgumentNullException when the
        /// object is built, not on first use.
        /// </summary>
        public ConfigurationTranslatorXml(ISharedParameterService sharedParameterService,
            IClassificationDatabaseService classificationDatabaseService, ISystemExtractor systemGroupExtractor,
            ILocalCacheService localCacheService, IExcelFileService excelFileService,
            IRevitParameterGroupService revitParameterGroupService)
        {
            _sharedParameterService = sharedParameterService ??
                                      throw new ArgumentNullException(nameof(sharedParameterService));
            _classificationDatabaseService = classificationDatabaseService ??
                                             throw new ArgumentNullException(nameof(classificationDatabaseService));
            _systemGroupExtractor = systemGroupExtractor ?? throw new ArgumentNullException(nameof(systemGroupExtractor));
            _localCacheService = localCacheService ?? throw new ArgumentNullException(nameof(localCacheService));
            _excelFileService = excelFileService ?? throw new ArgumentNullException(nameof(excelFileService));
            _revitParameterGroupService = revitParameterGroupService ??
                                          throw new ArgumentNullException(nameof(revitParameterGroupService));
        }

        /// <inheritdoc cref="IConfigurationTranslator.TranslateConfiguration(EquipmentDataConfig, string)" />
        public string TranslateConfiguration(EquipmentDataConfig config, string relativePathRoot)
        {
            // The shared parameter file, subcategory parameter, database and selected system are
            // all dereferenced without further checks below, so each is tested first and reported
            // with its own localized message.
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            if (config.SharedParameterFile == null)
            {
                throw new InvalidDataException(CommonResources.Error_SharedParameterFileNotSet);
            }

            if (config.SubcategoryParameter == null)
            {
                throw new InvalidDataException(EquipmentDataResources.Error_SubCategoryParameterNotSet);
            }

            if (config.ClassificationDatabase == null)
            {
                throw new InvalidDataException(CommonResources.Error_DBNotSet);
            }

            if (config.SelectedSystem == null)
            {
                throw new InvalidDataException(EquipmentDataResources.Error_ClassificationSystemNotSet);
            }

            // Build XML document
            var doc = new XmlDocument();

            // XML declaration.
            var xmlDeclaration = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            doc.AppendChild(xmlDeclaration);

            // Create a new node.
            var elmntRoot = doc.CreateElement("EquipmentDataConfig");
            var attribute = doc.CreateAttribute("Version");
            attribute.Value = typeof(ConfigurationTranslatorXml).Assembly.GetName().Version.Major + "." +
                              typeof(ConfigurationTranslatorXml).Assembly.GetName().Version.Minor;
            if (elmntRoot.Attributes == null)
            {
                throw new InvalidOperationException("Root element attributes were null");
            }

            elmntRoot.Attributes.Append(attribute);
            XmlAttribute title = doc.CreateAttribute(_atNameTitle);
            title.Value = config.Title;
            elmntRoot.Attributes.Append(title);
            XmlAttribute author = doc.CreateAttribute(_atNameAuthor);
            author.Value = config.Author;
            elmntRoot.Attributes.Append(author);
            XmlAttribute description = doc.CreateAttribute(_atNameDescription);
            description.Value = config.Description;
            elmntRoot.Attributes.Append(description);
            XmlAttribute imagePath = doc.CreateAttribute(_atNameImagePath);
            imagePath.Value = config.ImagePath;
            elmntRoot.Attributes.Append(imagePath);
            var spFile = doc.CreateElement(_ndNameSharedParameterFile);
            // A path is written relative only when a non-blank root is given and the path starts
            // with it, a case-sensitive prefix test. With root C:\cfg, the file C:\cfg\sp.txt goes
            // through UriUtility.GetRelativeUri, while D:\sp.txt is written as it stands.
            var spFilePathValue = string.IsNullOrWhiteSpace(relativePathRoot) ||
                                  !config.SharedParameterFile.FilePath.StartsWith(relativePathRoot)
                ? config.SharedParameterFile.FilePath
                : UriUtility.GetRelativeUri(relativePathRoot, config.SharedParameterFile.FilePath);
            XmlUtility.AddXmlAttribute(spFile, _atNameSpPath, spFilePathValue);
            elmntRoot.AppendChild(spFile);
            // Add the sp param node
            var subcategory = doc.CreateElement(_ndNameSubcategoryParameter);
            // add the id attribute
            XmlUtility.AddXmlAttribute(subcategory, _atNameSubcategoryId, config.SubcategoryParameter.Id.ToString());
            // add the isInstance attribute
            XmlUtility.AddXmlAttribute(subcategory, _atNameSubcategoryInstance, config.SubCategoryParameterIsInstance.ToString());
            // add the useType attribute
            XmlUtility.AddXmlAttribute(subcategory, _atNameUseType, config.SubcategoryUseType.ToString());
            // add the concatenation attribute
            XmlUtility.AddXmlAttribute(subcategory, _atNameConcatenation, config.ConcatenationString);
            // add the grouping attribute
            XmlUtility.AddXmlAttribute(subcategory, _atNameGrouping, config.SubcategoryGroup.BipValue);
            // The subcategory element holds the parameter id and the instance flag as "True" or
            // "False", which bool.Parse reads back. It also holds the use type as its enum name,
            // which Enum.Parse reads back, the concatenation string and the BipValue of the group.
            elmntRoot.AppendChild(subcategory);
            // Add the db node
            var db = doc.CreateElement(_ndNameDB);
            // This follows the same relative-path rule as the shared parameter file.
            var dbPathValue = string.IsNullOrWhiteSpace(relativePathRoot) ||
                              !config.ClassificationDatabase.FilePath.StartsWith(relativePathRoot)
                ? config.ClassificationDatabase.FilePath
                : UriUtility.GetRelativeUri(relativePathRoot, config.ClassificationDatabase.FilePath);
            XmlUtility.AddXmlAttribute(db, _atNameDBPath, dbPathValue);
            // Only the title of the selected system is stored. Parsing finds the system again by
            // an exact title match among the systems extracted from the database.
            XmlUtility.AddXmlAttribute(db, _atNameSystemTitle, config.SelectedSystem.Title);
            elmntRoot.AppendChild(db);
            // Add the other parameters
            var otherParamsNode = doc.CreateElement(_ndNameOtherParameters);
            // Placeholder settings are filtered out, so they are never written and never come back
            // from ParseConfiguration.
            foreach (var settingParameter in
                     config.OtherParameters.Where(x => !x.IsPlaceholder))
            {
                var paramNode = doc.CreateElement(_ndNameParameterSetting);
                XmlUtility.AddXmlAttribute(paramNode, _atNameParameterSettingId,
                    settingParameter.Parameter.Id.ToString());
                XmlUtility.AddXmlAttribute(paramNode, _atNameParameterSettingInstance,
                    settingParameter.Instance.ToString());
                XmlUtility.AddXmlAttribute(paramNode, _atNameParameterSettingDefault,
                    settingParameter.DefaultValue);
                XmlUtility.AddXmlAttribute(paramNode,
                    _atNameParameterSettingKey, settingParameter.ClassificationKey);
                XmlUtility.AddXmlAttribute(paramNode,
                    _atNameParameterSettingDescription, settingParameter.ClassificationDescription);
                XmlUtility.AddXmlAttribute(paramNode,
                    _atNameParameterSettingUseType,
                    settingParameter.CMValueUseType.ToString());
                XmlUtility.AddXmlAttribute(paramNode,
                    _atNameParameterSettingSubcategoryValue,
                    settingParameter.GroupingKey);
                // A setting without a display unit passes null as the PreferredDisplayUnit value.
                // Parsing treats an absent or empty value as no unit.
                XmlUtility.AddXmlAttribute(paramNode,
                    _atNameParameterUnitEnum,
                    settingParameter.DisplayUnit?.EnumValue);
                // A setting without a Revit parameter group throws and ends the whole translation,
                // so no partial text is returned.
                if (settingParameter.RevitParameterGroup == null)
                {
                    throw new InvalidOperationException(EquipmentDataResources.Error_ParameterGroupNull);
                }
                XmlUtility.AddXmlAttribute(paramNode,
                    _atNameParameterSettingGrouping,
                    settingParameter.RevitParameterGroup.BipValue);
                otherParamsNode.AppendChild(paramNode);
            }
            // The OtherParameters element is appended even when no settings were written.
            // ParseConfiguration takes the first element with this tag and walks its children.
            elmntRoot.AppendChild(otherParamsNode);
            // Add the root node to the XML doc
            doc.AppendChild(elmntRoot);
            // convert it to a string
            var sb = new StringWriter();
            // Indented output keeps the saved file readable. The text is returned, not written, so
            // the caller decides where it is stored.
            var xw = new XmlTextWriter(sb)
            {
                Formatting = Formatting.Indented
            };
            doc.WriteTo(xw);
            return sb.ToString();
        }

        /// <inheritdoc cref="IConfigurationTranslator.ParseConfiguration(string, string)" />
        public EquipmentDataConfig ParseConfiguration(string configText, string rootPath)
        {
            var doc = new XmlDocument();
            // LoadXml throws XmlException on malformed text, and nothing here catches it.
            doc.LoadXml(configText);
            var data = new EquipmentDataConfig(null);
            // The root element is taken as the last child of the document, which comes after the
            // XML declaration that TranslateConfiguration writes.
            var rootNode = doc.LastChild;
            data.Title = XmlUtility.GetAttributeValue(rootNode, _atNameTitle);
            data.Author = XmlUtility.GetAttributeValue(rootNode, _atNameAuthor);
            data.Description = XmlUtility.GetAttributeValue(rootNode, _atNameDescription);
            data.ImagePath = XmlUtility.GetAttributeValue(rootNode, _atNameImagePath);
            // GetElementsByTagName searches all descendants, and only the first matching element
            // is read. The same applies to the subcategory, database and other-parameters lookups
            // below.
            string uri = XmlUtility.GetAttributeValue(doc.GetElementsByTagName(_ndNameSharedParameterFile)[0],
                _atNameSpPath);
            // A relative shared parameter path can only be resolved against rootPath. Without a
            // root, parsing stops with an InvalidOperationException.
            if (!Path.IsPathRooted(uri))
            {
                if (string.IsNullOrWhiteSpace(rootPath))
                {
                    throw new InvalidOperationException(
                        CommonResources.Error_RelativeSPWithoutRootPath);
                }

                uri = UriUtility.CombinePaths(rootPath, uri);
            }

            var sharedParamData =
                _sharedParameterService.GetSharedParameterData(uri ??
                                                               throw new InvalidDataException(
                                                                   CommonResources.Error_SharedParametersPathNotSet));
            if (!string.IsNullOrWhiteSpace(rootPath))
            {
                sharedParamData.SetDisplayRootPath(rootPath);
            }

            data.SharedParameterFile = sharedParamData;
            // Revit parameter groups are fetched once and reused. They resolve both the
            // subcategory group and the group of each setting by BipValue.
            var allRevitSpGroups = _revitParameterGroupService.GetGroups();
            // get the sub-category
            var subCategoryNode = doc.GetElementsByTagName(_ndNameSubcategoryParameter)[0];
            var paramId = XmlUtility.GetAttributeValue(subCategoryNode, _atNameSubcategoryId);
            // Ids are compared as strings against every parameter in every group of the shared
            // parameter file, and the first match wins. An id absent from the file stops parsing,
            // with the id in the message.
            var prototype = sharedParamData.Groups.SelectMany(x => x.Parameters)
                .FirstOrDefault(x => x.Id.ToString() == paramId);
            if (prototype == null)
            {
                throw new InvalidDataException(string.Format(EquipmentDataResources
                    .Error_ParameterNotInSharedParameterFile, paramId));
            }

            var subCatIsInstanceStr = XmlUtility.GetAttributeValue(subCategoryNode, _atNameSubcategoryInstance);
            var useTypeStr = XmlUtility.GetAttributeValue(subCategoryNode, _atNameUseType);
            // A missing or empty UseType means Default. Any other text goes to Enum.Parse, which
            // is case-sensitive here and throws ArgumentException on text it cannot match.
            var subCatUseType = string.IsNullOrEmpty(useTypeStr)
                ? ClassificationValueUseTypes.Default
                : (ClassificationValueUseTypes)Enum.Parse(typeof(ClassificationValueUseTypes), useTypeStr);
            // IsInstance is required. bool.Parse accepts "True" or "False" in any letter case and
            // throws FormatException on other text.
            if (subCatIsInstanceStr == null)
            {
                throw new InvalidDataException(
                    EquipmentDataResources
                        .Error_SubcategoryInstanceNotSet);
            }

            var isInstance = bool.Parse(subCatIsInstanceStr);

            var grouping = XmlUtility.GetAttributeValue(subCategoryNode, _atNameGrouping);
            // A GroupUnder value that matches no known group leaves SubcategoryGroup null instead
            // of failing.
            data.SubcategoryGroup = allRevitSpGroups.FirstOrDefault(x => x.BipValue == grouping);
            data.SubcategoryParameter = prototype;
            data.SubCategoryParameterIsInstance = isInstance;
            data.SubcategoryUseType = subCatUseType;
            data.ConcatenationString = XmlUtility.GetAttributeValue(subCategoryNode, _atNameConcatenation);

            // get the db
            var dbNode = doc.GetElementsByTagName(_ndNameDB)[0];
            var dbPath = XmlUtility.GetAttributeValue(dbNode, _atNameDBPath);
            if (!Path.IsPathRooted(dbPath))
            {
                if (string.IsNullOrWhiteSpace(rootPath))
                {
                    throw new InvalidOperationException(
                        CommonResources.Error_RelativeDBPathWithNoRoot);
                }

                dbPath = UriUtility.CombinePaths(rootPath, dbPath);
            }

            var clsDb = _classificationDatabaseService.GetDb(dbPath ??
                                                             throw new InvalidDataException(
                                                                 CommonResources.Error_DBNotSet));
            var systemTitle = XmlUtility.GetAttributeValue(dbNode, _atNameSystemTitle);
            // The database is read through a local copy: the cache service gives a local path, the
            // Excel service reads it, and the extractor builds system groups.
            // GetAwaiter().GetResult() blocks on each task, so this method stays synchronous and
            // any exception surfaces unwrapped.
            var cachedDbLocation = _localCacheService.GetLocalPathLocation(clsDb);
            var excelFile = _excelFileService.ReadFile(cachedDbLocation).GetAwaiter().GetResult();
            var parseResult = _systemGroupExtractor.GetSystemGroups(excelFile).GetAwaiter().GetResult();
            // Any extraction error fails the parse. The message gives the error count, and the
            // first error becomes the inner exception.
            if (parseResult.Errors.Any())
            {
                throw new InvalidDataException(string.Format(EquipmentDataResources.Error_ParsingSystemGroupsFailed,
                    parseResult.Errors.Count), parseResult.Errors.First());
            }

            // The system must match the stored title exactly. If none does, the message names both
            // the title and the database path.
            var system = parseResult.Systems.FirstOrDefault(x => x.Title == systemTitle);
            if (system == null)
            {
                throw new InvalidDataException(string.Format(EquipmentDataResources.Error_SystemNotFound, systemTitle,
                    dbPath));
            }

            data.ClassificationDatabase = clsDb;
            data.SelectedSystem = system;

            // get the other parameters
            var otherParamsNode = doc.GetElementsByTagName(_ndNameOtherParameters)[0];

            // Each child node of OtherParameters, whatever its name, is read as one
            // ParameterSetting and added in document order.
            foreach (XmlNode node in otherParamsNode.ChildNodes)
            {
                var settingParamId = XmlUtility.GetAttributeValue(node, _atNameParameterSettingId);
                var sharedParameter = sharedParamData.Groups.SelectMany(x => x.Parameters)
                    .FirstOrDefault(x => x.Id.ToString() == settingParamId);
                // An id not found in the shared parameter file aborts the whole parse instead of
                // skipping that setting.
                if (sharedParameter == null)
                {
                    throw new InvalidDataException(CommonResources.Error_ParameterSettingParameterNotFound);
                }

                var otherParamSetting = new ParameterSetting(sharedParameter);

                // Each setting needs an IsInstance attribute. A missing one throws
                // InvalidDataException, and any other text is left to bool.Parse.
                var otherParamIsInstance = bool.Parse(XmlUtility.GetAttributeValue(node,
                    _atNameParameterSettingInstance) ?? throw new InvalidDataException(CommonResources.Error_InvalidInstanceValue));
                otherParamSetting.Instance = otherParamIsInstance;
                var otherParamDefault = XmlUtility.GetAttributeValue(node,
                    _atNameParameterSettingDefault);
                otherParamSetting.DefaultValue = otherParamDefault;
                var otherParamKey = XmlUtility.GetAttributeValue(node,
                    _atNameParameterSettingKey);
                otherParamSetting.ClassificationKey = otherParamKey;
                var otherParamDescription = XmlUtility.GetAttributeValue(node,
                    _atNameParameterSettingDescription);
                otherParamSetting.ClassificationDescription = otherParamDescription;
                var otherParamUseTypeStr = XmlUtility.GetAttributeValue(node,
                    _atNameParameterSettingUseType);
                // This uses the same Default fallback and Enum.Parse rule as the subcategory use
                // type.
                if (string.IsNullOrEmpty(otherParamUseTypeStr))
                {
                    otherParamSetting.CMValueUseType = ClassificationValueUseTypes.Default;
                }
                else
                {
                    otherParamSetting.CMValueUseType =
                        (ClassificationValueUseTypes)Enum.Parse(typeof(ClassificationValueUseTypes),
                            otherParamUseTypeStr);
                }

                var otherParamGroupValue = XmlUtility.GetAttributeValue(node,
                    _atNameParameterSettingSubcategoryValue);
                otherParamSetting.GroupingKey = otherParamGroupValue;
                var otherParamGrouping = XmlUtility.GetAttributeValue(node,
                    _atNameParameterSettingGrouping);
                // A group value with no match leaves RevitParameterGroup null.
                // TranslateConfiguration refuses such a setting when it is saved again.
                otherParamSetting.RevitParameterGroup = allRevitSpGroups.FirstOrDefault(x => x.BipValue == otherParamGrouping);
                // it is OK if preferred unit node does not exist
                var preferredUnitEnumValue = XmlUtility.GetAttributeValue(node, _atNameParameterUnitEnum);
                // DisplayUnit is set only for a non-empty value. The DisplayUnitData gets the
                // stored enum value and a display text formatted from a localized template that
                // includes it.
                if (!string.IsNullOrEmpty(preferredUnitEnumValue))
                {
                    otherParamSetting.DisplayUnit = new DisplayUnitData(preferredUnitEnumValue,
                        string.Format(CommonResources.Default_NotDisplayUnit, preferredUnitEnumValue));
                }

                // Settings read back never include placeholders, since TranslateConfiguration does
                // not write them.
                data.OtherParameters.Add(otherParamSetting);
            }

            return data;
        }
    }
}
