using System;

namespace JALRANIX.BIT.SpatialData.API.DataModel
{
	/// <summary>
	/// Data storage class for AreaScheme, to hold the name and the id of an <see cref="Autodesk.Revit.DB.Area" /> scheme
	/// Intended to be used as in a user selection context, where they already have to be in a Project
	/// </summary>
	public class AreaSchemeData
	{
		/// <summary>
		/// The id of the area scheme
		/// </summary>
		public int Id { get; }
		
		/// <summary>
		/// The name of the area scheme
		/// </summary>
		public string Name { get; }

		/// <summary>
		///Creates new instance of <see cref="AreaSchemeData"/>.
		/// </summary>
		/// <param name="name">The display name of the Area Scheme</param>
		/// <param name="id">The id of the Area Scheme</param>
		/// <exception cref="ArgumentNullException">Argument was null.</exception>
		public AreaSchemeData(string name, int id)
		{
			// Name must not be null; the id is taken as given with no range check.
			Name = name ?? throw new ArgumentNullException(nameof(name));
			Id = id;
		}
	}
}
