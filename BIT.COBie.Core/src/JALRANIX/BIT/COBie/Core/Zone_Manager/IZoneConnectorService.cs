using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using JALRANIX.BIT.COBie.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.COBie.Core.Zone_Manager
{
	/// <summary>
	/// Callers must pass non-null sequences without null items, and implementations must return the
	/// same. Highlight and isolation take zones, spaces and levels together, so callers pass an
	/// empty sequence for a kind with nothing selected.
	/// </summary>
	public interface IZoneConnectorService
	{
		/// <summary>
		/// Gets the spaces.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		IEnumerable<SpaceData> GetSpaces();

		/// <summary>
		/// Gets spaces grouped by levels
		/// </summary>
		/// <param name="spaces">The spaces.</param>
		/// <param name="zones">The zones.</param>
		/// <returns></returns>
		[NotNull]
		[ItemNotNull]
		IEnumerable<LevelGrouping> GetLevelGroupings([NotNull] [ItemNotNull] IEnumerable<SpaceData> spaces, [NotNull] [ItemNotNull] ObservableCollection<ZoneData> zones);

		/// <summary>
		/// Gets zones based on Spaces
		/// </summary>
		/// <param name="spaces">The spaces.</param>
		/// <returns></returns>
		[NotNull]
		[ItemNotNull]
		IEnumerable<ZoneData> GetZones([NotNull] [ItemNotNull]IEnumerable<SpaceData> spaces);

		/// <summary>
		/// Does highlight of the selection in the model.
		/// </summary>
		/// <param name="highlight">If true - highlights, otherwise resets all color.</param>
		/// <param name="selectedZones">The selected zones.</param>
		/// <param name="selectedSpaces">The selected spaces.</param>
		/// <param name="selectedLevels">The selected levels.</param>
		void HighlightChange(bool highlight, [NotNull][ItemNotNull] IEnumerable<ZoneData> selectedZones, [NotNull][ItemNotNull]IEnumerable<SpaceData> selectedSpaces, [NotNull][ItemNotNull]IEnumerable<LevelGrouping> selectedLevels);

		/// <summary>
		/// Does isolation of the selection in the model.
		/// </summary>
		/// <param name="isolate">If true - isolate, otherwise - not isolate anything.</param>
		/// <param name="selectedZones">The selected zones.</param>
		/// <param name="selectedSpaces">The selected spaces.</param>
		/// <param name="selectedLevels">The selected levels.</param>
		void IsolateChange(bool isolate, [NotNull][ItemNotNull] IEnumerable<ZoneData> selectedZones, [NotNull][ItemNotNull]IEnumerable<SpaceData> selectedSpaces, [NotNull][ItemNotNull]IEnumerable<LevelGrouping> selectedLevels);

		/// <summary>
		/// Gets the 3D representation of a space.
		/// </summary>
		/// <param name="spaces">The spaces.</param>
		/// <returns></returns>
		[NotNull]
		FrameworkElement GetModelPreview([NotNull][ItemNotNull] IEnumerable<SpaceData> spaces);
	}
}
