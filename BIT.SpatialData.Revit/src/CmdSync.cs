/*
 * Opens the spatial data sync window for the active project as a modeless window and returns
 * immediately. It reads the configuration stored in the document and seeds the view model with
 * that configuration's other parameters. Two view model events are then wired. Update forwards the
 * sync request, with a document-bound sync service, to SpatialDataApp.StartSync. StartConfigure
 * closes the window and forwards every configuration service to SpatialDataApp.StartConfig. All
 * services are created once here and captured by those handlers, so they stay bound to the
 * document that was active when the command ran.
 */
namespace JALRANIX.BIT.SpatialData.Revit
{
    using System;
    using JALRANIX.BIT.Common.API;
    using JALRANIX.BIT.Common.API.DataModel;
    using JALRANIX.BIT.Common.API.Localization;
    using JALRANIX.BIT.Common.API.Services;
    using JALRANIX.BIT.Common.API.Services.Implementation;
    using JALRANIX.BIT.Common.Core;
    using JALRANIX.BIT.SpatialData.API.DataModel;
    using JALRANIX.BIT.SpatialData.API.Localization;
    using JALRANIX.BIT.SpatialData.API.Services.Implementation;
    using JALRANIX.BIT.SpatialData.Core.UI.Configure;
    using JALRANIX.BIT.SpatialData.Core.UI.Execute;
    using JALRANIX.BIT.SpatialData.Core.ViewModel.Configure;
    using JALRANIX.BIT.SpatialData.Core.ViewModel.Execute;
    using JALRANIX.BIT.SpatialData.Revit.API.Services.Implementation;
    using JALRANIX.BIT.SpatialData.Revit.ExternalEvents;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using global::BIT.Common.RevitAPI.Services.Implementation;
    using global::BIT.Common.RevitAPI.Services;
    using System.Windows.Interop;

    [Transaction(TransactionMode.Manual)]
    public class CmdSync : IExternalCommand
    {

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //only needed for export from sync command. 
            //Export from configure command handles this by ctor parameter
            ServiceContainer.UnitConverter = new global::BIT.Common.RevitAPI.Services.Implementation.UnitConverter();

            Document doc = commandData.Application.ActiveUIDocument.Document;

            IConfigurationService configServicePublic = new ConfigurationService();
            SpatialElementService spatialElementService = new SpatialElementService(doc);
            SpatialMappingService spatialMappingService = new SpatialMappingService(doc);
            AreaSchemeService areaSchemeService = new AreaSchemeService(doc);

            //Get XSManager
            var xsManager = new XSManagerRepository();
            var sharedParameterService = new SharedParameterService(commandData.Application.Application);
            var sharedParameterBindingService = new SharedParameterBindingService();
            var revitParameterGroupService = new RevitParameterGroupService();

            RecentFileService recentService = new RecentFileService("SD");
            SettingsSpatialData settings = ServiceContainer.SettingService.GetSettings().SpatialData;
            // Created once and bound to this document, then reused by every Update the window
            // raises.
            var syncService = new SpatialDataSyncService(commandData.Application.ActiveUIDocument.Document);

            DisplayUnitService displayService = new DisplayUnitService();

            ConfigurationTranslatorXml configTranslator = new ConfigurationTranslatorXml(sharedParameterService, revitParameterGroupService);
            ConfigDataRepositoryExtensible configRepository = new ConfigDataRepositoryExtensible(commandData.Application.ActiveUIDocument.Document, xsManager, configTranslator);
            ModelSetupService modelSetupService = new ModelSetupService(commandData.Application.ActiveUIDocument.Document, sharedParameterBindingService, spatialElementService);

            // Two separate file repositories share the translator. This one feeds the info service
            // and the local configuration service, and the one below is passed on as the export
            // repository.
            ConfigurationRepositoryFile configRepositoryStandalone = new ConfigurationRepositoryFile(configTranslator);
            ConfigInfoService infoService = new ConfigInfoService(configRepositoryStandalone);
            ConfigurationServiceLocal configServiceLocal = new ConfigurationServiceLocal(settings.LocalDbFolders, infoService);
            ConfigurationRepositoryFile configRepositoryExport = new ConfigurationRepositoryFile(configTranslator);

            SpatialDataConfig currentConfig;
            try
            {
                // A read failure is reported with its own message and leaves currentConfig null,
                // so the window still opens.
                currentConfig = configRepository.GetConfig(null);
            }
            catch (Exception exc)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_SD_Short, string.Format(SpatialDataResources.Error_ReadStoredConfigFailed, exc.Message));

                currentConfig = null;
            }
            // currentConfig?.OtherParameters is null when no configuration could be read.
            // StartSync throws ArgumentNullException if the view model later passes a null
            // OtherParameterSettings.
            SyncVM vm = new SyncVM(spatialElementService, spatialMappingService, areaSchemeService, currentConfig?.OtherParameters);
            vm.Update += (sender) =>
            {
                // Runs after Execute has returned and only hands the request to SpatialDataApp.
                // Nothing happens if no handler is subscribed to DoSync.
                SpatialDataApp.StartSync(sender, sender.OtherParameterSettings, syncService);
            };

            Wnd_Sync wnd = new Wnd_Sync(vm);

            WindowInteropHelper wih = new WindowInteropHelper(wnd);
            wih.Owner = commandData.Application.MainWindowHandle;

            vm.StartConfigure += () =>
            {
                //4.0.1057.x can't start new dialog while 'old' window is open -> close and reopen
                //https://forum.dynamobim.com/t/multiple-dialog-windows/111337/3
                wnd.Close();
                // The captured services, including the repository bound to this command's
                // document, are passed on unchanged. StartConfig throws if any of them is null.
                SpatialDataApp.StartConfig(configServicePublic, configServiceLocal, recentService, settings, sharedParameterService
                    , configRepository, configRepositoryExport, revitParameterGroupService, modelSetupService, configTranslator, infoService, displayService);
            };

            // Show keeps the window modeless, so Execute reports Succeeded as soon as the window
            // opens, whatever the user later does in it.
            wnd.Show();

            return Result.Succeeded;
        }

    }
}
