/*
 * Builds one manager view model on the first request and caches it for the life of the service.
 * Its database list holds the repository's built-in databases first, then one pick-list tab
 * resolved from the saved settings path. It also chooses which main tab to select from a
 * three-state flag: null keeps the current selection, false prefers a built-in database, and true
 * prefers a database whose built-in type is None. All collaborators are injected here, and the
 * same instances are passed to every database view model created.
 */
using JetBrains.Annotations;
using System;
using System.IO;
using System.Linq;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.StandardizedData.API.Services;
using JALRANIX.BIT.ClassificationManager.API.Services;
using IExcelFileService = JALRANIX.BIT.StandardizedData.API.Services.IExcelFileService;
using JALRANIX.BIT.StandardizedData.Core.DataModel;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;

namespace JALRANIX.BIT.StandardizedData.Core.Services.Implementation
{
    /// <summary>
    /// Service for manager-related tasks
    /// </summary>
    public class ManagerService : IManagerService
    {
        [NotNull]
        private readonly ILocalCacheService _localCacheService;
        [NotNull]
        private readonly ISystemExtractor _systemExtractor;
        [NotNull]
        private readonly IExcelFileService _excelFileService;
        [NotNull]
        private readonly IDbRepository _repository;
        [NotNull]
        private readonly ISystemGrouper _grouper;
        [NotNull]
        private readonly INotifyService _notifyService;
        [NotNull]
        private readonly ISettingsService _settingsService;
        [NotNull]
        private readonly IClassificationDatabaseService _dbService;
        [NotNull]
        private readonly IConfigurationService _configurationService;
        [NotNull]
        private readonly IRecentFileService _recentFileService;
        [NotNull]
        private readonly IDownloadService _downloadService;
        /// <summary>
        /// Called when create a new manager service.
        /// </summary>
        /// <param name="localCacheService">An ILocalCacheService object.</param>
        /// <param name="systemGroupExtractor">An ISystemExtractor object.</param>
        /// <param name="excelFileService">An IExcelFileService object.</param>
        /// <param name="repository">An IDbRepository object.</param>
        /// <param name="grouper">An ISystemGrouper object.</param>
        /// <param name="notifyService">An INotifyService object.</param>
        /// <param name="settingsService">An ISettingsService object.</param>
        /// <param name="dbService">An IClassificationDatabaseService object.</param>
        /// <param name="recentFileService">An IRecentFileService object.</param>
        /// <param name="configurationService">An IConfigurationService object.</param>
        /// <param name="downloadService">An IDownloadService object.</param>
        public ManagerService([NotNull] ILocalCacheService localCacheService, [NotNull] ISystemExtractor systemGroupExtractor,
            [NotNull] IExcelFileService excelFileService, [NotNull] IDbRepository repository,
            [NotNull] ISystemGrouper grouper, [NotNull] INotifyService notifyService, [NotNull] ISettingsService settingsService,
            [NotNull] IClassificationDatabaseService dbService, [NotNull] IRecentFileService recentFileService,
            [NotNull] IConfigurationService configurationService, [NotNull] IDownloadService downloadService)
        {
            // Each dependency throws ArgumentNullException when null, so the other members use the
            // fields without further checks.
            _localCacheService = localCacheService ?? throw new ArgumentNullException(nameof(localCacheService));
            _systemExtractor = systemGroupExtractor ?? throw new ArgumentNullException(nameof(systemGroupExtractor));
            _excelFileService = excelFileService ?? throw new ArgumentNullException(nameof(excelFileService));
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _grouper = grouper ?? throw new ArgumentNullException(nameof(grouper));
            _notifyService = notifyService ?? throw new ArgumentNullException(nameof(notifyService));
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _dbService = dbService ?? throw new ArgumentNullException(nameof(dbService));
            _recentFileService = recentFileService ?? throw new ArgumentNullException(nameof(recentFileService));
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
            _downloadService = downloadService ?? throw new ArgumentNullException(nameof(downloadService));
        }

