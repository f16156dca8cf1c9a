using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.Common.API;
using static JALRANIX.BIT.COBie.API.Enums;

namespace JALRANIX.BIT.COBie.Core.Zone_Manager
{
    /// <summary>
    /// The zone manager's model: the rooms and spaces of the model, the zones they are assigned to,
    /// and the zone XML that the command stores.
    /// </summary>
    public class ZoneManagerVM : NotifyBase
    {
        private bool _groupByLevel;
        private bool _unassignedOnly;
        private RoomOption _roomOption = RoomOption.All;
        private bool _showEditControl;
        private bool _dirty;

        public ZoneManagerVM(IZoneConnectorService zoneConnector, bool showExternalId)
        {
            ZoneConnector = zoneConnector;
            ShowExternalID = showExternalId;
            AllSpaces = zoneConnector.GetSpaces().ToList();
            Zones = new ObservableCollection<ZoneData>(zoneConnector.GetZones(AllSpaces));
            ContactOptions = new List<string>();
            SelectedItems = new ObservableCollection<object>();

            // Any change of the zones or of their fields or spaces is a change to save.
            Zones.CollectionChanged += Zones_CollectionChanged;
            foreach (ZoneData zone in Zones)
            {
                Watch(zone);
            }

            SelectedItems.CollectionChanged += (s, e) =>
                ZoneConnector.HighlightChange(SelectedItems.Count > 0, SelectedZones, SelectedSpaces, SelectedItems.OfType<LevelGrouping>().ToList());
            _dirty = false;
        }

        public IZoneConnectorService ZoneConnector { get; }

        public List<SpaceData> AllSpaces { get; }

        public ObservableCollection<ZoneData> Zones { get; }

        /// <summary>
        /// The e-mails of the contacts that a zone's CreatedBy can name.
        /// </summary>
        public List<string> ContactOptions { get; }

        public bool ShowExternalID { get; }

        public bool ShowPreview { get; set; } = true;

        /// <summary>
        /// The items picked in the lists: zones, spaces and level groupings.
        /// </summary>
        public ObservableCollection<object> SelectedItems { get; }

        public List<SpaceData> SelectedSpaces => SelectedItems.OfType<SpaceData>().ToList();

        public List<ZoneData> SelectedZones => SelectedItems.OfType<ZoneData>().ToList();

        /// <summary>
        /// The zone XML last saved by <see cref="SaveTempData"/>; null until then.
        /// </summary>
        public XmlDocument TempSaveData { get; private set; }

        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                if (_dirty == value) { return; }
                _dirty = value;
                OnPropertyChanged();
            }
        }

        public bool ShowEditControl
        {
            get { return _showEditControl; }
            set
            {
                if (_showEditControl == value) { return; }
                _showEditControl = value;
                OnPropertyChanged();
            }
        }

        public bool GroupByLevel
        {
            get { return _groupByLevel; }
            set
            {
                if (_groupByLevel == value) { return; }
                _groupByLevel = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ContextSpaces));
            }
        }

        public bool UnassignedOnly
        {
            get { return _unassignedOnly; }
            set
            {
                if (_unassignedOnly == value) { return; }
                _unassignedOnly = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ContextSpaces));
            }
        }

        public RoomOption RoomOptionValue
        {
            get { return _roomOption; }
            set
            {
                if (_roomOption == value) { return; }
                _roomOption = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ContextSpaces));
            }
        }

        /// <summary>
        /// The rooms and spaces to assign, as the filters say: rooms, spaces or both, only those in
        /// no zone, and grouped by level or not.
        /// </summary>
        public IEnumerable<object> ContextSpaces
        {
            get
            {
                HashSet<string> assigned = new HashSet<string>(Zones.SelectMany(x => x.Spaces).Select(x => x.ID));
                List<SpaceData> spaces = AllSpaces
                    .Where(x => RoomOptionValue == RoomOption.All || x.IsRoom == (RoomOptionValue == RoomOption.Rooms))
                    .Where(x => !UnassignedOnly || !assigned.Contains(x.ID))
                    .ToList();

                return GroupByLevel ? ZoneConnector.GetLevelGroupings(spaces, Zones).Cast<object>().ToList() : spaces.Cast<object>().ToList();
            }
        }

        /// <summary>
        /// Called when spaces were added to or removed from a zone.
        /// </summary>
        public void ZoneSpacesChanged()
        {
            Dirty = true;
            OnPropertyChanged(nameof(ContextSpaces));
        }

        /// <summary>
        /// Writes the zones and their spaces to <see cref="TempSaveData"/>, in the layout that the zone
        /// connector reads: Zone elements with their fields, each with a Space element per room or space.
        /// </summary>
        public void SaveTempData()
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.AppendChild(xDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            XmlElement root = xDoc.CreateElement("Zones");
            xDoc.AppendChild(root);

            foreach (ZoneData zone in Zones)
            {
                XmlElement ndZone = xDoc.CreateElement("Zone");
                ndZone.SetAttribute("Name", zone.Name ?? string.Empty);
                ndZone.SetAttribute("ID", zone.ID);
                ndZone.SetAttribute("ExternalID", zone.ExternalID ?? string.Empty);
                ndZone.SetAttribute("Category", zone.Category ?? string.Empty);
                ndZone.SetAttribute("Description", zone.Description ?? string.Empty);
                ndZone.SetAttribute("CreatedBy", zone.CreatedBy ?? string.Empty);
                ndZone.SetAttribute("CreatedOn", zone.CreatedOn ?? string.Empty);

                foreach (SpaceData space in zone.Spaces)
                {
                    XmlElement ndSpace = xDoc.CreateElement("Space");
                    ndSpace.SetAttribute("ID", space.ID);
                    ndZone.AppendChild(ndSpace);
                }

                root.AppendChild(ndZone);
            }

            TempSaveData = xDoc;
            Dirty = false;
        }

        private void Zones_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ZoneData zone in e.NewItems?.OfType<ZoneData>() ?? Enumerable.Empty<ZoneData>())
            {
                Watch(zone);
            }

            ZoneSpacesChanged();
        }

        private void Watch(ZoneData zone)
        {
            zone.PropertyChanged += Zone_PropertyChanged;
        }

        private void Zone_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ZoneData.Dirty) && e.PropertyName != nameof(ZoneData.ShowExternalId))
            {
                Dirty = true;
            }
        }
    }
}
