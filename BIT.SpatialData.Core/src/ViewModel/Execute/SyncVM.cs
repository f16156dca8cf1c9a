/*
 * Drives a dialog that pairs rooms with areas of a chosen area scheme and lets the user tick which
 * pairs to sync. Rooms are read into a kept list; on each scheme change or UpdateSpatialData call,
 * the rooms and that scheme's areas go to the mapping service. Its results become
 * MappingConfiguration rows in Mappings, shown through a view sorted by room number. A check
 * change on one selected row is copied to the rest of the selection, and GlobalCheck ticks every
 * pairable row. The update commands only raise Update with this view model and are enabled while
 * any row is checked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;

using JALRANIX.BIT.SpatialData.API.DataModel;
using JALRANIX.BIT.SpatialData.API.Localization;
using JALRANIX.BIT.SpatialData.API.Services;

namespace JALRANIX.BIT.SpatialData.Core.ViewModel.Execute
{
    /// <summary>
    /// Wraps one room/area pair for display, adding a check state and names that fall back to a
    /// formatted placeholder when one side of the pair is missing.
    /// </summary>
    public class MappingConfiguration : NotifyBase
    {
        private bool _isChecked = false;

        public SpatialMapping Mapping { get; }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }

            set
            {
                // Returning on an unchanged value suppresses PropertyChanged, which lets the
                // mirroring in SyncVM.Config_PropertyChanged stop instead of bouncing between
                // selected rows.
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;

                OnPropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// Only pairs with both a room and an area can be ticked; GlobalCheck and the selection
        /// mirroring skip the others.
        /// </summary>
        public bool CanCheck
        {
            get
            {
                return Mapping.Area != null && Mapping.Room != null;
            }
        }

        public string RoomName
        {
            get
            {
                // With no room, the placeholder is built from the area's number, e.g. an unmatched
                // area numbered 101 yields the no-equivalent-room text with 101 inserted.
                return Mapping.Room?.Name ?? string.Format(SpatialDataResources.Default_NoEquivalentRoom, Mapping.Area?.Number);
            }
        }

        public string RoomNumber
        {
            get
            {
                return Mapping.Room?.Number;
            }
        }

        public string AreaName
        {
            get
            {
                // With no area, the placeholder uses the room's number and the scheme name given
                // to the constructor.
                return Mapping.Area?.Name ?? string.Format(SpatialDataResources.Default_NoEquivalentArea, Mapping.Room?.Number, _areaSchemeName);
            }
        }

        public string AreaNumber
        {
            get
            {
                return Mapping.Area?.Number;
            }
        }

        public bool HasNameWarning
        {
            get
            {
                // Compares the displayed names, so a pair missing one side is flagged unless its
                // placeholder text happens to equal the other name.
                return AreaName != RoomName;
            }
        }

        public bool HasNumberWarning
        {
            get
            {
                // Numbers have no placeholder: room 101 with no area compares null with "101" and
                // warns, while two null numbers do not.
                return AreaNumber != RoomNumber;
            }
        }

        /// <summary>
        /// Used only in the missing-area placeholder; null when no scheme is selected.
        /// </summary>
        private readonly string _areaSchemeName;

        public MappingConfiguration(SpatialMapping coreMapping, string areaSchemeName = null)
        {
            Mapping = coreMapping ?? throw new ArgumentNullException(nameof(coreMapping));
            _areaSchemeName = areaSchemeName;
        }
    }

    public class SyncVM : DialogCloser
    {
        /// <summary>
        /// Raised by both update commands; the handler receives this view model to read the checked
        /// rows and options.
        /// </summary>
        public delegate void UpdateDelegate(SyncVM sender);

        public event UpdateDelegate Update;

        public delegate void StartConfigureDelegate();

        public event StartConfigureDelegate StartConfigure;

        private readonly ISpatialElementService _spatialElementService = null;

        private readonly ISpatialMappingService _spatialMappingService = null;

        private bool _pushToRooms = false;
        public bool PushToRooms
        {
            get
            {
                return _pushToRooms;
            }

            set
            {
                if (_pushToRooms == value)
                {
                    return;
                }

                _pushToRooms = value;

                OnPropertyChanged(nameof(PushToRooms));
            }
        }

        private bool _blanksOnly = false;
        public bool BlanksOnly
        {
            get
            {
                return _blanksOnly;
            }

            set
            {
                if (_blanksOnly == value)
                {
                    return;
                }

                _blanksOnly = value;

                OnPropertyChanged(nameof(BlanksOnly));
            }
        }

        private bool _syncOtherValues = false;
        public bool SyncOtherValues
        {
            get
            {
                return _syncOtherValues;
            }

            set
            {
                if (_syncOtherValues == value)
                {
                    return;
                }

                _syncOtherValues = value;

                OnPropertyChanged(nameof(SyncOtherValues));
            }
        }

        /// <summary>
        /// Kept between rebuilds so switching the area scheme re-reads only areas;
        /// UpdateSpatialData refreshes this list in place.
        /// </summary>
        private readonly List<SpatialElementData> _rooms;

        public ObservableCollection<MappingConfiguration> Mappings { get; }

        /// <summary>
        /// Lets the view sort rows by room number without reordering Mappings itself.
        /// </summary>
        private readonly CollectionViewSource _mappingSource;

        public ICollectionView MappingView
        {
            get
            {
                return _mappingSource.View;
            }
        }

        public ObservableCollection<AreaSchemeData> AreaSchemes { get; }

        private AreaSchemeData _areaScheme = null;
        public AreaSchemeData AreaScheme
        {
            get
            {
                return _areaScheme;
            }

            set
            {
                if (_areaScheme == value)
                {
                    return;
                }

                _areaScheme = value;

                OnPropertyChanged(nameof(AreaScheme));

                // Changing the scheme rebuilds every row, so earlier check states are lost.
                UpdateMappings();
            }
        }

        /// <summary>
        /// The collection of settings for other parameters to sync.
        /// </summary>
        public ObservableCollection<ParameterSetting> OtherParameterSettings { get; }

        /// <summary>
        /// Whether there are any parameter settings.
        /// </summary>
        public bool HasParameterSettings
        {
            get
            {
                return OtherParameterSettings.Any();
            }
        }

        /// <summary>
        /// Filled from outside this class; Config_PropertyChanged uses it to apply one row's check
        /// change to the other selected rows.
        /// </summary>
        public ObservableCollection<MappingConfiguration> SelectedMappings { get; }

        public bool GlobalCheck
        {
            get
            {
                // With no pairable rows this reads false; with three pairable rows it reads true
                // only when all three are checked.
                return Mappings.Any(x => x.CanCheck) && Mappings.Where(x => x.CanCheck).All(x => x.IsChecked);
            }

            set
            {
                foreach (MappingConfiguration config in Mappings.Where(x => x.CanCheck))
                {
                    config.IsChecked = value;
                }

                // Rows raise their own changes; this refreshes the header check box.
                OnPropertyChanged(nameof(GlobalCheck));
            }
        }

        public ICommand CmdClose { get; }

        public ICommand CmdConfigure { get; }

        public ICommand CmdUpdate { get; }

        public ICommand CmdUpdateAndClose { get; }

        public string DialogTitle
        {
            get
            {
                return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_SD_Short);
            }
        }

        public SyncVM(ISpatialElementService spatialElementService, ISpatialMappingService spatialMappingService, IAreaSchemeService areaSchemeService, IEnumerable<ParameterSetting> otherParameterSettings)
        {
            // This service is only needed to load the scheme list, so it is checked but not
            // stored.
            if (areaSchemeService == null)
            {
                throw new ArgumentNullException(nameof(areaSchemeService));
            }

            _spatialElementService = spatialElementService ?? throw new ArgumentNullException(nameof(spatialElementService));

            _spatialMappingService = spatialMappingService ?? throw new ArgumentNullException(nameof(spatialMappingService));

            OtherParameterSettings = otherParameterSettings == null ?
                new ObservableCollection<ParameterSetting>()
                : new ObservableCollection<ParameterSetting>(otherParameterSettings);

            SelectedMappings = new ObservableCollection<MappingConfiguration>();

            AreaSchemes = new ObservableCollection<AreaSchemeData>(areaSchemeService.GetAreaSchemes());

            Mappings = new ObservableCollection<MappingConfiguration>();

            _mappingSource = new CollectionViewSource { Source = Mappings };
            // Sorting uses the RoomNumber string, so numbers order as text, e.g. "10" before "9".
            _mappingSource.SortDescriptions.Add(new SortDescription(nameof(MappingConfiguration.RoomNumber), ListSortDirection.Ascending));

            // Rooms must be loaded before the first UpdateMappings; AreaScheme is still null then,
            // so the first build passes the service an empty area list.
            _rooms = spatialElementService.GetRooms().ToList();

            UpdateMappings();

            CmdClose = new RelayCommand(parameter =>
            {
                OnDialogClose();
            });

            CmdConfigure = new RelayCommand(parameter =>
            {
                Configure();
            });

            CmdUpdate = new RelayCommand(parameter =>
            {
                Update?.Invoke(this);
            },
            parameter =>
            {
                return CanFinish();
            });

            CmdUpdateAndClose = new RelayCommand(parameter =>
            {
                // Update runs before the dialog closes so its handler still sees the current
                // state.
                Update?.Invoke(this);

                OnDialogClose();
            },
            parameter =>
            {
                return CanFinish();
            });
        }

        /// <summary>
        /// Re-reads rooms and rebuilds the rows; areas are re-read inside UpdateMappings.
        /// </summary>
        public void UpdateSpatialData()
        {
            _rooms.Clear();
            _rooms.AddRange(_spatialElementService.GetRooms());

            UpdateMappings();
        }

        private void Configure()
        {
            StartConfigure?.Invoke();
        }

        private bool CanFinish()
        {
            return Mappings.Any(x => x.IsChecked);
        }

        private void UpdateMappings()
        {
            try
            {
                // Without a scheme the mapping service receives an empty area list.
                IEnumerable<SpatialElementData> areas = AreaScheme != null ?
                    _spatialElementService.GetAreas(AreaScheme)
                    : new List<SpatialElementData>();

                IEnumerable<SpatialMapping> result = _spatialMappingService.GetMappings(_rooms, areas);

                // Clearing comes after GetAreas and GetMappings are called, so an exception from
                // either call leaves the previous rows in place.
                Mappings.Clear();

                foreach (SpatialMapping mapping in result)
                {
                    MappingConfiguration config = new MappingConfiguration(mapping, AreaScheme?.Name);

                    // Each row reports its changes here so a multi-selection can be toggled
                    // together.
                    config.PropertyChanged += Config_PropertyChanged;

                    Mappings.Add(config);
                }

                // The row set changed, so the header check box state is recomputed.
                OnPropertyChanged(nameof(GlobalCheck));
            }
            catch (Exception e)
            {
                // Service errors are shown to the user instead of propagating out of the
                // constructor, the AreaScheme setter or UpdateSpatialData.
                AutodeskMessagebox.Show
                (
                    CommonResources.Application_Title_SD_Short,
                    SpatialDataResources.Error_UpdateMappingsFailed,
                    e.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Critical
                );
            }
        }

        private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires for any property change of a row, and only rows in the current selection are
            // mirrored.
            if (!(sender is MappingConfiguration configuration) || !SelectedMappings.Contains(configuration))
            {
                return;
            }

            // Setting other rows raises their PropertyChanged, re-entering this handler; it ends
            // because the IsChecked setter ignores a value it already holds.
            foreach (MappingConfiguration config in SelectedMappings.Where(x => x != configuration && x.CanCheck))
            {
                config.IsChecked = configuration.IsChecked;
            }
        }
    }
}
