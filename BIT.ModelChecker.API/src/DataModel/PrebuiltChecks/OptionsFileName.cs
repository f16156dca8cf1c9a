/*
 * Option object holding a file-name pattern string. It raises change notifications, can be cloned,
 * and round-trips through XML as a "FileNamePattern" attribute on an element that the caller
 * names.
 */
#region Using Statements

using System;
using System.Linq;
using System.Xml;

#endregion

namespace JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks
{
	public class OptionsFileName : Common.API.NotifyBase, IPrebuiltOptions
	{
		#region Setup

		private string _fileNamePattern;

		public string FileNamePattern
		{
			get
			{
				return _fileNamePattern;
			}
			set
			{
				// Ordinal string comparison; an equal pattern raises no notification.
				if (_fileNamePattern == value)
				{
					return;
				}

				_fileNamePattern = value;
				OnPropertyChanged();
			}
		}

		public IPrebuiltOptions Clone()
		{
			return new OptionsFileName
			{
				FileNamePattern = FileNamePattern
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

			var nodeAttribute = xDoc.CreateAttribute("FileNamePattern");
			nodeAttribute.Value = FileNamePattern;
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
			// Value then throws, unlike the boolean options, which keep their old value.
			FileNamePattern = optionsNode.Attributes["FileNamePattern"].Value;
		}
		#endregion
	}
}
