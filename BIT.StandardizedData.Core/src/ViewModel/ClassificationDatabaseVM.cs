/*
 * View model for one classification picklist tab: it wraps a ClassificationDatabase, loads its
 * spreadsheet into SystemGroups, and exposes load state, progress, commands and tab selection to
 * the UI. LoadSystemGroups runs the load in a fixed order: the local cache service resolves a
 * path, the Excel service reads the file, the system extractor parses it and reports progress
 * through UpdateProgress, and the grouper builds the groups. SetTabEnable and the list overload of
 * SetCategoryFilter store their arguments in fields, so each later load or reload reapplies the
 * same enable flags and category filter. While Setup is given, its SelectedDb is mirrored into
 * _newDb; accepting a selection builds a new view model and hands it upward through
 * RequestPickListChange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.StandardizedData.Core.DataModel;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.StandardizedData.API.Services;
using JALRANIX.BIT.ClassificationManager.API.Services;
using SystemGroup = JALRANIX.BIT.StandardizedData.Core.DataModel.SystemGroup;
using IExcelFileService = JALRANIX.BIT.StandardizedData.API.Services.IExcelFileService;
using Utility = JALRANIX.BIT.ClassificationManager.API.Utility;
using JALRANIX.BIT.StandardizedData.Core.Services;

namespace JALRANIX.BIT.StandardizedData.Core.ViewModel
{
    /// <summary>
    /// Acts as one tab whose name and icons come from DB.BuiltInType; swapping the picklist
    /// replaces the whole instance rather than changing DB.
    /// </summary>
    public class ClassificationDatabaseVM : MainTab
    {
        /// <summary>
        /// Carries the same step text and progress value that UpdateProgress writes into
        /// ProgressStep and LoadingProgress.
        /// </summary>
        public delegate void LoadProgressChangedDelegate(string step, double progress);

        /// <summary>
        /// These five flags hold the arguments of the last SetTabEnable call, so LoadSystemGroups
        /// and Reload can reapply them after the groups are rebuilt.
        /// </summary>
        private bool _hasSpaces = false;
        private bool _hasProducts = false;
        private bool _hasCobie = false;
        private bool _isFamily = false;
        private bool _isContacts = false;
        /// <summary>
        /// Last list passed to the list overload of SetCategoryFilter; LoadSystemGroups reapplies
        /// it to the new systems, and null yields the Any filter.
        /// </summary>
        [CanBeNull, ItemNotNull]
        private List<string>? _selectedCategoryNames;

        /// <summary>
        /// Raised when the loading progress of the systems changes.
        /// </summary>
        public event LoadProgressChangedDelegate? LoadProgressChanged;

        /// <summary>
        /// Event when we need to propogate a change in databases upwards to reload.
        /// </summary>
        public event EventHandler<ClassificationDatabaseVM>? RequestPickListChange;

        [NotNull]
        public ClassificationDatabase DB { get; }

        private bool _loaded;
        /// <summary>
        /// ShowLoadMessage is computed from this value, so the setter raises a change for it as
        /// well.
        /// </summary>
        public bool IsLoaded
        {
            get { return _loaded; }
            set
            {
                if (_loaded == value)
                    return;

                _loaded = value;
                OnPropertyChanged();
                OnPropertyChanged( nameof( ShowLoadMessage ) );
            }
        }

        private bool _loading;
        public bool Loading
        {
            get { return _loading; }
            set
            {
                if (_loading == value)
                    return;

                _loading = value;
                OnPropertyChanged();
                OnPropertyChanged( nameof( ShowLoadMessage ) );
            }
        }

        /// <summary>
        /// True only for a database that has a file path and is neither loaded nor loading; the
        /// default placeholder never shows the message.
        /// </summary>
        public bool ShowLoadMessage
        {
            get { return !IsLoaded && !Loading && !IsDefault; }
        }

        private double _progress;
        /// <summary>
        /// UpdateProgress sets this together with ProgressStep and raises LoadProgressChanged.
        /// </summary>
        public double LoadingProgress
        {
            get { return _progress; }
            set
            {
                if (_progress == value)
                    return;

                _progress = value;
                OnPropertyChanged();
            }
        }

        private string _progressStep;
        public string ProgressStep
        {
            get { return _progressStep; }
            set
            {
                if (_progressStep == value)
                    return;

                _progressStep = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Cleared at the start of each load and refilled from the grouper; it is also the source
        /// of the Tabs view.
        /// </summary>
        [NotNull, ItemNotNull]
        public ObservableCollection<SystemGroup> SystemGroups { get; }

        [CanBeNull]
        private SystemGroup? _selectedGroup;

        [CanBeNull]
        public SystemGroup? SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                if (_selectedGroup == value)
                    return;

                _selectedGroup = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Default view of a CollectionViewSource over SystemGroups, so adds and clears on that
        /// collection show up here.
        /// </summary>
        public ICollectionView Tabs
        {
            get { return _tabsSource.View; }
        }

        /// <summary>
        /// The Has* properties are computed, so the CollectionChanged handlers set up in the
        /// constructor raise their change notifications.
        /// </summary>
        public ObservableCollection<string> AppliedValues { get; }

        public ObservableCollection<string> UnappliedValues { get; }

        public bool HasApplied
        {
            get { return AppliedValues.Any(); }
        }

        public bool HasUnapplied
        {
            get { return UnappliedValues.Any(); }
        }

        public bool HasCrossmappingResults
        {
            get { return HasUnapplied || HasApplied; }
        }

        /// <summary>
        /// Set true by NotifyAssigned and cleared again when its timer fires.
        /// </summary>
        private bool _showApply;
        public bool ShowApply
        {
            get { return _showApply; }
            set
            {
                if (_showApply == value)
                    return;

                _showApply = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only the latest timer is kept; NotifyAssigned stops and disposes the previous one before
        /// creating a new one.
        /// </summary>
        private Timer? _showTimer;

        private bool _showBrowse;

        /// <summary>
        /// Mirrors Setup.SelectedDb; CmdSelectPickList can execute only while it is non-null.
        /// </summary>
        private ClassificationDatabase? _newDb;

        private bool _visible = true;
        public override bool IsVisible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;

                _visible = value;
                OnPropertyChanged( nameof( IsVisible ) );
            }
        }

        /// <summary>
        /// A database with a null or empty FilePath counts as the default placeholder.
        /// </summary>
        public bool IsDefault
        {
            get { return string.IsNullOrEmpty( DB.FilePath ); }
        }

        /// <summary>
        /// Built-in databases show their own title; any other database shows the generic picklist
        /// label.
        /// </summary>
        public override string TabName
        {
            get
            {
                return DB.BuiltInType != BuiltInDatabases.None
                    ? DB.Title
                    : CMResources.Label_Picklist;
            }
        }

        /// <summary>
        /// Icons are chosen by BuiltInType.
        /// </summary>
        [CanBeNull]
        public override Uri? ActiveIcon
        {
            get { return Utility.GetImagePath( IconTypes.Active, DB.BuiltInType ); }
        }

        [CanBeNull]
        public override Uri? InactiveIcon
        {
            get { return Utility.GetImagePath( IconTypes.Inactive, DB.BuiltInType ); }
        }

        [CanBeNull]
        public override Uri? DisabledIcon
        {
            get { return Utility.GetImagePath( IconTypes.Disabled, DB.BuiltInType ); }
        }

        /// <summary>
        /// The injected services below are passed unchanged to the replacement view model built in
        /// CompleteSelection.
        /// </summary>
        [NotNull]
        private readonly CollectionViewSource _tabsSource;
        [NotNull]
        private readonly ISystemExtractor _systemExtractor;
        [NotNull]
        private readonly ISystemGrouper _grouper;
        [NotNull]
        private readonly ILocalCacheService _localCacheService;
        [NotNull]
        private readonly IExcelFileService _excelFileService;
        [NotNull]
        private readonly INotifyService _notifyService;
        [NotNull]
        private readonly IDownloadService _downloadService;

        public bool ShowBrowse
        {
            get { return _showBrowse; }
            set
            {
                if (_showBrowse == value)
                    return;

                _showBrowse = value;
                OnPropertyChanged( nameof( ShowBrowse ) );
            }
        }

        /// <summary>
        /// Browsing needs a non-built-in database and a Setup; GetDefaultPickList always supplies a
        /// Setup.
        /// </summary>
        public bool CanBrowse
        {
            get { return DB.BuiltInType == BuiltInDatabases.None && Setup != null; }
        }

        [CanBeNull]
        public SetupVM? Setup { get; }

        [NotNull]
        public ICommand CmdLoad { get; }

        [NotNull]
        public ICommand CmdBrowse { get; }

        [NotNull]
        public ICommand CmdSelectPickList { get; }

        [NotNull]
        public ICommand CmdCancelPickList { get; }

        [NotNull]
        public ICommand CmdReload { get; }

        [NotNull]
        public ICommand CmdDownload { get; }

        #region Constructors

        /// <summary>
        /// Every service is required and checked for null; setup is optional, and without it
        /// browsing is disabled and _newDb is never set.
        /// </summary>
        public ClassificationDatabaseVM([NotNull] ClassificationDatabase db,
                                                 [NotNull] ISystemExtractor systemExtractor,
                                                 [NotNull] ISystemGrouper grouper,
                                                 [NotNull] ILocalCacheService localCacheService,
                                                 [NotNull] IExcelFileService excelFileService,
                                                 [NotNull] INotifyService notifyService,
                                                 [NotNull] IDownloadService downloadService,
                                                 SetupVM? setup = null)
        {
            if (db == null)
                throw new ArgumentNullException( nameof( db ) );
            if (systemExtractor == null)
                throw new ArgumentNullException( nameof( systemExtractor ) );
            if (grouper == null)
                throw new ArgumentNullException( nameof( grouper ) );
            if (localCacheService == null)
                throw new ArgumentNullException( nameof( localCacheService ) );
            if (excelFileService == null)
                throw new ArgumentNullException( nameof( excelFileService ) );
            if (notifyService == null)
                throw new ArgumentNullException( nameof( notifyService ) );
            if (downloadService == null)
                throw new ArgumentNullException( nameof( downloadService ) );

            DB = db;
            _systemExtractor = systemExtractor;
            _grouper = grouper;
            _localCacheService = localCacheService;
            _excelFileService = excelFileService;
            _notifyService = notifyService;
            _downloadService = downloadService;
            Setup = setup;

            SystemGroups = new ObservableCollection<SystemGroup>();

            // The view wraps SystemGroups directly, so no separate sorting copy has to be kept in
            // step with it.
            _tabsSource = new CollectionViewSource
            {
                Source = SystemGroups
            };

            CmdLoad = new RelayCommand( parameter => InternalLoad() );
            CmdBrowse = new RelayCommand( parameter => Browse(), parameter => CanBrowse );
            // CanExecute reads _newDb, so accepting is possible only after Setup has reported a
            // selected database.
            CmdSelectPickList = new RelayCommand( parameter => CompleteSelection( true ), parameter => _newDb != null );
            CmdCancelPickList = new RelayCommand( parameter => CompleteSelection( false ) );
            // Holding either Ctrl key while invoking reload removes the local cache before the
            // database is loaded again.
            CmdReload = new RelayCommand( parameter =>
            {
                bool ctrlDown = Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl );

                Reload( ctrlDown );
            }, parameter => CanReload );
            CmdDownload = new RelayCommand( parameter => Download() );

            AppliedValues = new ObservableCollection<string>();
            UnappliedValues = new ObservableCollection<string>();
            // Both handlers raise HasCrossmappingResults because it depends on both collections.
            AppliedValues.CollectionChanged += ( sender, args ) =>
            {
                OnPropertyChanged( nameof( HasApplied ) );
                OnPropertyChanged( nameof( HasCrossmappingResults ) );
            };
            UnappliedValues.CollectionChanged += ( sender, args ) =>
            {
                OnPropertyChanged( nameof( HasUnapplied ) );
                OnPropertyChanged( nameof( HasCrossmappingResults ) );
            };


            // CompleteSelection passes the same extractor to each new view model, so every
            // instance that shares it receives its progress events.
            _systemExtractor.ProgressChanged += UpdateProgress;

            // Keep the db selected in the setup vm involved in the live updates
            if (Setup != null)
            {
                // Only SelectedDb changes matter; _newDb follows them whether or not the browse
                // panel is showing.
                Setup.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName != nameof( Setup.SelectedDb ))
                        return;

                    _newDb = Setup.SelectedDb;
                };
            }
        }

        /// <summary>
        /// Create the shell class for the default pick none.
        /// </summary>
        [NotNull]
        public static ClassificationDatabaseVM GetDefaultPickList([NotNull] ISystemExtractor systemExtractor,
                                                                  [NotNull] ISystemGrouper grouper,
                                                                  [NotNull] ILocalCacheService localCacheService,
                                                                  [NotNull] IExcelFileService excelFileService,
                                                                  [NotNull] INotifyService notifyService,
                                                                  [NotNull] IDownloadService downloadService,
                                                                  [NotNull] SetupVM setup)
        {
            if (setup == null)
                throw new ArgumentNullException( nameof( setup ) );

            // Builds a placeholder database with fixed text and the current time; setup is
            // required here, so Setup is never null on the placeholder tab.
            ClassificationDatabase db = new ClassificationDatabase( "<None>", "<None>", DateTime.Now, string.Empty, "No picklist selected." );

            return new ClassificationDatabaseVM( db, systemExtractor, grouper, localCacheService, excelFileService, notifyService, downloadService, setup );
        }

        #endregion

        #region Load System Groups

        /// <summary>
        /// Generate the system groups that are presented to the user.
        /// </summary>
        public async Task<List<Exception>> LoadSystemGroups()
        {
            // Progress is reset to zero before Loading is raised, so the UI never shows a stale
            // value from an earlier load.
            UpdateProgress( 0, CMResources.ProgressSteps_Loading );

            Loading = true;
            // Groups are cleared before any step can fail, so a failed load leaves no groups from
            // the previous load.
            SystemGroups.Clear();

            string path;
            try
            {
                // A failure here comes back as a one-element list instead of being thrown; Loading
                // is cleared and IsLoaded is left as it was.
                path = _localCacheService.GetLocalPathLocation( DB );
            }
            catch (Exception ex)
            {
                Loading = false;
                return new List<Exception> { new Exception( string.Format( CMResources.Error_DBLoad_LocalPathFailed, DB.Title ), ex ) };
            }

            UpdateProgress( 0, CMResources.ProgressSteps_Loading );

            IExcelFile excelFile;
            try
            {
                // ConfigureAwait(true) resumes on the captured context, so the bound SystemGroups
                // collection and properties are updated on the UI thread.
                excelFile = await _excelFileService.ReadFile( path ).ConfigureAwait( true );
            }
            catch (Exception ex)
            {
                Loading = false;
                return new List<Exception>{new Exception( string.Format( CMResources.Error_DBLoad_ExcelRead, DB.Title ), ex )};
            }

            // Loading is cleared whether or not this call throws; its exceptions reach the caller.
            // Reload catches them and shows an error.
            ExcelParseResult result;
            try
            {
                result = await _systemExtractor.GetSystemGroups( excelFile ).ConfigureAwait( true );
            }
            finally
            {
                Loading = false;
            }

            // When no systems are found the tabs stay empty, but the load still counts as finished
            // and IsLoaded becomes true.
            if (result.Systems.Any())
            {
                // Create temporary tabs so that we can sort for the UI.
                List<SystemGroup> systemGroups = _grouper.GroupSystems( result.Systems );
                systemGroups.ForEach( g => SystemGroups.Add( g ) );
            }

            // Parse errors are returned rather than thrown; InternalLoad shows them as a
            // partial-load warning and Reload as a reload failure.
            List<Exception> errors = new List<Exception>();
            if (result.Errors.Any())
                errors.AddRange( result.Errors );

            IsLoaded = true;
            Loading = false;

            // Passing false for isSelectionChange keeps the current selection if its group is
            // still enabled after the rebuild.
            SetTabEnable( _hasSpaces, _hasProducts, _hasCobie, _isFamily, _isContacts, false );

            // Only the systems with ShowCategoryFilter are filtered, as in the list overload.
            // Systems without exactly one matching name fall back to Any.
            foreach (ClassificationSystemVM s in SystemGroups.SelectMany( x => x.ClassificationSystems ).Where( x => x.ShowCategoryFilter ))
                SetCategoryFilter( s, _selectedCategoryNames );

            return errors;
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// Marks the entry as applied and shows the apply indicator, then hides both after a delay:
        /// 2000 ms when crossmapping results exist, otherwise 1000 ms; each call restarts the
        /// delay.
        /// </summary>
        public void NotifyAssigned( [NotNull] ValueEntry ve )
        {
            if (ve == null)
                throw new ArgumentNullException( nameof( ve ) );

            ve.ShowApplied = true;
            ShowApply = true;

            if (_showTimer != null)
            {
                _showTimer.Stop();
                _showTimer.Dispose();
            }

            _showTimer = new Timer( HasCrossmappingResults ? 2000 : 1000 );
            // System.Timers.Timer repeats by default, so the handler stops and disposes its timer
            // to make it fire once.
            _showTimer.Elapsed += ( sender, e ) =>
            {
                Timer? timer = sender as Timer;
                if (timer == null)
                    return;
                timer.Stop();
                timer.Dispose();
                ve.ShowApplied = false;
                ShowApply = false;
            };
            _showTimer.Start();
        }

        #endregion

        #region AutoClass

        /// <summary>
        /// Sets the enabled state for each tab.  The tabs are enabled if the the user selected class and there are values
        /// for the tab in the model.
        /// </summary>
        public void SetTabEnable( bool hasSpaces, bool hasProducts, bool hasCoBie , bool isFamily, bool isContacts, bool isSelectionChange)
        {
            // Save previous for editing control 
            _hasSpaces = hasSpaces;
            // Saved before any branch returns, so the family and contacts modes are also reapplied
            // after a reload.
            _hasProducts = hasProducts;
            _hasCobie = hasCoBie;
            _isContacts = isContacts;
            _isFamily = isFamily;

            // Family mode enables only Products groups and selects the first one, ignoring the
            // other flags; it is checked before contacts, so it wins when both are true.
            if (isFamily)
            {
                foreach (SystemGroup group in SystemGroups)
                {
                    group.IsEnabled = group.Function == SystemFunctions.Products;
                }

                SelectedGroup = SystemGroups.FirstOrDefault( x => x.Function == SystemFunctions.Products );
                return;
            }

            // Contacts mode enables only Contacts groups and selects the first one.
            if (isContacts)
            {
                foreach (SystemGroup group in SystemGroups)
                {
                    group.IsEnabled = group.Function == SystemFunctions.Contacts;
                }

                SelectedGroup = SystemGroups.FirstOrDefault( x => x.Function == SystemFunctions.Contacts );
                return;
            }


            // Normal mode: OmniClass is always enabled, Spaces and Products follow their flags,
            // and Contacts and Family are disabled; any other Function value throws, so a new enum
            // member needs a case here.
            foreach (SystemGroup group in SystemGroups)
            {
                switch (group.Function)
                {
                    case SystemFunctions.Contacts:
                        group.IsEnabled = false;
                        break;
                    case SystemFunctions.OmniClass:
                        group.IsEnabled = true;
                        break;
                    case SystemFunctions.Spaces:
                        group.IsEnabled = hasSpaces;
                        break;
                    case SystemFunctions.Products:
                        group.IsEnabled = hasProducts;
                        break;
                    case SystemFunctions.Family:
                        group.IsEnabled = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }


            // On a selection change an OmniClass selection is given up, so the spaces or products
            // preference below is applied again.
            bool ignoreOmniSystem = SelectedGroup != null && SelectedGroup.Function == SystemFunctions.OmniClass &&
                                    isSelectionChange;

            // An enabled current selection is kept unless the OmniClass rule above applies.
            if (SelectedGroup != null && SelectedGroup.IsEnabled && !ignoreOmniSystem)
                return;

            // Spaces are preferred over Products; FirstOrDefault gives null when no group has that
            // function.
            if (hasSpaces)
                SelectedGroup = SystemGroups.FirstOrDefault( x => x.Function == SystemFunctions.Spaces );
            else if (hasProducts)
                SelectedGroup = SystemGroups.FirstOrDefault( x => x.Function == SystemFunctions.Products );

            // Example: hasSpaces and hasProducts are false and no group is selected, so the first
            // enabled group is chosen, which is usually OmniClass; if none is enabled the first
            // group is taken even though it is disabled, and null remains only when SystemGroups
            // is empty.
            if (SelectedGroup == null || !SelectedGroup.IsEnabled)
                SelectedGroup = SystemGroups.FirstOrDefault( x => x.IsEnabled );

            if (SelectedGroup == null)
                SelectedGroup = SystemGroups.FirstOrDefault();
        }

        /// <summary>
        /// Set the category filter for internally loaded systems and sub-systems. we take a list of
        /// categories names thay might be valid and then match it to possible options and proceed finally
        /// matching the first match to the category filter on the system.
        /// </summary>
        public void SetCategoryFilter(List<string>? selectedCategoryNames)
        {
            // The list is stored first so the next LoadSystemGroups applies it to the rebuilt
            // systems.
            _selectedCategoryNames = selectedCategoryNames;
            foreach (ClassificationSystemVM system in SystemGroups.SelectMany( x => x.ClassificationSystems ).Where( x => x.ShowCategoryFilter ))
                SetCategoryFilter( system, selectedCategoryNames );
        }

        /// <summary>
        /// Runs as async void from CmdReload, so every exception is caught here and shown, not
        /// propagated.
        /// </summary>
        private async void Reload( bool forceReCache )
        {
            try
            {
                if (forceReCache)
                    _localCacheService.RemoveLocalCache( DB );

                List<Exception> exceptions = (await LoadSystemGroups().ConfigureAwait( true )).ToList();

                if (exceptions.Any())
                    _notifyService.ShowErrors( string.Format( CMResources.Error_Database_ReloadFailed, DB.Title ), exceptions.ToList() );

                // Reapplies the saved flags after the rebuild so the tab enable state and
                // selection match the earlier state.
                SetTabEnable( _hasSpaces, _hasProducts, _hasCobie, _isFamily, _isContacts, false );
            }
            catch (Exception error)
            {
                _notifyService.ShowErrors( "There was an unknown error reloading the database '" + DB.Title + "'.", new List<Exception>{error} );
            }
        }

        /// <summary>
        /// Takes progress before step, the reverse of the LoadProgressChanged argument order.
        /// </summary>
        private void UpdateProgress( double progress, string step )
        {
            LoadingProgress = progress;
            ProgressStep = step;

            LoadProgressChanged?.Invoke( step, progress );
        }

        /// <summary>
        /// Backs CmdLoad; as async void it catches all exceptions itself, and returned parse errors
        /// are shown as a partial-load warning.
        /// </summary>
        private async void InternalLoad()
        {
            try
            {
                List<Exception> exceptions = (await LoadSystemGroups()).ToList();

                if (exceptions.Any())
                    _notifyService.ShowErrors( CMResources.Warning_LoadExcelPartialError, exceptions.ToList() );
            }
            catch (Exception error)
            {
                _notifyService.ShowErrors( "There was an unknown error loading the database '" + DB.Title + "'.", new List<Exception>{error} );
            }
        }

        private void Browse()
        {
            ShowBrowse = true;
        }

        /// <summary>
        /// A failed download is shown as a warning carrying the exception message and is not
        /// rethrown.
        /// </summary>
        private void Download()
        {
            try
            {
                _downloadService.NewLocalDb( DB );
            }
            catch (Exception ex)
            {
                _notifyService.ShowMessageWithDescription( CommonResources.Application_Title_StD_Short, CommonResources.Warning_FailedTitle, ex.Message, AutodeskMessagebox.AutodeskMessageboxImages.Warning );
            }
        }

        /// <summary>
        /// Hides the browse panel in either case; on accept it builds an unloaded view model for
        /// _newDb with the same services and Setup and hands it to the owner, leaving this instance
        /// unchanged.
        /// </summary>
        private void CompleteSelection( bool accept )
        {
            ShowBrowse = false;

            if (!accept || _newDb == null)
                return;

            ClassificationDatabaseVM db = new ClassificationDatabaseVM( _newDb, _systemExtractor, _grouper, _localCacheService, _excelFileService, _notifyService, _downloadService, Setup );
            RequestPickListChange?.Invoke( this, db );
        }

        private bool CanReload
        {
            // File.Exists gives false for a null or empty path, so the default placeholder can
            // never reload.
            get { return IsLoaded && File.Exists( DB.FilePath ) && DB.BuiltInType == BuiltInDatabases.None; }
        }

        /// <summary>
        ///  Set the category filter for an individual system based on the options
        ///  the system has and the categories passed in.  IF there is ONLY 1 matching
        ///  option (not a list)
        /// </summary>
        public void SetCategoryFilter(ClassificationSystemVM system, List<string>? selectedCategoryNames)
        {
            // Example: ["Walls"] where the options contain "Walls" sets the filter to "Walls";
            // ["Walls", "Doors"], a name not in the options, or null all set Any.
            if (selectedCategoryNames != null && selectedCategoryNames.Count == 1 && system.System.CategoryOptions.Contains( selectedCategoryNames[0] ))
                system.CategoryFilter = selectedCategoryNames[0];
            else
                system.CategoryFilter = CMResources.DefaultText_Any;
        }
        #endregion
    }
}
