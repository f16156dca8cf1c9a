/*
 * Holds one lazily built ManagerService for the process, wired by hand from concrete services. The
 * first read of ManagerService builds the whole graph and caches it, and later reads return that
 * same instance.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.Services.Implementation;
using JetBrains.Annotations;

namespace JALRANIX.BIT.StandardizedData.Core
{
    /// <summary>
    /// The Standardized Data services that the other tools share, so that they open the same
    /// manager.
    /// </summary>
    public static class ServiceManagerStandardizedData
    {
        private static IManagerService _managerService;

        /// <summary>
        /// Built from the real services on first use.
        /// </summary>
        [NotNull]
        public static IManagerService ManagerService
        {
            get
            {
                if (_managerService != null) return _managerService;

                // This one cache instance goes both to the manager and to DownloadService, so both
                // work through the same object.
                var localCacheService = new LocalCacheService(new FileDownloader());
                // Likewise shared: the manager and DbPublicDataService receive the same
                // configuration service instance.
                var configurationService = new ConfigurationService();
                _managerService = new ManagerService(localCacheService,
                    new SystemExtractor(new ClassificationSystemService()),
                    new ExcelFileService(),
                    new DbRepository(),
                    new SystemGrouper(),
                    new NotifyService(),
                    ServiceContainer.SettingService,
                    new ClassificationDatabaseService(new DbPublicDataService(configurationService)),
                    new RecentFileService("CM"),
                    configurationService,
                    new DownloadService(localCacheService));
                return _managerService;
            }
        }
    }
}
