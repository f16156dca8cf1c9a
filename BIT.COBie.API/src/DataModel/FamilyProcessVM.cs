using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    public class FamilyProcessVM : NotifyBase
    {
        #region Backing...
        /// <summary>
        /// The field starts true but the constructor always overwrites it with the document kind.
        /// </summary>
        private bool _currentOnly = true;
        private string _famPath;
        private bool _showSecondScreen;
        #endregion

        #region Constructors...
        /// <summary>
        /// Creates a new instance of the data object
        /// </summary>
        /// <param name="currentDocumentIsFamily"></param>
        public FamilyProcessVM(bool currentDocumentIsFamily) : base()
        {
            this.Settings = new SettingManager();
            this.Fields = new FieldsVM();
            // The family setting starts out equal to AllowCurrentFamily, so a project document
            // starts in all-families mode with the browse path enabled.
            this.AllowCurrentFamily = this.CurrentFamilyOnly = currentDocumentIsFamily;
        }
        #endregion

        #region Properties...
        /// <summary>
        /// Data pulled from the registry to control app behavior
        /// </summary>
        public SettingManager Settings { get; }
        /// <summary>
        /// Should process all families, or just the current (if applicable)
        /// </summary>
        public bool CurrentFamilyOnly
        {
            get { return _currentOnly; }
            set
            {
                if (_currentOnly == value) { return; }
                _currentOnly = value;
                this.OnPropertyChanged();
                // EnableFamilyBrowse and AllFamilies are derived from this field only, so they are
                // notified here; a new derived property must be added to this list.
                this.OnPropertyChanged("EnableFamilyBrowse");
                this.OnPropertyChanged("AllFamilies");
            }
        }
        /// <summary>
        /// Should process all families, or just the current (if applicable)
        /// </summary>
        public bool AllFamilies
        {
            get { return !_currentOnly; }
            // Routed through CurrentFamilyOnly so that the equality check and every change
            // notification live in one place.
            set { this.CurrentFamilyOnly = !value; }
        }
        /// <summary>
        /// File path to processed families
        /// </summary>
        public string FamilyPath
        {
            get { return _famPath; }
            set
            {
                if (_famPath == value) { return; }
                _famPath = value;
                this.OnPropertyChanged();
            }
        }
        public bool ShowSecondScreen
        {
            get { return _showSecondScreen; }
            set
            {
                if (_showSecondScreen == value) { return; }
                _showSecondScreen = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Identifies whether the current document is a family
        /// </summary>
        public bool AllowCurrentFamily { get; }
        /// <summary>
        /// The family path is browsable only when all families are processed.
        /// </summary>
        public bool EnableFamilyBrowse { get { return !this.CurrentFamilyOnly; } }
        /// <summary>
        /// Information on which fields to override or not
        /// </summary>
        public FieldsVM Fields { get; }
        public string DialogTitle
        {
            get { return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CE_Short); }
        }
        #endregion
    }
}
