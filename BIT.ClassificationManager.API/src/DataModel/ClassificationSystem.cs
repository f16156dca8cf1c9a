/*
 * Holds one classification system: its header text, a flat list of all entries, and the root
 * entries. Each list is exposed through a CollectionViewSource whose filter reads the current
 * category id, and the search view also reads the search term. Setting CategoryFilter maps the
 * chosen name to a numeric id, refreshes both views and passes the id to each root entry. Setting
 * SearchTerm refreshes the search view, switches the tree/list flags and clears the selection. The
 * constructor also forwards Shown from every entry added to AllEntries as ValueShown. FindEntry
 * walks the trees below the root entries by key.
 */
using JALRANIX.BIT.ClassificationManager.API.Localization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;

namespace JALRANIX.BIT.ClassificationManager.API.DataModel {
    [DebuggerDisplay("{Title}")]
    public class ClassificationSystem: Common.API.NotifyBase {
        #region Private Members
        private string _title = string.Empty;
        private string _description = string.Empty;
        private string _version = string.Empty;

        //Used for the collection view on top-level entries
        private readonly CollectionViewSource _collectionSource;

        //Category Filtering
        private string _category = CMResources.DefaultText_Any;
        /// <summary>
        /// -1 means no category restriction: it is used both for the "any" text and for a name
        /// missing from CategoryIdMap.
        /// </summary>
        private int _catFilterId = -1;

        //Search Logic
        private string _searchTerm;

        //Class Setup
        private Enums.SystemFunctions _function = Enums.SystemFunctions.Invalid;

        //Parameter Setup
        private string _paramNumber = string.Empty;
        private string _paramDescription = string.Empty;

        //Used for the collection view on all entries when searching
        private readonly CollectionViewSource _searchSource;

        //Selection
        private ValueEntry _selectedValue;
        #endregion
        #region Public Members
        #region Header Data
        public string Title {
            get => _title;
            set {
                if(_title == value)
                    return;
                _title = value;
                OnPropertyChanged("Title");
                // ShowOmniClassValue is computed from Title, so a title change must notify it as
                // well.
                OnPropertyChanged("ShowOmniClassValue");
            }
        }
        public string Description {
            get => _description;
            set {
                if(_description == value)
                    return;
                _description = value;
                OnPropertyChanged("Description");
            }
        }
        public string PublishVersion {
            get => _version;
            set {
                if(_version == value)
                    return;
                _version = value;
                OnPropertyChanged("PublishVersion");
            }
        }
        #endregion
        #region Category Filter
        public string CategoryFilter {
            get => _category;
            set {
                if(_category == value)
                    return;
                _category = value;
                OnPropertyChanged("CategoryFilter");
                // Example: the "any" text gives -1; a name present as a value in CategoryIdMap
                // gives the first key holding that value; any other name gives -1.
                if(_category == CMResources.DefaultText_Any)
                    _catFilterId = -1;
                else
                    _catFilterId = Utility.CategoryIdMap.ContainsValue(_category) ? Utility.CategoryIdMap.First(x => x.Value == _category).Key : -1;

                // The filters read _catFilterId only when a view re-evaluates, so both views must
                // be refreshed after the id is updated.
                EntriesView.Refresh();
                SearchResults.Refresh();
                //Update all children who might have rememered value or get forced.
                //Needed because we share instances between multiple treeviews new design
                foreach(var ent in TopLevelEntries) {
                    ent.SetFilter(_catFilterId);
                }
            }
        }
        /// <summary>
        /// Read-only; it changes only through the CategoryFilter setter.
        /// </summary>
        public int CategoryFilterId {
            get => _catFilterId;
        }
        #endregion
        #region Parameter Setup UI Binding
        public string ParameterNameNumber {
            get => _paramNumber;
            set {
                if(_paramNumber == value)
                    return;
                _paramNumber = value;
                OnPropertyChanged("ParameterNameNumber");
            }
        }
        public string ParameterNameDescription {
            get => _paramDescription;
            set {
                if(_paramDescription == value)
                    return;
                _paramDescription = value;
                OnPropertyChanged("ParameterNameDescription");
            }
        }
        #endregion
        #region Column Visibility Mode
        public bool ShowOmniClassValue {
            // Compares Title with the localized system names, so it is true for just those two
            // systems.
            get => Title == CMResources.Name_OmniClass21 || Title == CMResources.Name_Uniformat;
        }
        public bool ShowCategoryFilter {
            // The default Function, Invalid, hides the filter, as do Facility and Space.
            get => Function != Enums.SystemFunctions.Invalid &&
                Function != Enums.SystemFunctions.Facility &&
                Function != Enums.SystemFunctions.Space;
        }
        #endregion
        #region Collection Props
        public ObservableCollection<ValueEntry> TopLevelEntries { get; }
        public ObservableCollection<ValueEntry> AllEntries { get; }
        /// <summary>
        /// Filtered per root entry by Utility.MeetsFilter against the current category id.
        /// </summary>
        public ICollectionView EntriesView {
            get => _collectionSource.View;
        }
        public ObservableCollection<string> CategoryOptions { get; set; }
        #endregion
        #region Entry Selection
        public ValueEntry SelectedValue {
            get => _selectedValue;
            set {
                if(_selectedValue == value)
                    return;
                _selectedValue = value;
                OnPropertyChanged("SelectedValue");
            }
        }
        #endregion

