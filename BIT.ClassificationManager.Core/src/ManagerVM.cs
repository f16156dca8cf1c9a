/*
 * A view model for a classification dialog: it loads system groups from an Excel workbook, shows
 * them after the generic option tabs in one tab view, and applies the chosen value. LoadExcelFile
 * resolves a local path through the cache service, reads the workbook, asks the group extractor
 * for groups, appends them to SystemGroups and stores the Database. SetTabEnable then decides
 * which groups are enabled and moves the selection onto a usable tab. Reload clears the groups and
 * loads them again, reusing the flags kept from the last SetTabEnable call. It also restores the
 * previous tab and category filters. CmdApply either closes the dialog or raises ApplyValue,
 * depending on CloseWithApply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;
using JALRANIX.BIT.ClassificationManager.Core.DataModel;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    public class ManagerVM : NotifyBase
    {
        /// <summary>
        /// Signature of ApplyValue, which ApplyCurrent raises with the value selected in the
        /// current group's selected system.
        /// </summary>
        public delegate void ApplyValueDelegate(ManagerVM sender, ValueEntry applyValue);
        /// <summary>
        /// Signature of CloseDialog, which CmdApply raises with true when CloseWithApply is set.
        /// </summary>
        public delegate void CloseDialogDelegate(bool dialogResult);

        public event ApplyValueDelegate ApplyValue;
        public event CloseDialogDelegate CloseDialog;

        /// <summary>
        /// Wraps a CompositeCollection that lists the generic tabs first and then SystemGroups, so
        /// groups added to or cleared from SystemGroups show up in MainTabsView without rebuilding
        /// the source.
        /// </summary>
        private readonly CollectionViewSource _mainTabsSource;
        private bool _applyAll = true;
        private bool _blankOnly = true;
        private bool _isProject = true;
        /// <summary>
        /// Holds one options tab from construction; because it is the first container in the
        /// composite collection, it always comes before every system group in the tab view.
        /// </summary>
        [NotNull][ItemNotNull] private readonly ObservableCollection<GenericTab> _genericTabs = new ObservableCollection<GenericTab> { new GenericTabOptions() };
        [NotNull] private readonly ISystemGroupExtractor _groupExtractor;
        [NotNull] private readonly ILocalCacheService _localCacheService;
        [NotNull] private readonly IExcelFileService _excelFileService;
        /// <summary>
        /// These flags keep the arguments of the last SetTabEnable call so Reload can apply the
        /// same enabling rules to the freshly loaded groups.
        /// </summary>
        private bool _hasSpaces;
        private bool _hasProducts;
        private bool _hasCobie;
        private bool _isFamily;
        private bool _isContacts;
        private bool _setCobie;
        private object _selectedTab;

        /// <summary>
        /// When true, CmdApply only closes the dialog with a true result and ApplyValue is not
        /// raised.
        /// </summary>
        public bool CloseWithApply { get; set; }

        public bool ApplyAll
        {
            get => _applyAll;
            set
            {
                if (_applyAll == value)
                {
                    return;
                }

                _applyAll = value;
                OnPropertyChanged(nameof(ApplyAll));
            }
        }

        public bool BlankOnly
        {
            get => _blankOnly;
            set
            {
                if (_blankOnly == value)
                {
                    return;
                }

                _blankOnly = value;
                OnPropertyChanged(nameof(BlankOnly));
            }
        }

        public bool IsProjectDocument
        {
            get => _isProject;
            set
            {
                if (_isProject == value)
                {
                    return;
                }

                _isProject = value;
                OnPropertyChanged(nameof(IsProjectDocument));
            }
        }

        [CanBeNull]
        public ClassificationDatabase Database { get; private set; }

        [NotNull]
        [ItemNotNull]
        public ObservableCollection<SystemGroup> SystemGroups { get; }

        [NotNull]
        public ICollectionView MainTabsView => _mainTabsSource.View;

        public bool ShowCOBieOptions { get; }

        public bool SetCOBieParameters
        {
            get => _setCobie;
            set
            {
                if (_setCobie == value)
                {
                    return;
                }

                _setCobie = value;
                OnPropertyChanged(nameof(SetCOBieParameters));
            }
        }

        /// <summary>
        /// Null when the selected tab is a generic tab or nothing is selected.
        /// </summary>
        [CanBeNull]
        public SystemGroup SelectedGroup => SelectedMainTab as SystemGroup;

        [CanBeNull]
        public object SelectedMainTab
        {
            get => _selectedTab;
            set
            {
                if (_selectedTab == value)
                {
                    return;
                }

                // SelectedGroup and SelectedSystem are computed from this field, so their change
                // notifications are raised here as well.
                _selectedTab = value;
                OnPropertyChanged(nameof(SelectedMainTab));
                OnPropertyChanged(nameof(SelectedGroup));
                OnPropertyChanged(nameof(SelectedSystem));
            }
        }

        /// <summary>
        /// Change notification for this property is raised only when the main tab changes, not when
        /// the group switches its own selected system.
        /// </summary>
        public ClassificationSystem SelectedSystem => SelectedGroup?.SelectedSystem;

        [NotNull]
        public ICommand CmdApply { get; }

        [NotNull]
        public ICommand CmdReload { get; }

        public string DialogTitle => string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CM_Short);

        /// <summary>
        /// Builds an empty view model through the main constructor and then fixes whether COBie
        /// options are shown.
        /// </summary>
        public ManagerVM(bool showCoBieOptions, [NotNull] ISystemGroupExtractor groupExtractor, [NotNull] ILocalCacheService localCacheService, [NotNull] IExcelFileService excelFileService)
            : this(groupExtractor, localCacheService, excelFileService)
        {
            ShowCOBieOptions = showCoBieOptions;
        }

        /// <summary>
        /// Builds a copy that holds the same SystemGroup objects in a new collection and takes the
        /// source's flags, selection and Database without loading anything; event subscribers and
        /// the flags kept by SetTabEnable are not copied.
        /// </summary>
        public ManagerVM([NotNull] ManagerVM source, [NotNull] ISystemGroupExtractor groupExtractor, [NotNull] ILocalCacheService localCacheService, [NotNull] IExcelFileService excelFileService)
            : this(groupExtractor, localCacheService, excelFileService, source.SystemGroups)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            ShowCOBieOptions = source.ShowCOBieOptions;
            CloseWithApply = source.CloseWithApply;
            ApplyAll = source.ApplyAll;
            BlankOnly = source.BlankOnly;
            IsProjectDocument = source.IsProjectDocument;
            SelectedMainTab = source.SelectedMainTab;
            Database = source.Database;
        }

        public ManagerVM([NotNull] ISystemGroupExtractor groupExtractor, [NotNull] ILocalCacheService localCacheService, [NotNull] IExcelFileService excelFileService, [CanBeNull] IEnumerable<SystemGroup> groups = null)
        {
            _groupExtractor = groupExtractor ?? throw new ArgumentNullException(nameof(groupExtractor));
            _localCacheService = localCacheService ?? throw new ArgumentNullException(nameof(localCacheService));
            _excelFileService = excelFileService ?? throw new ArgumentNullException(nameof(excelFileService));

            // The groups are copied into a new collection, so adding or clearing groups here
            // leaves the caller's sequence unchanged.
            SystemGroups = groups == null ? new ObservableCollection<SystemGroup>() : new ObservableCollection<SystemGroup>(groups);
            var compCollection = new CompositeCollection
            {
                new CollectionContainer { Collection = _genericTabs },
                new CollectionContainer { Collection = SystemGroups }
            };
            _mainTabsSource = new CollectionViewSource { Source = compCollection };
            // One command covers both modes: with CloseWithApply it ends the dialog, otherwise it
            // applies the value and the dialog stays open.
            CmdApply = new RelayCommand(parameter =>
            {
                if (CloseWithApply)
                {
                    CloseDialog?.Invoke(true);
                }
                else
                {
                    ApplyCurrent();
                }
            }, CanApply);
            // Holding either Ctrl key passes false, so the reload reuses the local cache; a plain
            // reload removes the cache first.
            CmdReload = new RelayCommand(parameter => Reload(!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl)), CanReload);
        }

        /// <summary>
        /// Appends the loaded groups to SystemGroups without clearing it. It returns false with one
        /// exception and leaves Database unchanged when the path lookup or file read fails.
        /// Otherwise it returns true only when the extractor reports no errors.
        /// </summary>
        public bool LoadExcelFile([NotNull] ClassificationDatabase db, [NotNull] out List<Exception> errors)
        {
            if (db == null)
            {
                throw new ArgumentNullException(nameof(db));
            }

            errors = new List<Exception>();
            var progress = new Dlg_Progress(string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CM_Short));
            progress.UpdateProgress(0.0, CMResources.ProgressSteps_Loading);
            progress.Show();
            // Forwards the extractor's progress reports to the dialog opened above.
            _groupExtractor.ProgressChanged += (double percentage, string step) =>
            {
                progress.UpdateProgress(percentage, step);
            };

            string localPath;
            try
            {
                localPath = _localCacheService.GetLocalPathLocation(db);
            }
            catch (Exception e)
            {
                errors.Add(e);
                progress.Close();
                return false;
            }

            // Resets the bar to zero before the workbook read, which reports no progress of its
            // own.
            progress.UpdateProgress(0, CMResources.ProgressSteps_Loading);
            IXlFile file;
            try
            {
                file = _excelFileService.ReadFile(localPath, false);
            }
            catch (Exception eb)
            {
                errors.Add(eb);
                progress.Close();
                return false;
            }

            // The out argument replaces the list created above, so from here on errors holds only
            // what the extractor reports.
            var groups = _groupExtractor.GetSystemGroups(file, out errors);

            // Groups are added even when errors were reported, so a partial load still fills the
            // tabs.
            if (groups.Any())
            {
                groups.ForEach(g =>
                {
                    SystemGroups.Add(g);
                });
            }

            progress.Close();
            // Database is set even on a partial load, which lets CanReload enable a later reload.
            Database = db;
            OnPropertyChanged(nameof(Database));
            return errors.Count == 0;
        }

        /// <summary>
        /// Enables groups for the current context. In family mode only Products groups are enabled,
        /// and in contacts mode only Contacts groups; either one selects the first matching group
        /// and stops. Otherwise each group is enabled by its function, and the selection is then
        /// moved onto an enabled group or generic tab. hasCoBie is only stored.
        /// </summary>
        public void SetTabEnable(bool hasSpaces, bool hasProducts, bool hasCoBie, bool isFamily, bool isContacts, bool isSelectionChange)
        {
            _hasSpaces = hasSpaces;
            _hasProducts = hasProducts;
            _hasCobie = hasCoBie;
            _isContacts = isContacts;
            _isFamily = isFamily;
            if (isFamily)
            {
                foreach (var g in SystemGroups)
                {
                    g.IsEnabled = g.Function == SystemFunctions.Products;
                }

                SelectedMainTab = SystemGroups.FirstOrDefault(x => x.Function == SystemFunctions.Products);
                return;
            }

            if (isContacts)
            {
                foreach (var g in SystemGroups)
                {
                    g.IsEnabled = g.Function == SystemFunctions.Contacts;
                }

                SelectedMainTab = SystemGroups.FirstOrDefault(x => x.Function == SystemFunctions.Contacts);
                return;
            }

            foreach (var g in SystemGroups)
            {
                switch (g.Function)
                {
                    case SystemFunctions.Contacts:
                        g.IsEnabled = false;
                        break;
                    case SystemFunctions.Zone:
                        g.IsEnabled = true;
                        break;
                    case SystemFunctions.Spaces:
                        g.IsEnabled = hasSpaces;
                        break;
                    case SystemFunctions.Products:
                        g.IsEnabled = hasProducts;
                        break;
                    case SystemFunctions.Unknown:
                        g.IsEnabled = false;
                        break;
                    default:
                        // Any function value not handled above stops the call with an exception,
                        // leaving the groups before it already updated.
                        throw new ArgumentOutOfRangeException();
                }
            }

            // On a selection change while a Zone group is shown, the view jumps to Spaces, or to
            // Products when there are no spaces. Example: hasSpaces false, hasProducts true, Zone
            // selected, so the first Products group is selected.
            if (SelectedGroup != null && SelectedGroup.Function == SystemFunctions.Zone && isSelectionChange)
            {
                if (hasSpaces)
                {
                    var spaces = SystemGroups.FirstOrDefault(x => x.Function == SystemFunctions.Spaces);
                    if (spaces != null)
                    {
                        SelectedMainTab = spaces;
                    }
                }
                else if (hasProducts)
                {
                    var products = SystemGroups.FirstOrDefault(x => x.Function == SystemFunctions.Products);
                    if (products != null)
                    {
                        SelectedMainTab = products;
                    }
                }
            }

            // An enabled group stays selected as it is.
            if (SelectedGroup != null && SelectedGroup.IsEnabled)
            {
                return;
            }

            // A selected generic tab is also kept, even if every group was disabled.
            if (SelectedMainTab is GenericTab)
            {
                return;
            }

            if (hasSpaces)
            {
                SelectedMainTab = SystemGroups.FirstOrDefault(x => x.IsEnabled && x.Function == SystemFunctions.Spaces);
            }
            else if (hasProducts)
            {
                // The disabled group that was selected is remembered so that an enabled group with
                // the same function is preferred; with nothing selected, Products is looked for.
                var gpPreselect = SelectedGroup;
                SelectedMainTab = SystemGroups.FirstOrDefault(x => x.IsEnabled && (gpPreselect == null ? x.Function == SystemFunctions.Products : x.Function == gpPreselect.Function));
            }

            if (SelectedGroup != null && SelectedGroup.IsEnabled)
            {
                return;
            }

            // Last fallback: the first enabled group, or null when none is enabled, which leaves
            // no tab selected.
            SelectedMainTab = SystemGroups.FirstOrDefault(x => x.IsEnabled);
        }

        /// <summary>
        /// Unsubscribes every handler found in ApplyValue's invocation list, so a later Apply
        /// reaches no earlier listener.
        /// </summary>
        public void RemoveAllApplyEventHandlers()
        {
            if (ApplyValue == null)
            {
                return;
            }

            foreach (var eh in ApplyValue.GetInvocationList())
            {
                ApplyValue -= (ApplyValueDelegate)eh;
            }
        }

        /// <summary>
        /// Does nothing when no group, system or value is selected, the same condition CanApply
        /// checks.
        /// </summary>
        private void ApplyCurrent()
        {
            var val = SelectedGroup?.SelectedSystem?.SelectedValue;
            if (val == null)
            {
                return;
            }

            ApplyValue?.Invoke(this, val);
        }

        private void Reload(bool forceReCache)
        {
            // The current function is remembered so a group of the same function can be reselected
            // after the groups are rebuilt.
            var currentFunction = SelectedGroup?.Function ?? SystemFunctions.Unknown;
            // Collects category filters only from systems that show a filter with an id other than
            // -1, keeping the first system per title; two systems titled alike thus share the
            // first one's filter.
            var systems = SystemGroups
            .SelectMany(x => x.ClassificationSystems)
            .Where(x => x.ShowCategoryFilter && x.CategoryFilterId != -1)
            .GroupBy(x => x.Title)
            .Select(x => x.First());
            // Titles are unique after the grouping, so this dictionary gets no duplicate key.
            var filters = systems.ToDictionary(sys => sys.Title, sys => sys.CategoryFilter);

            // clear loaded groups
            this.SystemGroups.Clear();

            // remove local cache if requested
            if (forceReCache)
            {
                _localCacheService.RemoveLocalCache(Database);
            }

            if (Database == null)
            {
                throw new InvalidOperationException("Tried to reload when database was null");
            }

            // If the load fails, the errors are shown as the first load shows them, and the dialog is
            // left with the groups that did load.
            if (!LoadExcelFile(Database, out List<Exception> errors))
            {
                // errors has at least one entry here, because LoadExcelFile returns false only
                // after adding an exception or receiving a non-empty list. An IOException inside
                // the first error selects the full load warning, any other error the partial one.
                SharedItems.NotifyService.ShowErrors((errors[0].InnerException is IOException) ? CMResources.Warning_LoadExcelError : CMResources.Warning_LoadExcelPartialError, errors);
                return;
            }

            // Passing false for the selection change skips the jump away from Zone tabs during a
            // reload.
            SetTabEnable(_hasSpaces, _hasProducts, _hasCobie, _isFamily, _isContacts, false);
            // Prefers an enabled group of the remembered function, otherwise the first enabled
            // group.
            var tabToSelect = SystemGroups.FirstOrDefault(x => x.IsEnabled && x.Function == currentFunction) ?? SystemGroups.FirstOrDefault(x => x.IsEnabled);
            SelectedMainTab = tabToSelect;
            // The reloaded systems are new objects, so the saved filters are copied back onto
            // systems with matching titles.
            SystemGroups.SelectMany(x => x.ClassificationSystems)
                        .Where(x => filters.ContainsKey(x.Title))
                        .ToList()
                        .ForEach(x =>
                        {
                            x.CategoryFilter = filters[x.Title];
                        });
        }

        private bool CanApply(object argument)
        {
            return SelectedGroup?.SelectedSystem?.SelectedValue != null;
        }

        private bool CanReload(object argument)
        {
            // Reload is offered only when a database is loaded and either its file exists at
            // FilePath or the cache service still holds a copy.
            return Database != null && (File.Exists(Database.FilePath) || _localCacheService.HasCache(Database));
        }
    }
}
