/*
 * Pairs a mapped value string with the system it belongs to. MultipleMapping is a case-insensitive
 * search for the multiple-value placeholder text and needs Value to be set.
 */
using System.Diagnostics;
using JALRANIX.BIT.ClassificationManager.API.Localization;

namespace JALRANIX.BIT.ClassificationManager.API.DataModel
{
	[DebuggerDisplay("{Value}")]
	public class ValueMapping
	{
		#region Instance
		public ValueMapping()
		{
		}
		#endregion

		#region Properties 
		public string Value { get; set; }
		public ClassificationSystem MappedSystem { get; set; }
		public bool MultipleMapping => Value.ToLower().Contains(CMResources.Placeholder_Multiple.ToLower());
		#endregion
	}
}