        public bool NumberIsTypeName { get; set; }
        public bool DescriptionIsTypeName { get; set; }

        public Enums.SystemFunctions Function {
            get => _function;
            set {
                if(_function == value)
                    return;
                _function = value;
                OnPropertyChanged("Function");
            }
        }

        public string SearchTerm {
            get => _searchTerm;
            set {
                if(_searchTerm == value)
                    return;
                _searchTerm = value;
                OnPropertyChanged("SearchTerm");
                // Both flags are derived from _searchTerm; null and empty both count as no search,
                // which gives tree mode.
                OnPropertyChanged("ShowAsTree");
                OnPropertyChanged("ShowAsList");
                SearchResults.Refresh();
                // The selection is reset on every actual change of the term, including clearing
                // it.
                SelectedValue = null;
            }
        }

        public bool ShowAsTree { get => string.IsNullOrEmpty(_searchTerm); }
        public bool ShowAsList { get => !string.IsNullOrEmpty(_searchTerm); }

        public ICollectionView SearchResults {
            get => _searchSource.View;
        }
        #endregion
        public delegate void ValueShownDelegate(ValueEntry value);
        public event ValueShownDelegate ValueShown;
        #region Constructors
        public ClassificationSystem() {
            CategoryOptions = new ObservableCollection<string>();
            AllEntries = new ObservableCollection<ValueEntry>();
            TopLevelEntries = new ObservableCollection<ValueEntry>();
            // The collections must exist before the view sources bind to them. They are get-only,
            // so these bindings stay valid for the object's lifetime.
            _collectionSource = new CollectionViewSource { Source = TopLevelEntries };
            _collectionSource.Filter += (src, args) => {
                args.Accepted = Utility.MeetsFilter((ValueEntry)args.Item, _catFilterId);
            };
            _searchSource = new CollectionViewSource { Source = AllEntries };
            _searchSource.Filter += (src, args) => {
                // Uses the same category id as the tree view and adds the search term, so results
                // respect the category filter.
                args.Accepted = Utility.MeetsSearchFilter((ValueEntry)args.Item, _catFilterId, _searchTerm);
            };
            AllEntries.CollectionChanged += (sender, e) => {
                // NewItems is null for removals and resets, so only added entries get subscribed.
                if(e.NewItems == null)
                    return;

                foreach(var item in e.NewItems)
                    ((ValueEntry)item).Shown += new ValueEntry.ShownDelegate((value) => { ValueShown?.Invoke(value); });
            };
        }
        #endregion

        #region Methods
        /// <summary>
        /// Checks the root entries in order and returns the first match found by a depth-first,
        /// pre-order walk, or null. Select is lazy, so the walk stops at the first hit.
        /// </summary>
        public ValueEntry FindEntry(string key) {
            return TopLevelEntries.Select(x => FindEntryByKey(key, x))
                    .FirstOrDefault(x => x != null);
        }
        private ValueEntry FindEntryByKey(string key, ValueEntry parent) {
            // A null entry in TopLevelEntries or in any Children list throws here rather than
            // being skipped.
            if(parent == null)
                throw new ArgumentNullException(nameof(parent));
            if(parent.Key == key)
                return parent;

            // Recursion depth equals the depth of the tree; keys are compared case-sensitively.
            return parent.Children.Select(ent => FindEntryByKey(key, ent))
                .FirstOrDefault(entCh => entCh != null);
        }
        #endregion
    }
}
