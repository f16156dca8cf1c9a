/*
 * Runs the equipment data configuration editor inside Revit. Execute builds the services and
 * passes them to DoConfigure: a global unit converter, a configuration repository over an XML
 * translator, public and local configuration services, and a classification database selection.
 * DoConfigure checks every dependency and fills the shared CategoryIdMap when it is empty. It then
 * shows the configure window as a child of the Revit main window and, on confirmation, saves the
 * configuration to an XML file, asking for a path if the configuration has none. In a family
 * document the saved path is written back into the document, and Execute reads it from there
 * beforehand. CmdSetup reuses DoConfigure when the user switches from setup to configuration.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.Localization;
using JALRANIX.BIT.EquipmentData.API.Services;
using JALRANIX.BIT.EquipmentData.API.Services.Implementation;
using JALRANIX.BIT.EquipmentData.Core.UI.Configure;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure;
using JALRANIX.BIT.EquipmentData.Revit.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.API;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using IExcelFileService = JALRANIX.BIT.StandardizedData.API.Services.IExcelFileService;
using JALRANIX.BIT.StandardizedData.API.Services;
using JALRANIX.BIT.StandardizedData.API.Services.Implementation;
using static JALRANIX.BIT.ClassificationManager.API.Utility;
using JALRANIX.BIT.StandardizedData.Core;
using JALRANIX.BIT.StandardizedData.Core.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BIT.Common.RevitAPI;
using BIT.Common.RevitAPI.Services;
using BIT.Common.RevitAPI.Services.Implementation;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Interop;

namespace JALRANIX.BIT.EquipmentData.Revit
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for this command, so DoConfigure starts its own
    /// one, and only when it writes the path into a family document.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdConfigure : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //set the unit converter of Api as Revit implementation
            ServiceContainer.UnitConverter = new UnitConverter();

            // The unit converter set just above is static shared state, so it must be assigned
            // before any of the services created below can use it.
            IConfigurationService configServicePublic = new ConfigurationService();

            var notifyService = new NotifyService();
            IFileDownloader fileDownloader = new FileDownloader();
            SettingsEquipmentData settings = ServiceContainer.SettingService.GetSettings().EquipmentData;
            // The "ED" key keeps this command's recent-file list apart from the "CM" list given to
            // the classification setup view model below.
            IRecentFileService recentFileService = new RecentFileService("ED");
            ISharedParameterService sharedParameterService = new SharedParameterService(commandData.Application.Application);
            IExcelFileService excelFileService = new ExcelFileService();
            ISystemExtractor groupExtractor = new SystemExtractor(new ClassificationSystemService());
            IXSManagerRepository xsmanager = new XSManagerRepository();
            IGenericValueRepository pathRepository;
            IRevitParameterGroupService parameterGroupService = new RevitParameterGroupService();
            // Without an active document there is nowhere to keep the configuration path, so an
            // empty repository is used; otherwise the repository is bound to the active document.
            if (commandData.Application.ActiveUIDocument == null)
                pathRepository = new DBPathRepositoryEmpty();
            else
                pathRepository = new DBPathRepositoryExtensible(commandData.Application.ActiveUIDocument.Document, SoftwareTitles.EquipmentData, xsmanager);

            // The same database service instance is handed to the XML translator and to the
            // classification selection view model, so both work against one data source.
            var dbService = new BIT.StandardizedData.API.Services.Implementation.ClassificationDatabaseService(new DbPublicDataService(configServicePublic));
            var localCache = new LocalCacheService(fileDownloader);
            // The translator gets the shared parameter, cache, Excel and parameter group services
            // it needs to turn XML into a configuration and back; the repository built on it is
            // used for loading, for the info service and for the final save.
            var configTranslator = new ConfigurationTranslatorXml(sharedParameterService, dbService, groupExtractor, localCache, excelFileService, parameterGroupService);
            var configRepository = new ConfigurationRepository(configTranslator);
            var downloadService = new DownloadService(localCache);

            // The classification selection wraps a SetupVM that gets an empty first argument and
            // its own "CM" recent-file list.
            ClassificationDatabaseSelectionVM classificationVM =
                new ClassificationDatabaseSelectionVM(new SetupVM(
                string.Empty, notifyService, dbService, settings, new RecentFileService("CM"), configServicePublic, downloadService)
                , dbService
                , EquipmentDataResources.Label_CreateConfiguration);
            var displayUnitService = new DisplayUnitService();

            var configInfoService = new ConfigInfoService(configRepository);
            // The local configuration service searches the folders listed in
            // settings.LocalDbFolders and reads configuration details through the info service.
            var configServiceLocal = new ConfigurationServiceLocal(settings.LocalDbFolders, configInfoService);

            // A stored path is read only for family documents, matching DoConfigure, which writes
            // it back only for family documents; a project document or no document gives null.
            string path = commandData.Application.ActiveUIDocument != null
                 && commandData.Application.ActiveUIDocument.Document.IsFamilyDocument
                 ? pathRepository.GetStoredValue() : null;

            EquipmentDataConfig config;
            // Any exception from DoConfigure, including its argument checks and the missing
            // directory or shared parameter file check, becomes an error box and Failed instead of
            // reaching Revit.
            try
            {
                config = DoConfigure(commandData.Application, configServicePublic, configServiceLocal, recentFileService, settings, sharedParameterService, classificationVM, localCache, excelFileService, groupExtractor, configRepository, pathRepository, parameterGroupService, configInfoService, displayUnitService, downloadService, path);
            }
            catch (Exception ex)
            {
                AutodeskMessagebox.Show(
                    CommonResources.Application_Title_ED_Short,
                    CommonResources.Error_SetupFailed_Title,
                    string.Format(CommonResources.Error_SetupFailed_Description, ex.Message)
                    , AutodeskMessagebox.AutodeskMessageboxImages.Error);
                return Result.Failed;
            }
            // DoConfigure returns null when the configure window or the save dialog is cancelled,
            // which is reported to Revit as Cancelled.
            return config != null ? Result.Succeeded : Result.Cancelled;

        }

        /// <summary>
        /// Shows the configure window seeded with storedPath and returns the saved configuration,
        /// or null if the user cancels. It is public and static so CmdSetup can call it with its
        /// own services.
        /// </summary>
        public static EquipmentDataConfig DoConfigure(UIApplication revitApp, IConfigurationService configServicePublic, IConfigurationService configServiceLocal, IRecentFileService recentFileService, JALRANIX.BIT.Common.API.DataModel.SettingsEquipmentData settings, ISharedParameterService sharedParameterService, ClassificationDatabaseSelectionVM classificationVM, ILocalCacheService localCacheService, IExcelFileService excelFileService, ISystemExtractor groupExtractor, IConfigurationRepository configRepository, IGenericValueRepository pathRepository, IRevitParameterGroupService parameterGroupService, IConfigInfoService infoService, IDisplayUnitService displayUnitService, IDownloadService downloadService, string storedPath)
        {
            // Every parameter except storedPath must be non-null; all of them are checked before
            // any document is opened or any window is shown.
            if (revitApp == null)
                throw new ArgumentNullException("revitApp");
            if (configServicePublic == null)
                throw new ArgumentNullException("configServicePublic");
            if (configServiceLocal == null)
                throw new ArgumentNullException("configServiceLocal");
            if (recentFileService == null)
                throw new ArgumentNullException("recentFileService");
            if (settings == null)
                throw new ArgumentNullException("settings");
            if (sharedParameterService == null)
                throw new ArgumentNullException("sharedParameterService");
            if (classificationVM == null)
                throw new ArgumentNullException("classificationVM");
            if (localCacheService == null)
                throw new ArgumentNullException("localCacheService");
            if (excelFileService == null)
                throw new ArgumentNullException("excelFileService");
            if (groupExtractor == null)
                throw new ArgumentNullException("groupExtractor");
            if (configRepository == null)
                throw new ArgumentNullException("configRepository");
            if (pathRepository == null)
                throw new ArgumentNullException("pathRepository");
            if (parameterGroupService == null)
                throw new ArgumentNullException("parameterGroupService");
            if (infoService == null)
                throw new ArgumentNullException("infoService");
            if (displayUnitService == null)
                throw new ArgumentNullException("displayUnitService");
            if (downloadService == null)
                throw new ArgumentNullException("downloadService");

            if (CategoryIdMap.Count == 0)
            {
                // CategoryIdMap was not loaded previously, so create it now
                var isTempDocActive = revitApp.ActiveUIDocument == null;
                // With no active document, a temporary metric project document is created only to
                // build the category map.
                var currentDoc = revitApp.ActiveUIDocument?.Document ?? revitApp.Application.NewProjectDocument(UnitSystem.Metric);

                // The entries are copied one by one into the static CategoryIdMap, which later
                // runs and other commands then reuse instead of rebuilding it.
                var map = currentDoc.CreateCategoryIdMap();
                foreach (var mapEntry in map)
                {
                    CategoryIdMap.Add(mapEntry.Key, mapEntry.Value);
                }

                if (isTempDocActive)
                {
                    // Passing false closes the temporary document without saving, so it leaves no
                    // file behind.
                    currentDoc.Close(false);
                }
            }

            // The view model gets the storedPath so the window can start from the configuration
            // last saved for this family; a null path starts without one.
            ConfigureVM vm = new ConfigureVM(configServicePublic, configServiceLocal, recentFileService, settings, sharedParameterService, classificationVM, localCacheService, excelFileService, groupExtractor, configRepository, parameterGroupService, infoService, displayUnitService, downloadService, ServiceManagerStandardizedData.ManagerService, storedPath);
            Wnd_Configure wnd = new Wnd_Configure(vm);
            // Setting the Revit main window as owner keeps the dialog on top of Revit and ties it
            // to that window while it is modal.
            WindowInteropHelper helper = new WindowInteropHelper(wnd);
            helper.Owner = revitApp.MainWindowHandle;

            // ShowDialog returns a nullable bool; null is treated like false, so only an explicit
            // true continues to the save.
            if (wnd.ShowDialog() ?? false)
            {
                var path = vm.CurrentConfig.FilePath;
                // A new configuration has no file path yet, so the user is asked for one;
                // cancelling that dialog returns null even though the configure window was
                // confirmed.
                if (string.IsNullOrEmpty(path))
                {
                    SaveFileDialog dialog = new SaveFileDialog
                    {
                        AddExtension = true,
                        CheckPathExists = true,
                        DefaultExt = ".xml",
                        DereferenceLinks = true,
                        Filter = "Equipment Data Configuration Files (*.xml)|*.xml",
                        OverwritePrompt = true,
                        Title = CommonResources.Title_ConfigSaveLocation,
                    };
                    if (dialog.ShowDialog() != true)
                    {
                        return null;
                    }
                    path = dialog.FileName;
                }

                // For "C:\Configs\pumps.xml" this gives "C:\Configs"; a root path such as "C:\"
                // gives null, and a bare file name gives an empty string, and both cases throw
                // below.
                var displayRootPath = Path.GetDirectoryName(path);
                if (string.IsNullOrWhiteSpace(displayRootPath) 
                    || vm.CurrentConfig.SharedParameterFile == null)
                    throw new InvalidOperationException(CommonResources.Error_InvalidDirectoryOrSharedParameterFile);

                // The directory of the target file is set on the shared parameter file before
                // SaveConfig, so the save uses the location the configuration is being written to.
                vm.CurrentConfig.SharedParameterFile.SetDisplayRootPath(displayRootPath);
                configRepository.SaveConfig(vm.CurrentConfig, path);

                // Only family documents keep the path, which is what Execute and CmdSetup read
                // back on the next run.
                if (revitApp.ActiveUIDocument != null && revitApp.ActiveUIDocument.Document.IsFamilyDocument)
                {
                    // Under manual transaction mode the document can only be changed inside an
                    // open transaction, so StoreValue runs between Start and Commit.
                    using (var t = new Transaction(revitApp.ActiveUIDocument.Document, EquipmentDataResources.TransactionName_SaveConfigPath))
                    {
                        t.Start();
                        pathRepository.StoreValue(path);
                        t.Commit();
                    }
                }
                return vm.CurrentConfig;
            }
            return null;
        }
    }
}
