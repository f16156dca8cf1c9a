/*
 * Runs the spatial data configuration for the active project. It builds the Revit-backed services,
 * reads the configuration stored in the document and shows the configuration dialog modally over
 * Revit. If the user confirms, it writes the result back in two separate transactions. Execute
 * only assembles the dependencies and turns the outcome into a Result. DoConfigure holds the
 * dialog-and-save sequence and is public static, so it can also be called with services built
 * elsewhere. Read errors are reported and the dialog still opens without a configuration, while
 * any exception escaping DoConfigure is shown as a setup failure.
 */
namespace JALRANIX.BIT.SpatialData.Revit
{
    using System;
    using JALRANIX.BIT.Common.API;
    using JALRANIX.BIT.Common.API.DataModel;
    using JALRANIX.BIT.Common.API.Services.Implementation;
    using JALRANIX.BIT.SpatialData.API.DataModel;
    using JALRANIX.BIT.SpatialData.Revit.API.Services.Implementation;
    using JALRANIX.BIT.Common.API.Services;
    using JALRANIX.BIT.SpatialData.API.Services.Implementation;
    using global::BIT.Common.RevitAPI.Services.Implementation;
    using JALRANIX.BIT.SpatialData.API.Localization;
    using JALRANIX.BIT.Common.Core;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using JALRANIX.BIT.SpatialData.Core.ViewModel.Configure;
    using JALRANIX.BIT.SpatialData.Core.UI.Configure;
    using System.Windows.Interop;
    using JALRANIX.BIT.Common.API.Localization;
    using JALRANIX.BIT.StandardizedData.Core;


    //Use TransactionMode.Manual to be able to prevent undo of DefaultSettingsService
    [Transaction(TransactionMode.Manual)]
    public class CmdConfigure : IExternalCommand
    {
        /// <summary>
        /// Returns Succeeded only when DoConfigure hands back a configuration. A cancelled dialog
        /// yields null and therefore Failed, which is the same result as an exception.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Replaces the process-wide ServiceContainer converter before any service is built, so
            // code that reads ServiceContainer.UnitConverter during this command gets the Revit
            // implementation.
            ServiceContainer.UnitConverter = new global::BIT.Common.RevitAPI.Services.Implementation.UnitConverter();

            IConfigurationService configServicePublic = new ConfigurationService();
            // Settings come from the shared setting service, and their LocalDbFolders drive the
            // local configuration service below.
            SettingsSpatialData settings = ServiceContainer.SettingService.GetSettings().SpatialData;
            IRecentFileService recentFileService = new RecentFileService("SD");
            ISharedParameterService sharedParameterService = new SharedParameterService(commandData.Application.Application);
            XSManagerRepository xsManager = new XSManagerRepository();
            RevitParameterGroupService revitParameterGroupService = new RevitParameterGroupService();
            SharedParameterBindingService sharedParameterBindingService = new SharedParameterBindingService();
            // ActiveUIDocument is dereferenced here and below without a null check, so the command
            // assumes an open document.
            SpatialElementService spatialElementService = new SpatialElementService(commandData.Application.ActiveUIDocument.Document);
            DisplayUnitService displayService = new DisplayUnitService();

            // One translator instance is shared by the in-document repository and the file
            // repository, so both convert configurations the same way.
            ConfigurationTranslatorXml translator = new ConfigurationTranslatorXml(sharedParameterService, revitParameterGroupService);
            // Reads and writes the configuration stored inside the active document. DoConfigure
            // uses it only for the initial read and the final save.
            ConfigDataRepositoryExtensible configRepository = new ConfigDataRepositoryExtensible(commandData.Application.ActiveUIDocument.Document, xsManager, translator);
            ConfigurationRepositoryFile configRepositoryExport = new ConfigurationRepositoryFile(translator);
            ModelSetupService modelSetupService = new ModelSetupService(commandData.Application.ActiveUIDocument.Document, sharedParameterBindingService, spatialElementService);

            // The info service reads configuration files through the export repository, and the
            // local configuration service combines it with the folders from the settings.
            ConfigInfoService configInfoService = new ConfigInfoService(configRepositoryExport);
            ConfigurationServiceLocal configServiceLocal = new ConfigurationServiceLocal(settings.LocalDbFolders, configInfoService);

