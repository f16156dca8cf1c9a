/*
 * Holds one process-wide instance of each service, built in a static constructor that runs once,
 * before any member of the class is first used. Services with no dependencies are created first.
 * Those that take earlier instances through their constructors come next, ending with the manager
 * service, which receives five of them. After the wiring, the constructor looks for an ini file
 * beside the assembly to set a debug-tools flag. AttemptStartLink opens a link and reports any
 * failure through the shared notify service.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using JALRANIX.BIT.ClassificationManager.API.Services.Implementation;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ClassificationManager.Core.Services;
using JALRANIX.BIT.ClassificationManager.Core.Services.Implementation;
using JetBrains.Annotations;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services.Implementation;
using ClassificationSystemService = JALRANIX.BIT.StandardizedData.API.Services.Implementation.ClassificationSystemService;
using DbPublicDataService = JALRANIX.BIT.StandardizedData.API.Services.Implementation.DbPublicDataService;
using FileDownloader = JALRANIX.BIT.StandardizedData.API.Services.Implementation.FileDownloader;
using IClassificationSystemService = JALRANIX.BIT.StandardizedData.API.Services.IClassificationSystemService;
using IParameterDataProvider = JALRANIX.BIT.StandardizedData.API.Services.IParameterDataProvider;
using LocalCacheService = JALRANIX.BIT.StandardizedData.API.Services.Implementation.LocalCacheService;
using ParameterDataProvider = JALRANIX.BIT.StandardizedData.API.Services.Implementation.ParameterDataProvider;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    /// Process-wide service instances, created once in the static constructor in dependency order.
    /// </summary>
    public static class SharedItems
    {
        /// <summary>
        /// Stays false unless the constructor finds the switch line. The early returns for a
        /// missing directory or missing file both leave it false.
        /// </summary>
        public static bool ShowDebuggingTools { get; }
        [NotNull] public static IManagerService ManagerService { get; }
        [NotNull] public static IManagerRepository ManagerRepository { get; }
        [NotNull] public static INotifyService NotifyService { get; }
        [NotNull] public static IUIManager UIManager { get; }
        [NotNull] public static IClassificationDatabaseService ClassificationDatabaseService { get; }
        [NotNull] public static ILocalCacheService LocalCacheService { get; }
        [NotNull] public static ISystemGroupExtractor SystemGroupExtractor { get; }
        [NotNull] public static IExcelFileService ExcelFileService { get; }
        [NotNull] public static IClassificationSystemService ClassificationSystemService { get; }
        [NotNull] public static ISettings Settings { get; }
        [NotNull] public static IParameterDataProvider ParameterDataProvider { get; }
        [NotNull] public static IFileDownloader FileDownloader { get; }
        [NotNull] public static IDbPublicDataService PublicDataService { get; }
        [NotNull] public static IConfigurationService ConfigurationService { get; }
        [NotNull] public static IRecentFileService RecentFileService { get; }

        /// <summary>
        /// If any constructor called here throws, type initialization fails, and every later access
        /// to SharedItems throws a TypeInitializationException instead of returning a half-built
        /// set.
        /// </summary>
        static SharedItems()
        {
            ManagerRepository = new ManagerRepository();
            NotifyService = new NotifyService();
            UIManager = new UIManager();
            FileDownloader = new FileDownloader();
            ExcelFileService = new ExcelFileService();
            ClassificationSystemService = new ClassificationSystemService();
            Settings = new SetupData("CM");
            ParameterDataProvider = new ParameterDataProvider();
            ConfigurationService = new ConfigurationService();
            RecentFileService = new RecentFileService("CM", null);
            // The services from here on take instances created above, so these lines must keep
            // their order.
            PublicDataService = new DbPublicDataService(ConfigurationService);
            // This is the end of a dependency chain: configuration service, then public data
            // service, then this database service. Reordering any link would pass a still-null
            // property.
            ClassificationDatabaseService = new ClassificationDatabaseService(PublicDataService);
            LocalCacheService = new LocalCacheService(FileDownloader);
            SystemGroupExtractor = new SystemGroupExtractor(ClassificationSystemService);
            // Getter-only static properties can be assigned only inside this constructor, so the
            // wiring set here is fixed for the life of the process.
            ManagerService = new ManagerService(NotifyService, ClassificationDatabaseService, LocalCacheService, SystemGroupExtractor, ExcelFileService);
            // Assembly.Location may be empty, and for that Path.GetDirectoryName returns null.
            string assemblyPath = Path.GetDirectoryName(typeof(SharedItems).Assembly.Location);
            if (assemblyPath == null) return;
            // For example, an assembly in folder X makes this X\ClassificationManager.ini.
            string configFile = Path.Combine(assemblyPath, "ClassificationManager.ini");
            // A missing ini file is not an error. Debug tools simply stay off.
            if (!File.Exists(configFile)) return;
            // Spaces are removed before matching, so "ShowDebugTools = true" also enables the
            // tools. The match is a case-sensitive substring test, and any line containing it
            // counts.
            if (File.ReadAllLines(configFile).Any(line => line.Replace(" ", string.Empty).Contains("ShowDebugTools=true"))) ShowDebuggingTools = true;
        }

        /// <summary>
        /// The link is passed through Utility.AddLanguageArgument before Process.Start opens it.
        /// Both calls sit inside the try, so an exception from either one reaches the same handler.
        /// </summary>
        public static void AttemptStartLink([Localizable(false), NotNull] string link)
        {
            try
            {
                // Both a failed start and an invalid link are reported to the user instead of
                // being thrown.
                Process.Start(Utility.AddLanguageArgument(link));
            }
            catch (Exception exception)
            {
                // The exception text becomes the description under the generic link warning,
                // titled with the short application name and shown with an exclamation image.
                NotifyService.ShowMessageWithDescription(CommonResources.Application_Title_CM_Short,
                                                         CommonResources.Warning_LinkError,
                                                         exception.Message,
                                                         AutodeskMessagebox.AutodeskMessageboxImages.Exclamation);
            }
        }
    }
}
