using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JetBrains.Annotations;

namespace JALRANIX.BIT.StandardizedData.Core.ViewModel;

/// <summary>
/// View model for one classification system: a category-filtered tree over the top-level entries
/// and a flat search list over every entry, sharing one category filter.
/// </summary>
public class ClassificationSystemVM : NotifyBase
{
    /// <summary>
    /// Starts at the "any" text, so _catFilterId starts at -1, which means no category filter.
    /// </summary>
    private string _category = CMResources.DefaultText_Any;

    private int _catFilterId = -1;
    private ValueEntry? _selectedValue = null;

    [NotNull]
    private readonly CollectionViewSource _collectionSource;
    private string _searchTerm;
    [NotNull]
    private readonly CollectionViewSource _searchSource;

    [NotNull]
    public ClassificationSystem System { get; }

    public string CategoryFilter
    {
        get => _category;
        set
        {
            if (_category == value) return;
            _category = value;
            OnPropertyChanged(nameof(CategoryFilter));
            if (_category == CMResources.DefaultText_Any)
            {
                _catFilterId = -1;
            }
            else
            {
                // Category text missing from the map also falls back to -1, the same as "any". If
                // two ids map to the same text, the first one found wins.
                _catFilterId = Utility.CategoryIdMap.ContainsValue(_category)
                    ? Utility.CategoryIdMap.First(x => x.Value == _category).Key
                    : -1;
            }

            // Both views must refresh, because both filters read _catFilterId.
            EntriesView.Refresh();
            SearchResults.Refresh();

            // Top-level entries also get the new id, since the tree view's own filter only decides
            // which top-level entries appear.
            foreach (ValueEntry entry in System.TopLevelEntries)
            {
                entry.SetFilter(_catFilterId);
            }
        }
    }

    public int CategoryFilterId => _catFilterId;

    /// <summary>
    /// Contacts, Facility and Space systems hide the category picker.
    /// </summary>
    public bool ShowCategoryFilter =>
        System.Function != SystemFunctions.Contacts && System.Function != SystemFunctions.Facility
                                                    && System.Function != SystemFunctions.Space;

    public ICollectionView EntriesView => _collectionSource.View;

    public string SearchTerm
    {
        get => _searchTerm;
        set
        {
            if (_searchTerm == value) return;
            _searchTerm = value;
            OnPropertyChanged(nameof(SearchTerm));
            // ShowAsTree and ShowAsList derive from SearchTerm, so they are announced with it.
            OnPropertyChanged(nameof(ShowAsTree));
            OnPropertyChanged(nameof(ShowAsList));
            SearchResults.Refresh();
            // The selection is cleared so a value picked from the previous results does not stay
            // selected after the list changes.
            SelectedValue = null;
        }
    }

    public ValueEntry? SelectedValue
    {
        get => _selectedValue;
        set
        {
            if (_selectedValue == value) return;
            _selectedValue = value;
            OnPropertyChanged(nameof(SelectedValue));
        }
    }

    /// <summary>
    /// Only a null or empty term shows the tree. Any text, even whitespace, switches to the list.
    /// </summary>
    public bool ShowAsTree => string.IsNullOrEmpty(SearchTerm);

    public bool ShowAsList => !ShowAsTree;

    public ICollectionView SearchResults => _searchSource.View;

    public ClassificationSystemVM([NotNull] ClassificationSystem system)
    {
        System = system ?? throw new ArgumentNullException(nameof(system));

        // If this is a table format, pre-record whether or not we consider this display-only.
        foreach (ValueEntry entry in system.AllEntries)
        {
            // This runs before the views are built, so the filters always see prepared entries.
            entry.PrepareForUIDisplay();
        }

        // We do the filtering at this level to avoid re-building the tree from the ground up when we select a new
        // category - we don't need to show a whole subtree if a parent isn't accepted, for example.
        _collectionSource = new CollectionViewSource { Source = system.TopLevelEntries };
        _collectionSource.Filter += (_, args) =>
        {
            args.Accepted = Utility.MeetsFilter((ValueEntry)args.Item, _catFilterId);
        };

        _searchSource = new CollectionViewSource() { Source = system.AllEntries };
        _searchSource.Filter += (_, args) =>
        {
            // If we have all-system filtering, typing something in system X will cause some inconsistent results. This
            // is because we use the tag(s) encountered as the focus, meaning we'd end up filtering by the full tag -
            // which might be part of a different, incompatible tag for any number of reasons. We don't want to filter
            // by the individual parts of the tag, because then we'd be pulling a lot of irrelevant entries in major
            // systems that use very generic tags, like the "1.1" example given in some conversations.
            // To minimize it as much as possible, add the currently applied category text filter as an additional check
            // here. This is the next most common cause of incompatibility after the separated table tag components.
            args.Accepted = Utility.MeetsSearchFilter((ValueEntry)args.Item, _catFilterId, _searchTerm);
        };
    }
}
