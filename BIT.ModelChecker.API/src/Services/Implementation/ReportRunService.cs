/*
 * Converts a ReportRun to and from an XML string for storage, and reads older stored layouts into
 * the same object model. GetStorageValue writes a FileReports root stamped with the run date, then
 * walks each file report down through headings, sections (nested to any depth) and checks to their
 * element items, with one Create...Node method per level. ReadStorage reverses this with the
 * matching Create... readers. It also accepts a bare Report root, reports whose first child is not
 * a heading, and sections that carry SectionResult, which it converts to checks as it reads. The
 * two directions share no state; the only field is the check set service, used when no stored
 * report yields a check set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    public class ReportRunService : IReportRunService
    {
        /// <summary>
        /// Used only in ReadStorage, to supply a check set when the first stored report has none.
        /// </summary>
        private readonly ICheckSetService _checkSetService;

        /// <summary>
        /// Rejects a null service at construction, so ReadStorage can call it without a check.
        /// </summary>
        public ReportRunService([NotNull] ICheckSetService checkSetService)
        {
            _checkSetService = checkSetService ?? throw new ArgumentNullException(nameof(checkSetService));
        }

        /// <summary>
        /// Serializes every file report in the run under one FileReports root and returns the text,
        /// declaration included, as XmlDocument.InnerXml gives it. The result is the input
        /// ReadStorage expects. The run's own check set is not written, only each report's. Throws
        /// if allResults is null.
        /// </summary>
        public string GetStorageValue(ReportRun allResults)
        {
            if (allResults == null)
            {
                throw new ArgumentNullException(nameof(allResults));
            }

            var xDoc = new XmlDocument();
            var dec = xDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            xDoc.AppendChild(dec);

            var reports = xDoc.CreateElement("FileReports");
            var reportDateProperty = xDoc.CreateAttribute("Date");
            // The run date is stored as a Windows file time in invariant digits. ToFileTime
            // converts local time to UTC ticks and throws for dates outside the file-time range.
            // ReadStorage turns the value back into local time with FromFileTime.
            reportDateProperty.Value = allResults.RunDate.ToFileTime().ToString(CultureInfo.InvariantCulture);
            reports.Attributes.Append(reportDateProperty);
            foreach (var r in allResults.FileResults)
            {
                // Each FileReport becomes one Report element in list order, with its headings,
                // sections, checks and items written recursively beneath it.
                reports.AppendChild(CreateFileReportNode(xDoc, r));
            }

            // The root is appended after the declaration so that the declaration stays the
            // document's first node, which XmlDocument requires.
            xDoc.AppendChild(reports);
            return xDoc.InnerXml;
        }

        /// <summary>
        /// Parses text produced by GetStorageValue, or the older single-report layout, back into a
        /// ReportRun. Blank or whitespace-only input returns null rather than throwing, while
        /// malformed XML makes LoadXml throw an XmlException.
        /// </summary>
        public ReportRun ReadStorage(string xmlText)
        {
            if (string.IsNullOrWhiteSpace(xmlText))
            {
                return null;
            }

            var xDoc = new XmlDocument();
            xDoc.LoadXml(xmlText);

            // GetElementsByTagName searches the whole document, so the first FileReports element
            // found anywhere is taken, not only a root element.
            var sectionNode = xDoc.GetElementsByTagName("FileReports").Item(0);
            var fileResults = new List<FileReport>();
            // Stays MinValue when the root has no Date attribute, and always for the bare Report
            // layout, which carries no run date.
            var dateProcessed = DateTime.MinValue;
            if (sectionNode == null)
            {
                // The older layout held one Report element with no FileReports wrapper and is read
                // as a run with one file report. Text containing neither element throws.
                sectionNode = xDoc.GetElementsByTagName("Report").Item(0);
                if (sectionNode == null)
                {
                    throw new InvalidOperationException("Root node was null reading previous version");
                }

                fileResults.Add(CreateFileResult(sectionNode));
            }
            else
            {
                if (sectionNode.Attributes?["Date"] != null)
                {
                    // Reverses the file-time encoding written by GetStorageValue. A Date that is
                    // not a whole number makes long.Parse throw.
                    dateProcessed = DateTime.FromFileTime(long.Parse(sectionNode.Attributes["Date"].Value));
                }

                // Every child node is read as a Report whatever its name, so a child without
                // attributes, such as a comment node, throws in CreateFileResult.
                foreach (XmlNode fileResult in sectionNode.ChildNodes)
                {
                    fileResults.Add(CreateFileResult(fileResult));
                }
            }

            // The run takes the first report's check set. If there are no reports, or that report
            // has none, the service is called with an empty name instead. The check sets of later
            // reports do not affect this choice.
            var cs = fileResults.Count > 0 && fileResults.First().CheckSet != null
                ? fileResults.First().CheckSet 
                : _checkSetService.GetCheckSet(string.Empty);
            var allResults = new ReportRun(cs, dateProcessed);
            // Reports are copied into the run's FileResults collection in document order.
            fileResults.ForEach(x => allResults.FileResults.Add(x));
            return allResults;
        }

        /// <summary>
        /// Builds a Section from a Section element. SectionName, Title and Description must all be
        /// present, or the .Value access throws NullReferenceException. The heading h is passed to
        /// every nested section, so a whole subtree shares the heading its top section belongs to.
        /// </summary>
        [NotNull]
        private Section CreateSection([NotNull] XmlNode n, [NotNull] Heading h)
        {
            if (n == null)
            {
                throw new ArgumentNullException(nameof(n));
            }

            if (h == null)
            {
                throw new ArgumentNullException(nameof(h));
            }

            if (n.Attributes == null)
            {
                throw new InvalidOperationException("Section node did not have an attribute set");
            }

            var sect = new Section(h, "")
            {
                Name = n.Attributes["SectionName"].Value, 
                Title = n.Attributes["Title"].Value, 
                Description = n.Attributes["Description"].Value
            };

            // A SectionResult attribute marks the older section layout. Its checks are rebuilt
            // from Failures and ReportingResults children, and no Section or Check children are
            // read.
            if (n.Attributes?["SectionResult"] != null)
            {
                var checks = CreateChecksFromPreviousVersionSection(n);
                if (checks.Count > 0)
                {
                    checks.ForEach(x => sect.Checks.Add(x));
                }

                return sect;
            }

            // Current layout: Section children recurse and Check children go to CreateCheck, in
            // any interleaving. Children with other names are skipped.
            foreach (XmlNode curNode in n.ChildNodes)
            {
                switch (curNode.Name)
                {
                    case "Section":
                        sect.SubSections.Add(CreateSection(curNode, h));
                        break;
                    case "Check":
                        sect.Checks.Add(CreateCheck(curNode));
                        break;
                }
            }

            return sect;
        }

        /// <summary>
        /// Builds one FileReport from a Report element. RevitFile, RunDate and ConfigFile are
        /// required. RunDate is passed on as the stored display string and is not parsed here.
        /// </summary>
        [NotNull]
        private FileReport CreateFileResult([NotNull] XmlNode nd)
        {
            if (nd == null)
            {
                throw new ArgumentNullException(nameof(nd));
            }

            if (nd.Attributes == null)
            {
                throw new InvalidOperationException("File Result node did not have an attribute set");
            }

            var fileResult = new FileReport(nd.Attributes["RevitFile"].Value, nd.Attributes["RunDate"].Value, nd.Attributes["ConfigFile"].Value);
            // When the report object has no check set, one is filled from the ConfigTitle,
            // ConfigDate, ConfigAuthor, ConfigDescription and ConfigImage attributes that
            // CreateFileReportNode writes. All are optional. A missing title, author or
            // description falls back to the same resource label, a missing ConfigImage stays null,
            // and a missing or non-numeric ConfigDate gives DateTime.MinValue.
            if (fileResult.CheckSet == null)
            {
                var ct = nd.Attributes["ConfigTitle"]?.Value ?? MCResources.Label_UnknownLastUpdateDate;
                var cd = long.TryParse(nd.Attributes["ConfigDate"]?.Value, out var rv) ? DateTime.FromFileTime(rv) : DateTime.MinValue;
                var ca = nd.Attributes["ConfigAuthor"]?.Value ?? MCResources.Label_UnknownLastUpdateDate;
                var cdesc = nd.Attributes["ConfigDescription"]?.Value ?? MCResources.Label_UnknownLastUpdateDate;
                var cdp = nd.Attributes["ConfigImage"]?.Value;
                fileResult.SetCachedCheckSet(ct, cd, ca, cdesc, cdp);
            }

            // The first child decides the layout. Heading children mean the current layout.
            // Anything else means the older flat layout, where sections sit directly under the
            // report and are grouped under one made-up heading. An empty report reads as the
            // current layout with no headings.
            if (nd.ChildNodes.Count == 0 || nd.ChildNodes[0].Name == "Heading")
            {
                foreach (XmlNode h in nd.ChildNodes)
                {
                    // Every heading must have attributes and a HeadingText. Description is
                    // optional and becomes null when absent.
                    if (h.Attributes == null)
                    {
                        throw new InvalidOperationException("Heading node did not have an attribute set");
                    }
                    var hd = new Heading(
                        h.Attributes["HeadingText"].Value, 
                        null, 
                        h.Attributes?["Description"]?.Value,
                        "");
                    // Every child of a heading is read as a section, whatever its name.
                    foreach (XmlNode sn in h.ChildNodes)
                    {
                        var sect = CreateSection(sn, hd);
                        hd.AddSection(sect);
                    }

                    fileResult.Headings.Add(hd);
                }
            }
            else
            {
                // The flat layout stores no heading text, so all of its sections go under one
                // fixed heading with an empty description.
                var heading = new Heading("Attachment F Sections", null, "", "");
                foreach (XmlNode c in nd.ChildNodes)
                {
                    var sect = CreateSection(c, heading);
                    heading.AddSection(sect);
                }
                fileResult.Headings.Add(heading);
            }

            return fileResult;
        }

        /// <summary>
        /// Reads one Check element written by CreateCheckNode, together with its result settings
        /// and element items. ID is optional and passed as null when absent, while the other
        /// attributes read through .Value are required. Type and Condition must match enum member
        /// names exactly, because Enum.Parse here is case-sensitive and throws otherwise. The
        /// boolean flags accept the True or False text that bool.ToString writes.
        /// </summary>
        [NotNull]
        private Check CreateCheck([NotNull] XmlNode n)
        {
            if (n == null)
            {
                throw new ArgumentNullException(nameof(n));
            }

            if (n.Attributes == null)
            {
                throw new InvalidOperationException("Check node did not have an attribute set");
            }
            // ListOrder is optional and is used only when it names a defined ListMode member.
            // Enum.IsDefined with a string matches names only, so a missing value, a wrong-cased
            // name or a number such as 1 all fall back to Alphabetical.
            var curCheck = new Check(null, n.Attributes?["ID"]?.Value)
            {
                Name = n.Attributes["Name"].Value, 
                Description = n.Attributes["Description"].Value, 
                CheckType = (Enums.CheckTypes)Enum.Parse(typeof(Enums.CheckTypes), n.Attributes["Type"].Value), 
                ResultCondition = (Enums.ResultConditions)Enum.Parse(typeof(Enums.ResultConditions), n.Attributes["Condition"].Value), 
                FailureMessage = n.Attributes["FailureMessage"].Value,
                CheckResult = {
                    ErrorMessage = n.Attributes["ErrorMessage"].Value, 
                    ShowCountColumn = bool.Parse(n.Attributes["ShowCount"].Value), 
                    ShowValues = bool.Parse(n.Attributes["ShowValues"].Value), 
                    CheckWasRun = bool.Parse(n.Attributes["WasRun"].Value), 
                    ResultCustomValue = n.Attributes["ResultCustomValue"].Value, 
                    NonCountedItemsListMode = n.Attributes["ListOrder"]?.Value is { } lo && Enum.IsDefined(typeof(Enums.ListMode), lo) 
                        ? (Enums.ListMode)Enum.Parse(typeof(Enums.ListMode), lo) 
                        : Enums.ListMode.Alphabetical
                }
            };

            // Each child is read as one element item regardless of its element name; the writer
            // names these nodes Elements.
            foreach (XmlNode itemNode in n.ChildNodes)
            {
                if (itemNode.Attributes == null)
                {
                    throw new InvalidOperationException("Element node did not have an attribute set");
                }

                var elemClass = itemNode.Attributes["Class"]?.Value;
                // A missing or blank Class reads as Revit, so items stored without the attribute
                // load as Revit items.
                if (string.IsNullOrWhiteSpace(elemClass))
                {
                    elemClass = "Revit";
                }

                switch (elemClass)
                {
                    case "Revit":
                        var itm = new ElementDataRevit
                        {
                            AllowShow = bool.Parse(itemNode.Attributes["AllowShow"].Value),
                            Name = itemNode.Attributes["Name"].Value,
                            ID = int.Parse(itemNode.Attributes["ID"].Value, CultureInfo.InvariantCulture),
                            FamilyName = itemNode.Attributes["Family"].Value,
                            TypeName = itemNode.Attributes["Type"].Value,
                            CategoryName = itemNode.Attributes["Category"].Value,
                            ItemsCount = int.Parse(itemNode.Attributes["Count"].Value, CultureInfo.InvariantCulture),
                            Value = itemNode.Attributes["Value"].Value
                        };
                        // An empty Name is replaced by the optional GenericName attribute, which
                        // can leave Name null. CreateCheckNode never writes GenericName, so this
                        // only matters for stored text that carries it.
                        if (string.IsNullOrEmpty(itm.Name))
                        {
                            itm.Name = itemNode.Attributes["GenericName"]?.Value;
                        }

                        curCheck.CheckResult.ListItems.Add(itm);
                        break;
                    // CAD items need every attribute read here. Unlike Revit items, they are read
                    // without Name, ID, Family, Type, Category or Value.
                    case "ACAD":
                        var itmAcad = new ElementDataCad
                        {
                            AllowShow = bool.Parse(itemNode.Attributes["AllowShow"].Value),
                            ItemsCount = int.Parse(itemNode.Attributes["Count"].Value, CultureInfo.InvariantCulture),
                            FileName = itemNode.Attributes["FileName"].Value,
                            FilePath = itemNode.Attributes["FilePath"].Value,
                            PropertySetName = itemNode.Attributes["PropertySetName"].Value,
                            PropertyName = itemNode.Attributes["PropertyName"].Value,
                            PropertyValue = itemNode.Attributes["PropertyValue"].Value,
                            SoftwareObjectType = itemNode.Attributes["SoftwareObjectType"].Value,
                            ObjectType = itemNode.Attributes["ObjectType"].Value,
                            ObjectName = itemNode.Attributes["ObjectName"].Value,
                            ObjectHandle = itemNode.Attributes["ObjectHandle"].Value
                        };
                        curCheck.CheckResult.ListItems.Add(itmAcad);
                        break;
                    default:
                        // Any other Class value stops the whole read with an exception instead of
                        // skipping the item.
                        throw new InvalidOperationException("Class of element data node was not supported");
                }
            }
            return curCheck;
        }

        /// <summary>
        /// Converts an older Section that carries SectionResult into checks. Each Primary result
        /// under a ReportingResults child becomes one check. Failures children are regrouped so
        /// that each distinct failure description becomes one Custom check listing the elements
        /// reported under it. The section's ErrorText, when present, becomes the error message of
        /// every check built here, and is null otherwise. Children with other names are ignored.
        /// </summary>
        [NotNull, ItemNotNull]
        private List<Check> CreateChecksFromPreviousVersionSection([NotNull] XmlNode sectionNode)
        {
            if (sectionNode == null)
            {
                throw new ArgumentNullException(nameof(sectionNode));
            }

            var retList = new List<Check>();
            string topLevelError = sectionNode.Attributes?["ErrorText"]?.Value;
            // Maps each failure description to the elements reported under it, across all Failures
            // children of the section. The same description in two Failures nodes therefore merges
            // into one check.
            var groupings = new Dictionary<string, List<ElementDataRevit>>();
            foreach (XmlNode failNode in sectionNode.ChildNodes)
            {
                switch (failNode.Name)
                {
                    case "Failures":
                        var parent = new ElementDataRevit();
                        if (failNode.Attributes != null && failNode.Attributes["ElemID"] is { } && failNode.Attributes["ElemName"] is { })
                        {
                            parent = new ElementDataRevit
                            {
                                ID = int.Parse(failNode.Attributes["ElemID"].Value, CultureInfo.InvariantCulture),
                                Name = failNode.Attributes["ElemName"].Value
                            };
                        }

                        parent.AllowShow = bool.Parse(failNode.Attributes["AllowShow"].Value);
                        // Holds the descriptions seen so far inside this Failures node, and each
                        // ElementData is filed under all of them, so order matters. For example,
                        // Failure A, ElementData e1, Failure B, ElementData e2 gives A: e1, e2 and
                        // B: e2. An ElementData before any Failure is filed nowhere, and a
                        // description repeated within one node files each later element twice.
                        var reportingFor = new List<string>();
                        foreach (XmlNode itemNode in failNode.ChildNodes)
                        {
                            switch (itemNode.Name)
                            {
                                case "Failure":
                                    reportingFor.Add(itemNode.Attributes["Description"].Value);
                                    continue;
                                case "ElementData":
                                    // ID, Family, Category, Type and Name are required. As in
                                    // CreateCheck, an empty Name falls back to GenericName.
                                    var curEl = new ElementDataRevit
                                    {
                                        ID = int.Parse(itemNode.Attributes["ID"].Value, CultureInfo.InvariantCulture),
                                        FamilyName = itemNode.Attributes["Family"].Value,
                                        CategoryName = itemNode.Attributes["Category"].Value,
                                        TypeName = itemNode.Attributes["Type"].Value,
                                        Name = itemNode.Attributes["Name"].Value
                                    };
                                    if (string.IsNullOrEmpty(curEl.Name))
                                    {
                                        curEl.Name = itemNode.Attributes["GenericName"]?.Value;
                                    }

                                    foreach (var key in reportingFor)
                                    {
                                        if (groupings.ContainsKey(key))
                                        {
                                            groupings[key].Add(curEl);
                                        }
                                        else
                                        {
                                            groupings.Add(key, new List<ElementDataRevit> {curEl});
                                        }
                                    }

                                    break;
                            }
                        }

                        break;
                    case "ReportingResults":
                        foreach (XmlNode resultNode in failNode.ChildNodes)
                        {
                            // Only results typed Primary become checks and every other result node
                            // is skipped. Each result node must carry a Type attribute.
                            if (resultNode.Attributes["Type"].Value != "Primary")
                            {
                                continue;
                            }

                            // Name, Description and Override come from the enclosing
                            // ReportingResults node, so several Primary results under one node
                            // yield checks with the same name. The display flags come from the
                            // result node itself. These checks are marked as run with the
                            // CountAndList condition.
                            var curCheck = new Check()
                            {
                                Name = failNode.Attributes["Name"].Value,
                                Description = failNode.Attributes["Description"].Value,
                                ResultCondition = Enums.ResultConditions.CountAndList,
                                CheckResult =
                                {
                                    ResultCustomValue = failNode.Attributes["Override"].Value,
                                    ShowValues = bool.Parse(resultNode.Attributes["ShowValues"].Value),
                                    ShowCountColumn = bool.Parse(resultNode.Attributes["ShowCount"].Value),
                                    ErrorMessage = topLevelError,
                                    CheckWasRun = true
                                }
                            };
                            // Each child of a Primary result becomes one Revit item and must carry
                            // ElementName, ElementID, Count, AllowShow and Value.
                            foreach (XmlNode itemNode in resultNode.ChildNodes)
                            {
                                var curEd = new ElementDataRevit
                                {
                                    Name = itemNode.Attributes["ElementName"].Value,
                                    ID = int.Parse(itemNode.Attributes["ElementID"].Value, CultureInfo.InvariantCulture),
                                    ItemsCount = int.Parse(itemNode.Attributes["Count"].Value),
                                    AllowShow = bool.Parse(itemNode.Attributes["AllowShow"].Value),
                                    Value = itemNode.Attributes["Value"].Value,
                                };
                                curCheck.CheckResult.ListItems.Add(curEd);
                            }

                            retList.Add(curCheck);
                        }

                        break;
                }
            }

            // Builds one check per distinct failure description. The description becomes its
            // failure message, and it gets a localized name and description. Elements keep the
            // order in which they were filed.
            foreach (var fl in groupings)
            {
                var check = new Check
                {
                    Name = MCResources.DefaultText_UpgradedCheckName,
                    Description = MCResources.DefaultText_UpgradedCheckDescription,
                    ResultCondition = fl.Value.Count > 0 ? Enums.ResultConditions.List : Enums.ResultConditions.Count,
                    CheckType = Enums.CheckTypes.Custom,
                    FailureMessage = fl.Key,
                    CheckResult =
                    {
                        ErrorMessage = topLevelError,
                        CheckWasRun = true
                    }
                };
                fl.Value.ForEach(x => check.CheckResult.ListItems.Add(x));
                retList.Add(check);
            }

            return retList;
        }

        /// <summary>
        /// Writes one check as a Check element whose attribute names match what CreateCheck reads.
        /// ListOrder is written as the enum member name, so it passes the Enum.IsDefined test on
        /// reading. Enums and booleans are written with ToString, which gives member names and True
        /// or False that Enum.Parse and bool.Parse accept.
        /// </summary>
        [NotNull]
        private XmlNode CreateCheckNode([NotNull] XmlDocument xDoc, [NotNull] Check check)
        {
            if (xDoc == null)
            {
                throw new ArgumentNullException(nameof(xDoc));
            }

            if (check == null)
            {
                throw new ArgumentNullException(nameof(check));
            }

            var checkNode = xDoc.CreateElement("Check");
            var idProp = xDoc.CreateAttribute("ID");
            idProp.Value = check.Id.ToString();
            checkNode.Attributes.Append(idProp);
            var checkNameProp = xDoc.CreateAttribute("Name");
            checkNameProp.Value = check.Name;
            checkNode.Attributes.Append(checkNameProp);
            var checkDescProp = xDoc.CreateAttribute("Description");
            checkDescProp.Value = check.Description;
            checkNode.Attributes.Append(checkDescProp);
            var checkTypeProp = xDoc.CreateAttribute("Type");
            checkTypeProp.Value = check.CheckType.ToString();
            checkNode.Attributes.Append(checkTypeProp);
            var checkConditionProp = xDoc.CreateAttribute("Condition");
            checkConditionProp.Value = check.ResultCondition.ToString();
            checkNode.Attributes.Append(checkConditionProp);
            var checkFailureMsgProp = xDoc.CreateAttribute("FailureMessage");
            checkFailureMsgProp.Value = check.FailureMessage;
            checkNode.Attributes.Append(checkFailureMsgProp);
            var checkErrorMsgProp = xDoc.CreateAttribute("ErrorMessage");
            checkErrorMsgProp.Value = check.CheckResult.ErrorMessage;
            checkNode.Attributes.Append(checkErrorMsgProp);
            var checkShowCntProp = xDoc.CreateAttribute("ShowCount");
            checkShowCntProp.Value = check.CheckResult.ShowCountColumn.ToString();
            checkNode.Attributes.Append(checkShowCntProp);
            var checkShowValProp = xDoc.CreateAttribute("ShowValues");
            checkShowValProp.Value = check.CheckResult.ShowValues.ToString();
            checkNode.Attributes.Append(checkShowValProp);
            var checkCustomValProp = xDoc.CreateAttribute("ResultCustomValue");
            checkCustomValProp.Value = check.CheckResult.ResultCustomValue;
            checkNode.Attributes.Append(checkCustomValProp);
            var checkWasRunProp = xDoc.CreateAttribute("WasRun");
            checkWasRunProp.Value = check.CheckResult.CheckWasRun.ToString();
            checkNode.Attributes.Append(checkWasRunProp);
            var checkListOrderProp = xDoc.CreateAttribute("ListOrder");
            checkListOrderProp.Value = check.CheckResult.NonCountedItemsListMode.ToString();
            checkNode.Attributes.Append(checkListOrderProp);
            foreach (var item in check.CheckResult.ListItems)
            {
                // Items are written as Elements nodes. The reader ignores the node name and
                // dispatches on the Class attribute set below.
                var elemNode = xDoc.CreateElement("Elements");
                var allowProp = xDoc.CreateAttribute("AllowShow");
                allowProp.Value = item.AllowShow.ToString();
                elemNode.Attributes.Append(allowProp);
                // Class is appended before its value is known and is filled in by the type switch,
                // so it comes before the type-specific attributes.
                var classProp = xDoc.CreateAttribute("Class");
                elemNode.Attributes.Append(classProp);
                switch (item)
                {
                    // The CAD case is tested before the Revit case. An item matching neither
                    // throws, so every item written carries ACAD or Revit.
                    case ElementDataCad cadItem:
                        classProp.Value = "ACAD";
                        var fileNameProp = xDoc.CreateAttribute("FileName");
                        fileNameProp.Value = cadItem.FileName;
                        elemNode.Attributes.Append(fileNameProp);
                        var filePathProp = xDoc.CreateAttribute("FilePath");
                        filePathProp.Value = cadItem.FilePath;
                        elemNode.Attributes.Append(filePathProp);
                        var psNameProp = xDoc.CreateAttribute("PropertySetName");
                        psNameProp.Value = cadItem.PropertySetName;
                        elemNode.Attributes.Append(psNameProp);
                        var propNameProp = xDoc.CreateAttribute("PropertyName");
                        propNameProp.Value = cadItem.PropertyName;
                        elemNode.Attributes.Append(propNameProp);
                        var propValProp = xDoc.CreateAttribute("PropertyValue");
                        propValProp.Value = cadItem.PropertyValue;
                        elemNode.Attributes.Append(propValProp);
                        var swObjTypeProp = xDoc.CreateAttribute("SoftwareObjectType");
                        swObjTypeProp.Value = cadItem.SoftwareObjectType;
                        elemNode.Attributes.Append(swObjTypeProp);
                        var objTypeProp = xDoc.CreateAttribute("ObjectType");
                        objTypeProp.Value = cadItem.ObjectType;
                        elemNode.Attributes.Append(objTypeProp);
                        var objNameProp = xDoc.CreateAttribute("ObjectName");
                        objNameProp.Value = cadItem.ObjectName;
                        elemNode.Attributes.Append(objNameProp);
                        var objHandleProp = xDoc.CreateAttribute("ObjectHandle");
                        objHandleProp.Value = cadItem.ObjectHandle;
                        elemNode.Attributes.Append(objHandleProp);
                        break;
                    // Revit items store Name, ID, Family, Type, Category and Value. ID is written
                    // in invariant digits to match the invariant int.Parse on reading.
                    case ElementDataRevit revitItem:
                        classProp.Value = "Revit";
                        var nameProp = xDoc.CreateAttribute("Name");
                        nameProp.Value = revitItem.Name;
                        elemNode.Attributes.Append(nameProp);
                        var idprop = xDoc.CreateAttribute("ID");
                        idprop.Value = revitItem.ID.ToString(CultureInfo.InvariantCulture);
                        elemNode.Attributes.Append(idprop);
                        var fmlProp = xDoc.CreateAttribute("Family");
                        fmlProp.Value = revitItem.FamilyName;
                        elemNode.Attributes.Append(fmlProp);
                        var typeProp = xDoc.CreateAttribute("Type");
                        typeProp.Value = revitItem.TypeName;
                        elemNode.Attributes.Append(typeProp);
                        var catProp = xDoc.CreateAttribute("Category");
                        catProp.Value = revitItem.CategoryName;
                        elemNode.Attributes.Append(catProp);
                        var valProp = xDoc.CreateAttribute("Value");
                        valProp.Value = revitItem.Value;
                        elemNode.Attributes.Append(valProp);
                        break;
                    default:
                        throw new InvalidOperationException("Element data type was not supported");
                }

                // Count is written last for both item kinds and is read back with the invariant
                // culture.
                var cntProp = xDoc.CreateAttribute("Count");
                cntProp.Value = item.ItemsCount.ToString(CultureInfo.InvariantCulture);
                elemNode.Attributes.Append(cntProp);
                checkNode.AppendChild(elemNode);
            }

            return checkNode;
        }

        /// <summary>
        /// Writes a section, then its subsections recursively, then its checks. The reader
        /// dispatches children by name, so this order is not needed to read them back, but each
        /// kind keeps its own order. No SectionResult attribute is written, so the reader takes the
        /// current-layout path for these sections.
        /// </summary>
        [NotNull]
        private XmlNode CreateSectionNode([NotNull] XmlDocument xDoc, [NotNull] Section section)
        {
            if (xDoc == null)
            {
                throw new ArgumentNullException(nameof(xDoc));
            }

            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }

            var sectionNode = xDoc.CreateElement("Section");
            var nameProp = xDoc.CreateAttribute("SectionName");
            nameProp.Value = section.Name;
            sectionNode.Attributes.Append(nameProp);
            var titleProp = xDoc.CreateAttribute("Title");
            titleProp.Value = section.Title;
            sectionNode.Attributes.Append(titleProp);
            var descProp = xDoc.CreateAttribute("Description");
            descProp.Value = section.Description;
            sectionNode.Attributes.Append(descProp);
            foreach (var sect in section.SubSections)
            {
                sectionNode.AppendChild(CreateSectionNode(xDoc, sect));
            }

            foreach (var check in section.Checks)
            {
                sectionNode.AppendChild(CreateCheckNode(xDoc, check));
            }

            return sectionNode;
        }

        /// <summary>
        /// Writes a heading's HeadingText and Description, then its sections in order. The reader
        /// requires HeadingText and treats Description as optional.
        /// </summary>
        [NotNull]
        private XmlNode CreateHeadingNode([NotNull] XmlDocument xDoc, [NotNull] Heading heading)
        {
            if (xDoc == null)
            {
                throw new ArgumentNullException(nameof(xDoc));
            }

            if (heading == null)
            {
                throw new ArgumentNullException(nameof(heading));
            }

            var headingNode = xDoc.CreateElement("Heading");
            var headProp = xDoc.CreateAttribute("HeadingText");
            headProp.Value = heading.HeaderValue;
            headingNode.Attributes.Append(headProp);
            var desProp = xDoc.CreateAttribute("Description");
            desProp.Value = heading.Description;
            headingNode.Attributes.Append(desProp);
            foreach (var sect in heading.Sections)
            {
                headingNode.AppendChild(CreateSectionNode(xDoc, sect));
            }

            return headingNode;
        }

        /// <summary>
        /// Writes one Report element holding the file name, the run date as the report's display
        /// string, and the check set's file, title, update date, author, description and image, so
        /// CreateFileResult can rebuild a cached check set. CheckSet is dereferenced for these
        /// attributes, so a report without one makes this throw NullReferenceException.
        /// </summary>
        [NotNull]
        private XmlNode CreateFileReportNode([NotNull] XmlDocument xDoc, [NotNull] FileReport fileReport)
        {
            if (xDoc == null)
            {
                throw new ArgumentNullException(nameof(xDoc));
            }

            if (fileReport == null)
            {
                throw new ArgumentNullException(nameof(fileReport));
            }

            var reportNode = xDoc.CreateElement("Report");
            var fileProp = xDoc.CreateAttribute("RevitFile");
            fileProp.Value = fileReport.RevitFile;
            reportNode.Attributes.Append(fileProp);
            var dateProp = xDoc.CreateAttribute("RunDate");
            dateProp.Value = fileReport.DateDisplay;
            reportNode.Attributes.Append(dateProp);

            var configProp = xDoc.CreateAttribute("ConfigFile");
            configProp.Value = fileReport.CheckSetFile;
            reportNode.Attributes.Append(configProp);
            var configTitleProp = xDoc.CreateAttribute("ConfigTitle");
            configTitleProp.Value = fileReport.CheckSet.Title;
            reportNode.Attributes.Append(configTitleProp);
            var configDateProp = xDoc.CreateAttribute("ConfigDate");
            // The check set's update date uses the same file-time encoding as the run date. The
            // reader parses it with TryParse and replaces it with MinValue on failure.
            configDateProp.Value = fileReport.CheckSet.LastUpdate.ToFileTime().ToString(CultureInfo.InvariantCulture);
            reportNode.Attributes.Append(configDateProp);
            var configAuthorProp = xDoc.CreateAttribute("ConfigAuthor");
            configAuthorProp.Value = fileReport.CheckSet.Author;
            reportNode.Attributes.Append(configAuthorProp);
            var configDescProp = xDoc.CreateAttribute("ConfigDescription");
            configDescProp.Value = fileReport.CheckSet.Description;
            reportNode.Attributes.Append(configDescProp);
            var configDisp = xDoc.CreateAttribute("ConfigImage");
            configDisp.Value = fileReport.CheckSet.ImagePath;
            reportNode.Attributes.Append(configDisp);
            // Heading nodes are the only children written. A report with at least one heading is
            // therefore read back in the current layout, and one with none reads as an empty
            // report.
            foreach (var heading in fileReport.Headings)
            {
                reportNode.AppendChild(CreateHeadingNode(xDoc, heading));
            }

            return reportNode;
        }
    }
}
