/*
 * Option object holding a placeholder string. It raises change notifications, can be cloned, and
 * round-trips through XML as a "Placeholder" attribute on an element that the caller names.
 */
#region Using Statements

using System;
using System.Linq;
using System.Xml;

#endregion

namespace JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks
{
	public class OptionsPlaceholderValues : Common.API.NotifyBase, IPrebuiltOptions
	{
		#region Setup

		private string _placeholder;

		public string Placeholder
		{
			get
			{
				return _placeholder;
			}
			set
			{
				// An unchanged value returns early, so no redundant PropertyChanged is raised.
				if (_placeholder == value)
				{
					return;
				}

				_placeholder = value;
				OnPropertyChanged();
			}
		}

		public IPrebuiltOptions Clone()
		{
			return new OptionsPlaceholderValues
			{
				Placeholder = Placeholder
			};
		}

		public XmlElement SerializeToXml(XmlDocument xDoc, string nodeName)
		{
			if (xDoc == null)
			{
				throw new InvalidOperationException("Could not serialize from a node that has no document");
			}
			// The element is created in xDoc but not appended; the caller places it in the tree.
			var optionsNode = xDoc.CreateElement(nodeName);

			var nodeAttribute = xDoc.CreateAttribute("Placeholder");
			nodeAttribute.Value = Placeholder;
			optionsNode.Attributes.Append(nodeAttribute);

			return optionsNode;
		}

		public void DeserializeFromXml(XmlElement optionsNode)
		{
			if (optionsNode == null)
			{
				throw new ArgumentNullException(nameof(optionsNode));
			}

			// The attribute must exist. Indexing a missing attribute returns null and reading
			// Value then throws.
			Placeholder = optionsNode.Attributes["Placeholder"].Value;
		}
		#endregion
	}
}