            SpatialDataConfig currentConfig;
            try
            {
                // Every service built above goes in, plus the standardized data manager from its
                // shared service manager and the active document.
                currentConfig = DoConfigure(configServicePublic, configServiceLocal, recentFileService, settings, sharedParameterService
                    , configRepository, configRepositoryExport, revitParameterGroupService, modelSetupService, translator, configInfoService, displayService
                    , ServiceManagerStandardizedData.ManagerService, commandData.Application.ActiveUIDocument.Document);
            }
            catch (Exception exc)
            {
                // The message interpolates only the exception text, and the command then ends as
                // Failed.
                AutodeskMessagebox.Show(CommonResources.Application_Title_SD_Short, CommonResources.Error_SetupFailed_Title
                    , string.Format(CommonResources.Error_SetupFailed_Description, exc.Message));

                return Result.Failed;
            }

            if (currentConfig != null)
            {
                return Result.Succeeded;
            }

            return Result.Failed;
        }

        /// <summary>
        /// Checks every service argument except the document and reads the stored configuration. It
        /// then runs the modal dialog and, on OK, saves and applies the edited configuration.
        /// Returns null when the dialog is not confirmed.
        /// </summary>
        public static SpatialDataConfig DoConfigure(IConfigurationService configServicePublic, IConfigurationService configServiceLocal
            , IRecentFileService recentFileService, SettingsSpatialData settings, ISharedParameterService sharedParameterService
            , SpatialData.API.Services.IConfigurationRepository configRepository, SpatialData.API.Services.IConfigurationRepository configRepositoryExport
            , IRevitParameterGroupService revitParameterGroupService, SpatialData.API.Services.IModelSetupService modelSetupService, SpatialData.API.Services.IConfigurationTranslator configurationTranslator
            , IConfigInfoService infoService, IDisplayUnitService displayUnitService,
            StandardizedData.Core.Services.IManagerService managerService, Autodesk.Revit.DB.Document doc)
        {
            // doc is not checked here. A null document therefore fails later, when the dialog
            // owner is set from doc.Application.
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
            if (managerService == null) throw new ArgumentNullException(nameof(managerService));

            SpatialDataConfig currentConfig;
            try
            {
                // Null is passed straight to GetConfig. A failure is shown to the user and the
                // dialog opens with a null configuration instead of aborting.
                currentConfig = configRepository.GetConfig(null);
            }
            catch (Exception exc)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_SD_Short, string.Format(SpatialDataResources.Error_ReadConfigFailed, exc.Message));

                currentConfig = null;
            }

            //Needed as long as exports could be made from revit or standalone
            SpatialData.API.Services.Implementation.ConfigurationRepositoryFile configRepositoryStandalone = new SpatialData.API.Services.Implementation.ConfigurationRepositoryFile(configurationTranslator);

            // The view model never receives the in-document repository. It works on currentConfig
            // and the file-based repositories, and the document is written only after the dialog
            // closes.
            ConfigureVM vm = new ConfigureVM(configServicePublic, configServiceLocal, recentFileService, settings, sharedParameterService
                , configRepositoryStandalone, configRepositoryExport, revitParameterGroupService, infoService, displayUnitService, managerService, currentConfig);

            System.Windows.Window wnd = new Wnd_Configure(vm);
            var wih = new WindowInteropHelper(wnd);
            // Setting the WPF window owner to Revit's main window handle keeps the dialog above
            // Revit. The UIApplication is rebuilt from doc.Application, so this also works when
            // DoConfigure is called from an external event.
            wih.Owner = new UIApplication(doc.Application).MainWindowHandle;
            // ShowDialog returns false or null when the window is cancelled or closed, and both
            // cases are treated as cancel.
            bool? result = wnd.ShowDialog();
            if (result != true)
            {
                return null;
            }

            // Saving and validating bound parameters share one transaction. If either step throws,
            // the transaction is disposed without a commit and Revit rolls both changes back.
            using (Transaction transaction = new Transaction(doc, SpatialDataResources.TransactionName_SetupSpatialData))
            {
                transaction.Start();

                configRepository.SaveConfig(vm.CurrentConfig, null);

                // Checks the parameters bound in the model against the edited configuration,
                // inside the same transaction as the save.
                modelSetupService.ValidateBoundParameters(vm.CurrentConfig);

                transaction.Commit();
            }

            //To avoid following error message when setting default values are changed in the project:
            //'IDefaultSettingsService.SaveAsDefaultObject() in more then 1 service at the same time , Result in double values.'
            //DefaultSettingsService.SaveAsDefaultObject() should be called after transaction has been committed

            using (Transaction transaction = new Transaction(doc, SpatialDataResources.TransactionName_SetSpatialDataDefaults))
            {
                transaction.Start();

                // SetDefaults runs in its own, later transaction. An exception here leaves the
                // already committed configuration in place and propagates to the caller.
                modelSetupService.SetDefaults(vm.CurrentConfig);

                transaction.Commit();
            }

            // The edited configuration is returned to signal success, and Execute only tests it
            // for null.
            return vm.CurrentConfig;
        }

    }

}
