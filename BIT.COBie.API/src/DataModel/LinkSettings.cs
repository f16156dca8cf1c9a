using JALRANIX.BIT.COBie.API.Localization;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    public class LinkSettings : JALRANIX.BIT.Common.API.NotifyBase
    {
        #region Backing...
        private string _path = string.Empty;
        private bool _checked = true;
        private bool _hasCobie = true;
        #endregion

        #region Constructors...
        public LinkSettings() : base() { }
        #endregion

        #region Properties...
        /// <summary>
        /// The full path, used to load and fetch data
        /// </summary>
        public string FilePath
        {
            get { return _path; }
            set
            {
                if (_path == value) { return; }
                _path = value;
                this.OnPropertyChanged();
                // Name is derived from FilePath, so its change is raised here.
                this.OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// The file name (excluding the directory path)
        /// </summary>
        public string Name
        {
            get
            {
                // GetFileName throws on invalid path characters in .NET Framework; the raw path is
                // then shown instead.
                try { return System.IO.Path.GetFileName(this.FilePath); }
                catch { return this.FilePath; }
            }
        }
        /// <summary>
        /// Whether to output the link
        /// </summary>
        public bool IsChecked
        {
            get { return _checked; }
            set
            {
                if (_checked == value) { return; }
                _checked = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether the link should be used for exports
        /// </summary>
        public bool HasCobieData
        {
            get { return _hasCobie; }
            set
            {
                if (_hasCobie == value) { return; }
                _hasCobie = value;
                // Tooltip depends on this flag but is not notified, so a bound tooltip may not
                // update.
                this.OnPropertyChanged("HasCobieData");
            }
        }
        /// <summary>
        /// Why the link is not available
        /// </summary>
        public string Tooltip
        {
            // A null tooltip means none is shown for links that carry data.
            get { return _hasCobie ? null : CobieResources.Info_LinkNotSetUp; }
        }
        #endregion
    }
}
