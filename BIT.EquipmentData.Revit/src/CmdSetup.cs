/*
 * Applies an equipment data configuration to one or more Revit families. Execute builds mostly the
 * same services as CmdConfigure, adds family type, parameter binding and family setup services,
 * and feeds a FamilySetupVM shown in the setup window. If the active document is a saved family,
 * it is preselected, and a stored configuration path is read from it. The window's StartConfigure
 * event closes it and runs CmdConfigure.DoConfigure. After a confirmed dialog, the chosen families
 * are processed with the selected configuration, system value and parameter settings while a
 * progress dialog shows updates. Per-family failures are listed as a warning, but other errors
 * close the progress dialog and return Failed.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.EquipmentData.API.Localization;
using JALRANIX.BIT.EquipmentData.API.Services;
using JALRANIX.BIT.EquipmentData.API.Services.Implementation;
using JALRANIX.BIT.EquipmentData.Core.UI.Execute;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Execute;
using JALRANIX.BIT.EquipmentData.Revit.API.Services.Implementation;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using IExcelFileService = JALRANIX.BIT.StandardizedData.API.Services.IExcelFileService;
using IClassificationSystemService = JALRANIX.BIT.StandardizedData.API.Services.IClassificationSystemService;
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
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Interop;

namespace JALRANIX.BIT.EquipmentData.Revit
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for this command; family changes are left to
    /// the family setup service.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdSetup : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The global unit converter is replaced before any service below is created, the same
            // as in CmdConfigure.
            JALRANIX.BIT.Common.API.ServiceContainer.UnitConverter = new UnitConverter();
            // The binding service is used only by the family setup service created below.
            ISharedParameterBindingService paramBindingService = new SharedParameterBindingService();

            IConfigurationService configServicePublic = new ConfigurationService();

            IClassificationSystemService classificationService = new ClassificationSystemService();
            IFileDownloader fileDownloader = new FileDownloader();
            IExcelFileService excelFileService = new ExcelFileService();
            IXSManagerRepository xsmanager = new XSManagerRepository();
            IRevitParameterGroupService parameterGroupService = new RevitParameterGroupService();
            // This "ED" recent-file list is also handed to DoConfigure, so the setup and configure
            // steps share one list.
            IRecentFileService recentService = new RecentFileService("ED");
            NotifyService notifyService = new NotifyService();
            SettingsEquipmentData settings = JALRANIX.BIT.Common.API.ServiceContainer.SettingService.GetSettings().EquipmentData;
            IDisplayUnitService displayUnitService = new DisplayUnitService();

            IFamilyTypesService familyService = new FamilyTypeService(commandData.Application.Application);
            ISharedParameterService sharedParameterService = new SharedParameterService(commandData.Application.Application);
            var familySetupService = new FamilySetupService(commandData.Application.Application, paramBindingService);
            var localCacheService = new LocalCacheService(fileDownloader);
            var dbService = new BIT.StandardizedData.API.Services.Implementation.ClassificationDatabaseService(new DbPublicDataService(configServicePublic));
            var groupExtractor = new SystemExtractor(classificationService);
            var downloadService = new DownloadService(localCacheService);
            IGenericValueRepository pathRepository;
            // Without an active document an empty repository is used; otherwise the repository is
            // bound to the active document, as in CmdConfigure.
            if (commandData.Application.ActiveUIDocument == null)
                pathRepository = new DBPathRepositoryEmpty();
            else
                pathRepository = new DBPathRepositoryExtensible(commandData.Application.ActiveUIDocument.Document, SoftwareTitles.EquipmentData, xsmanager);

            var configTranslator = new ConfigurationTranslatorXml(sharedParameterService, dbService, groupExtractor, localCacheService, excelFileService, parameterGroupService);
            var configRepository = new ConfigurationRepository(configTranslator);

            // This selection view model is used only if the user switches to configuration through
            // StartConfigure.
            ClassificationDatabaseSelectionVM classificationVM =
                            new ClassificationDatabaseSelectionVM(new SetupVM(
                            string.Empty, notifyService, dbService, settings, new RecentFileService("CM"), configServicePublic, downloadService)
                            , dbService
                            , EquipmentDataResources.Label_CreateConfiguration);

            ConfigInfoService infoService = new ConfigInfoService(configRepository);
            var configServiceLocal = new ConfigurationServiceLocal(settings.LocalDbFolders, infoService);


            // The stored path is read only from family documents, which are the only documents
            // DoConfigure writes it to.
            string path = commandData.Application.ActiveUIDocument != null
                 && commandData.Application.ActiveUIDocument.Document.IsFamilyDocument
                 ? pathRepository.GetStoredValue() : null;

            // The setup view model gets the stored path, or null when the active document is not a
            // family or there is no document.
            var vmSetup = new FamilySetupVM(
                familyService,
                configServicePublic,
                configServiceLocal,
                recentService,
                settings,
                configRepository,
                localCacheService,
                excelFileService,
                groupExtractor,
                infoService,
                downloadService,
                ServiceManagerStandardizedData.ManagerService,
                path);

            if (commandData.Application.ActiveUIDocument != null)
            {
                Document currentDoc = commandData.Application.ActiveUIDocument.Document;
                // Only a family that has been saved has a non-empty PathName; for
                // "C:\Families\Pump.rfa" the entry is named "Pump".
                if (currentDoc.IsFamilyDocument
                    && !string.IsNullOrEmpty(currentDoc.PathName))
                {
                    vmSetup.FamilySelection.Families.Add(new EquipmentData.API.DataModel.FamilyData(currentDoc.PathName, Path.GetFileNameWithoutExtension(currentDoc.PathName) ?? EquipmentDataResources.Default_UnsavedFamily));
                }
            }

            // The category map is filled before the setup window opens, using a temporary project
            // document that is closed without saving when no document is active.
            if (CategoryIdMap.Count == 0)
            {
                // CategoryIdMap was not loaded previously, so create it now
                var isTempDocActive = commandData.Application.ActiveUIDocument == null;
                var currentDoc = commandData.Application.ActiveUIDocument?.Document ?? commandData.Application.Application.NewProjectDocument(UnitSystem.Metric);

                var map = currentDoc.CreateCategoryIdMap();
                foreach (var mapEntry in map)
                {
                    CategoryIdMap.Add(mapEntry.Key, mapEntry.Value);
                }

                if (isTempDocActive)
                {
                    currentDoc.Close(false);
                }
            }

            Wnd_Setup wnd = new Wnd_Setup(vmSetup);
            // Making the Revit main window the owner keeps the setup dialog on top of Revit while
            // it is modal.
            var wndHelper = new WindowInteropHelper(wnd);
            wndHelper.Owner = commandData.Application.MainWindowHandle;

            // The setup window is closed first, then DoConfigure runs with no stored path and its
            // returned configuration is discarded; the command's result then depends on what
            // ShowDialog of the closed setup window returns.
            vmSetup.StartConfigure += () =>
            {
                wnd.Close();
                CmdConfigure.DoConfigure(commandData.Application, configServicePublic, configServiceLocal, recentService, settings, sharedParameterService, classificationVM, localCacheService, excelFileService, groupExtractor, configRepository, pathRepository, parameterGroupService, infoService, displayUnitService, downloadService, null);
            };

            // Anything but an explicit true, whether false or null, ends the command as Cancelled
            // before any family is touched.
            if (wnd.ShowDialog() != true)
            {
                return Result.Cancelled;
            }
            // The dialog is declared outside the try block so the catch block can still close it.
            Dlg_Progress progressDialog = null;
            try
            {
                progressDialog = new Dlg_Progress(string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_ED_Short));
                // Progress events from the setup service go straight to the progress dialog. The
                // dialog is shown before the checks below and is closed again if one of them throws.
                familySetupService.ProgressChanged += (percent, description) => progressDialog.UpdateProgress(percent, description);
                progressDialog.Show();

                // These checks throw into the catch below, which closes the progress dialog and
                // shows the resource message as an error.
                if (vmSetup.CurrentConfig == null)
                {
                    throw new InvalidOperationException(EquipmentDataResources.Error_ConfigNotSelected);
                }
                if (vmSetup.ValueSelection.System == null)
                {
                    throw new InvalidOperationException(EquipmentDataResources.Error_NoSystemSet);
                }

                // Failures of single families are gathered in the exceptions dictionary, keyed by
                // family, rather than stopping the run, so the other families are still processed.
                familySetupService.ProcessFamilies(
                    vmSetup.FamilySelection.Families,
                    vmSetup.CurrentConfig,
                    vmSetup.ValueSelection.System.SelectedValue,
                    vmSetup.OtherParametersSettings.ParameterSettings,
                    out Dictionary<EquipmentData.API.DataModel.FamilyData, Exception> exceptions);

                // The progress dialog is closed before any message box appears, so the warning is
                // not shown behind it.
                progressDialog.Close();

                // Partial failure still ends as Succeeded; each failed family becomes one line
                // such as "Pump - message" in the warning text.
                if (exceptions.Any())
                {
                    AutodeskMessagebox.Show(
                        CommonResources.Application_Title_ED_Short,
                        EquipmentDataResources.Error_FamilyProcessingFailed_Title,
                        string.Format(EquipmentDataResources.Error_FamilyProcessingFailed_Description, string.Join("\n", exceptions.Select(x => x.Key.Name + " - " + x.Value.Message)))
                        , AutodeskMessagebox.AutodeskMessageboxImages.Warning);
                }

            }
            catch (Exception ex)
            {
                // The null-conditional covers an exception from the progress dialog constructor,
                // which leaves the variable null.
                progressDialog?.Close();
                AutodeskMessagebox.Show(
                    CommonResources.Application_Title_ED_Short,
                    EquipmentDataResources.Error_FamilySetupFailed_Title,
                    string.Format(EquipmentDataResources.Error_FamilySetupFailed_Description, ex.Message)
                    , AutodeskMessagebox.AutodeskMessageboxImages.Error);
                return Result.Failed;
            }
            // Reached when the dialog was confirmed and processing finished, even if some families
            // were listed in the warning.
            return Result.Succeeded;
        }
    }
}
