using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    public class IdentifyVM : NotifyBase
    {
        #region Backing...
        private bool _ungroup;
        #endregion

        #region Constructors...
        public IdentifyVM() : base()
        {
            this.Categories = new ObservableCollection<CategoryDataModify>();
            // SortedCategories is a fresh sorted copy on each read, so it has to be re-notified
            // whenever the collection changes. Edits inside an item do not raise this event.
            this.Categories.CollectionChanged += ColChange;
        }
        #endregion

        #region Properties...
        /// <summary>
        /// The list of revit categories where COBie components are included
        /// </summary>
        public ObservableCollection<CategoryDataModify> Categories { get; }
        /// <summary>
        /// Provide a sorted list of all options
        /// </summary>
        public List<CategoryDataModify> SortedCategories
        {
            // Builds a new list on every access; a view binding to it gets a snapshot, not a live
            // view.
            get { return this.Categories.OrderBy(x => x.CategoryName).ToList(); }
        }
        /// <summary>
        /// Whether to exclude elements in a Revit group (that's been grouped before)
        /// </summary>
        public bool SkipGrouped
        {
            get { return !_ungroup; }
            set
            {
                // SkipGrouped and Ungroup share one field, so each setter notifies both
                // properties.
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
        public string DialogTitle
        {
            get { return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CE_Short); }
        }
        #endregion

        #region Internal Tools...
        private void ColChange(object sender, NotifyCollectionChangedEventArgs e) { this.OnPropertyChanged("SortedCategories"); }
        #endregion
    }
}
