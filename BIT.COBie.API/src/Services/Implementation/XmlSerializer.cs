/*
 * Reads and writes one XML document that can hold a contact list, export settings and a parameter
 * map, each under its own element of a COBieData root. SerializeData fills in defaults for missing
 * metadata and hands off to GetSaveData. GetSaveData builds the root and appends whichever of the
 * three parts are non-null, through GetXmlForContacts, GetXmlForSettings and GetXmlForMapping. The
 * three DeSerialize methods each look up their own element by tag name anywhere in the document,
 * so they can be called in any order and on documents that hold only some parts. Category names in
 * the file are turned into numeric ids through the injected built-in category service, and the
 * current-layout readers collect the names it cannot resolve into one warning. The parameter map
 * and settings readers accept an older layout as well as the current one, and rebuild or translate
 * it while reading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Localization;

namespace JALRANIX.BIT.COBie.API.Services.Implementation
{
    /// <summary>
    /// Holds no state beyond the two injected services, which are set once in the constructor and
    /// never replaced, so one instance can serve any number of save and load calls.
    /// </summary>
    public class XmlSerializer : IXmlSerializer
    {
        /// <summary>
        /// Resolves category names to ids and back, and supplies the fabrication and
        /// version-specific id sets that are added while loading.
        /// </summary>
        private readonly IBuiltInCategoryService _builtInCategoryService;
        /// <summary>
        /// Builds category setting entries for ids or names that the loaded settings do not yet
        /// contain.
        /// </summary>
        private readonly ICategoryDataService _categoryDataService;

        /// <summary>
        /// Both services are required; a null argument throws here rather than on the first save or
        /// load.
        /// </summary>
        public XmlSerializer(IBuiltInCategoryService builtInCategoryService, ICategoryDataService categoryDataService)
        {
            _builtInCategoryService = builtInCategoryService ?? throw new ArgumentNullException(nameof(builtInCategoryService));
            _categoryDataService = categoryDataService ?? throw new ArgumentNullException(nameof(categoryDataService));
        }
        
        /// <summary>
        /// Null text arguments become empty strings and a missing date becomes the current local
        /// time, so every root attribute is always written. Any of contacts, settings or
        /// parameterMap may be null; that part is then left out of the document.
        /// </summary>
        public XmlDocument SerializeData(ContactDialogVM contacts,
            SettingManager settings,
            ParameterMap parameterMap,
            string title = null,
            string author = null,
            string description = null,
            string imagePath = null,
            DateTime? date = null)
        {
            return GetSaveData(
                contacts,
                settings,
                parameterMap,
                title ?? string.Empty,
                author ?? string.Empty,
                description ?? string.Empty,
                imagePath ?? string.Empty,
                date ?? DateTime.Now);
        }
        
        /// <summary>
        /// Every Contact element anywhere in the document is read, not only those under
        /// ContactList. With none found the result is null rather than an empty list, so callers
        /// must treat null as no contacts.
        /// </summary>
        public ContactDialogVM DeSerializeContacts(XmlDocument doc)
        {
            var nlContacts = doc.GetElementsByTagName("Contact");
            if (nlContacts.Count <= 0) return null;

            // Contacts go into a fresh view model, so nothing from an earlier load carries over.
            var contacts = new ContactDialogVM();

            foreach (XmlNode childNd in nlContacts)
            {
                // A contact element that cannot be parsed throws out of this loop, and no partial
                // list is returned.
                contacts.Contacts.Add(GetContactFromXml(childNd));
            }

            return contacts;
        }

        /// <summary>
        /// Only the first ParameterMap element is read. Indexing an empty XmlNodeList gives null
        /// rather than throwing, and the check below turns that into a null result.
        /// </summary>
        public ParameterMap DeSerializeParameterMap(XmlDocument doc)
        {
            var root = doc.GetElementsByTagName("ParameterMap")[0];

            if (root == null) return null;

            // Load errors inside GetParameterMap are caught and reported there, so this still
            // receives a map, possibly only partly filled, together with the unresolved category
            // names.
            var parameters =
                            GetParameterMap(root, out var warningCategories);

            // The warning names each unresolved category once, joined with commas, for example
            // "OST_A, OST_B".
            if (warningCategories.Any())
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short,
                    CobieResources.Warning_CategoriesNotFound_Title,
                    string.Format(CobieResources.Warning_CategoriesNotFound_Description,
                        string.Join(", ", warningCategories)));
            }

            return parameters;
        }

        /// <summary>
        /// attributeTemplate supplies the full list of categories and parameters, and the file only
        /// marks which parameters are checked. As with the map, only the first COBieSettings
        /// element is used, and without one the result is null.
        /// </summary>
        public SettingManager DeSerializeSettings(XmlDocument doc, IEnumerable<CategoryParameterData> attributeTemplate)
        {
            var root = doc.GetElementsByTagName("COBieSettings")[0];

            if (root == null) return null;

            // Unknown category names found by the current-layout reader come back here for one
            // combined warning; the older-layout reader reports none.
            var settings = GetSettingManager(root, attributeTemplate, out var warningCategories);

            if (warningCategories.Any())
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short,
                    CobieResources.Warning_CategoriesNotFound_Title,
                    string.Format(CobieResources.Warning_CategoriesNotFound_Description,
                        string.Join(", ", warningCategories)));
            }

            return settings;
        }

        /// <summary>
        /// Builds a Custom parameter map from a ParameterMap element. Any exception in the body is
        /// logged and shown, and the map as built so far is still returned, so the return value
        /// carries no failure flag.
        /// </summary>
        private ParameterMap GetParameterMap(XmlNode ndRoot, out List<string> warningCategories)
        {
            if (ndRoot == null) throw new ArgumentNullException(nameof(ndRoot));

            // The list is allocated before the try, so the out value is always set, even when
            // loading fails partway.
            warningCategories = new List<string>();
            // System is set to Custom whatever the file held.
            var pm = new ParameterMap {System = Enums.ParameterSystems.Custom};

            try
            {
                // A map whose first child is a bare Mapping element is the older flat layout; it
                // is rebuilt into MappingGroup form before the loop below reads it. An empty
                // ParameterMap element has no FirstChild, and the resulting exception is caught
                // below.
                if (ndRoot.FirstChild.Name == "Mapping") ndRoot = TranslateTempFormat(ndRoot);

                // After translation these are the children of the rebuilt tree, not of the node in
                // the document.
                var mappings = ndRoot.ChildNodes;
                foreach (XmlNode ndMap in mappings)
                {
                    // Any other child, including whitespace or comment nodes the parser kept, is
                    // skipped.
                    if (ndMap.Name != "MappingGroup") continue;

                    // A new list per group keeps one group's categories from leaking into the
                    // next.
                    var bItems = new List<int>();
                    // The group's category list is read from its last child and its mappings from
                    // its first, matching the order GetXmlForMapping writes them: Mappings first,
                    // then Categories.
                    foreach (XmlNode x in ndMap.LastChild.ChildNodes)
                    {
                        // Every category child must be an element; a text or comment node has null
                        // Attributes and ends the whole load through the catch below.
                        if (x.Attributes == null) throw new InvalidOperationException("Node attributes was null");

                        // A missing BICValue attribute makes the indexer return null and the Value
                        // access throw, which also ends the load.
                        var cat = x.Attributes["BICValue"].Value;
                        // Fabrication parts and rebar are skipped here; fabrication ids are added
                        // again below as a set when the first parameter qualifies.
                        if (cat == "OST_FabricationParts" || cat == "OST_Rebar") continue;

                        // The service answers -1 for a name it cannot resolve.
                        var bic = _builtInCategoryService.GetBuiltInCategoryId(cat);
                        if (bic == -1)
                        {
                            // Each unresolved name is reported once, even when several groups list
                            // it.
                            if (!warningCategories.Contains(cat)) warningCategories.Add(cat);
                        }
                        else
                        {
                            // The HVAC zones category is resolved but never kept in a group's
                            // category list.
                            if (bic != _builtInCategoryService.GetBuiltInCategoryId("OST_HVAC_Zones")) bItems.Add(bic);
                        }
                    }

                    // The first mapping's root parameter decides which extra categories the whole
                    // group gets, so group order in the file matters for the result.
                    var firstParameterName = ndMap.FirstChild.FirstChild.Attributes?["RootParameter"].Value;
                    // The null-conditional above gives null when the first mapping element has no
                    // attributes; a missing RootParameter attribute throws on Value instead.
                    if (firstParameterName == null) throw new InvalidOperationException("Node attributes was null");

                    // Extra ids that the service picks from the first root parameter name are
                    // appended to the ids from the file.
                    bItems.AddRange(_builtInCategoryService.GetVersionSpecificCategories(firstParameterName));

                    // For example a group whose first mapping is COBie.Type.Name passes the prefix
                    // test and gets the fabrication ids plus Assemblies, while one starting with
                    // COBie.Space.Name gets neither.
                    if (CheckNewCategories(firstParameterName))
                    {
                        bItems.AddRange(_builtInCategoryService.GetFabricationCategoryIds());
                        bItems.Add(_builtInCategoryService.GetBuiltInCategoryId("OST_Assemblies"));
                    }

                    // Each mapping receives its own de-duplicated copy of the category list.
                    foreach (XmlNode ndPar in ndMap.FirstChild.ChildNodes)
                    {
                        // Duplicate ids arise when the saved list and the added version-specific
                        // or fabrication ids overlap; Distinct keeps each id once per mapping.
                        pm.Mappings.Add(ParseMapping(ndPar, bItems.Distinct().ToList()));
                    }
                }

                // Both external identifier mappings are always ensured after loading, instance
                // first, then type.
                ValidateMappingExists(pm, "COBie.ExternalIdentifier", true);
                ValidateMappingExists(pm, "COBie.Type.ExternalIdentifier", false);
            }
            catch (Exception e)
            {
                // The full exception, stack trace included, goes to the shared log, while the user
                // sees only its message appended to the localized text.
                SharedData.Log.AddLine("Exception in parameter map load:\r\n" + e, "PM", true);
                AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short,
                    CobieResources.Warning_ParameterMapLoadFailedInMapTitle,
                    CobieResources.Warning_ParameterMapLoadFailedInMap + e.Message);
            }

            return pm;
        }

        /// <summary>
        /// Adds a text mapping for the given parameter when none exists, copying its categories
        /// from the mapping whose root is "COBie". If that mapping is also missing, nothing is
        /// added and the map stays without it.
        /// </summary>
        private void ValidateMappingExists(ParameterMap map, string validationParameter, bool isInstance)
        {
            // Matching is on the exact root parameter name.
            var matches = map.Mappings.FirstOrDefault(x => x.RootParameterName == validationParameter);
            if (matches != null) return;

            var mapping = new ParameterMapping(validationParameter, isInstance, Enums.CobieSheets.All,
                Enums.ColumnTypes.ExternalId, Enums.DataTypes.Text);
            // The only field's text is the root parameter name itself.
            mapping.Fields.Add(new ParameterMappingField {Text = mapping.RootParameterName});

            var cobieMap = map.Mappings.FirstOrDefault(x => x.RootParameterName == "COBie");
            if (cobieMap == null) return;

            // The ids are copied into this mapping's own list, so later edits to the COBie
            // mapping's categories do not reach it.
            mapping.BICategories.AddRange(cobieMap.BICategories);
            map.Mappings.Add(mapping);
        }

        /// <summary>
        /// Builds one mapping from a Mapping element. RootParameter, IsInstance, COBieSheet,
        /// COBieColumn and DataType are required, and any missing one throws, which the caller's
        /// catch turns into the end of the whole map load.
        /// </summary>
        private ParameterMapping ParseMapping(XmlNode ndMap, List<int> categoryIds)
        {
            if (ndMap == null) throw new ArgumentNullException(nameof(ndMap));

            if (ndMap.Attributes == null) throw new InvalidOperationException("Node has null attributes");

            var root = ndMap.Attributes["RootParameter"].Value;
            var fields = new List<ParameterMappingField>();


            // With no MappedParameter attribute the mapping lists its fields as child nodes; with
            // one, that single value becomes the only field.
            if (ndMap.Attributes["MappedParameter"] == null)
            {
                // Each child field needs a Text attribute and an IsParameter attribute holding
                // True or False. IsPlainText is its negation, so IsParameter="True" gives
                // IsPlainText false.
                fields.AddRange(ndMap.ChildNodes.Cast<XmlNode>().Select(ndField => new ParameterMappingField
                {
                    Text = ndField.Attributes?["Text"] != null
                        ? ndField.Attributes["Text"].Value
                        : throw new Exception(CobieResources.Warning_TextAttributeMissing),
                    IsPlainText = !bool.Parse(ndField.Attributes["IsParameter"].Value)
                }));
            }
            else
            {
                // Only the text is set, so IsPlainText keeps the field's default.
                fields.Add(new ParameterMappingField {Text = ndMap.Attributes["MappedParameter"].Value});
            }

            // bool.Parse accepts True or False in any letter case and throws on anything else,
            // such as 1 or yes.
            var isInstance = bool.Parse(ndMap.Attributes["IsInstance"].Value);

            var sheet = ndMap.Attributes["COBieSheet"].Value;
            Enums.CobieSheets cobieSheet;
            // The name must match a member exactly, case included; "-" and "{All}" are also
            // accepted, and any other text becomes Unset rather than throwing.
            if (Enum.IsDefined(typeof(Enums.CobieSheets), sheet))
                cobieSheet = (Enums.CobieSheets) Enum.Parse(typeof(Enums.CobieSheets), sheet);
            else if (sheet == "-") cobieSheet = Enums.CobieSheets.None;
            else if (sheet == "{All}") cobieSheet = Enums.CobieSheets.All;
            else cobieSheet = Enums.CobieSheets.Unset;

            // Besides exact member names, "-", "ExtIdentifier" and "Consituents" are accepted
            // below; any other unknown text becomes Unset.
            var sCol = ndMap.Attributes["COBieColumn"].Value;
            Enums.ColumnTypes cobieColumn;
            if (Enum.IsDefined(typeof(Enums.ColumnTypes), sCol))
                cobieColumn = (Enums.ColumnTypes) Enum.Parse(typeof(Enums.ColumnTypes), sCol);
            else if (sCol == "-") cobieColumn = Enums.ColumnTypes.None;
            else if (sCol == "ExtIdentifier") cobieColumn = Enums.ColumnTypes.ExternalId;
            else if (sCol == "Consituents") cobieColumn = Enums.ColumnTypes.Constituents;
            else cobieColumn = Enums.ColumnTypes.Unset;

            // A column saved as "-" is recovered from the root parameter name for the three
            // parameters that need a fixed column.
            if (cobieColumn == Enums.ColumnTypes.None)
                switch (root)
                {
                    // For example root COBie.Type.Constituents saved with column "-" becomes
                    // Constituents here, so the None check further down no longer applies to it.
                    case "COBie.Type.Constituents":
                        cobieColumn = Enums.ColumnTypes.Constituents;
                        break;
                    // Both external id roots recover ExternalId here, and the step below then
                    // forces their sheet to All.
                    case "COBie.ExternalIdentifier":
                    case "COBie.Type.ExternalIdentifier":
                        cobieColumn = Enums.ColumnTypes.ExternalId;
                        break;
                }

            // External id columns always apply to all sheets, whatever sheet the file names.
            if (cobieColumn == Enums.ColumnTypes.ExternalId && cobieSheet != Enums.CobieSheets.All)
                cobieSheet = Enums.CobieSheets.All;

            // A mapping with no column is only allowed when its sheet is also None.
            if (cobieColumn == Enums.ColumnTypes.None && cobieSheet != Enums.CobieSheets.None)
                throw new InvalidOperationException("Column type was not properly created");

            // DataType is the only attribute read through a null check, so its absence gets its
            // own message.
            var attr = ndMap.Attributes["DataType"];
            var dType = Enums.DataTypes.Unknown;
            // Trace: a defined member name is parsed directly, "Yes/No" maps to YesNo, and any
            // other text leaves Unknown without throwing.
            if (attr != null && Enum.IsDefined(typeof(Enums.DataTypes), attr.Value))
                dType = (Enums.DataTypes) Enum.Parse(typeof(Enums.DataTypes), attr.Value);
            else if (attr == null)
                throw new InvalidOperationException("Data type attribute was not found");
            else
                switch (attr.Value)
                {
                    case "Yes/No":
                        dType = Enums.DataTypes.YesNo;
                        break;
                }


            // Fields are added in file order, which the writer keeps on save.
            var pm = new ParameterMapping(root, isInstance, cobieSheet, cobieColumn, dType);

            fields.ForEach(x => pm.Fields.Add(x));

            // The list passed in is already de-duplicated by the caller.
            pm.BICategories.AddRange(categoryIds);

            return pm;
        }

        /// <summary>
        /// Rebuilds the flat layout: each old Mapping node's child categories form a set, and
        /// mappings with the same set, in any order, are collected into one MappingGroup. For
        /// example, mappings with categories {A,B}, {B,A} and {C} give two groups.
        /// </summary>
        private XmlNode TranslateTempFormat(XmlNode prevNode)
        {
            // Groups keep the order in which the old file first used each category set, so the
            // rebuilt tree lists them in that order.
            var l = new List<NodeData>();

            foreach (XmlNode nd in prevNode.ChildNodes)
            {
                // Only children with attributes count, so whitespace and comment nodes are
                // skipped; a child element without BICValue throws on Value.
                var cats = nd.ChildNodes.Cast<XmlNode>().Where(ndCh => ndCh.Attributes != null)
                    .Select(ndCh => ndCh.Attributes["BICValue"].Value).ToList();

                // Matching is a linear scan, so each old mapping is compared with every group
                // found so far.
                var nodeData = l.FirstOrDefault(x => x.DoesCategoryListMatch(cats));
                if (nodeData == null)
                {
                    nodeData = new NodeData {CategoryList = cats};
                    l.Add(nodeData);
                }

                // Every attribute of the old Mapping is copied by name and value, so ParseMapping
                // later reads the same attributes it would have read without translation. XML
                // forbids repeated attribute names on one element, so Dictionary.Add cannot meet a
                // duplicate key here.
                var dict = new Dictionary<string, string>();
                if (nd.Attributes != null)
                    foreach (XmlAttribute attr in nd.Attributes)
                        dict.Add(attr.Name, attr.Value);
                nodeData.InternalNodes.Add(dict);
            }

            // OwnerDocument is null only for a document node itself.
            if (prevNode.OwnerDocument == null) throw new InvalidOperationException("Owner document was null");

            // Nodes are created in the same document so they can be appended; the new tree is
            // returned and never attached to it.
            var ndNew = prevNode.OwnerDocument.CreateElement("ParameterMap");
            foreach (var nodeData in l)
            {
                var ndContain = prevNode.OwnerDocument.CreateElement("MappingGroup");
                // The group element is appended here and again at the end; AppendChild on a node
                // already in place moves it to the end, so it is still added once.
                ndNew.AppendChild(ndContain);

                var ndMappings = prevNode.OwnerDocument.CreateElement("Mappings");

                foreach (var node in nodeData.InternalNodes)
                {
                    var ndMap = prevNode.OwnerDocument.CreateElement("Mapping");
                    if (ndMap.Attributes == null) throw new InvalidOperationException("Node attributes was null");

                    foreach (var kvp in node)
                    {
                        var attr = prevNode.OwnerDocument.CreateAttribute(kvp.Key);
                        attr.Value = kvp.Value;
                        ndMap.Attributes.Append(attr);
                    }

                    ndMappings.AppendChild(ndMap);
                }

                // Mappings is appended before Categories so the rebuilt group has the child order
                // GetParameterMap reads: mappings from the first child, categories from the last.
                ndContain.AppendChild(ndMappings);

                var ndCats = prevNode.OwnerDocument.CreateElement("Categories");
                foreach (var category in nodeData.CategoryList)
                {
                    var ndCat = prevNode.OwnerDocument.CreateElement("Category");
                    if (ndCat.Attributes == null) throw new InvalidOperationException("Node attributes was null");

                    var attr = prevNode.OwnerDocument.CreateAttribute("BICValue");
                    attr.Value = category;
                    ndCat.Attributes.Append(attr);
                    ndCats.AppendChild(ndCat);
                }

                ndContain.AppendChild(ndCats);

                ndNew.AppendChild(ndContain);
            }

            // The caller continues with this detached tree; the document itself is left unchanged.
            return ndNew;
        }

        /// <summary>
        /// Maps whose first parameter matches these names also get the fabrication categories and
        /// assemblies.
        /// </summary>
        private bool CheckNewCategories(string firstParameterName)
        {
            // The two prefix tests have no trailing dot, so "COBie.TypeName" passes as well as
            // "COBie.Type.Name", while "COBie.Space" passes none of the tests.
            return
                firstParameterName == "COBie" ||
                firstParameterName == "COBie.CreatedBy" ||
                firstParameterName == "COBie.CreatedOn" ||
                firstParameterName.StartsWith("COBie.Type") ||
                firstParameterName.StartsWith("COBie.Component");
        }

        /// <summary>
        /// Builds a Contact from one Contact element: each child element's name picks the field
        /// type and its inner text gives the value.
        /// </summary>
        private Contact GetContactFromXml(XmlNode contactNode)
        {
            // Elements always have an attribute collection, so for nodes from the tag lookup this
            // only trips on a null node.
            if (contactNode?.Attributes == null) throw new InvalidOperationException("Node or attributes was null");

            // A contact with no attributes gets a fresh id; otherwise the ID attribute must be
            // present and hold a valid Guid, or this throws.
            var id = contactNode.Attributes.Count == 0
                ? Guid.NewGuid()
                : new Guid(contactNode.Attributes["ID"].Value);

            // The placeholder values are cleared right after, so only the id from the constructor
            // is kept.
            var c = new Contact("temp", "temp", "temp", "temp", DateTime.MinValue, "", "", "", "",
                "", "", "",
                "", "", "", id.ToString(), "");

            c.AllFields.Clear();

            // Fields are added in file order, and a repeated element adds a second field of the
            // same type rather than replacing the first.
            foreach (XmlNode childNd in contactNode.ChildNodes)
            {
                switch (childNd.Name)
                {
                    // These element names differ from the column enum names, so they are mapped by
                    // hand; every other name must match a ColumnTypes member exactly or Enum.Parse
                    // throws.
                    case "Creator":
                        c.AllFields.Add(new ContactField(Enums.ColumnTypes.CreatedBy, childNd.InnerText));
                        break;
                    case "POBox":
                        c.AllFields.Add(new ContactField(Enums.ColumnTypes.PoBox, childNd.InnerText));
                        break;
                    case "ExternalID":
                        c.AllFields.Add(new ContactField(Enums.ColumnTypes.ExternalId, childNd.InnerText));
                        break;
                    case "Classification":
                        c.AllFields.Add(new ContactField(Enums.ColumnTypes.Category, childNd.InnerText));
                        break;
                    // Reference elements are read but not kept.
                    case "Reference":
                        break;
                    default:
                        c.AllFields.Add(new ContactField((Enums.ColumnTypes) Enum.Parse(typeof(Enums.ColumnTypes), childNd.Name),
                            childNd.InnerText));
                        break;
                }
            }

            // A contact always ends up with an external id, falling back to its own id.
            if (c.AllFields.FirstOrDefault(x => x.DataType == Enums.ColumnTypes.ExternalId) == null)
                c.AllFields.Add(new ContactField(Enums.ColumnTypes.ExternalId, id.ToString()));


            // A missing or empty creation time is set to the current time in invariant format.
            if (c.CreationTime == null)
            {
                // Removing any existing CreatedOn entry first leaves the contact with a single
                // CreatedOn field.
                c.AllFields.Remove(c.AllFields.FirstOrDefault(x => x.DataType == Enums.ColumnTypes.CreatedOn));
                // Invariant formatting gives the pattern MM/dd/yyyy HH:mm:ss.
                c.AllFields.Add(new ContactField(Enums.ColumnTypes.CreatedOn,
                    DateTime.Now.ToString(CultureInfo.InvariantCulture)));
            }

            return c;
        }

        /// <summary>
        /// Attributes start as clones of the template, so checking parameters below never changes
        /// the caller's template. A settings element without SettingsVersion is read as the older
        /// grouped layout.
        /// </summary>
        private SettingManager GetSettingManager(XmlNode ndRoot, IEnumerable<CategoryParameterData> attributeTemplate,
            out List<string> warningCategories)
        {
            var settings = new SettingManager();
            warningCategories = new List<string>();

            // The template is copied in before parsing so CategoryParameterData entries can find
            // their template entry by id.
            settings.Attributes.AddRange(attributeTemplate.Select(x => x.Clone()));

            // A root without the attribute takes the older path, which searches the whole document
            // again by tag name instead of using this node.
            if (ndRoot.Attributes?["SettingsVersion"] == null)
            {
                LoadVersion1Format(settings, ndRoot.OwnerDocument);
                return settings;
            }

            // Children are read in file order; an element name not listed below is ignored, and a
            // repeated simple setting overwrites the earlier value.
            foreach (XmlNode surfaceNd in ndRoot.ChildNodes)
            {
                switch (surfaceNd.Name)
                {
                    case "FirstPriority":
                        // Each priority falls back to a different default when the stored name is
                        // unknown: NA, Unset and Keynote in turn.
                        settings.FirstPriority = !Enum.IsDefined(typeof(Enums.PriorityOptions), surfaceNd.InnerText)
                            ? Enums.PriorityOptions.NA
                            : (Enums.PriorityOptions) Enum.Parse(typeof(Enums.PriorityOptions), surfaceNd.InnerText);
                        break;
                    // For example a SecondPriority text that names no member becomes Unset rather
                    // than throwing.
                    case "SecondPriority":
                        settings.SecondPriority = !Enum.IsDefined(typeof(Enums.PriorityOptions), surfaceNd.InnerText)
                            ? Enums.PriorityOptions.Unset
                            : (Enums.PriorityOptions) Enum.Parse(typeof(Enums.PriorityOptions), surfaceNd.InnerText);
                        break;
                    case "ThirdPriority":
                        settings.ThirdPriority = !Enum.IsDefined(typeof(Enums.PriorityOptions), surfaceNd.InnerText)
                            ? Enums.PriorityOptions.Keynote
                            : (Enums.PriorityOptions) Enum.Parse(typeof(Enums.PriorityOptions), surfaceNd.InnerText);
                        break;
                    case "UseRevitID":
                        // Unlike the priorities, the boolean and most enum settings below have no
                        // fallback; an invalid value throws, and with no catch on this path the
                        // exception reaches the caller of DeSerializeSettings.
                        settings.UseRevitID = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "IDType":
                        // IDType is read only on this path; the older layout has no such element,
                        // so old files keep the SettingManager default.
                        settings.IDType = (Enums.IDStyle) Enum.Parse(typeof(Enums.IDStyle), surfaceNd.InnerText);
                        break;
                    case "DescFromTypeProps":
                        settings.UseDescFromTypeProps = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "USTemplate":
                        settings.USTemplate = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "Families":
                        settings.Families = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "Doors":
                        settings.Doors = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "Windows":
                        settings.Windows = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "Types":
                        settings.Types = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "Spaces":
                        settings.Spaces = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "Rooms":
                        settings.Rooms = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "DuctSystems":
                        settings.DuctSystems = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "PipeSystems":
                        settings.PipeSystems = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "Circuits":
                        settings.ElectricalCircuits = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "SwitchSystems":
                        settings.SwitchSystems = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "Levels":
                        settings.Levels = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "OmniClass":
                        settings.OmniClass = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "FamiliesByBoundingBox":
                        settings.FamilyByBoundingBox = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "FloorsByBoundingBox":
                        settings.FloorsByBoundingBox = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "RoomsByBoundingBox":
                        settings.RoomsByBoundingBox = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "SpacesByBoundingBox":
                        settings.SpacesByBoundingBox = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "Linear":
                        settings.Linear = (Enums.LinearUnit) Enum.Parse(typeof(Enums.LinearUnit), surfaceNd.InnerText);
                        break;
                    case "Area":
                        settings.Area = (Enums.AreaUnit) Enum.Parse(typeof(Enums.AreaUnit), surfaceNd.InnerText);
                        break;
                    case "Volume":
                        settings.Volume = (Enums.VolumeUnit) Enum.Parse(typeof(Enums.VolumeUnit), surfaceNd.InnerText);
                        break;
                    case "Currency":
                        // Currency and MeasureOverride are taken as raw text, and an empty element
                        // gives an empty string.
                        settings.Currency = surfaceNd.InnerText;
                        break;
                    case "MeasureStandard":
                        settings.MeasurementStandard =
                            (Enums.MeasurementStandards) Enum.Parse(typeof(Enums.MeasurementStandards),
                                surfaceNd.InnerText);
                        break;
                    case "MeasureOverride":
                        settings.MeasurementOverride = surfaceNd.InnerText;
                        break;
                    // Each child names a category by BIC and lists its checked parameters, which
                    // are marked checked in the matching template entry. Parameters are only ever
                    // set to checked here, so one already checked in the template stays checked
                    // even if the file does not list it.
                    case "CategoryParameterData":
                        foreach (XmlNode ndCat in surfaceNd.ChildNodes)
                        {
                            var cats = new List<int>();

                            // Every child must be an element with a BIC attribute; anything else
                            // throws.
                            var bic = ndCat.Attributes["BIC"].Value;
                            if (bic == "OST_FabricationParts")
                            {
                                // A fabrication entry stands for every fabrication category id, so
                                // its checked parameters apply to each of them.
                                cats = _builtInCategoryService.GetFabricationCategoryIds().ToList();
                            }
                            else
                            {
                                var id = _builtInCategoryService.GetBuiltInCategoryId(bic);
                                if (id == -1)
                                {
                                    if (!warningCategories.Contains(bic)) warningCategories.Add(bic);
                                    // Unknown categories are reported once each and their
                                    // parameters skipped.
                                    continue;
                                }

                                cats.Add(id);
                            }

                            foreach (var bic2 in cats)
                            {
                                // Only the first template entry with this id is updated.
                                var data = settings.Attributes.FirstOrDefault(x => x.BicId == bic2);
                                // Categories without a matching template entry are ignored.
                                if (data == null) continue;

                                // Casting each child to XmlElement means a non-element child, such
                                // as a comment, throws InvalidCastException.
                                foreach (XmlElement ndParam in ndCat.ChildNodes)
                                {
                                    var pName = ndParam.Attributes["Name"].Value;

                                    // IsInstance picks the Instance or Type parameter list; a
                                    // category without that list, or without a parameter of that
                                    // name, is passed over without notice.
                                    var pType =
                                        bool.Parse(ndParam.Attributes["IsInstance"].Value)
                                            ? data.ParamLists.FirstOrDefault(
                                                x => x.ParamType == Enums.ParameterTypes.Instance)
                                            : data.ParamLists.FirstOrDefault(
                                                x => x.ParamType == Enums.ParameterTypes.Type);

                                    var param = pType?.Params.FirstOrDefault(x => x.ParamName == pName);
                                    if (param != null) param.IsChecked = true;
                                }
                            }
                        }

                        break;
                    case "CategorySettings":
                        // Each child gives the room option for one category, plus three defaults
                        // used only when a new entry must be created. All four option attributes
                        // are parsed before the BIC check, so they must be valid even on name-only
                        // entries.
                        foreach (XmlNode ndCat in surfaceNd.ChildNodes)
                        {
                            var option =
                                (Enums.RoomOptionTypes) Enum.Parse(typeof(Enums.RoomOptionTypes),
                                    ndCat.Attributes["Value"].Value);
                            var defaultOption =
                                (Enums.RoomOptionTypes) Enum.Parse(typeof(Enums.RoomOptionTypes),
                                    ndCat.Attributes["Default"].Value);
                            var allMepOption =
                                (Enums.RoomOptionTypes) Enum.Parse(typeof(Enums.RoomOptionTypes),
                                    ndCat.Attributes["AllMEP"].Value);
                            var mepRunOption =
                                (Enums.RoomOptionTypes) Enum.Parse(typeof(Enums.RoomOptionTypes),
                                    ndCat.Attributes["MEPRun"].Value);

                            // Entries with no BIC attribute are matched by name and only update an
                            // existing setting; they never add one.
                            if (ndCat.Attributes["BIC"] == null)
                            {
                                var name = ndCat.Attributes["Name"].Value;

                                var catData = settings.CategorySettings.FirstOrDefault(x => x.Name == name);
                                // AsRoom is true only for the Room option; every other option
                                // clears it.
                                if (catData != null) catData.AsRoom = option == Enums.RoomOptionTypes.Room;
                            }
                            else
                            {
                                var cats = new List<int>();
                                // The fabrication name expands to all fabrication ids, and each
                                // gets an entry with the same options.
                                if (ndCat.Attributes["BIC"].Value == "OST_FabricationParts")
                                {
                                    cats = _builtInCategoryService.GetFabricationCategoryIds().ToList();
                                }
                                else
                                {
                                    var oldId = _builtInCategoryService.GetBuiltInCategoryId(ndCat.Attributes["BIC"].Value);
                                    // Unknown category names here are dropped without a warning.
                                    if (oldId != -1) cats.Add(oldId);
                                }

                                foreach (var bic2 in cats)
                                {
                                    var catData = settings.CategorySettings.FirstOrDefault(
                                        x => x.BicId == bic2);
                                    if (catData == null)
                                    {
                                        // A category listed in the file but absent from the
                                        // current settings is created from the file's defaults and
                                        // added.
                                        catData = _categoryDataService.GetCategoryDataById(bic2,
                                            defaultOption,
                                            allMepOption,
                                            mepRunOption);
                                        settings.CategorySettings.Add(catData);
                                    }

                                    catData.AsRoom = option == Enums.RoomOptionTypes.Room;
                                }
                            }
                        }

                        break;
                    case "NamingSpace":
                        // Each naming element is read into a fresh configuration, so the loaded
                        // fields fully replace the defaults.
                        settings.NamingSpaces = ReadNaming(surfaceNd, Enums.NamingTypes.Spaces);
                        break;
                    case "NamingSystem":
                        settings.NamingSystem = ReadNaming(surfaceNd, Enums.NamingTypes.Systems);
                        break;
                    case "NamingType":
                        settings.NamingType = ReadNaming(surfaceNd, Enums.NamingTypes.Types);
                        break;
                    case "NamingComponent":
                        settings.NamingComponent = ReadNaming(surfaceNd, Enums.NamingTypes.Components);
                        break;
                    case "ZoneLists":
                        // ZoneLists and ComponentLists have no fallback and throw on an unknown
                        // name.
                        settings.ListOptionZones = (Enums.ListOptions) Enum.Parse(typeof(Enums.ListOptions), surfaceNd.InnerText);
                        break;
                    case "ComponentLists":
                        settings.ListOptionComponents = (Enums.ListOptions) Enum.Parse(typeof(Enums.ListOptions),
                            surfaceNd.InnerText);
                        break;
                    case "ComponentsInSystems":
                        settings.ComponentsInSystems = bool.Parse(surfaceNd.InnerText);
                        break;
                    case "SystemCategory":
                        // SystemCategory falls back to Unset, like SecondPriority, so an unknown
                        // option does not stop the load.
                        settings.SystemCategoryOption = !Enum.IsDefined(typeof(Enums.SystemCategoryOptions),
                            surfaceNd.InnerText)
                            ? Enums.SystemCategoryOptions.Unset
                            : (Enums.SystemCategoryOptions) Enum.Parse(typeof(Enums.SystemCategoryOptions),
                                surfaceNd.InnerText);
                        break;
                }
            }

            // Version-specific categories that are valid but absent from the file are added
            // afterwards as rooms, so older files still cover them.
            foreach (var category in _builtInCategoryService.GetVersionSpecificCategories("COBie")
                .Where(x => _builtInCategoryService.IsCategoryIdValid(x) &&
                            settings.CategorySettings.All(y => y.BicId != x)))
            {
                // New entries use Room as the default and Space for both MEP options. The same
                // object is marked as a room right after it is added, so the order of the Add and
                // the AsRoom set does not matter.
                var catData = _categoryDataService.GetCategoryDataById(category,
                    Enums.RoomOptionTypes.Room,
                    Enums.RoomOptionTypes.Space,
                    Enums.RoomOptionTypes.Space);

                settings.CategorySettings.Add(catData);

                catData.AsRoom = true;
            }

            return settings;
        }

        /// <summary>
        /// Reads the grouped layout. Any exception stops the read and is shown with its stack
        /// trace; settings read so far are kept and returned by the caller.
        /// </summary>
        private void LoadVersion1Format(SettingManager settings, XmlDocument xDoc)
        {
            try
            {
                // This finds the same first COBieSettings element that DeSerializeSettings already
                // located.
                var root = xDoc.GetElementsByTagName("COBieSettings")[0];
                foreach (XmlNode parentNd in root.ChildNodes)
                {
                    // The older layout groups settings under General, Units, Names, Spaces,
                    // Attributes, Coords and Schedules; any other group is ignored.
                    switch (parentNd.Name)
                    {
                        case "General":
                            foreach (XmlNode surfaceNd in parentNd.ChildNodes)
                                switch (surfaceNd.Name)
                                {
                                    case "FirstPriority":
                                        // Priorities are stored as display text in this layout and
                                        // go through TranslateV1Priority rather than Enum.Parse.
                                        settings.FirstPriority = TranslateV1Priority(surfaceNd.InnerText);
                                        break;
                                    case "SecondPriority":
                                        settings.SecondPriority = TranslateV1Priority(surfaceNd.InnerText);
                                        break;
                                    case "ThirdPriority":
                                        settings.ThirdPriority = TranslateV1Priority(surfaceNd.InnerText);
                                        break;
                                    case "UseRevitID":
                                        settings.UseRevitID = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "DescFromTypeProps":
                                        settings.UseDescFromTypeProps = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "USTemplate":
                                        settings.USTemplate = bool.Parse(surfaceNd.InnerText);
                                        break;
                                }

                            break;
                        case "Units":
                            foreach (XmlNode surfaceNd in parentNd.ChildNodes)
                                switch (surfaceNd.Name)
                                {
                                    case "Linear":
                                        settings.Linear =
                                            (Enums.LinearUnit)Enum.Parse(typeof(Enums.LinearUnit), surfaceNd.InnerText);
                                        break;
                                    case "Area":
                                        settings.Area = (Enums.AreaUnit) Enum.Parse(typeof(Enums.AreaUnit),
                                            surfaceNd.InnerText);
                                        break;
                                    case "Volume":
                                        settings.Volume =
                                            (Enums.VolumeUnit)Enum.Parse(typeof(Enums.VolumeUnit), surfaceNd.InnerText);
                                        break;
                                    case "MeasureStandard":
                                        settings.MeasurementStandard =
                                            (Enums.MeasurementStandards) Enum.Parse(
                                                typeof(Enums.MeasurementStandards), surfaceNd.InnerText);
                                        break;
                                    case "MeasureOverride":
                                        settings.MeasurementOverride = surfaceNd.InnerText;
                                        break;
                                }

                            break;
                        case "Names":
                            foreach (XmlNode surfaceNd in parentNd.ChildNodes)
                                switch (surfaceNd.Name)
                                {
                                    // A Space naming of "Number" or "Name" writes the appended
                                    // category into the second field, while "Number_Name" adds a
                                    // third field; this relies on the default configuration having
                                    // at least two fields, and Type naming on at least three.
                                    case "Space":
                                        // Each naming starts from the default configuration for
                                        // its type and only the listed slots are overwritten, so
                                        // slots that are not set keep their defaults.
                                        var space = new NamingConfiguration(Enums.NamingTypes.Spaces, true);
                                        // AppendType must be present and hold True or False, even
                                        // when the text matches no case below.
                                        var appendType = bool.Parse(surfaceNd.Attributes["AppendType"].Value);
                                        // Unrecognised text leaves the default space naming
                                        // untouched, but that default still replaces
                                        // settings.NamingSpaces.
                                        switch (surfaceNd.InnerText)
                                        {
                                            case "Number":
                                                space.Fields[0].FieldValue = Enums.NameFields.Number;
                                                if (appendType) space.Fields[1].FieldValue = Enums.NameFields.RevitCategory;
                                                break;
                                            case "Name":
                                                space.Fields[0].FieldValue = Enums.NameFields.Name;
                                                if (appendType)
                                                    space.Fields[1].FieldValue = Enums.NameFields.RevitCategory;
                                                break;
                                            case "Number_Name":
                                                space.Fields[0].FieldValue = Enums.NameFields.Number;
                                                space.Fields[1].FieldValue = Enums.NameFields.Name;
                                                if (appendType)
                                                    space.Fields.Add(new NamingFieldData
                                                        {FieldValue = Enums.NameFields.RevitCategory});
                                                break;
                                        }

                                        settings.NamingSpaces = space;
                                        break;
                                    case "Type":
                                        var type = new NamingConfiguration(Enums.NamingTypes.Types, true);
                                        var appendId = bool.Parse(surfaceNd.Attributes["AppendID"].Value);
                                        switch (surfaceNd.InnerText)
                                        {
                                            // For example "Family_Type Mark" with AppendID true
                                            // gives Family, TypeMark and ElementId in the first
                                            // three slots.
                                            case "Family_Type Mark":
                                                type.Fields[0].FieldValue = Enums.NameFields.Family;
                                                type.Fields[1].FieldValue = Enums.NameFields.TypeMark;
                                                if (appendId) type.Fields[2].FieldValue = Enums.NameFields.ElementId;
                                                break;
                                            // The three-part form fills all three slots, and
                                            // AppendID adds ElementId as a fourth.
                                            case "Family_Type_Type Mark":
                                                type.Fields[0].FieldValue = Enums.NameFields.Family;
                                                type.Fields[1].FieldValue = Enums.NameFields.Type;
                                                type.Fields[2].FieldValue = Enums.NameFields.TypeMark;
                                                if (appendId)
                                                    type.Fields.Add(new NamingFieldData
                                                        {FieldValue = Enums.NameFields.ElementId});
                                                break;
                                        }

                                        settings.NamingType = type;
                                        break;
                                    case "System":
                                        // System naming follows the same pattern: the system name
                                        // fills the first slot, and AppendID either fills the
                                        // second slot or adds a third.
                                        var system = new NamingConfiguration(Enums.NamingTypes.Systems, true);
                                        var appendId2 = bool.Parse(surfaceNd.Attributes["AppendID"].Value);
                                        switch (surfaceNd.InnerText)
                                        {
                                            case "System Name":
                                                system.Fields[0].FieldValue = Enums.NameFields.SystemName;
                                                if (appendId2)
                                                    system.Fields[1].FieldValue = Enums.NameFields.ElementId;
                                                break;
                                            case "System Name_System Classification":
                                                system.Fields[0].FieldValue = Enums.NameFields.SystemName;
                                                system.Fields[1].FieldValue = Enums.NameFields.SystemClassification;
                                                if (appendId2)
                                                    system.Fields.Add(new NamingFieldData
                                                        {FieldValue = Enums.NameFields.ElementId});
                                                break;
                                        }

                                        settings.NamingSystem = system;
                                        break;
                                    case "Families":
                                        // Component naming has no append attribute; the category
                                        // always fills the first slot, the text chooses the
                                        // second, and Mark_ElementID adds a third.
                                        var comp = new NamingConfiguration(Enums.NamingTypes.Components, true);
                                        comp.Fields[0].FieldValue = Enums.NameFields.RevitCategory;
                                        switch (surfaceNd.InnerText)
                                        {
                                            case "Mark":
                                                comp.Fields[1].FieldValue = Enums.NameFields.Mark;
                                                break;
                                            case "ElementID":
                                                comp.Fields[1].FieldValue = Enums.NameFields.ElementId;
                                                break;
                                            case "Mark_ElementID":
                                                comp.Fields[1].FieldValue = Enums.NameFields.Mark;
                                                comp.Fields.Add(new NamingFieldData
                                                    {FieldValue = Enums.NameFields.ElementId});
                                                break;
                                        }

                                        settings.NamingComponent = comp;
                                        break;
                                    case "ZoneLists":
                                        settings.ListOptionZones =
                                            (Enums.ListOptions)Enum.Parse(typeof(Enums.ListOptions), surfaceNd.InnerText);
                                        break;
                                    case "ComponentLists":
                                        settings.ListOptionComponents = (Enums.ListOptions) Enum.Parse(
                                            typeof(Enums.ListOptions), surfaceNd.InnerText);
                                        break;
                                    case "ComponentsInSystems":
                                        settings.ComponentsInSystems = bool.Parse(surfaceNd.InnerText);
                                        break;
                                }

                            break;
                        // Each child is one category entry, matched by BIC name when present and
                        // by display name otherwise; all four option attributes must parse as
                        // RoomOptionTypes or the read stops.
                        case "Spaces":
                            foreach (XmlNode surfaceNd in parentNd.ChildNodes)
                            {
                                var option =
                                    (Enums.RoomOptionTypes) Enum.Parse(typeof(Enums.RoomOptionTypes),
                                        surfaceNd.Attributes["Value"].Value);
                                var defaultOption =
                                    (Enums.RoomOptionTypes) Enum.Parse(typeof(Enums.RoomOptionTypes),
                                        surfaceNd.Attributes["Default"].Value);
                                var allMepOption =
                                    (Enums.RoomOptionTypes) Enum.Parse(typeof(Enums.RoomOptionTypes),
                                        surfaceNd.Attributes["AllMEP"].Value);
                                var mepRunOption =
                                    (Enums.RoomOptionTypes) Enum.Parse(typeof(Enums.RoomOptionTypes),
                                        surfaceNd.Attributes["MEPRun"].Value);

                                CategoryData catData;
                                if (surfaceNd.Attributes["BIC"] == null)
                                {
                                    var name = surfaceNd.Attributes["Name"].Value;
                                    catData = settings.CategorySettings.FirstOrDefault(x => x.Name == name);
                                    // Unmatched names get placeholder category data, so each such
                                    // entry is kept, not dropped.
                                    if (catData == null)
                                    {
                                        catData = _categoryDataService.GetInvalidCategoryData(defaultOption,
                                            allMepOption,
                                            mepRunOption);
                                        settings.CategorySettings.Add(catData);
                                    }
                                }
                                else
                                {
                                    var bic = surfaceNd.Attributes["BIC"].Value;
                                    // On this path entries are matched by BIC name, whereas the
                                    // current-layout reader resolves the name to an id and matches
                                    // by id.
                                    catData = settings.CategorySettings.FirstOrDefault(x => x.BicName == bic);
                                    if (catData == null)
                                    {
                                        // The service builds the entry from the name itself, so
                                        // there is no -1 check on this path.
                                        catData = _categoryDataService.GetCategoryDataByName(bic,
                                            defaultOption,
                                            allMepOption,
                                            mepRunOption);
                                        settings.CategorySettings.Add(catData);
                                    }
                                }

                                catData.AsRoom = option == Enums.RoomOptionTypes.Room;
                            }

                            break;
                        case "Attributes":
                            foreach (XmlNode surfaceNd in parentNd.ChildNodes)
                            {
                                // An unknown category gives -1, which matches no template entry,
                                // so the entry is skipped without a warning.
                                var bic = _builtInCategoryService.GetBuiltInCategoryId(surfaceNd.Attributes["BIC"].Value);
                                var data = settings.Attributes.FirstOrDefault(x => x.BicId == bic);
                                if (data == null)
                                    continue;

                                // Same XmlElement cast and checked-only update as in the
                                // current-layout reader.
                                foreach (XmlElement ndParam in surfaceNd.ChildNodes)
                                {
                                    var pName = ndParam.Attributes["Name"].Value;

                                    var pType =
                                        bool.Parse(ndParam.Attributes["IsInstance"].Value)
                                            ? data.ParamLists.FirstOrDefault(
                                                x => x.ParamType == Enums.ParameterTypes.Instance)
                                            : data.ParamLists.FirstOrDefault(
                                                x => x.ParamType == Enums.ParameterTypes.Type);

                                    var param = pType?.Params.FirstOrDefault(x => x.ParamName == pName);
                                    if (param != null) param.IsChecked = true;
                                }
                            }

                            break;
                        case "Coords":
                            foreach (XmlNode surfaceNd in parentNd.ChildNodes)
                                switch (surfaceNd.Name)
                                {
                                    case "FamiliesByBoundingBox":
                                        settings.FamilyByBoundingBox = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "FloorsByBoundingBox":
                                        settings.FloorsByBoundingBox = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "RoomsByBoundingBox":
                                        settings.RoomsByBoundingBox = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "SpacesByBoundingBox":
                                        settings.SpacesByBoundingBox = bool.Parse(surfaceNd.InnerText);
                                        break;
                                }

                            break;
                        case "Schedules":
                            // Schedule flags use the same element names as the current layout,
                            // nested one level deeper.
                            foreach (XmlNode surfaceNd in parentNd.ChildNodes)
                                switch (surfaceNd.Name)
                                {
                                    case "Families":
                                        settings.Families = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "Doors":
                                        settings.Doors = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "Windows":
                                        settings.Windows = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "Types":
                                        settings.Types = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "Spaces":
                                        settings.Spaces = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "Rooms":
                                        settings.Rooms = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "DuctSystems":
                                        settings.DuctSystems = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "PipeSystems":
                                        settings.PipeSystems = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "Circuits":
                                        settings.ElectricalCircuits = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "SwitchSystems":
                                        settings.SwitchSystems = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "Levels":
                                        settings.Levels = bool.Parse(surfaceNd.InnerText);
                                        break;
                                    case "OmniClass":
                                        settings.OmniClass = bool.Parse(surfaceNd.InnerText);
                                        break;
                                }

                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Settings already read stay in place, and template attributes keep any checks set
                // before the failure.
                AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short,
                    CommonResources.Warning_FailedTitle,
                    CobieResources.Warning_XmlImportFailed + ":" + Environment.NewLine + Environment.NewLine +
                    e.Message + Environment.NewLine + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Maps the display texts of the older layout to priority options; anything unrecognised
        /// becomes NA.
        /// </summary>
        private static Enums.PriorityOptions TranslateV1Priority(string value)
        {
            // The match is exact and case-sensitive, so "keynote" in lower case also becomes NA.
            switch (value)
            {
                case "Assembly Code (UniFormat)":
                    return Enums.PriorityOptions.AssemblyCode_Uniformat;
                case "OmniClass":
                    return Enums.PriorityOptions.OmniClass;
                case "n/a":
                    return Enums.PriorityOptions.NA;
                case "Keynote":
                    return Enums.PriorityOptions.Keynote;
                default:
                    return Enums.PriorityOptions.NA;
            }
        }

        /// <summary>
        /// Reads a current-layout naming element: the separator flag, the separator text and an
        /// ordered field list.
        /// </summary>
        private static NamingConfiguration ReadNaming(XmlNode nd, Enums.NamingTypes namingType)
        {
            var namingConfig = new NamingConfiguration(namingType, true);
            // Fields start empty, so the Count check below always adds; the saved field list fully
            // replaces the defaults.
            namingConfig.Fields.Clear();
            foreach (XmlNode child in nd.ChildNodes)
                switch (child.Name)
                {
                    case "UseSeparator":
                        // UseSeparator throws on anything but True or False; there is no fallback.
                        namingConfig.UseSeparator = bool.Parse(child.InnerText);
                        break;
                    case "SeparatorString":
                        namingConfig.Separator = child.InnerText;
                        break;
                    case "Fields":
                        // i tracks the position in the saved list, so fields come back in the
                        // order they were written.
                        var i = 0;
                        foreach (XmlNode childNode in child.ChildNodes)
                        {
                            if (childNode.Attributes == null) throw new InvalidOperationException("Node attributes was null");

                            // Each field needs Value, naming a NameFields member, and Text; a
                            // missing attribute or an unknown name throws.
                            var value = (Enums.NameFields) Enum.Parse(typeof(Enums.NameFields),
                                childNode.Attributes["Value"].Value);
                            var text = childNode.Attributes["Text"].Value;

                            if (namingConfig.Fields.Count > i)
                            {
                                namingConfig.Fields[i].FieldValue = value;
                                namingConfig.Fields[i].FieldText = text;
                            }
                            else
                            {
                                namingConfig.Fields.Add(new NamingFieldData
                                {
                                    FieldValue = value,
                                    FieldText = text
                                });
                            }

                            i++;
                        }

                        break;
                }

            return namingConfig;
        }

        /// <summary>
        /// Builds a fresh document; the data passed in is only read, never changed.
        /// </summary>
        private XmlDocument GetSaveData(ContactDialogVM contacts,
            SettingManager settings,
            ParameterMap paramMap,
            string title,
            string author,
            string description,
            string imagePath,
            DateTime date)
        {
            var xDoc = new XmlDocument();

            var decl = xDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            xDoc.AppendChild(decl);

            // The root stays detached until the end, so all children are built onto it first.
            var root = xDoc.CreateElement("COBieData");

            var version = xDoc.CreateAttribute("Version");

            // The file version is the major and minor version of the shared assembly, for example
            // "5.2".
            version.Value = typeof(SharedData).Assembly.GetName().Version.Major + "." +
                            typeof(SharedData).Assembly.GetName().Version.Minor;
            if (root.Attributes == null) throw new InvalidOperationException("Root element attributes were null");
            root.Attributes.Append(version);

            // Metadata attributes are always written, as empty strings when SerializeData received
            // null.
            var titleAttr = xDoc.CreateAttribute("Title");
            titleAttr.Value = title;
            root.Attributes.Append(titleAttr);

            var authorAttr = xDoc.CreateAttribute("Author");
            authorAttr.Value = author;
            root.Attributes.Append(authorAttr);

            var descriptionAttr = xDoc.CreateAttribute("Description");
            descriptionAttr.Value = description;
            root.Attributes.Append(descriptionAttr);

            var imageAttr = xDoc.CreateAttribute("Image");
            imageAttr.Value = imagePath;
            root.Attributes.Append(imageAttr);

            var dateAttr = xDoc.CreateAttribute("Date");
            // The date uses the US short pattern with culture overrides off, so it reads the same
            // on any machine, for example "3/7/2024".
            var dfi = new CultureInfo("en-US", false).DateTimeFormat;
            dateAttr.Value = date.ToString(dfi.ShortDatePattern);
            root.Attributes.Append(dateAttr);

            // Parts are written as contacts, settings, then map; the readers find each part by tag
            // name, so this order does not affect loading.
            if (contacts != null)
                root.AppendChild(GetXmlForContacts(contacts, xDoc));

            if (settings != null)
                root.AppendChild(GetXmlForSettings(settings, xDoc));

            if (paramMap != null)
                root.AppendChild(GetXmlForMapping(paramMap, xDoc));

            // The root is attached last, after the declaration, so the declaration stays the first
            // node of the document.
            xDoc.AppendChild(root);

            return xDoc;
        }

        /// <summary>
        /// Each contact becomes a Contact element with its Guid as ID and one child per field,
        /// named after the field's column type. Names written this way equal ColumnTypes members,
        /// so on load they go through the default branch of GetContactFromXml.
        /// </summary>
        private XmlNode GetXmlForContacts(ContactDialogVM vm, XmlDocument xDoc)
        {
            var root = xDoc.CreateElement("ContactList");

            foreach (var contact in vm.Contacts)
            {
                var predefinedContact = xDoc.CreateElement("Contact");

                var attr = xDoc.CreateAttribute("ID");
                // Guid.ToString gives the hyphenated form, which new Guid(string) accepts on load.
                attr.Value = contact.ID.ToString();
                predefinedContact.Attributes.Append(attr);

                foreach (var field in contact.AllFields)
                {
                    // Field order is kept, and a field type that occurs twice is written twice.
                    predefinedContact.AddXmlChild(field.DataType.ToString(), field.Value);
                }

                root.AppendChild(predefinedContact);
            }

            return root;
        }

        /// <summary>
        /// Element names and values written here are file keys and must not be translated.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private XmlNode GetXmlForSettings(SettingManager vm, XmlDocument xDoc)
        {
            var root = xDoc.CreateElement("COBieSettings");

            var version = xDoc.CreateAttribute("SettingsVersion");
            // Writing SettingsVersion makes the loader take the current path instead of the older
            // grouped layout.
            version.Value = "2.0";
            root.Attributes.Append(version);

            // Settings are written as flat children in a fixed order; the reader dispatches on
            // element name, so it does not depend on this order.
            root.AddXmlChild("USTemplate", vm.USTemplate.ToString());
            // Enum values are written by member name, which is what Enum.Parse and Enum.IsDefined
            // in the reader expect.
            root.AddXmlChild("IDType", vm.IDType.ToString());
            root.AddXmlChild("Linear", vm.Linear.ToString());
            root.AddXmlChild("Area", vm.Area.ToString());
            root.AddXmlChild("Volume", vm.Volume.ToString());
            root.AddXmlChild("Currency", vm.Currency);
            root.AddXmlChild("MeasureStandard", vm.MeasurementStandard.ToString());
            root.AddXmlChild("MeasureOverride", vm.MeasurementOverride);
            AddNamingNode(root, "NamingComponent", vm.NamingComponent);
            AddNamingNode(root, "NamingSystem", vm.NamingSystem);
            root.AddXmlChild("SystemCategory", vm.SystemCategoryOption.ToString());
            root.AddXmlChild("ComponentLists", vm.ListOptionComponents.ToString());
            root.AddXmlChild("ComponentsInSystems", vm.ComponentsInSystems.ToString());
            AddNamingNode(root, "NamingType", vm.NamingType);
            root.AddXmlChild("FirstPriority", vm.FirstPriority.ToString());
            root.AddXmlChild("SecondPriority", vm.SecondPriority.ToString());
            root.AddXmlChild("ThirdPriority", vm.ThirdPriority.ToString());
            root.AddXmlChild("DescFromTypeProps", vm.UseDescFromTypeProps.ToString());


            // Every category setting is written with its BIC name, so on load it takes the by-BIC
            // branch, never the by-name one.
            var catSettingsRoot = xDoc.CreateElement("CategorySettings");
            foreach (var cData in vm.CategorySettings)
            {
                var catSettings = xDoc.CreateElement("CategorySetting");
                catSettings.AddXmlAttribute("BIC", cData.BicName);
                // Value holds RoomOption, which the reader compares with Room to set AsRoom.
                catSettings.AddXmlAttribute("Value", cData.RoomOption.ToString());
                catSettings.AddXmlAttribute("Default", cData.DefaultOption.ToString());
                catSettings.AddXmlAttribute("AllMEP", cData.AllMepOption.ToString());
                catSettings.AddXmlAttribute("MEPRun", cData.MepRunOption.ToString());
                catSettingsRoot.AppendChild(catSettings);
            }

            root.AppendChild(catSettingsRoot);

            AddNamingNode(root, "NamingSpace", vm.NamingSpaces);

            root.AddXmlChild("ZoneLists", vm.ListOptionZones.ToString());
            root.AddXmlChild("FamiliesByBoundingBox", vm.FamilyByBoundingBox.ToString());
            root.AddXmlChild("FloorsByBoundingBox", vm.FloorsByBoundingBox.ToString());
            root.AddXmlChild("RoomsByBoundingBox", vm.RoomsByBoundingBox.ToString());
            root.AddXmlChild("SpacesByBoundingBox", vm.SpacesByBoundingBox.ToString());

            // Only checked parameters are written; unchecked ones come back from the template on
            // load, since the reader starts from clones of it.
            var catParam = xDoc.CreateElement("CategoryParameterData");
            foreach (var cData in vm.Attributes)
            {
                var catParamSetting = xDoc.CreateElement("CategoryParameterSetting");
                catParamSetting.AddXmlAttribute("Name", cData.CatName);
                // BIC is what GetSettingManager resolves; Name is written but not read back by it.
                catParamSetting.AddXmlAttribute("BIC", cData.BicValue);

                foreach (var paramList in cData.ParamLists)
                    foreach (var param in paramList.Params.Where(x => x.IsChecked))
                    {
                        var ndParam = xDoc.CreateElement("Parameter");
                        ndParam.AddXmlAttribute("Name", param.ParamName);
                        // IsInstance selects the Instance or Type parameter list when the setting
                        // is read back.
                        ndParam.AddXmlAttribute("IsInstance", param.IsInstance.ToString());

                        catParamSetting.AppendChild(ndParam);
                    }

                catParam.AppendChild(catParamSetting);
            }

            root.AppendChild(catParam);

            root.AddXmlChild("Families", vm.Families.ToString());
            root.AddXmlChild("Doors", vm.Doors.ToString());
            root.AddXmlChild("Windows", vm.Windows.ToString());
            root.AddXmlChild("Types", vm.Types.ToString());
            root.AddXmlChild("Spaces", vm.Spaces.ToString());
            root.AddXmlChild("Rooms", vm.Rooms.ToString());
            root.AddXmlChild("DuctSystems", vm.DuctSystems.ToString());
            root.AddXmlChild("PipeSystems", vm.PipeSystems.ToString());
            root.AddXmlChild("Circuits", vm.ElectricalCircuits.ToString());
            root.AddXmlChild("SwitchSystems", vm.SwitchSystems.ToString());
            root.AddXmlChild("Levels", vm.Levels.ToString());
            root.AddXmlChild("OmniClass", vm.OmniClass.ToString());

            return root;
        }

        /// <summary>
        /// Writes each group as Mappings followed by Categories, the order GetParameterMap relies
        /// on when it reads mappings from the first child and categories from the last.
        /// </summary>
        private XmlNode GetXmlForMapping(ParameterMap vm, XmlDocument xDoc)
        {
            var root = xDoc.CreateElement("ParameterMap");

            // Mappings are grouped by their sorted category ids joined with no separator, so two
            // mappings land in one MappingGroup only when their category sets give the same digit
            // string. Ids 1,23 and 12,3 both give "123" and would share a group, whose Categories
            // come from the first mapping only.
            foreach (var mappingGroup in vm.Mappings.GroupBy(x => string.Join("", x.BICategories.OrderBy(y => y).Select(y => y.ToString()))))
            {
                var container = xDoc.CreateElement("MappingGroup");

                var mappings = xDoc.CreateElement("Mappings");

                foreach (var param in mappingGroup)
                {
                    var ndParam = xDoc.CreateElement("Mapping");

                    // Enum values are written by member name, so ParseMapping takes its direct
                    // parse path; DataType is always present, which ParseMapping requires.
                    ndParam.AddXmlAttribute("RootParameter", param.RootParameterName);
                    ndParam.AddXmlAttribute("DataType", param.DataType.ToString());
                    ndParam.AddXmlAttribute("IsInstance", param.IsInstance.ToString());
                    ndParam.AddXmlAttribute("COBieSheet", param.SheetType.ToString());
                    ndParam.AddXmlAttribute("COBieColumn", param.ColumnType.ToString());

                    // Fields are always written as child elements, never as a MappedParameter
                    // attribute, so files saved here take the reader's child-node branch.
                    foreach (var field in param.Fields)
                    {
                        var ndField = xDoc.CreateElement("Field");

                        // IsParameter is written here, and the reader stores its negation as
                        // IsPlainText.
                        ndField.AddXmlAttribute("IsParameter", field.IsParameter.ToString());
                        ndField.AddXmlAttribute("Text", field.Text);

                        ndParam.AppendChild(ndField);
                    }

                    mappings.AppendChild(ndParam);
                }

                container.AppendChild(mappings);
                var ndCats = xDoc.CreateElement("Categories");

                // A group's categories are taken from its first mapping, since grouping assumes
                // all mappings in it share the same set.
                mappingGroup.First().BICategories.ForEach(x =>
                {
                    // Ids are written back as category names, so the file stores names and the ids
                    // are resolved again on load. A mapping with no categories gets an empty
                    // Categories element, and the reader then takes no ids for it from the file.
                    ndCats.AddXmlChild("Category", "BICValue", _builtInCategoryService.GetBuiltInCategoryName(x));
                });
                container.AppendChild(ndCats);
                
                root.AppendChild(container);
            }

            return root;
        }

        /// <summary>
        /// Writes a naming configuration as its separator flag, separator text and ordered field
        /// list, the shape ReadNaming reads back.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private void AddNamingNode(XmlNode ndRoot, string parentName, NamingConfiguration config)
        {
            // The parent must belong to a document, since every new node is created from its
            // owner.
            if (ndRoot.OwnerDocument == null) throw new InvalidOperationException("Owner document was null");

            var root = ndRoot.OwnerDocument.CreateElement(parentName);
            root.AddXmlChild("UseSeparator", config.UseSeparator.ToString());
            root.AddXmlChild("SeparatorString", config.Separator);

            var ndFields = ndRoot.OwnerDocument.CreateElement("Fields");
            foreach (var field in config.Fields)
            {
                var ndField = ndRoot.OwnerDocument.CreateElement("Field");
                ndField.AddXmlAttribute("Value", field.FieldValue.ToString());
                ndField.AddXmlAttribute("Text", field.FieldText);
                ndFields.AppendChild(ndField);
            }

            root.AppendChild(ndFields);
            ndRoot.AppendChild(root);
        }

        /// <summary>
        /// Holds one group of the older flat layout: a category set and the attributes of each
        /// mapping sharing it.
        /// </summary>
        private class NodeData
        {
            /// <summary>
            /// Category names as read from one old Mapping, kept as text until GetParameterMap
            /// resolves them.
            /// </summary>
            public List<string> CategoryList { get; set; }

            /// <summary>
            /// One attribute name-to-value dictionary per old Mapping element in this group, in
            /// file order.
            /// </summary>
            public List<Dictionary<string, string>> InternalNodes { get; }

            public NodeData()
            {
                CategoryList = new List<string>();
                InternalNodes = new List<Dictionary<string, string>>();
            }

            /// <summary>
            /// Compares as sets: order and duplicates are ignored, so {A,A,B} matches {B,A}.
            /// </summary>
            public bool DoesCategoryListMatch(List<string> cats)
            {
                // Each side looks for a name the other lacks; for example {A,B} against {A,C}
                // finds B missing on the right, so the lists do not match.
                var leftover1 = CategoryList.FirstOrDefault(x => !cats.Contains(x));
                var leftover2 = cats.FirstOrDefault(x => !CategoryList.Contains(x));

                return leftover1 == null && leftover2 == null;
            }
        }
    }
}
