using System.Collections.Generic;
using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.SpatialData.API.DataModel
{
	/// <summary>
	/// The data model for the Spatial Data Exchange configuration to determine what data is exchanged and how.
	/// </summary>
    public class SpatialDataConfig
	{
		/// <summary>
		/// Title of the configuration.
		/// </summary>
		public string Title { get; set; }
		/// <summary>
		/// Author of the configuration.
		/// </summary>
		public string Author { get; set; }
		/// <summary>
		/// Description of the configuration.
		/// </summary>
		public string Description { get; set; }
		/// <summary>
		/// Path to the image of the configuration.
		/// </summary>
		public string ImagePath { get; set; }
		/// <summary>
		/// Shared parameter file containing the parameters to be synchronized.
		/// </summary>
		public SharedParameterFileData SharedParameterFile { get; set; }
		/// <summary>
		/// A list of the synced parameters. The prime synced parameters will be added to the Project's SP File and synced first.
		/// </summary>
		public List<SharedParameterData> SyncedParameters { get; }
		/// <summary>
		/// Whether the configuration applies to rooms.
		/// </summary>		
		public bool ApplyToRooms { get; set; }
		/// <summary>
		/// Whether the configuration applies to areas.
		/// </summary>
		public bool ApplyToAreas { get; set; }
		/// <summary>
		/// All the "other" parameters inputted as a cohesive data collection.
		/// </summary>
		public List<ParameterSetting> OtherParameters { get; }

		/// <summary>
		/// Creates a new Spatial Data configuration for exchange.
		/// </summary>
		public SpatialDataConfig()
		{
			// Both lists are created here and have no setters, so they are never null and callers
			// add to them rather than replacing them.
			OtherParameters = new List<ParameterSetting>();
			SyncedParameters = new List<SharedParameterData>();
		}
	}
}
