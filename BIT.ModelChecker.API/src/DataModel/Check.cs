/*
 * Models one check in a configuration tree of headings, sections and checks. It holds the check's
 * settings, filters, tags and a CheckResult, and every setter raises change notifications for
 * itself and for dependent display properties, and usually marks IsDirty. The per-result counts
 * are each 0 or 1, derived from CheckResult, so parent items can total them by summing. The
 * Filters collection is observed: adding or removing filters rewires their handlers and refreshes
 * the grouping preview, which GetFilterGroupings builds by turning the flat filter list into OR
 * groups of AND/Exclude subgroups. The optional owning CheckSet decides whether the required flag
 * applies, and it is told when a long-running check is switched on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    [DebuggerDisplay("{Name} : {RunCheck}")]
    public class Check : StructureItem
    {
        /// <summary>
        /// The stored flag is kept even while the owning set disallows required checks; the getter
        /// then reads false, and the old value returns if AllowRequired is turned back on. With no
        /// owning set, the stored flag alone decides.
        /// </summary>
        public bool IsRequired
        {
            [UsedImplicitly]
            get => (_checkSet == null || _checkSet.AllowRequired) && _isRequired;
            [UsedImplicitly]
            set
            {
                if (_isRequired == value)
                {
                    return;
                }

                _isRequired = value;
                OnPropertyChanged(nameof(IsRequired));
                // HeaderValue carries the Required/Optional suffix, so it must be refreshed along
                // with IsRequired.
                OnPropertyChanged(nameof(HeaderValue));
                IsDirty = true;
            }
        }

        public override bool IsChecked
        {
            [UsedImplicitly(ImplicitUseTargetFlags.WithMembers), DebuggerStepThrough]
            get => _isChecked;
            [UsedImplicitly(ImplicitUseTargetFlags.WithMembers), DebuggerStepThrough]
            set
            {
                if (_isChecked == value)
                {
                    return;
                }

                // A check counts as long-running if its type is in the shared long-running list,
                // or if any filter is a Redundant-category filter on the "Location" property.
                var longRunner = SharedData.LongRunningChecks.Contains(_checkType) ||
                                 Filters.Any(x => x.Category == Enums.Categories.Redundant && x.Property == "Location");

                // The warning fires only when switching on, only with an owning set, and at most
                // once per instance, because _warningGiven is never cleared in this class.
                if (_checkSet != null && value && !_warningGiven && longRunner)
                {
                    _checkSet.NotifyLongRunning(this);
                    _warningGiven = true;
                }

                _isChecked = value;
                IsDirty = true;
                OnPropertyChanged(nameof(IsChecked));
                // RunCheck is derived from IsChecked, so bindings to it must be told as well.
                OnPropertyChanged(nameof(RunCheck));
            }
        }

        public override bool IsCheckedDefault
        {
            [UsedImplicitly(ImplicitUseTargetFlags.WithMembers), DebuggerStepThrough]
            get => _isCheckedDefault;
            [UsedImplicitly(ImplicitUseTargetFlags.WithMembers), DebuggerStepThrough]
            set
            {
                if (_isCheckedDefault == value)
                {
                    return;
                }

                _isCheckedDefault = value;
                OnPropertyChanged(nameof(IsCheckedDefault));
                IsDirty = true;
            }
        }

        [NotNull] public List<string> Tags { get; }

        /// <summary>
        /// Unlike most setters here, there is no equality test, so assigning the same name still
        /// raises notifications and marks the check dirty.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(HeaderValue));
                IsDirty = true;
            }
        }

        public override string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
                IsDirty = true;
            }
        }

        public Enums.CheckTypes CheckType
        {
            get => _checkType;
            set
            {
                if (_checkType == value)
                {
                    return;
                }

                _checkType = value;
                OnPropertyChanged(nameof(CheckType));
                IsDirty = true;
            }
        }

        public Enums.ResultConditions ResultCondition
        {
            get => _cond;
            set
            {
                if (_cond == value)
                {
                    return;
                }

                _cond = value;
                OnPropertyChanged(nameof(ResultCondition));
                // ShowFailureMessage depends on the result condition, so it is re-raised here.
                OnPropertyChanged(nameof(ShowFailureMessage));
                IsDirty = true;
            }
        }

        public string FailureMessage
        {
            get => _failMessage;
            set
            {
                if (_failMessage == value)
                {
                    return;
                }

                _failMessage = value;
                OnPropertyChanged(nameof(FailureMessage));
                IsDirty = true;
            }
        }

        [CanBeNull]
        public IPrebuiltOptions PrebuiltOptions
        {
            get => _prebuiltOptions;
            set
            {
                if (_prebuiltOptions == value)
                {
                    return;
                }

                _prebuiltOptions = value;
                OnPropertyChanged(nameof(PrebuiltOptions));
            }
        }

        public Section ParentSection { get; set; }

        [NotNull] [ItemNotNull] public ObservableCollection<Filter> Filters { get; }

        /// <summary>
        /// Replaced only in Clone; otherwise it is the instance created by the constructor.
        /// </summary>
        [NotNull] public CheckResult CheckResult { get; private set; }

        /// <summary>
        /// A check always counts as one; the result counters below are 0 or 1, and SkippedChecks
        /// depends only on CheckWasRun, not on Result.
        /// </summary>
        public override int TotalChecks => 1;

        public override int PassChecks => CheckResult.Result == Enums.CheckResults.Pass ? 1 : 0;

        public override int FailChecks => CheckResult.Result == Enums.CheckResults.Fail ? 1 : 0;

        public override int CountChecks => CheckResult.Result == Enums.CheckResults.Report ? 1 : 0;

        public override int SkippedChecks => CheckResult.CheckWasRun ? 0 : 1;

        public override int ErrorChecks => CheckResult.Result == Enums.CheckResults.Error ? 1 : 0;

        /// <summary>
        /// Reads false when there is no owning set, whereas the IsRequired getter treats a missing
        /// set as allowing the flag.
        /// </summary>
        public bool AllowRequired => _checkSet != null && _checkSet.AllowRequired;

        /// <summary>
        /// A check runs only if it is ticked and every ancestor section up the branch is ticked and
        /// enabled.
        /// </summary>
        public bool RunCheck => IsBranchEnabled && IsChecked;

        public bool HasField => Filters.FirstOrDefault(x => x.FieldIsUserDefined) != null;

        public List<Filter> UserDefinedFilters => Filters.Where(x => x.FieldIsUserDefined).ToList();

        /// <summary>
        /// Joins each grouping's Display with a bold localized "or" label in inline markup. For
        /// example, groupings showing "A" and "B" give "A  &lt;Bold&gt;or&lt;/Bold&gt; B". No
        /// separator is added while the text built so far is still empty.
        /// </summary>
        public string GroupingPreview
        {
            get
            {
                var preview = string.Empty;

                foreach (var grouping in GetFilterGroupings())
                {
                    if (!string.IsNullOrEmpty(preview))
                    {
                        preview += "  <Bold>" + MCResources.Label_Condition_Or + "</Bold> ";
                    }

                    preview += grouping.Display;
                }

                return preview;
            }
        }

        /// <summary>
        /// Recomputed on every read, and computing it reassigns each filter's IndentLevel as a side
        /// effect.
        /// </summary>
        [NotNull] [ItemNotNull] public List<FilterGrouping> FilterGroupings => GetFilterGroupings();

        /// <summary>
        /// A check with no parent section is never enabled; otherwise it takes on the parent's own
        /// tick and its branch state, recursively.
        /// </summary>
        public bool IsBranchEnabled => ParentSection != null && ParentSection.IsChecked && ParentSection.IsBranchEnabled;

        public bool IsBranchEnabledDefault => ParentSection != null && ParentSection.IsCheckedDefault && ParentSection.IsBranchEnabledDefault;

        /// <summary>
        /// Identifies whether or not the current confgiration has a value to be shown in the failure message box.
        /// </summary>
        public bool ShowFailureMessage => CheckType == Enums.CheckTypes.FileName || (CheckType == Enums.CheckTypes.Custom && (ResultCondition == Enums.ResultConditions.FailMatchingElements || ResultCondition == Enums.ResultConditions.FailNoElements));

        public bool ShowFilterPreview => CheckType == Enums.CheckTypes.Custom;

        /// <summary>
        /// Gives just Name unless the owning set allows required checks, in which case " - " plus
        /// the Required or Optional label is appended; for example, "Wall heights" becomes "Wall
        /// heights - Required".
        /// </summary>
        public override string HeaderValue => Name +
            (_checkSet != null && _checkSet.AllowRequired ?
                IsRequired ? " - " + MCResources.Label_Required_Capitalized : " - " + MCResources.Label_Optional :
                string.Empty);

        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

        /// <summary>
        /// Custom checks report only for the count, list and cost conditions. Any other condition throws.
        /// File name checks never report, and every other type reports.
        /// </summary>
        public bool IsReporting => CheckType switch
        {
            Enums.CheckTypes.Custom => ResultCondition switch
                                       {
                                           Enums.ResultConditions.FailMatchingElements => false,
                                           Enums.ResultConditions.FailNoElements       => false,
                                           Enums.ResultConditions.ReportCount          => true,
                                           Enums.ResultConditions.CountAndList         => true,
                                           Enums.ResultConditions.TotalCostInUSD       => true,
                                           _                                           => throw new ArgumentOutOfRangeException()
                                       },
            Enums.CheckTypes.FileName => false,
            _ => true
        };

        /// <summary>
        /// New checks start with the non-reporting FailMatchingElements condition.
        /// </summary>
        private Enums.ResultConditions _cond = Enums.ResultConditions.FailMatchingElements;

        /// <summary>
        /// The Filters handler is attached before any filter exists, so every later add, including
        /// those made by Clone, goes through FilterChange. A null or empty idOverride gives a fresh
        /// Guid; any other value must parse as a Guid, or the Guid constructor throws.
        /// </summary>
        public Check([CanBeNull] CheckSet vm = null, string idOverride = null)
        {
            _checkSet = vm;

            if (_checkSet != null)
            {
                _checkSet.PropertyChanged += CheckSetPropChange;
            }

            Tags = new List<string>();
            CheckResult = new CheckResult(this);

            Filters = new ObservableCollection<Filter>();
            Filters.CollectionChanged += FilterChange;

            Id = string.IsNullOrEmpty(idOverride) ? Guid.NewGuid() : new Guid(idOverride);
        }

        /// <summary>
        /// Passing newId true sends an empty id, so the copy gets a new Guid; false keeps this Id.
        /// The initializer setters run in the listed order and mark the copy dirty, and setting
        /// IsChecked to true can send a long-running notice to cfg. ParentSection is shared by
        /// reference, and IsRequired copies the effective value, which is false if this check's set
        /// disallows required checks.
        /// </summary>
        public Check Clone(CheckSet cfg, bool newId = true)
        {
            var retCheck = new Check(cfg, newId ? string.Empty : this.Id.ToString())
            {
                IsRequired = IsRequired,
                IsChecked = IsChecked,
                IsCheckedDefault = IsCheckedDefault,
                Name = Name,
                Description = Description,
                ResultCondition = ResultCondition,
                FailureMessage = FailureMessage,
                ParentSection = ParentSection,
                CheckType = CheckType,
                PrebuiltOptions = PrebuiltOptions?.Clone()
            };

            // Replaces the result created by the constructor with a copy bound to the new check.
            retCheck.CheckResult = CheckResult.Clone(retCheck);

            retCheck.Tags.AddRange(Tags);

            foreach (var filter in Filters)
            {
                // Each Add triggers FilterChange on the copy, which points the cloned filter back
                // at retCheck and subscribes to it.
                retCheck.Filters.Add(filter.Clone(newId));
            }

            return retCheck;
        }

        /// <summary>
        /// Only raises a notification; both values are computed when read.
        /// </summary>
        public void SendBranchEnabledChange(bool sendDefault)
        {
            OnPropertyChanged(sendDefault ? nameof(IsBranchEnabledDefault) : nameof(IsBranchEnabled));
        }

        /// <summary>
        /// Clears only this check's flag.
        /// </summary>
        public override void Clean()
        {
            IsDirty = false;
        }

        /// <summary>
        /// Example: filters A(And), B(And), C(Or), D(Exclude) give two OR groups: first {[A,B]},
        /// then {[C], Exclude[D]}. Indents are A 0, B 1, C 0 and D 1. An And filter is indented one
        /// more than the first filter of its current inner group. If the first filter is Or, an
        /// empty OR group comes first, and an empty Filters list yields one empty group. Operators
        /// other than these three are skipped.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        private List<FilterGrouping> GetFilterGroupings()
        {
            var retList = new List<FilterGrouping>();

            // a group will automatically be created by the start of the filter list
            var fgOuter = new FilterGrouping(Enums.Operators.Or);
            var fgInner = new FilterGrouping(Enums.Operators.And);

            foreach (var filter in Filters)
            {
                switch (filter.Operator)
                {
                    case Enums.Operators.And:
                        filter.IndentLevel = fgInner.Filters.Any() ? fgInner.Filters[0].IndentLevel + 1 : 0;
                        fgInner.Filters.Add(filter);
                        break;
                    case Enums.Operators.Exclude:
                        // An Exclude closes any open inner group and starts a new Exclude-typed
                        // group that later And filters keep extending.
                        if (fgInner.Filters.Count > 0)
                        {
                            fgOuter.SubGroups.Add(fgInner);
                            fgInner = new FilterGrouping(Enums.Operators.Exclude);
                        }

                        filter.IndentLevel = 1;

                        fgInner.Filters.Add(filter);
                        break;
                    case Enums.Operators.Or:
                        // An Or closes both the open inner group and the current OR group, then
                        // starts fresh ones headed by this filter.
                        if (fgInner.Filters.Count > 0)
                        {
                            fgOuter.SubGroups.Add(fgInner);
                            fgInner = new FilterGrouping(Enums.Operators.And);
                        }

                        retList.Add(fgOuter);
                        fgOuter = new FilterGrouping(Enums.Operators.Or);
                        filter.IndentLevel = 0;

                        fgInner.Filters.Add(filter);
                        break;
                }
            }

            // The trailing inner group and OR group are still open after the loop, so they are
            // closed here.
            if (fgInner.Filters.Count > 0)
            {
                fgOuter.SubGroups.Add(fgInner);
            }

            if (!retList.Contains(fgOuter))
            {
                retList.Add(fgOuter);
            }

            return retList;
        }

        /// <summary>
        /// Relays the owning set's AllowRequired change under this check's AllowRequired name.
        /// </summary>
        private void CheckSetPropChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CheckSet.AllowRequired))
            {
                OnPropertyChanged(nameof(AllowRequired));
            }
        }

        /// <summary>
        /// Every filter is renotified of ShowOperator and its order, because adding or removing one
        /// filter can change the positions of all the others.
        /// </summary>
        private void FilterChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
            foreach (var filter in Filters)
            {
                filter.SendPropertyChange(nameof(Filter.ShowOperator));
                filter.NotifyOrderChanged();
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is Filter filter)
                    {
                        // New filters get this check as their owner and are watched, so their
                        // edits refresh the previews.
                        filter.Check = this;
                        filter.PropertyChanged += FilterPropChange;
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    if (item is Filter filter)
                    {
                        // Removed filters are unsubscribed so they no longer affect this check.
                        filter.PropertyChanged -= FilterPropChange;
                    }
                }
            }

            OnPropertyChanged(nameof(GroupingPreview));
            OnPropertyChanged(nameof(FilterGroupings));
        }

        /// <summary>
        /// Any property change on a filter refreshes both grouping views and marks the check dirty.
        /// </summary>
        private void FilterPropChange(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(GroupingPreview));
            OnPropertyChanged(nameof(FilterGroupings));
            IsDirty = true;
        }

        private bool _isRequired;

        private bool _warningGiven;

        private string _name;

        private string _description;

        private string _failMessage;

        private Enums.CheckTypes _checkType;

        private IPrebuiltOptions _prebuiltOptions;

        /// <summary>
        /// After the base handling, re-raises every value that depends on the owning set's
        /// AllowRequired.
        /// </summary>
        protected override void CheckSetChanged()
        {
            base.CheckSetChanged();
            OnPropertyChanged(nameof(IsRequired));
            OnPropertyChanged(nameof(AllowRequired));
            OnPropertyChanged(nameof(HeaderValue));
        }
    }
}
