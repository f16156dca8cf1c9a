/*
 * Option object with a single ShowList flag. It raises change notifications, can be cloned, and
 * round-trips through XML as a "ShowList" attribute on an element that the caller names.
 */
#region Using Statements

using System;
using System.Linq;
using System.Xml;

#endregion

namespace JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks
{
	public class OptionsWarnings : Common.API.NotifyBase, IPrebuiltOptions
	{
		#region Setup

		private bool _showList;

		public bool ShowList
		{
			get
			{
				return _showList;
			}
			set
			{
				// Setting an equal value returns early, so listeners are not notified of
				// non-changes.
				if (_showList == value)
				{
					return;
				}

				_showList = value;
				OnPropertyChanged();
			}
		}

		public IPrebuiltOptions Clone()
		{
			return new OptionsWarnings
			{
				ShowList = ShowList
			};
		}

		public XmlElement SerializeToXml(XmlDocument xDoc, string nodeName)
		{
			if (xDoc == null)
			{
				throw new InvalidOperationException("Could not serialize from a node that has no document");
			}
			var optionsNode = xDoc.CreateElement(nodeName);

			var nodeAttribute = xDoc.CreateAttribute("ShowList");
			// Written as "True" or "False", the form bool.TryParse accepts on reading.
			nodeAttribute.Value = ShowList.ToString();
			optionsNode.Attributes.Append(nodeAttribute);

			return optionsNode;
		}

		public void DeserializeFromXml(XmlElement optionsNode)
		{
			if (optionsNode == null)
			{
				throw new ArgumentNullException(nameof(optionsNode));
			}

			// A missing or unparsable attribute leaves ShowList unchanged instead of throwing.
			if (bool.TryParse(optionsNode.Attributes["ShowList"]?.Value, out var showList))
			{
				ShowList = showList;
			}
		}
		#endregion
	}
}
