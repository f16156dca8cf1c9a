using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.ModelChecker.API.Extensions;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>
    ///   Holds all the results from a ran check.
    /// </summary>
    public class CheckResult : NotifyBase
    {
        /// <summary>
        /// Items may mix CAD and Revit element data. ListItemsView sorts them through _itemsSource.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        [JetBrains.Annotations.ItemNotNull]
        public ObservableCollection<ElementData> ListItems { get; }

        /// <summary>
        ///   Some checks need to report more information on a check then what can be stuck into a line by line listing.
        ///   Use this property to hold any special value you have. This value will need to be handled somehow on the
        ///   export side the results.
        /// </summary>
        public string? ResultCustomValue
        {
            get => _resultValue;
            set
            {
                // Skipping unchanged values avoids redundant notifications.
                if (_resultValue == value) return;
                _resultValue = value;
                OnPropertyChanged(nameof(ResultCustomValue));
            }
        }

        /// <summary>
        ///   Messages from the script that might be reported back to the UI
        ///   for progress or end-user informations.
        /// </summary>
        public string? ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        ///   Determines whether or not the ListItemsView() should show the count of the
        ///   returned elements in the listing.
        /// </summary>
        public bool ShowCountColumn
        {
            get => _showCountColumn;
            set
            {
                _showCountColumn = value;
                OnPropertyChanged(nameof(ShowCountColumn));
                // The count column changes the primary sort key, so the view has to be re-sorted.
                UpdateSortDescriptions();
            }
        }

        /// <summary>
        ///   Determines how values of items in the list should be sorted.
        ///   Applied to the ListItemsView.
        /// </summary>
        public ListSortDirection ValueSorting
        {
            get => _valueSort;
            set
            {
                if (_valueSort == value) return;
                _valueSort = value;
                OnPropertyChanged(nameof(ValueSorting));
                // Only the Value sort key uses this direction; the Name key always sorts
                // ascending.
                UpdateSortDescriptions();
            }
        }

        /// <summary>
        ///   Determines whether or not item values returned should be shown in the list.
        /// </summary>
        public bool ShowValues
        {
            get => _showValues;
            set
            {
                _showValues = value;
                OnPropertyChanged(nameof(ShowValues));
            }
        }

        /// <summary>
        ///   Determines how the non counted items should be listed out
        ///   when displayed to the user in a list.
        /// </summary>
        public Enums.ListMode NonCountedItemsListMode
        {
            get => _listMode;
            set
            {
                if (_listMode == value) return;
                _listMode = value;
                OnPropertyChanged(nameof(NonCountedItemsListMode));
                UpdateSortDescriptions();
            }
        }

        /// <summary>
        ///   Set to true if this check has been run.
        ///   Default to false until the check has ran.
        /// </summary>
        public bool CheckWasRun { get; set; }

        /// <summary>
        ///   Check to see if the check result has any error messages.
        /// </summary>
        public bool HasError => !string.IsNullOrWhiteSpace(ErrorMessage);

        /// <summary>
        ///   Indicates if the custom value is not empty and has text.
        /// </summary>
        public bool HasCustomValue => !string.IsNullOrEmpty(ResultCustomValue);

        /// <summary>
        ///   Used for exports.
        /// </summary>
        public ICollectionView ListItemsView => _itemsSource.View;

        /// <summary>
        ///   Indicates whether to show the result message in the export output
        ///   or the user interface.
        /// </summary>
        public bool ShowFailureMessage
        {
            get
            {
                // Reporting checks never show a failure message, and neither do conditions other
                // than FailMatchingElements or Auto. Otherwise the message shows only when items
                // were found.
                if (_hostCheck.IsReporting || (_hostCheck.ResultCondition != Enums.ResultConditions.FailMatchingElements &&
                                                   _hostCheck.ResultCondition != Enums.ResultConditions.Auto)) return false;

                return ListItems.Any();
            }
        }

        /// <summary>
        ///   Indicates whether or not show the total count in the output and or UI.
        /// </summary>
        public bool ShowTotalCount => !HasCustomValue && _hostCheck.ResultCondition != Enums.ResultConditions.Auto &&
                                      _hostCheck.CheckType != Enums.CheckTypes.FileName;

        /// <summary>
        ///   Message that shows when the check fails.
        /// </summary>
        public string FailureMessage => _hostCheck.FailureMessage;

        /// <summary>
        ///   Determines whether the check yielded a list and whether or not that list
        ///   should be shown in the UI or in an export operation. Some list data is shown
        ///   the the user, but is not listed in the Excel or HTML results.
        /// </summary>
        public bool ShowList
        {
            get
            {
                // Only CountAndList and FailMatchingElements list items, and FileName checks never
                // list them, even when items exist.
                if (_hostCheck.ResultCondition != Enums.ResultConditions.CountAndList &&
                    _hostCheck.ResultCondition != Enums.ResultConditions.FailMatchingElements) return false;

                return ListItems.Any() && _hostCheck.CheckType != Enums.CheckTypes.FileName;
            }
        }

        /// <summary>
        ///   This property will produce a result value based on how the check ran.
        /// </summary>
        public Enums.CheckResults Result
        {
            get
            {
                // Order matters: NotRun wins over Error, and Error wins over Pass or Fail. For
                // example, a non-reporting check that ran without error and found 3 items is Fail;
                // with 0 items it is Pass. A reporting check is always Report.
                if (!CheckWasRun) return Enums.CheckResults.NotRun;
                if (HasError) return Enums.CheckResults.Error;
                if (!_hostCheck.IsReporting && !ListItems.Any()) return Enums.CheckResults.Pass;
                return !_hostCheck.IsReporting && ListItems.Any() ? Enums.CheckResults.Fail : Enums.CheckResults.Report;
            }
        }

        /// <summary>
        ///   Need a value we can plug into the UI for a tooltip because the text that we display is
        ///   dynamic.
        /// </summary>
        public string ReportResultTooltip
        {
            get
            {
                switch (Result)
                {
                    case Enums.CheckResults.Pass:
                        return MCResources.Label_Pass.ToUpper();
                    case Enums.CheckResults.Fail:
                        return MCResources.Label_Fail.ToUpper();
                    case Enums.CheckResults.Error:
                        return CommonResources.Label_Error.ToUpper();
                    case Enums.CheckResults.NotRun:
                        return MCResources.Label_NotRun.ToUpper();
                    case Enums.CheckResults.Report:
                    {
                        switch (_hostCheck.CheckType)
                        {
                            // These check types show a custom result label whatever their result
                            // condition is.
                            case Enums.CheckTypes.FileSize:
                            case Enums.CheckTypes.VolumeComputations:
                            case Enums.CheckTypes.SketchupWarnings:
                            case Enums.CheckTypes.TopCadLayers:
                                return MCResources.Label_CustomResult.ToUpper();
                        }

                        switch (_hostCheck.ResultCondition)
                        {
                            case Enums.ResultConditions.CountOnly:
                                return MCResources.Label_Count.ToUpper();
                            case Enums.ResultConditions.CountAndList:
                                return MCResources.Label_CountAndList.ToUpper();
                            // For example, a reporting check with condition Auto or
                            // FailMatchingElements lands here.
                            default:
                                return CommonResources.DefaultText_Unknown.ToUpper();
                        }
                    }
                    default:
                        // Reached only for a CheckResults value not named above.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private readonly CollectionViewSource _itemsSource;
        private bool _showCountColumn;
        private bool _showValues;
        private string? _resultValue;
        private string? _errorMessage;
        /// <summary>
        /// Values sort highest first until changed.
        /// </summary>
        private ListSortDirection _valueSort = ListSortDirection.Descending;
        private Enums.ListMode _listMode;

        [JetBrains.Annotations.NotNull]
        private readonly Check _hostCheck;

        public CheckResult([JetBrains.Annotations.NotNull] Check check)
        {
            ListItems = new ObservableCollection<ElementData>();
            // The view wraps the live collection, so items added later appear sorted without
            // rebuilding the view.
            _itemsSource = new CollectionViewSource { Source = ListItems };
            // Reads only ShowCountColumn, NonCountedItemsListMode and _valueSort, so it can run
            // before _hostCheck is set.
            UpdateSortDescriptions();
            _hostCheck = check ?? throw new ArgumentNullException(nameof(check));
            CheckWasRun = false;
        }

        private void UpdateSortDescriptions()
        {
            // Rebuilt from scratch each time. The count is the primary key when shown, and Name or
            // Value breaks ties. For example, counts 3, 1, 3 put both count-3 items first, ordered
            // by the second key.
            _itemsSource.SortDescriptions.Clear();

            if (ShowCountColumn)
            {
                _itemsSource.SortDescriptions.Add(new SortDescription("ItemsCount", ListSortDirection.Descending));
            }

            switch (NonCountedItemsListMode)
            {
                case Enums.ListMode.Name:
                    _itemsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    break;
                case Enums.ListMode.Value:
                    _itemsSource.SortDescriptions.Add(new SortDescription("Value", _valueSort));
                    break;
                default:
                    // Any ListMode other than Name or Value throws, including when called from the
                    // constructor or a setter.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        ///   Creates a new copy of this object and refer to the new check object
        ///   you also pass in.
        /// </summary>
        /// <param name="newHost">The check that we'll set as our reference.</param>
        /// <returns>New object of this class.</returns>
        [JetBrains.Annotations.NotNull]
        public CheckResult Clone([JetBrains.Annotations.NotNull] Check newHost)
        {
            // The copy is built with the new host, so its Show* and Result properties follow the
            // new check's settings.
            if (newHost == null) throw new ArgumentNullException(nameof(newHost));
            var newResult = new CheckResult(newHost);
            newResult.CheckWasRun = CheckWasRun;
            newResult.ErrorMessage = ErrorMessage;
            newResult.ResultCustomValue = ResultCustomValue;
            // Set through the property so the copy's sort descriptions are rebuilt to match.
            newResult.ShowCountColumn = ShowCountColumn;
            newResult.ShowValues = ShowValues;
            newResult.NonCountedItemsListMode = NonCountedItemsListMode;
            newResult.ValueSorting = ValueSorting;

            foreach (var item in ListItems)
            {
                // Only CAD and Revit element data are copied, each as its own clone, so edits to
                // the copy do not touch the original items.
                switch (item)
                {
                    case ElementDataCad dataCad:
                        newResult.ListItems.Add(dataCad.Clone());
                        break;
                    case ElementDataRevit dataRevit:
                        newResult.ListItems.Add(dataRevit.Clone());
                        break;
                }
            }

            return newResult;
        }
    }
}
