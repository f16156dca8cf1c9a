/*
 * Option object with a single ShowCounts flag. It raises change notifications, can be cloned, and
 * round-trips through XML as a "ShowCount" attribute on an element that the caller names.
 */
#region Using Statements

using System;
using System.Linq;
using System.Xml;

#endregion

namespace JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks
{
	public class OptionsDesignOptions : Common.API.NotifyBase, IPrebuiltOptions
	{
		#region Setup

		private bool _showCounts;

		public bool ShowCounts
		{
			get
			{
				return _showCounts;
			}

			set
			{
				// Setting an equal value returns early, so listeners are not notified of
				// non-changes.
				if (_showCounts == value)
				{
					return;
				}

				_showCounts = value;
				OnPropertyChanged();
			}
		}

		public IPrebuiltOptions Clone()
		{
			return new OptionsDesignOptions
			{
				ShowCounts = ShowCounts
			};
		}

		public XmlElement SerializeToXml(XmlDocument xDoc, string nodeName)
		{
			if (xDoc == null)
			{
				throw new InvalidOperationException("Could not serialize from a node that has no document");
			}
			var optionsNode = xDoc.CreateElement(nodeName);

			var nodeAttribute = xDoc.CreateAttribute("ShowCount");
			// bool.ToString writes "True" or "False", which bool.TryParse reads back in
			// DeserializeFromXml.
			nodeAttribute.Value = ShowCounts.ToString();
			optionsNode.Attributes.Append(nodeAttribute);
			
			return optionsNode;
		}

		public void DeserializeFromXml(XmlElement optionsNode)
		{
			if (optionsNode == null)
			{
				throw new ArgumentNullException(nameof(optionsNode));
			}

			// A missing attribute gives null through ?. and fails TryParse. An unparsable value
			// fails too, and in either case the current ShowCounts is kept.
			if (bool.TryParse(optionsNode.Attributes["ShowCount"]?.Value, out var showCount))
			{
				ShowCounts = showCount;
			}
		}
		#endregion
	}
}
