/*
 * Describes one shared parameter. The ID, name and data type are fixed at construction, and a null
 * name or type is rejected; the other settings stay writable.
 */
using System;

namespace JALRANIX.BIT.ClassificationManager.API.DataModel 
{
	public class SharedParameterData
	{
		#region Instance
		public SharedParameterData(Guid id, string name, string dataType)
		{
			ID = id;
			Name = name ?? throw new ArgumentNullException(nameof(name));
			DataType = dataType ?? throw new ArgumentNullException(nameof(dataType));
			// New parameters start visible and user-modifiable. Instance stays null until a caller
			// sets it.
			Visible = true;
			UserModifiable = true;
		}
		#endregion

		#region Properties 
		public Guid ID { get; }
		public string Name { get; }
		public string Description { get; set; }
		public string DataType { get; }
		public string DataCategory { get; set; }
		public bool UserModifiable { get; set; }
		public bool Visible { get; set; }
		public bool HideWhenNoValue { get; set; }
		public bool? Instance { get; set; }
		#endregion
	}
}