        /// <summary>
        /// Null until GetManager first runs; after that the same instance is returned on every
        /// call, so settings changed later are not read again here.
        /// </summary>
        private ManagerVM _manager;
        /// <summary>
        /// Public Method GetManager.
        /// </summary>
        /// <returns>
        /// A ManagerVM value that represent MVVM of the manager.
        /// </returns>
        public ManagerVM GetManager()
        {
            if (_manager != null)
            {
                return _manager;
            }
            
            _manager = new ManagerVM(_settingsService)
            {
                ShowCOBieOptions = true
            };
            // Built-in databases get no setup view model (null) and are added first, so they come
            // before the pick-list in DBs; the FirstOrDefault fallbacks in GetTabToSelect return
            // one of them when any exist.
            _repository.GetBuiltInDatabases()
                .ForEach(d => _manager.DBs.Add(new ClassificationDatabaseVM(d, _systemExtractor, _grouper, _localCacheService, _excelFileService, _notifyService, _downloadService, null)));

            var settings = _settingsService.GetSettings().StandardizedData;
            var path = settings.CurrentPickListPath;
            // Only the pick-list tab receives this setup view model, built from the same settings
            // object and path read above.
            var setup = new SetupVM(settings.CurrentPickListPath, _notifyService, _dbService, settings, _recentFileService, _configurationService, _downloadService, true, true);

            // The default pick-list is used when the path is empty or whitespace, or when it
            // neither starts with "http" (case-insensitive, current culture) nor names an existing
            // file. Example: a local path to a deleted file gives the default, while any string
            // starting with "HTTPS:" goes to GetDb without a file check.
            var pickList = string.IsNullOrWhiteSpace(path) || (!path.StartsWith("http", StringComparison.CurrentCultureIgnoreCase) && !File.Exists(path))
                ? ClassificationDatabaseVM.GetDefaultPickList(_systemExtractor, _grouper, _localCacheService, _excelFileService, _notifyService, _downloadService, setup)
                : new ClassificationDatabaseVM(_dbService.GetDb(path), _systemExtractor, _grouper, _localCacheService, _excelFileService, _notifyService, _downloadService, setup);

            // Appended after the built-in databases, so the pick-list is the last entry in DBs.
            _manager.DBs.Add(pickList);

            return _manager;
        }


        /// <summary>
        /// The chosen tab may be null when DBs and MainTabsView are both empty.
        /// </summary>
        public void UpdateTabSelection(ManagerVM mgr, bool? isPickList)
        {
            mgr.SelectedMainTab = GetTabToSelect(mgr, isPickList);
            
        }

        private MainTab GetTabToSelect(ManagerVM mgr, bool? isPickLists)
        {
            // Keep the current tab
            if (!isPickLists.HasValue)
            {
                // With no flag, the current tab is kept, else the first database, else the first
                // MainTab in MainTabsView; OfType skips items that are not MainTab.
                return mgr.SelectedMainTab ?? mgr.DBs.FirstOrDefault() ?? mgr.MainTabsView.OfType<MainTab>().FirstOrDefault();
            }

            MainTab tab;
            // file/url is not a pick-list
            if (!isPickLists.Value)
            {
                // keep the selected tab if it is a built-in database
                if (mgr.SelectedMainTab is ClassificationDatabaseVM db && db.DB.BuiltInType != BuiltInDatabases.None)
                {
                    // A built-in database that is already selected stays selected, so loading a
                    // non-pick-list does not move the user off it.
                    tab = db;
                }
                // otherwise select the first built-in database
                else
                {
                    // Example: with DBs [built-in A, built-in B, pick-list] and the pick-list
                    // selected, A is chosen.
                    tab = mgr.DBs.FirstOrDefault(x => x.DB.BuiltInType != BuiltInDatabases.None);
                }
            }
            // file/url is a pick-list
            else
            {
                // Pick-list mode selects the first database whose BuiltInType is None, whatever
                // tab is currently selected.
                tab = mgr.DBs.FirstOrDefault(x => x.DB.BuiltInType == BuiltInDatabases.None);
            }

            // Fallback when nothing matched the mode, e.g. flag true with no None-typed database:
            // first database, then the first item of MainTabsView.
            if (tab == null)
            {
                tab = mgr.DBs.FirstOrDefault() ?? mgr.MainTabsView.Cast<MainTab>().FirstOrDefault();
            }
            return tab;
        }
    }
}
