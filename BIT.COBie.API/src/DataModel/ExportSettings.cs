/*
 * Holds the choices for writing a workbook: the target file path, one flag per sheet, whether to
 * create a new workbook or append to an existing one, and the list of link settings to export.
 * Each setter returns early when the value is unchanged and otherwise stores it and raises a
 * change notification through the base class. CreateNew and AppendExisting are two views of one
 * field, so each setter also notifies the other name. TotalSheets and
 * IndependentlyExportableSheets hold no state of their own and are recounted from the flags on
 * every read.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// Shows CreateNew, the current sheet count and the path in the debugger, so an instance can be
    /// checked at a glance.
    /// </summary>
    [DebuggerDisplay("ExportVM : New={" + nameof(CreateNew) + "} : Sheets={" + nameof(TotalSheets) + "} : Path={" + nameof(FilePath) + "}")]
    public class ExportSettings : JALRANIX.BIT.Common.API.NotifyBase
    {
        #region Backing...
        /// <summary>
        /// Starts empty rather than null, so FilePath never returns null unless a caller assigns
        /// it.
        /// </summary>
        private string _path = string.Empty;
        /// <summary>
        /// All ten sheet flags start true, so a fresh instance selects every sheet and TotalSheets
        /// reads 10.
        /// </summary>
        private bool _contact = true;
        private bool _facility = true;
        private bool _floor = true;
        private bool _space = true;
        private bool _zone = true;
        private bool _type = true;
        private bool _component = true;
        private bool _system = true;
        private bool _attribute = true;
        private bool _coordinate = true;
        /// <summary>
        /// Backs both CreateNew and AppendExisting; true means a new workbook, so AppendExisting
        /// starts false.
        /// </summary>
        private bool _new = true;
        #endregion

        #region Constructors...
        public ExportSettings() : base()
        {
            // Created once here; the property has no setter, so callers add and remove items on
            // this instance rather than replacing it.
            this.Links = new ObservableCollection<LinkSettings>();
        }
        #endregion

        #region Properties...
        /// <summary>
        /// File path to export the workbook
        /// </summary>
        public string FilePath
        {
            get { return _path; }
            set
            {
                // Skips the store and the notification when the value is unchanged, so bound views
                // are not told of a change that did not happen.
                if (_path == value) { return; }
                _path = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to output the Contact Sheet
        /// </summary>
        public bool ExportContact
        {
            get { return _contact; }
            set
            {
                if (_contact == value) { return; }
                _contact = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to output the Floor Sheet
        /// </summary>
        public bool ExportFloor
        {
            get { return _floor; }
            set
            {
                if (_floor == value) { return; }
                _floor = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to output the Facility Sheet
        /// </summary>
        public bool ExportFacility
        {
            get { return _facility; }
            set
            {
                if (_facility == value) { return; }
                _facility = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to output the Space Sheet
        /// </summary>
        public bool ExportSpace
        {
            get { return _space; }
            set
            {
                if (_space == value) { return; }
                _space = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to output the Zone Sheet
        /// </summary>
        public bool ExportZone
        {
            get { return _zone; }
            set
            {
                if (_zone == value) { return; }
                _zone = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to output the Type Sheet
        /// </summary>
        public bool ExportType
        {
            get { return _type; }
            set
            {
                if (_type == value) { return; }
                _type = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to output the Component Sheet
        /// </summary>
        public bool ExportComponent
        {
            get { return _component; }
            set
            {
                if (_component == value) { return; }
                _component = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to output the System Sheet
        /// </summary>
        public bool ExportSystem
        {
            get { return _system; }
            set
            {
                if (_system == value) { return; }
                _system = value;
                this.OnPropertyChanged();
            }
        }
        #region CE-2.0...
        /// <summary>
        /// Whether to output the Attribute Sheet
        /// </summary>
        public bool ExportAttribute
        {
            get { return _attribute; }
            set
            {
                if (_attribute == value) { return; }
                _attribute = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to output the Coordinate Sheet
        /// </summary>
        public bool ExportCoordinate
        {
            get { return _coordinate; }
            set
            {
                if (_coordinate == value) { return; }
                _coordinate = value;
                this.OnPropertyChanged();
            }
        }
        #endregion
        /// <summary>
        /// Whether to create a whole new workbook
        /// </summary>
        public bool CreateNew
        {
            get { return _new; }
            set
            {
                if (_new == value) { return; }
                _new = value;
                this.OnPropertyChanged();
                // AppendExisting is read from the same field, so its listeners must be told as
                // well.
                this.OnPropertyChanged("AppendExisting");
            }
        }
        /// <summary>
        /// Whether to add to an existing file
        /// </summary>
        public bool AppendExisting
        {
            // Always the opposite of CreateNew.
            get { return !_new; }
            set
            {
                // AppendExisting currently equals !_new, so _new differing from value means it
                // already holds value; e.g. with _new true, setting false returns here.
                if (_new != value) { return; }
                // Stores the inverse, then notifies both names so neither view is left stale.
                _new = !value;
                this.OnPropertyChanged("CreateNew");
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// The list of Revit links to be exported.
        /// </summary>
        public ObservableCollection<LinkSettings> Links { get; }
        /// <summary>
        /// True if there are no links listed, false otherwise.
        /// </summary>
        public bool NoLinks { get { return (this.Links.Count == 0); } }

        /// <summary>
        /// Counts the true flags among all ten sheets; e.g. with Contact and Coordinate turned off
        /// the result is 8.
        /// </summary>
        public int TotalSheets
        {
            get
            {
                int c = 0;
                if (ExportContact) { c++; }
                if (ExportFloor) { c++; }
                if (ExportFacility) { c++; }
                if (ExportSpace) { c++; }
                if (ExportZone) { c++; }
                if (ExportType) { c++; }
                if (ExportComponent) { c++; }
                if (ExportSystem) { c++; }
                if (ExportAttribute) { c++; }
                if (ExportCoordinate) { c++; }
                return c;
            }
        }
        /// <summary>
        /// Counts the same flags except Attribute and Coordinate, so it ranges from 0 to 8; e.g.
        /// with only Attribute and Coordinate on, this is 0 while TotalSheets is 2.
        /// </summary>
        public int IndependentlyExportableSheets
        {
            get
            {
                int c = 0;
                if (ExportContact) { c++; }
                if (ExportFloor) { c++; }
                if (ExportFacility) { c++; }
                if (ExportSpace) { c++; }
                if (ExportZone) { c++; }
                if (ExportType) { c++; }
                if (ExportComponent) { c++; }
                if (ExportSystem) { c++; }
                return c;
            }
        }
        public string DialogTitle
        {
            // Built from two shared resource strings, so every instance returns the same title.
            get { return string.Format(Common.API.Localization.CommonResources.Label_DialogTitleFormat, Common.API.Localization.CommonResources.Application_Title_CE_Short); }
        }
        #endregion
    }
}
