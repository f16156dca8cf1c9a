using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using JALRANIX.BIT.COBie.API.Localization;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    [DebuggerDisplay("{" + nameof(SheetType) + "} : {" + nameof(FieldType) + "} : {" + nameof(FieldSetting) + "}")]
    public class FieldData : JALRANIX.BIT.Common.API.NotifyBase
    {
        #region Backing...
        /// <summary>
        /// A new field defaults to All, but SetToDefault moves it to Blank, so the starting value
        /// depends on whether that method is called.
        /// </summary>
        private Enums.FieldSettings _stgs = Enums.FieldSettings.All;
        private bool _enable = true;
        #endregion

        #region Constructors...
        public FieldData(Enums.CobieSheets sheet, Enums.ColumnTypes field)
        {
            this.FieldType = field;
            this.SheetType = sheet;
        }
        #endregion

        #region Properties...
        /// <summary>
        /// The target sheet
        /// </summary>
        public Enums.CobieSheets SheetType { get; }
        /// <summary>
        /// The target column
        /// </summary>
        public Enums.ColumnTypes FieldType { get; }
        /// <summary>
        /// The sheet name
        /// </summary>
        public string SheetName { get { return Enums.GetDisplayValue(this.SheetType); } }
        /// <summary>
        /// The column name
        /// </summary>
        public string FieldName { get { return Enums.GetDisplayValue(this.FieldType); } }
        /// <summary>
        /// Desired behavior for this default
        /// </summary>
        public Enums.FieldSettings FieldSetting { get { return _stgs; } }
        /// <summary>
        /// Whether this option is available to edit
        /// </summary>
        public bool IsEnabled
        {
            get { return _enable; }
            set
            {
                if (_enable == value) { return; }
                _enable = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Leave all target fields empty
        /// </summary>
        public bool SetBlank
        {
            get { return _stgs == Enums.FieldSettings.Blank; }
            set
            {
                // A false value is ignored: these three flags act as radio buttons, and clearing
                // one only happens by setting another. This also stops a radio button's uncheck
                // from erasing the choice.
                if (!value || _stgs == Enums.FieldSettings.Blank) { return; }
                _stgs = Enums.FieldSettings.Blank;
                // All three flag properties and FieldSetting read the one _stgs field, so every
                // one of them is notified on any change to keep the radio group consistent.
                this.OnPropertyChanged("FieldSetting");
                this.OnPropertyChanged();
                this.OnPropertyChanged("SetAll");
                this.OnPropertyChanged("SetNone");
            }
        }
        /// <summary>
        /// Set all target fields to the default values
        /// </summary>
        public bool SetAll
        {
            get { return _stgs == Enums.FieldSettings.All; }
            set
            {
                if (!value || _stgs == Enums.FieldSettings.All) { return; }
                _stgs = Enums.FieldSettings.All;
                this.OnPropertyChanged("FieldSetting");
                this.OnPropertyChanged("SetBlank");
                this.OnPropertyChanged();
                this.OnPropertyChanged("SetNone");
            }
        }
        /// <summary>
        /// Only set unmapped fields to the default values
        /// </summary>
        public bool SetNone
        {
            get { return _stgs == Enums.FieldSettings.None; }
            set
            {
                if (!value || _stgs == Enums.FieldSettings.None) { return; }
                _stgs = Enums.FieldSettings.None;
                this.OnPropertyChanged("FieldSetting");
                this.OnPropertyChanged("SetBlank");
                this.OnPropertyChanged("SetAll");
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Root Revit document parameter name
        /// </summary>
        [Localizable(false)]
        public string RootParameterName { get; set; }
        /// <summary>
        /// Secondary Revit family parameter name
        /// </summary>
        [Localizable(false)]
        public string SecondRootParameter { get; set; }
        #endregion

        #region Methods...
        /// <summary>
        /// Sets the current selection to blank, providing no values
        /// </summary>
        public void SetToDefault()
        {
            // Writes the field directly and bypasses the setter guard, so notifications are raised
            // even when the value was already Blank.
            _stgs = Enums.FieldSettings.Blank;
            this.OnPropertyChanged("FieldSetting");
            this.OnPropertyChanged("SetBlank");
            this.OnPropertyChanged("SetAll");
            this.OnPropertyChanged("SetNone");
        }
        #endregion
    }

    public class FieldsVM : JALRANIX.BIT.Common.API.NotifyBase
    {
        #region Backing...
        private Contact _contact;
        private bool _cobieOnly = true;
        private bool _elemId = true;
        private bool _ungroup;
        private bool _setBlankToNa;
        #endregion

        #region Constructors...
        /// <summary>
        /// Create a new data object suitable for project family modifications
        /// </summary>
        /// <param name="allContacts"></param>
        /// <param name="showExternalId"></param>
        /// <param name="showSystemCategory"></param>
        public FieldsVM(IEnumerable<Contact> allContacts, bool showExternalId, bool showSystemCategory) : this(showExternalId, allContacts)
        {
            // The All sheet entries carry a second parameter name used for the type level; the
            // per-sheet entries have only a root name.
            this.AllFields.Add(new FieldData(Enums.CobieSheets.All, Enums.ColumnTypes.CreatedBy) { RootParameterName = "COBie.CreatedBy", SecondRootParameter = "COBie.Type.CreatedBy" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.All, Enums.ColumnTypes.CreatedOn) { RootParameterName = "COBie.CreatedOn", SecondRootParameter = "COBie.Type.CreatedOn" });
            if (showExternalId) { this.AllFields.Add(new FieldData(Enums.CobieSheets.All, Enums.ColumnTypes.ExternalId) { RootParameterName = "COBie.ExternalIdentifier", SecondRootParameter = "COBie.Type.ExternalIdentifier" }); }

            this.AllFields.Add(new FieldData(Enums.CobieSheets.Facility, Enums.ColumnTypes.Name) { RootParameterName = "COBie.Facility.Name" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Facility, Enums.ColumnTypes.ProjectName) { RootParameterName = "COBie.Facility.ProjectName" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Floor, Enums.ColumnTypes.Elevation) { RootParameterName = "COBie.Floor.Elevation" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Floor, Enums.ColumnTypes.Name) { RootParameterName = "COBie.Floor.Name" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Space, Enums.ColumnTypes.Name) { RootParameterName = "COBie.Space.Name" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Space, Enums.ColumnTypes.GrossArea) { RootParameterName = "COBie.Space.GrossArea" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Space, Enums.ColumnTypes.NetArea) { RootParameterName = "COBie.Space.NetArea" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Component, Enums.ColumnTypes.Name) { RootParameterName = "COBie.Component.Name" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Component, Enums.ColumnTypes.Space) { RootParameterName = "COBie.Component.Space" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.System, Enums.ColumnTypes.Name) { RootParameterName = "COBie.System.Name" });
            if (showSystemCategory) { this.AllFields.Add(new FieldData(Enums.CobieSheets.System, Enums.ColumnTypes.Category) { RootParameterName = "COBie.System.Category" }); }
        }
        /// <summary>
        /// Create a new data object suitable only for adding to the project family
        /// </summary>
        public FieldsVM() : this(false, null)
        { }
        /// <summary>
        /// Creates a new core instance
        /// </summary>
        /// <param name="showExternalId">Whether to include the External Identifier parameter as a known option for definition</param>
        /// <param name="allContacts">An enumerator of all Contact entries in the workbook</param>
        private FieldsVM(bool showExternalId, IEnumerable<Contact> allContacts) : base()
        {
            this.ShowExternalIdentifier = showExternalId;
            AllFields = new System.Collections.ObjectModel.ObservableCollection<FieldData>();
            // A placeholder contact with empty text fields, always first in ContactOptions, so the
            // user can pick "none" without removing real entries.
            this.NullContact = new Contact(string.Empty, CobieResources.DefaultText_None, string.Empty, string.Empty,
                null, "", "", "", "", "", "", "", "", "", "", "", "");
            this.ContactOptions = new System.Collections.ObjectModel.ObservableCollection<Contact> { NullContact };
            if (allContacts == null) { _contact = null; }
            else
            {
                // Materialises the sequence once so it is not enumerated twice, once for sorting
                // and once for FirstOrDefault.
                List<Contact> con = allContacts.ToList();
                foreach (Contact c in con.OrderBy(x => x.EmailText)) { this.ContactOptions.Add(c); }
                // The preselected contact is the first in input order, not the first after the
                // email sort, and it is null when the list is empty.
                _contact = con.FirstOrDefault();
            }
            
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Type, Enums.ColumnTypes.Name) { RootParameterName = "COBie.Type.Name" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Type, Enums.ColumnTypes.Category) { RootParameterName = "COBie.Type.Category" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Type, Enums.ColumnTypes.Description) { RootParameterName = "COBie.Type.Description" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Type, Enums.ColumnTypes.Manufacturer) { RootParameterName = "COBie.Type.Manufacturer" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Type, Enums.ColumnTypes.ModelNumber) { RootParameterName = "COBie.Type.ModelNumber" });
            this.AllFields.Add(new FieldData(Enums.CobieSheets.Type, Enums.ColumnTypes.ReplacementCost) { RootParameterName = "COBie.Type.ReplacementCost" });
        }
        #endregion

        #region Events...
        /// <summary>
        /// The view model does not open the dialog itself; ShowContacts does nothing if no handler
        /// is attached.
        /// </summary>
        public event GetContactDialogDelegate GetContactDialog;
        public delegate void GetContactDialogDelegate(FieldsVM sender);
        #endregion

        #region Properties...
        /// <summary>
        /// Full list of COBie field data
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<FieldData> AllFields { get; }
        /// <summary>
        /// List of available contact options
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Contact> ContactOptions { get; }
        /// <summary>
        /// Default contact for level fields
        /// </summary>
        public Contact SelectedContact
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
        /// Whether to process only COBie Components, or all components
        /// </summary>
        public bool COBieElementsOnly
        {
            get { return _cobieOnly; }
            set
            {
                if (_cobieOnly == value) { return; }
                _cobieOnly = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to replace empty values with the "n/a" value
        /// </summary>
        public bool SetBlankToNa
        {
            get { return _setBlankToNa; }
            set
            {
                if (_setBlankToNa == value) { return; }
                _setBlankToNa = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to exclude elements in a Revit group (that's been grouped before)
        /// </summary>
        public bool SkipGrouped
        {
            get { return !_ungroup; }
            set
            {
                // SkipGrouped is the negation of _ungroup, so this check means the requested value
                // is already held.
                if (_ungroup == !value) { return; }
                _ungroup = !value;
                this.OnPropertyChanged();
                this.OnPropertyChanged("Ungroup");
            }
        }
        /// <summary>
        /// Whether to include elements and groups into new groups (or with existing)
        /// </summary>
        public bool Ungroup
        {
            get { return _ungroup; }
            set
            {
                if (_ungroup == value) { return; }
                _ungroup = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged("SkipGrouped");
            }
        }
        /// <summary>
        /// Whether to use the element ID values
        /// </summary>
        public bool UseElementID
        {
            get { return _elemId; }
            set
            {
                if (_elemId == value) { return; }
                _elemId = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged("UseGUID");
            }
        }
        /// <summary>
        /// Whether to use a new GUID values
        /// </summary>
        public bool UseGUID
        {
            get { return !_elemId; }
            set
            {
                if (_elemId == !value) { return; }
                _elemId = !value;
                this.OnPropertyChanged("UseElementID");
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether to show the External Identifier option
        /// </summary>
        public bool ShowExternalIdentifier { get; }
        /// <summary>
        /// VM for prompting for contact email
        /// </summary>
        public API.DataModel.ContactDialogVM ContactsVM { get; set; }
        /// <summary>
        /// Hard-coded default value
        /// </summary>
        public Contact NullContact { get; }
        public string DialogTitle
        {
            get { return string.Format(Common.API.Localization.CommonResources.Label_DialogTitleFormat, Common.API.Localization.CommonResources.Application_Title_CE_Short); }
        }
        #endregion

        #region Methods...
        /// <summary>
        /// View or prompt for contact details
        /// </summary>
        public void ShowContacts() { this.GetContactDialog?.Invoke(this); }
        /// <summary>
        /// Checks all current COBie field initial values to ensure that Project Contact information is set
        /// </summary>
        /// <returns></returns>
        public bool ValidateClose()
        {
            // Only the CreatedBy field decides validity: closing is allowed when it is absent,
            // when its setting is None, or when a contact is chosen.
            FieldData c = AllFields.FirstOrDefault(x => x.FieldType == Enums.ColumnTypes.CreatedBy);
            // Choosing NullContact counts as a selection because it is not null, so it passes this
            // check.
            if (c == null || c.FieldSetting == Enums.FieldSettings.None || this.SelectedContact != null) { return true; }
            JALRANIX.BIT.Common.Core.AutodeskMessagebox.Show(Common.API.Localization.CommonResources.Application_Title_CE_Short, CobieResources.Validation_NoContactTitle, CobieResources.Validation_NoContact, JALRANIX.BIT.Common.Core.AutodeskMessagebox.AutodeskMessageboxImages.Warning,
                null, JALRANIX.BIT.Common.Core.AutodeskMessagebox.AutodeskMessageboxResults.Cancel, JALRANIX.BIT.Common.Core.AutodeskMessagebox.AutodeskMessageboxResults.Cancel);
            // Returning false keeps the dialog open after the user has been warned.
            return false;
        }
        #endregion
    }
}
