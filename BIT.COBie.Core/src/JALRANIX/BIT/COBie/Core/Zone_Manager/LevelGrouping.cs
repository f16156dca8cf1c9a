using System.Collections.ObjectModel;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Core.Zone_Manager
{
    /// <summary>
    /// The rooms and spaces of one level, as the zone manager groups them.
    /// </summary>
    public class LevelGrouping
    {
        public LevelGrouping(int levelId, string name, ObservableCollection<ZoneData> zones)
        {
            LevelId = levelId;
            Name = name;
            Zones = zones;
            Spaces = new ObservableCollection<SpaceData>();
        }

        public int LevelId { get; }
        public string Name { get; }
        public ObservableCollection<SpaceData> Spaces { get; }

        /// <summary>
        /// The zones that the level's spaces may be assigned to.
        /// </summary>
        public ObservableCollection<ZoneData> Zones { get; }
    }
}
