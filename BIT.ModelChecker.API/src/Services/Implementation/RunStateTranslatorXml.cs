/*
 * Converts a RunState to and from XML text. GetStorageValue writes an MCRunState root holding one
 * StructureItem element per item, each with ID, IsChecked and IsExpanded attributes and one Filter
 * child per filter carrying ID and Value. GetRunStateFromStorage reads that shape back leniently:
 * entries whose IDs are missing or are not GUIDs are skipped, and absent flags become false. A
 * round trip therefore keeps the items, their filters and their order.
 */
using System;
using System.Xml;
using JALRANIX.BIT.ModelChecker.API.DataModel;

namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    /// <summary>
    ///   Translates between our Run State <see cref="JALRANIX.BIT.ModelChecker.API.DataModel.RunState" /> and
    ///   XML text.
    /// </summary>
    internal class RunStateTranslatorXml : IRunStateTranslator
    {
        /// <inheritdoc />
        public RunState GetRunStateFromStorage(string storageValue)
        {
            var doc = new XmlDocument();
            // LoadXml throws XmlException on malformed text, and nothing here catches it.
            doc.LoadXml(storageValue);

            var runState = new RunState();

            // This matches StructureItem elements at any depth, not only those directly under the
            // root.
            var structureItems = doc.GetElementsByTagName("StructureItem");

            foreach (XmlNode node in structureItems)
            {
                var idString = node.Attributes?["ID"]?.Value;
                if (string.IsNullOrWhiteSpace(idString)) continue;
                if (!Guid.TryParse(idString, out var parsedId)) continue;

                // A missing or unparsable flag reads as false; TryParse ignores case, so the
                // "True" and "False" written by GetStorageValue parse back correctly.
                var structureItem = new RunStateStructureItem(parsedId) {
                    IsChecked  = bool.TryParse(node.Attributes?["IsChecked"]?.Value,  out var isChecked)  && isChecked,
                    IsExpanded = bool.TryParse(node.Attributes?["IsExpanded"]?.Value, out var isExpanded) && isExpanded
                };

                runState.StructureItems.Add(structureItem);

                // Every child node is visited. Text and comment nodes have no attributes and are
                // skipped, and child elements are not checked for the Filter name.
                var filters = node.ChildNodes;

                foreach (XmlNode filterNode in filters)
                {
                    var filterIdString = filterNode.Attributes?["ID"]?.Value;
                    if (string.IsNullOrWhiteSpace(filterIdString)) continue;
                    if (!Guid.TryParse(filterIdString, out var filterParsedId)) continue;

                    // A filter without a Value attribute gets an empty string, because
                    // RunStateFilter rejects null.
                    var filterValue = filterNode.Attributes?["Value"]?.Value ?? string.Empty;
                    var runStateFilter = new RunStateFilter(filterParsedId, filterValue);

                    structureItem.Filters.Add(runStateFilter);
                }
            }

            return runState;
        }

        /// <inheritdoc />
        public string GetStorageValue(RunState runState)
        {
            var xmlDoc = new XmlDocument();
            // This declares XML version 1.0, UTF-8 encoding and standalone "yes".
            var xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes"); //Add the new node to the document.
            xmlDoc.AppendChild(xmlDeclaration);

            // The root is filled first and attached after the loop; the declaration was appended
            // earlier, so it stays the first node.
            var rootNode = xmlDoc.CreateElement("MCRunState"); //Now create the children

            foreach (var structureItem in runState.StructureItems)
            {
                var structureItemNode = xmlDoc.CreateElement("StructureItem");
                
                var structureItemIdAttr = xmlDoc.CreateAttribute("ID");
                // Guid.ToString gives the hyphenated form, which Guid.TryParse reads back on load.
                structureItemIdAttr.Value = structureItem.ID.ToString();
                structureItemNode.Attributes.Append(structureItemIdAttr);

                var structureItemIsCheckedAttr = xmlDoc.CreateAttribute("IsChecked");
                // bool.ToString writes "True" or "False".
                structureItemIsCheckedAttr.Value = structureItem.IsChecked.ToString();
                structureItemNode.Attributes.Append(structureItemIsCheckedAttr);

                var structureItemIsExpandedAttr = xmlDoc.CreateAttribute("IsExpanded");
                structureItemIsExpandedAttr.Value = structureItem.IsExpanded.ToString();
                structureItemNode.Attributes.Append(structureItemIsExpandedAttr);

                foreach (var filter in structureItem.Filters)
                {
                    var filterNode = xmlDoc.CreateElement("Filter");

                    if (filterNode.Attributes == null) throw new InvalidOperationException("Filter node did not have an attribute set");

                    var filterIdAttr = xmlDoc.CreateAttribute("ID");
                    filterIdAttr.Value = filter.ID.ToString();
                    filterNode.Attributes.Append(filterIdAttr);

                    var filterValueAttr = xmlDoc.CreateAttribute("Value");
                    filterValueAttr.Value = filter.Value;
                    filterNode.Attributes.Append(filterValueAttr);

                    structureItemNode.AppendChild(filterNode);
                }

                rootNode.AppendChild(structureItemNode);
            }

            xmlDoc.AppendChild(rootNode);

            // OuterXml returns the whole document, declaration included, as one string without
            // indentation.
            return xmlDoc.OuterXml;
        }
    }
}
