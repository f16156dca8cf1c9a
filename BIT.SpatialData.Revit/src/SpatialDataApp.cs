/*
 * Relays sync and configuration requests from the windows to whatever code subscribed to the
 * static events. StartSync and StartConfig check every argument and then invoke the matching
 * event, and the subscribers do the actual work. With no subscriber, a request is silently
 * dropped. Because the events are static, subscriptions last for the life of the process, and each
 * raise reaches every subscriber in turn.
 */
namespace JALRANIX.BIT.SpatialData.Revit
{
    using System;
    using JALRANIX.BIT.Common.API.DataModel;
    using JALRANIX.BIT.Common.API.Services;
    using JALRANIX.BIT.SpatialData.API.Services;

    public static class SpatialDataApp
    {

        /// <summary>
        /// Receives the view model that asked for the sync, its other parameter settings and the
        /// sync service bound to the document.
        /// </summary>
        public delegate void DoSyncDelegate(Core.ViewModel.Execute.SyncVM vm, System.Collections.Generic.IEnumerable<ParameterSetting> otherParameters,
            ISpatialDataSyncService syncService);

        /// <summary>
        /// Takes CmdConfigure.DoConfigure's parameters minus the standardized data manager and the
        /// document. It matches EventConfig's properties one for one, so a handler can copy its
        /// arguments straight into that handler.
        /// </summary>
        public delegate void DoConfigureDelegate(IConfigurationService configServicePublic, IConfigurationService configServiceLocal
            , IRecentFileService recentFileService, SettingsSpatialData settings, ISharedParameterService sharedParameterService
            , IConfigurationRepository configRepository, IConfigurationRepository configRepositoryExport
            , IRevitParameterGroupService revitParameterGroupService, IModelSetupService modelSetupService, IConfigurationTranslator configurationTranslator
            , IConfigInfoService infoService, IDisplayUnitService displayUnitService);

        /// <summary>
        /// A static event keeps every subscriber reachable until it unsubscribes, independent of
        /// any window or command instance.
        /// </summary>
        public static event DoSyncDelegate DoSync;
        public static event DoConfigureDelegate DoConfigure;


        public static void StartSync(Core.ViewModel.Execute.SyncVM vm,
            System.Collections.Generic.IEnumerable<ParameterSetting> otherParameters, ISpatialDataSyncService syncService)
        {
            if (vm == null) throw new ArgumentNullException(nameof(vm));
            if (otherParameters == null) throw new ArgumentNullException(nameof(otherParameters));
            if (syncService == null) throw new ArgumentNullException(nameof(syncService));

            // The null-conditional invoke makes an unsubscribed event a no-op. Subscribers run
            // synchronously on the calling thread before StartSync returns.
            DoSync?.Invoke(vm, otherParameters, syncService);
        }
        
        public static void StartConfig(IConfigurationService configServicePublic, IConfigurationService configServiceLocal
            , IRecentFileService recentFileService, SettingsSpatialData settings, ISharedParameterService sharedParameterService
            , IConfigurationRepository configRepository, IConfigurationRepository configRepositoryExport
            , IRevitParameterGroupService revitParameterGroupService, IModelSetupService modelSetupService, IConfigurationTranslator configurationTranslator
            , IConfigInfoService infoService, IDisplayUnitService displayUnitService)
        {
            if (configServicePublic == null) throw new ArgumentNullException(nameof(configServicePublic));
            if (configServiceLocal == null) throw new ArgumentNullException(nameof(configServiceLocal));
            if (recentFileService == null) throw new ArgumentNullException(nameof(recentFileService));
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            if (sharedParameterService == null) throw new ArgumentNullException(nameof(sharedParameterService));
            if (configRepository == null) throw new ArgumentNullException(nameof(configRepository));
            if (configRepositoryExport == null) throw new ArgumentNullException(nameof(configRepositoryExport));
            if (revitParameterGroupService == null) throw new ArgumentNullException(nameof(revitParameterGroupService));
            if (modelSetupService == null) throw new ArgumentNullException(nameof(modelSetupService));
            if (configurationTranslator == null) throw new ArgumentNullException(nameof(configurationTranslator));
            if (infoService == null) throw new ArgumentNullException(nameof(infoService));
            if (displayUnitService == null) throw new ArgumentNullException(nameof(displayUnitService));

            // All twelve arguments are checked before the event is raised, so a subscriber never
            // receives a null service through this method.
            DoConfigure?.Invoke(configServicePublic, configServiceLocal, recentFileService, settings, sharedParameterService
                , configRepository, configRepositoryExport, revitParameterGroupService, modelSetupService, configurationTranslator
                , infoService, displayUnitService);
        }
    }
}
