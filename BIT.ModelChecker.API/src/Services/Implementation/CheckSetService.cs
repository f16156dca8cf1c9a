/*
 * Converts check sets to and from an XML layout and loads or saves them from local files or
 * http(s) URLs. Reading goes from GetCheckSet or CloneCheckSet into SetFromXml, which walks
 * Heading elements and recurses through CreateChildStructure, CreateCheck and CreateFilter to
 * rebuild the object tree. Writing goes from GetXml through CreateXmlSection, CreateXmlCheck and
 * CreateXmlFilter, producing the same element and attribute names that the readers look for.
 * Booleans and enums are written with ToString and read back with bool.Parse or Enum.Parse, so the
 * names round-trip. IDs are always written, and missing IDs on read mark the set as using an older
 * file format.
 */
namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    using System;
    using System.IO;
    using System.Net;
    using System.Xml;
    using DataModel;
    using Extensions;
    using JetBrains.Annotations;
    using Localization;

    public class CheckSetService : ICheckSetService
    {
        /// <summary>
        /// Supplies the default prebuilt options object for a check's CheckType while checks are
        /// being read.
        /// </summary>
        [NotNull] private readonly IPreBuiltOptionsService _preBuiltOptionsService;

        public CheckSetService([NotNull] IPreBuiltOptionsService preBuiltOptionsService) => _preBuiltOptionsService = preBuiltOptionsService ?? throw new ArgumentNullException(nameof(preBuiltOptionsService));

        /// <summary>
        /// Returns an empty, read and clean check set for a null or empty path; otherwise it loads
        /// and parses the XML at the path or URL.
        /// </summary>
        public CheckSet GetCheckSet(string filePath)
        {
            var result = new CheckSet();

            // No file means a new, blank set; the empty FilePath tells callers to ask for a path
            // on save.
            if (string.IsNullOrEmpty(filePath))
            {
                result.HasRead = true;
                result.FilePath = string.Empty;
                result.CleanAll();
                return result;
            }

            // The comparison is case-insensitive, so "Rules.XML" passes; any path without a ".xml"
            // extension, including URLs, is rejected before anything is read.
            if (Path.GetExtension(filePath).ToLower() != ".xml")
            {
                throw new Exception(MCResources.Warning_UnsupportedFile);
            }

            result.FilePath = filePath;
            var fileContents = string.Empty;

            // The "http" prefix also matches "https" URLs, which are downloaded; everything else
            // is treated as a local path.
            if (filePath.ToLower().StartsWith("http"))
            {
                using (var client = new WebClient())
                {
                    // OpenRead can yield null, so the null is turned into an explicit exception
                    // rather than passed to StreamReader.
                    fileContents = new StreamReader(client.OpenRead(filePath) ?? throw new InvalidOperationException("Could not read stream on null file path")).ReadToEnd();
                }
            }
            else
            {
                // A missing local file leaves fileContents empty, and LoadXml then throws an
                // XmlException for the empty document.
                if (File.Exists(filePath))
                {
                    fileContents = File.ReadAllText(filePath);
                }
            }

            var xDoc = new XmlDocument();
            xDoc.LoadXml(fileContents);
          
            SetFromXml(result, xDoc);
            // Only local files have a FileInfo to fall back on, so remote sets keep whatever date
            // the XML gave.
            if (result.IsDefaultDate && !filePath.ToLower().StartsWith("http"))
            {
                //Set the update time to the file's "Last Write" time if it is not otherwise specified
                var fInfo = new FileInfo(filePath);
                result.LastUpdate = fInfo.LastWriteTime;
            }
            result.HasRead = true;

            // HasRead and CleanAll come last so that the property assignments made while parsing
            // do not leave the set marked as changed.
            result.CleanAll();
            return result;
        }

        /// <summary>
        /// Builds a check set from an already-parsed document, skipping the path, extension and
        /// last-write-time handling of the path overload; FilePath stays unset.
        /// </summary>
        public CheckSet GetCheckSet(XmlDocument xDoc)
        {
            var result = new CheckSet();
            SetFromXml(result, xDoc);
            result.HasRead = true;

            result.CleanAll();
            return result;
        }

        /// <summary>
        /// An empty filePath re-saves to the set's own FilePath; a non-empty one also becomes the
        /// set's new FilePath, but only after the write succeeds.
        /// </summary>
        public void SaveCheckSet(CheckSet checkSet, string filePath)
        {
            var path = string.IsNullOrEmpty(filePath) ? checkSet.FilePath : filePath;
            var xDoc = GetXml(checkSet);

            // GetDirectoryName returns null for a root path or a null path, and that case is
            // reported as an exception here.
            var directory = Path.GetDirectoryName(path) ?? throw new InvalidOperationException("Could not get directory path to save");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            xDoc.Save(path);

            // LastUpdate is refreshed after the save, so the file holds the previous LastUpdate
            // and the in-memory set holds the save time.
            checkSet.LastUpdate = DateTime.Now;
            if (!string.IsNullOrEmpty(filePath))
            {
                checkSet.FilePath = filePath;
            }

            checkSet.CleanAll();
        }

        /// <summary>
        /// Builds the declaration first and appends the root element last, so the root is the
        /// document's final child, which is what SetFromXml reads as xDoc.LastChild.
        /// </summary>
        public XmlDocument GetXml(CheckSet checkSet)
        {
            if (checkSet == null)
            {
                throw new ArgumentNullException(nameof(checkSet));
            }

            var xDoc = new XmlDocument();
            var declaration = xDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            xDoc.AppendChild(declaration);

            var root = xDoc.CreateElement("MCSettings");
            if (root.Attributes == null)
            {
                throw new InvalidOperationException("Root node did not have an attribute set");
            }
            
            var allowAttribute = xDoc.CreateAttribute("AllowRequired");
            allowAttribute.Value = checkSet.AllowRequired.ToString();
            root.Attributes.Append(allowAttribute);

            var nameAttribute = xDoc.CreateAttribute("Name");
            nameAttribute.Value = checkSet.Title;
            root.Attributes.Append(nameAttribute);

            var authorAttribute = xDoc.CreateAttribute("Author");
            authorAttribute.Value = checkSet.Author;
            root.Attributes.Append(authorAttribute);

            var descriptionAttribute = xDoc.CreateAttribute("Description");
            descriptionAttribute.Value = checkSet.Description;
            root.Attributes.Append(descriptionAttribute);

            var imageAttribute = xDoc.CreateAttribute("Image");
            imageAttribute.Value = checkSet.ImagePath;
            root.Attributes.Append(imageAttribute);

            var lastModifiedAttribute = xDoc.CreateAttribute("LastModified");
            // DateTime.MinValue cannot be expressed as a file time, which counts from 1601, so an
            // unset date is written as the current time. Other dates become a 100-nanosecond tick
            // count that SetFromXml turns back into a local time with FromFileTime.
            lastModifiedAttribute.Value = checkSet.LastUpdate == DateTime.MinValue ? DateTime.Now.ToFileTime().ToString() : checkSet.LastUpdate.ToFileTime().ToString();
            root.Attributes.Append(lastModifiedAttribute);

            // Each heading becomes a Heading element under the root, holding its sections as
            // nested Section elements.
            foreach (var heading in checkSet.Headings)
            {
                var hd = xDoc.CreateElement("Heading");
                if (hd.Attributes == null)
                {
                    throw new InvalidOperationException("Heading node did not have an attribute set");
                }

                var headerID = xDoc.CreateAttribute("ID");
                headerID.Value = heading.Id.ToString();
                hd.Attributes.Append(headerID);

                var name = xDoc.CreateAttribute("HeadingText");
                name.Value = heading.HeaderValue;
                hd.Attributes.Append(name);

                var description = xDoc.CreateAttribute("Description");
                description.Value = heading.Description;
                hd.Attributes.Append(description);

                var isChecked = xDoc.CreateAttribute("IsChecked");
                // The default checked state is written, not the current IsChecked value, so user
                // ticks are not persisted.
                isChecked.Value = heading.IsCheckedDefault.ToString();
                hd.Attributes.Append(isChecked);

                root.AppendChild(hd);

                foreach (var section in heading.Sections)
                {
                    var secNode = CreateXmlSection(section, xDoc);
                    hd.AppendChild(secNode);
                }
            }

            xDoc.AppendChild(root);

            return xDoc;
        }

        /// <summary>
        /// Copies by serializing to XML and parsing back, so the copy is built as new objects
        /// rather than sharing the original's. Unlike GetCheckSet, it sets neither HasRead nor
        /// FilePath and does not call CleanAll.
        /// </summary>
        public CheckSet CloneCheckSet(CheckSet original)
        {
            var xml = GetXml(original);
            var copy = new CheckSet();
            SetFromXml(copy, xml);
            return copy;
        }

        /// <summary>
        /// Resets the target's headings and fills it from the document, setting FileFormatIsCurrent
        /// to false when any heading, section, check or filter lacks an ID.
        /// </summary>
        private void SetFromXml([NotNull] CheckSet checkSet, [NotNull] XmlDocument xDoc)
        {
            if (checkSet == null)
            {
                throw new ArgumentNullException(nameof(checkSet));
            }

            if (xDoc == null)
            {
                throw new ArgumentNullException(nameof(xDoc));
            }
            
            // The flag starts true and the child readers can only lower it, so it ends true only
            // if every element had an ID.
            checkSet.FileFormatIsCurrent = true;
            checkSet.Headings.Clear();
            // Relies on the root element being the last top-level node, as GetXml writes it, with
            // the declaration before it.
            var root = xDoc.LastChild;

            // Each root attribute is optional, and an absent one leaves the set's existing value
            // in place. AllowRequired and LastModified are parsed strictly, so a non-boolean or
            // non-numeric value throws.
            if (root.Attributes?["AllowRequired"] != null)
            {
                checkSet.AllowRequired = bool.Parse(root.Attributes["AllowRequired"].Value);
            }

            if (root.Attributes?["Name"] != null)
            {
                checkSet.Title = root.Attributes["Name"].Value;
            }

            if (root.Attributes?["Author"] != null)
            {
                checkSet.Author = root.Attributes["Author"].Value;
            }

            if (root.Attributes?["Description"] != null)
            {
                checkSet.Description = root.Attributes["Description"].Value;
            }

            if (root.Attributes?["Image"] != null)
            {
                checkSet.ImagePath = root.Attributes["Image"].Value;
            }

            if (root.Attributes?["LastModified"] != null)
            {
                checkSet.LastUpdate = DateTime.FromFileTime(long.Parse(root.Attributes["LastModified"].Value));
            }

            // GetElementsByTagName finds Heading elements at any depth, in document order, not
            // only direct children of the root.
            var headingNodes = xDoc.GetElementsByTagName("Heading");
            foreach (XmlNode node in headingNodes)
            {
                var id = node.Attributes["ID"]?.Value;
                if (string.IsNullOrEmpty(id))
                {
                    checkSet.FileFormatIsCurrent = false;
                }

                // HeadingText is required: a heading without it throws a NullReferenceException.
                // Description and ID may be missing and are passed as null.
                var hd = new Heading(node.Attributes["HeadingText"].Value, checkSet, node.Attributes["Description"]?.Value, id);
                if (node.Attributes["IsChecked"] != null)
                {
                    // TryParse yields false for a missing-format or unrecognized value, so "yes"
                    // becomes unchecked rather than an error. The same value sets both the default
                    // and the current state.
                    bool.TryParse(node.Attributes["IsChecked"].Value, out var result);
                    hd.IsCheckedDefault = result;
                    hd.IsChecked = result;
                }

                // Every child node of a heading is read as a section, whatever its element name.
                foreach (XmlNode subNode in node.ChildNodes)
                {
                    var sec = CreateChildStructure(subNode, hd, checkSet);
                    hd.AddSection(sec);
                }

                checkSet.Headings.Add(hd);
            }
        }

        [NotNull]
        private Section CreateChildStructure([NotNull] XmlNode nd, [NotNull] Heading hd, [NotNull] CheckSet checkSet)
        {
            if (nd == null)
            {
                throw new ArgumentNullException(nameof(nd));
            }

            if (hd == null)
            {
                throw new ArgumentNullException(nameof(hd));
            }

            if (checkSet == null)
            {
                throw new ArgumentNullException(nameof(checkSet));
            }

            // A missing ID is passed to Section as null and marks the whole set as using the older
            // file format.
            var id = nd.Attributes?["ID"]?.Value;
            if (string.IsNullOrEmpty(id))
            {
                checkSet.FileFormatIsCurrent = false;
            }

            var result = new Section(hd, id);

            if (nd.Attributes != null)
            {
                // Attributes are matched by exact name, and unknown ones are ignored, so extra
                // attributes do not break loading.
                foreach (XmlAttribute attribute in nd.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "SectionName":
                            result.Name = attribute.Value;
                            break;
                        case "Title":
                            result.Title = attribute.Value;
                            break;
                        case "IsChecked":
                            bool.TryParse(attribute.Value, out var isChecked);
                            result.IsCheckedDefault = isChecked;
                            result.IsChecked = isChecked;
                            break;
                        case "Description":
                            result.Description = attribute.Value;
                            break;
                    }
                }
            }

            // Children are processed in document order. GetXml writes sub-sections before checks,
            // so they load in the same order.
            foreach (XmlNode subNode in nd.ChildNodes)
            {
                var nodeName = subNode.Name;
                switch (nodeName)
                {
                    case "Section":
                        var sc = CreateChildStructure(subNode, hd, checkSet);
                        result.AddSection(sc);
                        break;
                    case "Check":
                        var ck = CreateCheck(subNode, result, checkSet);
                        // CreateCheck returns null only when its parent is not a Section, which
                        // cannot happen here since result is always a Section.
                        if (ck != null)
                        {
                            result.AddCheck(ck);
                        }

                        break;
                }
            }

            return result;
        }

        [CanBeNull]
        private Check CreateCheck([NotNull] XmlNode nd, [CanBeNull] object parent, [NotNull] CheckSet checkSet)
        {
            if (nd == null)
            {
                throw new ArgumentNullException(nameof(nd));
            }

            var id = nd.Attributes?["ID"]?.Value;
            if (string.IsNullOrEmpty(id))
            {
                checkSet.FileFormatIsCurrent = false;
            }

            var result = new Check(checkSet, id);

            // The parent test comes after the Check is constructed, so a non-Section parent still
            // causes the constructor to run before null is returned.
            if (!(parent is Section parentSection))
            {
                return null;
            }

            result.ParentSection = parentSection;
            // Provisional value only; it is overwritten after the attribute loop once an explicit
            // IsChecked attribute is known.
            result.IsCheckedDefault = parentSection.IsCheckedDefault;

            // These three are collected during the loop and applied afterwards, so their effect
            // does not depend on where they appear among the attributes.
            bool? isModelCheck = null;
            bool? showList = null;
            bool? checkIsChecked = null;
            if (nd.Attributes != null)
            {
                foreach (XmlAttribute attribute in nd.Attributes)
                {
                    var attrib = attribute.Name;
                    switch (attrib)
                    {
                        case "CheckName":
                            result.Name = attribute.Value;
                            break;

                        case "IsModelCheck":
                            isModelCheck = bool.Parse(attribute.Value);
                            break;

                        case "Description":
                            result.Description = attribute.Value;
                            break;

                        case "ShowList":
                            showList = bool.Parse(attribute.Value);
                            break;

                        case "FailureMessage":
                            result.FailureMessage = attribute.Value;
                            break;

                        // ResultCondition and the legacy FailureCondition both set the same
                        // property, so whichever appears later in the element wins.
                        case "ResultCondition":
                        {
                            // IsDefined checks for an exact, case-sensitive name, so an unknown
                            // value is reported with the localized unsupported-condition message
                            // instead of Enum.Parse's own error.
                            if (!Enum.IsDefined(typeof(Enums.ResultConditions), attribute.Value))
                            {
                                throw new Exception(MCResources.Warning_UnsupportedResultCondition);
                            }

                            result.ResultCondition = (Enums.ResultConditions) Enum.Parse(typeof(Enums.ResultConditions), attribute.Value);
                            break;
                        }

                        // Legacy values are mapped: "NoElements" becomes FailNoElements and
                        // "ReportElements" becomes FailMatchingElements. The continue moves
                        // straight to the next attribute, and any other value throws.
                        case "FailureCondition":
                            switch (attribute.Value)
                            {
                                case "NoElements":
                                    result.ResultCondition = Enums.ResultConditions.FailNoElements;
                                    continue;
                                case "ReportElements":
                                    result.ResultCondition = Enums.ResultConditions.FailMatchingElements;
                                    continue;
                                default:
                                    throw new ArgumentException(string.Format(MCResources.Warning_InvalidFailCondition, attribute.Value));
                            }

                        case "CheckType":
                            // Enum.Parse throws for an unknown type name. The prebuilt options are
                            // fetched at once so that a later PrebuiltOptions child element has an
                            // object to deserialize into.
                            result.CheckType = (Enums.CheckTypes) Enum.Parse(typeof(Enums.CheckTypes), attribute.Value);
                            result.PrebuiltOptions = _preBuiltOptionsService.GetPrebuiltOptions(result.CheckType);
                            break;

                        case "IsRequired":
                            bool.TryParse(attribute.Value, out var isRequired);
                            result.IsRequired = isRequired;
                            break;

                        case "IsChecked":
                            bool.TryParse(attribute.Value, out var chk);
                            checkIsChecked = chk;
                            break;
                    }
                }
            }

            // An explicit IsChecked attribute wins; otherwise the parent section's default
            // applies. For example, a section with IsChecked="True" and a check without the
            // attribute gives a check that is checked by default.
            result.IsCheckedDefault = checkIsChecked ?? result.ParentSection.IsCheckedDefault;
            result.IsChecked = result.IsCheckedDefault;
            // A legacy IsModelCheck="True" overrides any ResultCondition read above. With
            // ShowList="True" the result is FailThreshold; with ShowList absent or false it is
            // FailSingleModel.
            if (isModelCheck != null && (bool) isModelCheck)
            {
                result.ResultCondition = showList != null && (bool) showList
                    ? Enums.ResultConditions.FailThreshold
                    : Enums.ResultConditions.FailSingleModel;
            }

            // Child elements are read after all attributes, so CheckType has already chosen the
            // PrebuiltOptions object whatever the element order.
            foreach (XmlNode subNode in nd.ChildNodes)
            {
                var name = subNode.Name;
                switch (name)
                {
                    case "Filter":
                        var flt = CreateFilter(subNode, result, checkSet);
                        result.Filters.Add(flt);
                        break;
                    case "PrebuiltOptions":
                        // Options XML is ignored when the check type produced no options object,
                        // for example when the CheckType attribute was missing.
                        if (result.PrebuiltOptions == null)
                        {
                            break;
                        }

                        result.PrebuiltOptions.DeserializeFromXml((XmlElement) subNode);
                        break;
                    case "Tag":
                        // A Tag element without a Value attribute throws a NullReferenceException.
                        result.Tags.Add(subNode.Attributes["Value"].Value);
                        break;
                }
            }

            return result;
        }

        [NotNull]
        private Filter CreateFilter([NotNull]XmlNode nd, [NotNull] Check parent, [NotNull] CheckSet checkSet)
        {
            if (nd == null)
            {
                throw new ArgumentNullException(nameof(nd));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (checkSet == null)
            {
                throw new ArgumentNullException(nameof(checkSet));
            }

            var id = nd.Attributes?["ID"]?.Value;
            if (string.IsNullOrEmpty(id))
            {
                checkSet.FileFormatIsCurrent = false;
            }

            var result = new Filter(parent, id);

            // An element without attributes gives a filter holding only its parent and a null ID.
            if (nd.Attributes == null)
            {
                return result;
            }

            foreach (XmlAttribute attribute in nd.Attributes)
            {
                var attrib = attribute.Name;
                switch (attrib)
                {
                    case "Operator":
                        result.Operator = (Enums.Operators) Enum.Parse(typeof(Enums.Operators), attribute.Value);
                        break;

                    case "Category":
                        // Older category names are mapped: "Heirarchy", spelled that way, becomes
                        // TypeOrInstance, and "SystemType" becomes APIType. Any other value must
                        // be a Categories name.
                        switch (attribute.Value)
                        {
                            case "Heirarchy":
                                result.Category = Enums.Categories.TypeOrInstance;
                                continue;
                            case "SystemType":
                                result.Category = Enums.Categories.APIType;
                                continue;
                            default:
                                result.Category = (Enums.Categories) Enum.Parse(typeof(Enums.Categories), attribute.Value);
                                break;
                        }

                        break;
                    case "Property":
                        // Property and Value go through GetCoreValue rather than being stored as
                        // written.
                        result.Property = attribute.Value.GetCoreValue();
                        break;
                    case "Condition":
                        result.Condition = (Enums.Conditions) Enum.Parse(typeof(Enums.Conditions), attribute.Value);
                        break;
                    case "Value":
                        result.Value = attribute.Value.GetCoreValue();
                        break;
                    case "Unit":
                        result.Unit = (Enums.Units) Enum.Parse(typeof(Enums.Units), attribute.Value);
                        break;
                    case "UnitClass":
                        result.UnitClass = (Enums.UnitClasses) Enum.Parse(typeof(Enums.UnitClasses), attribute.Value);
                        break;
                    case "FieldTitle":
                        result.FieldTitle = attribute.Value;
                        break;
                    case "UserDefined":
                        result.FieldIsUserDefined = bool.Parse(attribute.Value);
                        break;
                    case "Validation":
                        result.Validation = (Enums.ValidationTypes) Enum.Parse(typeof(Enums.ValidationTypes), attribute.Value);
                        break;
                    case "CaseInsensitive":
                        result.CaseInsensitive = bool.Parse(attribute.Value);
                        break;
                }
            }

            return result;
        }

        [NotNull]
        private XmlNode CreateXmlSection([NotNull] Section sc, [NotNull] XmlDocument xDoc)
        {
            if (sc == null)
            {
                throw new ArgumentNullException(nameof(sc));
            }

            if (xDoc == null)
            {
                throw new ArgumentNullException(nameof(xDoc));
            }

            var result = xDoc.CreateElement("Section");
            if (result.Attributes == null)
            {
                throw new InvalidOperationException("Section node did not have an attribute set");
            }
            var sectionID = xDoc.CreateAttribute("ID");
            sectionID.Value = sc.Id.ToString();
            result.Attributes.Append(sectionID);

            var name = xDoc.CreateAttribute("SectionName");
            name.Value = sc.Name;
            result.Attributes.Append(name);

            var title = xDoc.CreateAttribute("Title");
            title.Value = sc.Title;
            result.Attributes.Append(title);

            var isChecked = xDoc.CreateAttribute("IsChecked");
            // Like headings, sections store only the default checked state.
            isChecked.Value = sc.IsCheckedDefault.ToString();
            result.Attributes.Append(isChecked);

            var description = xDoc.CreateAttribute("Description");
            description.Value = sc.Description;
            result.Attributes.Append(description);

            foreach (var sub in sc.SubSections)
            {
                var subNode = CreateXmlSection(sub, xDoc);
                result.AppendChild(subNode);
            }

            foreach (var check in sc.Checks)
            {
                var chkNode = CreateXmlCheck(check, xDoc);
                result.AppendChild(chkNode);
            }

            return result;
        }

        [NotNull]
        private XmlNode CreateXmlCheck([NotNull] Check ck, [NotNull] XmlDocument xDoc)
        {
            if (ck == null)
            {
                throw new ArgumentNullException(nameof(ck));
            }

            if (xDoc == null)
            {
                throw new ArgumentNullException(nameof(xDoc));
            }

            var check = xDoc.CreateElement("Check");
            if (check.Attributes == null)
            {
                throw new InvalidOperationException("Check node did not have an attribute set");
            }
            var checkId = xDoc.CreateAttribute("ID");
            checkId.Value = ck.Id.ToString();
            check.Attributes.Append(checkId);

            var checkName = xDoc.CreateAttribute("CheckName");
            checkName.Value = ck.Name;
            check.Attributes.Append(checkName);

            var description = xDoc.CreateAttribute("Description");
            description.Value = ck.Description;
            check.Attributes.Append(description);

            var failureMessage = xDoc.CreateAttribute("FailureMessage");
            failureMessage.Value = ck.FailureMessage;
            check.Attributes.Append(failureMessage);

            var displayType = xDoc.CreateAttribute("ResultCondition");
            displayType.Value = ck.ResultCondition.ToString();
            check.Attributes.Append(displayType);

            var checkType = xDoc.CreateAttribute("CheckType");
            checkType.Value = ck.CheckType.ToString();
            check.Attributes.Append(checkType);

            var required = xDoc.CreateAttribute("IsRequired");
            required.Value = ck.IsRequired.ToString();
            check.Attributes.Append(required);

            var isChecked = xDoc.CreateAttribute("IsChecked");
            isChecked.Value = ck.IsCheckedDefault.ToString();
            check.Attributes.Append(isChecked);

            // Options are serialized under the "PrebuiltOptions" element name, which is the name
            // CreateCheck looks for when deserializing.
            if(ck.PrebuiltOptions != null)
            {
                check.AppendChild(ck.PrebuiltOptions.SerializeToXml(xDoc, "PrebuiltOptions"));
            }

            foreach (var tag in ck.Tags)
            {
                var tagNode = xDoc.CreateElement("Tag");
                var valueNode = xDoc.CreateAttribute("Value");
                valueNode.Value = tag;
                // Attributes is not checked for null here as it is for the check element, since
                // both are elements created by the same document.
                tagNode.Attributes.Append(valueNode);
                check.AppendChild(tagNode);
            }

            foreach (var flt in ck.Filters )
            {
                var fltNode = CreateXmlFilter(flt, xDoc);
                check.AppendChild(fltNode);
            }

            return check;
        }

        [NotNull]
        private XmlNode CreateXmlFilter([NotNull] Filter flt, [NotNull] XmlDocument xDoc)
        {
            if (flt == null)
            {
                throw new ArgumentNullException(nameof(flt));
            }

            if (xDoc == null)
            {
                throw new ArgumentNullException(nameof(xDoc));
            }

            var filter = xDoc.CreateElement("Filter");
            if (filter.Attributes == null)
            {
                throw new InvalidOperationException("Filter node did not have an attribute set");
            }
            var filterId = xDoc.CreateAttribute("ID");
            filterId.Value = flt.Id.ToString();
            filter.Attributes.Append(filterId);

            var filterOperator = xDoc.CreateAttribute("Operator");
            // Categories are written by their current names, so the older "Heirarchy" and
            // "SystemType" names are never produced on save.
            filterOperator.Value = flt.Operator.ToString();
            filter.Attributes.Append(filterOperator);

            var filterCategory = xDoc.CreateAttribute("Category");
            filterCategory.Value = flt.Category.ToString();
            filter.Attributes.Append(filterCategory);

            var filterProperty = xDoc.CreateAttribute("Property");
            filterProperty.Value = flt.Property;
            filter.Attributes.Append(filterProperty);

            var filterCondition = xDoc.CreateAttribute("Condition");
            filterCondition.Value = flt.Condition.ToString();
            filter.Attributes.Append(filterCondition);

            var filterValue = xDoc.CreateAttribute("Value");
            filterValue.Value = flt.Value;
            filter.Attributes.Append(filterValue);

            var filterCase = xDoc.CreateAttribute("CaseInsensitive");
            filterCase.Value = flt.CaseInsensitive.ToString();
            filter.Attributes.Append(filterCase);

            var filterUnit = xDoc.CreateAttribute("Unit");
            filterUnit.Value = flt.Unit.ToString();
            filter.Attributes.Append(filterUnit);

            var filterUnitClass = xDoc.CreateAttribute("UnitClass");
            filterUnitClass.Value = flt.UnitClass.ToString();
            filter.Attributes.Append(filterUnitClass);

            var filterFieldTitle = xDoc.CreateAttribute("FieldTitle");
            filterFieldTitle.Value = flt.FieldTitle;
            filter.Attributes.Append(filterFieldTitle);

            var filterFieldUser = xDoc.CreateAttribute("UserDefined");
            filterFieldUser.Value = flt.FieldIsUserDefined.ToString();
            filter.Attributes.Append(filterFieldUser);

            var ft = xDoc.CreateAttribute("Validation");
            ft.Value = flt.Validation.ToString();
            filter.Attributes.Append(ft);

            return filter;
        }
    }
}
