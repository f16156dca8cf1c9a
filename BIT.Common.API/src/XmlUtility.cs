using System;
using System.Xml;

namespace JALRANIX.BIT.Common.API
{
    public static class XmlUtility
    {
        public static void AddXmlAttribute(this XmlNode node, string name, string value)
        {
            if (node?.Attributes == null) throw new ArgumentException("The node can't hold attributes", nameof(node));
            var attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            node.Attributes.Append(attribute);
        }

        /// <summary>
        /// The value of the attribute, or null when the node has no such attribute.
        /// </summary>
        public static string GetAttributeValue(XmlNode node, string name)
        {
            return node?.Attributes?[name]?.Value;
        }

        /// <summary>
        /// Adds a child element holding the text.
        /// </summary>
        public static XmlElement AddXmlChild(this XmlElement parent, string name, string innerText)
        {
            var child = parent.OwnerDocument.CreateElement(name);
            child.InnerText = innerText ?? string.Empty;
            parent.AppendChild(child);
            return child;
        }

        /// <summary>
        /// Adds a child element with one attribute.
        /// </summary>
        public static XmlElement AddXmlChild(this XmlElement parent, string name, string attributeName, string attributeValue)
        {
            var child = parent.OwnerDocument.CreateElement(name);
            child.AddXmlAttribute(attributeName, attributeValue);
            parent.AppendChild(child);
            return child;
        }
    }
}
