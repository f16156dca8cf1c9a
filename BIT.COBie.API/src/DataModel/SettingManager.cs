using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// The COBie settings of a model, edited in the settings window and stored with the model.
    /// </summary>
    public class SettingManager : NotifyBase
    {
        private string _cleanState;
        private Enums.PriorityOptions _firstPriority = Enums.PriorityOptions.AssemblyCode_Uniformat;
        private Enums.PriorityOptions _secondPriority = Enums.PriorityOptions.OmniClass;
        private Enums.PriorityOptions _thirdPriority = Enums.PriorityOptions.Keynote;
        private Enums.PriorityOptions _fourthPriority = Enums.PriorityOptions.NA;
        private Enums.IDStyle _iDType = Enums.IDStyle.RevitId;
        private bool _useRevitID = true;
        private bool _useDescFromTypeProps = true;
        private bool _uSTemplate = true;
        private bool _families = true;
        private bool _doors = true;
        private bool _windows = true;
        private bool _types = true;
        private bool _spaces = true;
        private bool _rooms = true;
        private bool _ductSystems = true;
        private bool _pipeSystems = true;
        private bool _electricalCircuits = true;
        private bool _switchSystems = true;
        private bool _levels = true;
        private bool _omniClass = true;
        private bool _familyByBoundingBox = false;
        private bool _floorsByBoundingBox = false;
        private bool _roomsByBoundingBox = false;
        private bool _spacesByBoundingBox = false;
        private Enums.LinearUnit _linear = Enums.LinearUnit.Default;
        private Enums.AreaUnit _area = Enums.AreaUnit.Default;
        private Enums.VolumeUnit _volume = Enums.VolumeUnit.Default;
        private string _currency = string.Empty;
        private Enums.MeasurementStandards _measurementStandard = Enums.MeasurementStandards.RevitDefault;
        private string _measurementOverride = string.Empty;
        private NamingConfiguration _namingSpaces = new NamingConfiguration(Enums.NamingTypes.Spaces, true);
        private NamingConfiguration _namingSystem = new NamingConfiguration(Enums.NamingTypes.Systems, true);
        private NamingConfiguration _namingType = new NamingConfiguration(Enums.NamingTypes.Types, true);
        private NamingConfiguration _namingComponent = new NamingConfiguration(Enums.NamingTypes.Components, true);
        private Enums.ListOptions _listOptionZones = Enums.ListOptions.AsDelimitedList;
        private Enums.ListOptions _listOptionComponents = Enums.ListOptions.AsDelimitedList;
        private bool _componentsInSystems = true;
        private Enums.SystemCategoryOptions _systemCategoryOption = Enums.SystemCategoryOptions.LeaveBlank;
        private ParameterMap _map;

        public SettingManager() : this(new ObservableCollection<CategoryData>()) { }

        /// <summary>
        /// Settings with the given category options and the defaults for the rest.
        /// </summary>
        public SettingManager(ObservableCollection<CategoryData> categorySettings)
        {
            this.Attributes = new List<CategoryParameterData>();
            this.CategorySettings = categorySettings;
        }

        /// <summary>
        /// Raised when the user saves the settings.
        /// </summary>
        public event SaveSettingsDelegate SaveSettings;
        public delegate void SaveSettingsDelegate(SettingManager sender);

        /// <summary>
        /// The parameters of each category, checked where they go to the Attribute sheet.
        /// </summary>
        public List<CategoryParameterData> Attributes { get; }

        /// <summary>
        /// Whether the elements of each category are placed in rooms or in spaces.
        /// </summary>
        public ObservableCollection<CategoryData> CategorySettings { get; }

        /// <summary>
        /// The parameter map edited with the settings; it keeps its own dirty state.
        /// </summary>
        public ParameterMap Map
        {
            get { return _map; }
            set
            {
                if (_map == value) { return; }
                _map = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// The first source of the COBie category of types and components.
        /// </summary>
        public Enums.PriorityOptions FirstPriority
        {
            get { return _firstPriority; }
            set { this.Set(ref _firstPriority, value); }
        }
        /// <summary>
        /// Used where the first source gives no value.
        /// </summary>
        public Enums.PriorityOptions SecondPriority
        {
            get { return _secondPriority; }
            set { this.Set(ref _secondPriority, value); }
        }
        /// <summary>
        /// Used where the second source gives no value.
        /// </summary>
        public Enums.PriorityOptions ThirdPriority
        {
            get { return _thirdPriority; }
            set { this.Set(ref _thirdPriority, value); }
        }
        /// <summary>
        /// Used where the third source gives no value.
        /// </summary>
        public Enums.PriorityOptions FourthPriority
        {
            get { return _fourthPriority; }
            set { this.Set(ref _fourthPriority, value); }
        }
        /// <summary>
        /// Where the external identifiers come from.
        /// </summary>
        public Enums.IDStyle IDType
        {
            get { return _iDType; }
            set { this.Set(ref _iDType, value); }
        }
        public bool UseRevitID
        {
            get { return _useRevitID; }
            set { this.Set(ref _useRevitID, value); }
        }
        /// <summary>
        /// Whether the type description is read from the type properties.
        /// </summary>
        public bool UseDescFromTypeProps
        {
            get { return _useDescFromTypeProps; }
            set { this.Set(ref _useDescFromTypeProps, value); }
        }
        /// <summary>
        /// Whether the US (else the UK) workbook template is used.
        /// </summary>
        public bool USTemplate
        {
            get { return _uSTemplate; }
            set { this.Set(ref _uSTemplate, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of Families.
        /// </summary>
        public bool Families
        {
            get { return _families; }
            set { this.Set(ref _families, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of Doors.
        /// </summary>
        public bool Doors
        {
            get { return _doors; }
            set { this.Set(ref _doors, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of Windows.
        /// </summary>
        public bool Windows
        {
            get { return _windows; }
            set { this.Set(ref _windows, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of Types.
        /// </summary>
        public bool Types
        {
            get { return _types; }
            set { this.Set(ref _types, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of Spaces.
        /// </summary>
        public bool Spaces
        {
            get { return _spaces; }
            set { this.Set(ref _spaces, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of Rooms.
        /// </summary>
        public bool Rooms
        {
            get { return _rooms; }
            set { this.Set(ref _rooms, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of DuctSystems.
        /// </summary>
        public bool DuctSystems
        {
            get { return _ductSystems; }
            set { this.Set(ref _ductSystems, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of PipeSystems.
        /// </summary>
        public bool PipeSystems
        {
            get { return _pipeSystems; }
            set { this.Set(ref _pipeSystems, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of ElectricalCircuits.
        /// </summary>
        public bool ElectricalCircuits
        {
            get { return _electricalCircuits; }
            set { this.Set(ref _electricalCircuits, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of SwitchSystems.
        /// </summary>
        public bool SwitchSystems
        {
            get { return _switchSystems; }
            set { this.Set(ref _switchSystems, value); }
        }
        /// <summary>
        /// Whether model setup creates the schedule of Levels.
        /// </summary>
        public bool Levels
        {
            get { return _levels; }
            set { this.Set(ref _levels, value); }
        }
        /// <summary>
        /// Whether model setup creates the OmniClass schedule.
        /// </summary>
        public bool OmniClass
        {
            get { return _omniClass; }
            set { this.Set(ref _omniClass, value); }
        }
        public bool FamilyByBoundingBox
        {
            get { return _familyByBoundingBox; }
            set { this.Set(ref _familyByBoundingBox, value); }
        }
        public bool FloorsByBoundingBox
        {
            get { return _floorsByBoundingBox; }
            set { this.Set(ref _floorsByBoundingBox, value); }
        }
        public bool RoomsByBoundingBox
        {
            get { return _roomsByBoundingBox; }
            set { this.Set(ref _roomsByBoundingBox, value); }
        }
        public bool SpacesByBoundingBox
        {
            get { return _spacesByBoundingBox; }
            set { this.Set(ref _spacesByBoundingBox, value); }
        }
        public Enums.LinearUnit Linear
        {
            get { return _linear; }
            set { this.Set(ref _linear, value); }
        }
        public Enums.AreaUnit Area
        {
            get { return _area; }
            set { this.Set(ref _area, value); }
        }
        public Enums.VolumeUnit Volume
        {
            get { return _volume; }
            set { this.Set(ref _volume, value); }
        }
        /// <summary>
        /// The currency unit, written as text.
        /// </summary>
        public string Currency
        {
            get { return _currency; }
            set { this.Set(ref _currency, value); }
        }
        public Enums.MeasurementStandards MeasurementStandard
        {
            get { return _measurementStandard; }
            set { this.Set(ref _measurementStandard, value); }
        }
        /// <summary>
        /// The text written when the standard is Other.
        /// </summary>
        public string MeasurementOverride
        {
            get { return _measurementOverride; }
            set { this.Set(ref _measurementOverride, value); }
        }
        public NamingConfiguration NamingSpaces
        {
            get { return _namingSpaces; }
            set { this.Set(ref _namingSpaces, value); }
        }
        public NamingConfiguration NamingSystem
        {
            get { return _namingSystem; }
            set { this.Set(ref _namingSystem, value); }
        }
        public NamingConfiguration NamingType
        {
            get { return _namingType; }
            set { this.Set(ref _namingType, value); }
        }
        public NamingConfiguration NamingComponent
        {
            get { return _namingComponent; }
            set { this.Set(ref _namingComponent, value); }
        }
        public Enums.ListOptions ListOptionZones
        {
            get { return _listOptionZones; }
            set { this.Set(ref _listOptionZones, value); }
        }
        public Enums.ListOptions ListOptionComponents
        {
            get { return _listOptionComponents; }
            set { this.Set(ref _listOptionComponents, value); }
        }
        public bool ComponentsInSystems
        {
            get { return _componentsInSystems; }
            set { this.Set(ref _componentsInSystems, value); }
        }
        public Enums.SystemCategoryOptions SystemCategoryOption
        {
            get { return _systemCategoryOption; }
            set { this.Set(ref _systemCategoryOption, value); }
        }

        /// <summary>
        /// Whether a setting changed since the last <see cref="Clean"/>; the map is not included.
        /// </summary>
        public bool IsDirty { get { return this.GetState() != _cleanState; } }

        public string DialogTitle
        {
            get { return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CE_Short); }
        }

        public void Clean() { _cleanState = this.GetState(); }

        /// <summary>
        /// Hands the settings to the handler of <see cref="SaveSettings"/>.
        /// </summary>
        public void Save() { this.SaveSettings?.Invoke(this); }

        /// <summary>
        /// A copy that can be edited without changing these settings; it shares the map.
        /// </summary>
        public SettingManager Clone()
        {
            var s = new SettingManager(new ObservableCollection<CategoryData>(this.CategorySettings.Select(x => x.Clone())));
            s.Attributes.AddRange(this.Attributes.Select(x => x.Clone()));
            s.FirstPriority = this.FirstPriority;
            s.SecondPriority = this.SecondPriority;
            s.ThirdPriority = this.ThirdPriority;
            s.FourthPriority = this.FourthPriority;
            s.IDType = this.IDType;
            s.UseRevitID = this.UseRevitID;
            s.UseDescFromTypeProps = this.UseDescFromTypeProps;
            s.USTemplate = this.USTemplate;
            s.Families = this.Families;
            s.Doors = this.Doors;
            s.Windows = this.Windows;
            s.Types = this.Types;
            s.Spaces = this.Spaces;
            s.Rooms = this.Rooms;
            s.DuctSystems = this.DuctSystems;
            s.PipeSystems = this.PipeSystems;
            s.ElectricalCircuits = this.ElectricalCircuits;
            s.SwitchSystems = this.SwitchSystems;
            s.Levels = this.Levels;
            s.OmniClass = this.OmniClass;
            s.FamilyByBoundingBox = this.FamilyByBoundingBox;
            s.FloorsByBoundingBox = this.FloorsByBoundingBox;
            s.RoomsByBoundingBox = this.RoomsByBoundingBox;
            s.SpacesByBoundingBox = this.SpacesByBoundingBox;
            s.Linear = this.Linear;
            s.Area = this.Area;
            s.Volume = this.Volume;
            s.Currency = this.Currency;
            s.MeasurementStandard = this.MeasurementStandard;
            s.MeasurementOverride = this.MeasurementOverride;
            s.NamingSpaces = this.NamingSpaces.Clone();
            s.NamingSystem = this.NamingSystem.Clone();
            s.NamingType = this.NamingType.Clone();
            s.NamingComponent = this.NamingComponent.Clone();
            s.ListOptionZones = this.ListOptionZones;
            s.ListOptionComponents = this.ListOptionComponents;
            s.ComponentsInSystems = this.ComponentsInSystems;
            s.SystemCategoryOption = this.SystemCategoryOption;
            s._map = _map;
            s._cleanState = _cleanState;
            return s;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) { return; }
            field = value;
            this.OnPropertyChanged(propName);
        }

        /// <summary>
        /// The values of all settings as one text, compared with the one taken at <see cref="Clean"/>.
        /// </summary>
        private string GetState()
        {
            return FirstPriority + "|" + SecondPriority + "|" + ThirdPriority + "|" + FourthPriority + "|" + IDType + "|" + UseRevitID + "|" + UseDescFromTypeProps + "|" + USTemplate + "|" + Families + "|" + Doors + "|" + Windows + "|" + Types + "|" + Spaces + "|" + Rooms + "|" + DuctSystems + "|" + PipeSystems + "|" + ElectricalCircuits + "|" + SwitchSystems + "|" + Levels + "|" + OmniClass + "|" + FamilyByBoundingBox + "|" + FloorsByBoundingBox + "|" + RoomsByBoundingBox + "|" + SpacesByBoundingBox + "|" + Linear + "|" + Area + "|" + Volume + "|" + Currency + "|" + MeasurementStandard + "|" + MeasurementOverride + "|" + NamingState(NamingSpaces) + "|" + NamingState(NamingSystem) + "|" + NamingState(NamingType) + "|" + NamingState(NamingComponent) + "|" + ListOptionZones + "|" + ListOptionComponents + "|" + ComponentsInSystems + "|" + SystemCategoryOption + "|" +
                string.Join(",", this.CategorySettings.Select(x => x.BicId + ":" + x.AsRoom)) + "|" +
                string.Join(",", from a in this.Attributes from l in a.ParamLists from p in l.Params where p.IsChecked select a.BicId + ":" + p.ParamName + ":" + p.IsInstance);
        }

        private static string NamingState(NamingConfiguration n)
        {
            return n == null ? string.Empty : n.UseSeparator + n.Separator + string.Join(",", n.Fields.Select(x => x.FieldValue + ":" + x.FieldText));
        }
    }
}
