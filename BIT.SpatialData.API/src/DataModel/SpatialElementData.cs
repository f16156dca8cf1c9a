using System;

namespace JALRANIX.BIT.SpatialData.API.DataModel
{
	/// <summary>
	/// Data storage class for SpatialElements, to hold the id and the number in order to match from room data, to area data
	/// </summary>
	public class SpatialElementData
	{
		/// <summary>
		/// A value indicating whether the <see cref="SpatialElementData"/> corresponds to a type of Room (<see langword="true"/>) or of Area (<see langword="false"/>).
		/// </summary>
		public bool IsRoom { get; }
		/// <summary>
		/// The value of <see langword="Autodesk.Revit.ElementId"/> as an <see cref="int"/> that the <see cref="SpatialElementData"/> is based on/derived from.
		/// </summary>
		public int ElementId { get; }
		/// <summary>
		/// The Name of the given <see langword="Autodesk.Revit.Room"/> or <see langword="Autodesk.Revit.Area"/> that the <see cref="SpatialElementData"/> conveys.
		/// </summary>
		public string Name { get; }
		/// <summary>
		/// The Number of the given <see langword="Autodesk.Revit.Room"/> or <see langword="Autodesk.Revit.Area"/> that the <see cref="SpatialElementData"/> conveys.
		/// </summary>
		public string Number { get; }
		/// <summary>
		/// The name of the <see langword="Autodesk.Revit.Level"/> that the <see cref="SpatialElementData"/> is on.
		/// </summary>
		public string LevelName { get; }
		/// <summary>
		/// Instantiates a new instance of <see cref="SpatialElementData"/>.
		/// </summary>
		/// <param name="id">The <see langword="Autodesk.Revit.SpatialElement.Id" /> of the given Revit Room or Area.</param>
		/// <param name="isRoom">Indicates whether the <see cref="SpatialElementData"/> is a type of <see langword="Autodesk.Revit.Room"/> or not.</param>
		/// <param name="name">The Name of the <see langword="Autodesk.Revit.Room"/> or <see langword="Autodesk.Revit.Area"/></param>
		/// <param name="number">The Number of the <see langword="Autodesk.Revit.Room"/> or <see langword="Autodesk.Revit.Area"/></param>
		/// <param name="levelName">The name of the Level that the Room or Area is on.</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> value was null
		/// <para/>Or <paramref name="number"/> value was null</exception>
		public SpatialElementData(int id, bool isRoom, string name, string number, string levelName)
		{
			ElementId = id;
			IsRoom = isRoom;
			// Name and number are required, since the number is what matches rooms to areas; the
			// level name may be null.
			Name = name ?? throw new ArgumentNullException(nameof(name));
			Number = number ?? throw new ArgumentNullException(nameof(number));
			LevelName = levelName;
		}
	}
}
