/*
 * One selectable row for a model element, holding its display name, id, mark, room number and
 * name, plus checked and expanded state. Setters skip unchanged values and otherwise store and
 * notify; IsChecked additionally raises CheckChange so an owner can react to selection changes.
 * RoomDisplay is computed from the two room fields on each read.
 */
using System.Diagnostics;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// Shows the element name and its room text in the debugger.
    /// </summary>
    [DebuggerDisplay("{" + nameof(ElemName) + "} : {" + nameof(RoomDisplay) + "}")]
    public class InstanceData : JALRANIX.BIT.Common.API.NotifyBase
    {
        #region Backing...
        /// <summary>
        /// Rows start checked, so every new instance counts as selected until cleared.
        /// </summary>
        private bool _checked = true;
        private bool _expand;
        private string _name;
        /// <summary>
        /// Mark and the room fields start empty rather than null, so RoomDisplay yields an empty
        /// string for an element with no room.
        /// </summary>
        private string _mark = string.Empty;
        private string _rmNum = string.Empty;
        private string _rmName = string.Empty;
        #endregion

        #region Constructors...
        /// <summary>
        /// Creates a new data container
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        public InstanceData(string name, int id)
        {
            _name = name;
            // ElemID has no setter, so this is the only place it is assigned.
            this.ElemID = id;
        }
        #endregion

        #region Events...
        public event CheckChangeDelegate CheckChange;
        /// <summary>
        /// The handler gets only the new state, not the sender, so a subscriber that needs the row
        /// must capture it when subscribing.
        /// </summary>
        public delegate void CheckChangeDelegate(bool newCheckState);
        #endregion

        #region Properties...
        /// <summary>
        /// Element display name
        /// </summary>
        public string ElemName
        {
            get { return _name; }
            set
            {
                if (_name == value) { return; }
                _name = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Element mark
        /// </summary>
        public string Mark
        {
            get { return _mark; }
            set
            {
                if (_mark == value) { return; }
                _mark = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Element unique identifier (in the project)
        /// </summary>
        public int ElemID { get; }
        /// <summary>
        /// Room number if bound
        /// </summary>
        public string RoomNumber
        {
            get { return _rmNum; }
            set
            {
                if (_rmNum == value) { return; }
                _rmNum = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Room name if bound
        /// </summary>
        public string RoomName
        {
            get { return _rmName; }
            set
            {
                if (_rmName == value) { return; }
                _rmName = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Display string for room
        /// </summary>
        public string RoomDisplay
        {
            // With number "101" and name "Office" this gives "(101) Office"; with no number it
            // gives "Office"; with a number but null or empty name it gives "(101) "; with neither
            // it gives an empty string, never null.
            get { return !string.IsNullOrEmpty(this.RoomNumber) ? "(" + this.RoomNumber + ") " + this.RoomName : (string.IsNullOrEmpty(this.RoomName) ? string.Empty : this.RoomName); }
        }
        /// <summary>
        /// Whether this instance is selected
        /// </summary>
        public bool IsChecked
        {
            get { return _checked; }
            set
            {
                if (_checked == value) { return; }
                _checked = value;
                // Raised only on a real change and before the property notification, with _checked
                // already updated.
                this.CheckChange?.Invoke(_checked);
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to visually expand the list item
        /// </summary>
        public bool IsExpanded
        {
            get { return _expand; }
            set
            {
                if (_expand == value) { return; }
                _expand = value;
                this.OnPropertyChanged();
            }
        }
        #endregion
    }
}
