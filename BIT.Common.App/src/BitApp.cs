/*
 * Runs as a Revit external application: at startup it builds one ribbon tab that holds a panel per
 * module (equipment data, spatial data, standardized data, model checker, COBie) plus an info
 * panel. OnStartup first attaches an assembly resolver, then wires each module's Revit events and
 * ExternalEvents, then creates the panels. Spatial-data sync and configure requests reach Revit
 * through long-lived handlers: a module event copies its arguments onto a handler object and
 * raises the matching ExternalEvent, and Revit runs that handler later in a valid API context.
 * Every button comes from GetDirectories, which yields the module DLL path for the command and a
 * sibling Resources folder for its icons.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.Revit.Shell;
using JALRANIX.BIT.EquipmentData.Core;
using JALRANIX.BIT.EquipmentData.Revit;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.Revit;
using JALRANIX.BIT.ModelChecker.Revit.Availability;
using JALRANIX.BIT.ModelChecker.Revit.ExCommands;
using JALRANIX.BIT.SpatialData.API.Services;
using JALRANIX.BIT.SpatialData.Core;
using JALRANIX.BIT.SpatialData.Core.ViewModel.Execute;
using JALRANIX.BIT.SpatialData.Revit;
using JALRANIX.BIT.SpatialData.Revit.ExternalEvents;
using JALRANIX.BIT.StandardizedData.API;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.StandardizedData.Revit;
using JALRANIX.BIT.StandardizedData.Revit.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Revit.Commands;
using JALRANIX.BIT.StandardizedData.Revit.Services;
using JALRANIX.BIT.StandardizedData.Revit.Services.Implementation;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using JalranixCoBieApi = JALRANIX.BIT.COBie.API.Constants;
using JalranixEdConstants = JALRANIX.BIT.EquipmentData.Core.Constants;
using JalranixMcApi = JALRANIX.BIT.ModelChecker.API.Constants;
using JalranixMcUtility = JALRANIX.BIT.ModelChecker.API.Utility;
using JalranixSdConstants = JALRANIX.BIT.SpatialData.Core.Constants;
using JalranixStdConstants = JALRANIX.BIT.StandardizedData.API.Constants;
using AvailConfigurator = JALRANIX.BIT.ModelChecker.Revit.Availability.AvailConfigurator;

namespace JALRANIX.BIT.Common.App {
    [Journaling(JournalingMode.NoCommandData)]
    public class BitApp : IExternalApplication {
        /// <summary>
        /// ExternalEvent for spatial-data sync, created once in RegisterSD and raised by the DoSync
        /// lambda on every request. The same handler instance is reused for every request, so each
        /// request overwrites the previous one's arguments. If DoSync fires again while a raise is
        /// still pending, the handler runs once and sees only the latest arguments.
        /// </summary>
        private ExternalEvent _eventSDSync;
        /// <summary>
        /// ExternalEvent for spatial-data configuration, created once in RegisterSD and raised by
        /// the DoConfigure lambda. It follows the same reuse rule as _eventSDSync: the last set of
        /// services assigned before Revit runs the handler is the set the handler uses.
        /// </summary>
        private ExternalEvent _eventSDConfig;

        /// <summary>
        /// Reports success to Revit on exit; no other shutdown steps are performed.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application) {
            return Result.Succeeded;
        }

        /// <summary>
        /// The assembly resolver is attached before anything else, so module assemblies and their
        /// dependencies can be found in this add-in's folder while the registration and panel code
        /// below touches their types. Registration comes before panel creation, and the panels are
        /// created in the order they should appear on the tab.
        /// </summary>
        public Result OnStartup(UIControlledApplication application) {
            //这里设置事件侦听 OnStartup 里
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            // The one localized title is passed to every AddPanel call, so all panels land on the
            // same tab.
            string tabName = CommonResources.Application_Title_BIT;

            // CreateRibbonTab throws when a tab with that name already exists. The catch takes
            // every exception, so any other failure here is also ignored and startup goes on. If
            // the tab really is missing, the CreateRibbonPanel calls below then fail.
            try {
                application.CreateRibbonTab(tabName);
            }
            catch {
                // Tab可能已存在，忽略异常
            }

            // Only SD, CM and MC attach handlers or create ExternalEvents. RegisterED and
            // RegisterCE have empty bodies.
            RegisterED();
            RegisterSD();
            RegisterCM(application);
            RegisterMC(application);
            RegisterCE();

            // Revit places panels left to right in creation order. AddPanelMC may insert an extra
            // Configurator panel, which then sits between the model checker and COBie panels.
            AddPanelED(application, tabName);
            AddPanelSD(application, tabName);
            AddPanelCM(application, tabName);
            AddPanelMC(application, tabName);
            AddPanelCE(application, tabName);
            AddPanelInfo(application, tabName);
            // Only the tab creation is guarded. An exception from any registration or panel call
            // propagates out of OnStartup before this return is reached.
            return Result.Succeeded;
        }

        /// <summary>
        /// Subscribes the static CMApp handlers to Idling and to the document opened, created and
        /// closed events, then gives CMApp its ExternalEvent. ExternalEvent.Create is called here
        /// because OnStartup is a valid Revit API context for creating external events.
        /// </summary>
        private void RegisterCM(UIControlledApplication application) {
            application.Idling += StandardizedData.Revit.App.CMApp.Idling;
            application.ControlledApplication.DocumentClosed += StandardizedData.Revit.App.CMApp.DocumentClosed;
            application.ControlledApplication.DocumentOpened += StandardizedData.Revit.App.CMApp.DocumentOpened;
            application.ControlledApplication.DocumentCreated += StandardizedData.Revit.App.CMApp.DocumentCreated;
            // One handler chain is built and stored in the static EventAssign, so every raise
            // reuses it. The chain nests a CobieDataService inside an ApplyService inside an
            // ExtEventAssign.
            StandardizedData.Revit.App.CMApp.EventAssign = ExternalEvent.Create(
                new ExtEventAssign(new ApplyService(new CobieDataService())));
        }

        private void RegisterCE() {
        }


        /// <summary>
        /// The Idling subscription is attached first, and then MCApp.OnStartup receives the same
        /// application object to do its own setup.
        /// </summary>
        private void RegisterMC(UIControlledApplication application) {
            application.Idling += ModelChecker.Revit.MCApp.Idling;
            MCApp.OnStartup(application);
        }

        private void RegisterED() {
            // no eventing... at this time
        }



        /// <summary>
        /// Creates one handler and one ExternalEvent for sync and for configure, then subscribes
        /// lambdas to the static SpatialDataApp events. Raise returns at once and Revit runs the
        /// handler later, so whoever fires DoSync or DoConfigure gets no synchronous result from
        /// the handler.
        /// </summary>
        private void RegisterSD() {
            //Sync 外部事件
            var sdSyncHandler = new EventSync();
            // The event is kept in a field so the lambda below can raise it on every DoSync, not
            // just once.
            _eventSDSync = ExternalEvent.Create(sdSyncHandler);
            // The handler fields are filled in before Raise, so when Revit runs the handler it
            // sees the view model, parameters and sync service of this request.
            SpatialDataApp.DoSync += (vm, otherParameters, syncService) => {
                sdSyncHandler.ActiveVM = vm;
                // The handler's list is cleared before refilling, so parameters from an earlier
                // sync don't pile up. Example: a first request with two parameters and a second
                // with one leaves exactly one parameter in the list.
                sdSyncHandler.OtherParameters.Clear();
                sdSyncHandler.OtherParameters.AddRange(otherParameters);
                sdSyncHandler.SpatialDataSyncService = syncService;
                // Raise is called last, after every field is set. If an earlier raise is still
                // pending, this request's values replace it rather than queuing a second run.
                _eventSDSync.Raise();
            };


            //Config 外部事件
            var sdConfigHandler = new EventConfig();
            // Kept in a field for the same reason as the sync event: the DoConfigure lambda raises
            // it each time configuration is requested.
            _eventSDConfig = ExternalEvent.Create(sdConfigHandler);
            // The lambda copies each service passed with the request onto the handler's matching
            // property. The handler therefore carries no state of its own beyond what the latest
            // request supplied.
            SpatialDataApp.DoConfigure += (configServicePublic, configServiceLocal, recentFileService, settings,
                                           sharedParameterService, configRepository, configRepositoryExport,
                                           revitParameterGroupService, modelSetupService, configurationTranslator,
                                           infoService, displayUnitService) => {
                sdConfigHandler.ConfigServicePublic = configServicePublic;
                sdConfigHandler.ConfigServiceLocal = configServiceLocal;
                sdConfigHandler.RecentFileService = recentFileService;
                sdConfigHandler.Settings = settings;
                sdConfigHandler.SharedParameterService = sharedParameterService;
                sdConfigHandler.ConfigRepository = configRepository;
                sdConfigHandler.ConfigRepositoryExport = configRepositoryExport;
                sdConfigHandler.RevitParameterGroupService = revitParameterGroupService;
                sdConfigHandler.ModelSetupService = modelSetupService;
                sdConfigHandler.ConfigurationTranslator = configurationTranslator;
                sdConfigHandler.ConfigInfoService = infoService;
                sdConfigHandler.DisplayUnitService = displayUnitService;
                // The event is raised only after all the assignments above, so the handler never
                // runs with a mix of services from two requests.
                _eventSDConfig.Raise();
            };
        }

        /// <summary>
        /// Builds the equipment-data panel with its configure and setup buttons. Each
        /// PushButtonData gives Revit the DLL path and the full name of the command class, so Revit
        /// loads the command from the module assembly rather than from this one.
        /// </summary>
        private void AddPanelED(UIControlledApplication application, string tabName) {
            var ribbonPanelED = application.CreateRibbonPanel(tabName, CommonResources.Application_Title_ED_Short);

            // The DLL path comes from the assembly of AvailEquipmentData. Revit looks up both the
            // command class and the availability class in that one file, so both must live in it.
            GetDirectories(typeof(AvailEquipmentData).Assembly, out string edDllFile, out string edResourceDir);

            // The first argument is the button's internal name and is separate from the localized
            // text the user sees. Icons are loaded from absolute file URIs built from the module's
            // Resources folder: the 16-pixel file for Image and the 32-pixel file for LargeImage.
            var pushButtonConfigure = new PushButtonData(
                "EDConfigure",
                CMResources.Ribbon_CommandName_CreateConfig,
                edDllFile,
                typeof(EquipmentData.Revit.CmdConfigure).FullName) {
                    Image = new BitmapImage(new Uri(Path.Combine(edResourceDir, "Icon_R_ED_Configure_16.png"),
                                                    UriKind.Absolute)),
                    LargeImage = new BitmapImage(new Uri(Path.Combine(edResourceDir, "Icon_R_ED_Configure_32.png"),
                                                         UriKind.Absolute)),
                    ToolTip = CMResources.Ribbon_CommandTooltip_ConfigureEquipmentData,
                    AvailabilityClassName = typeof(AvailEquipmentData).FullName
                };
            // With contextual help set, pressing F1 while the button's tooltip is showing opens
            // the module's help link.
            pushButtonConfigure.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixEdConstants.HelpLink));

            // The internal name stays fixed whatever language the label is in; the command class
            // that runs is CmdSetup.
            var pushButtonSetup = new PushButtonData(
                "EDUpdate",
                CommonResources.Ribbon_CommandName_SetupFamilies,
                edDllFile,
                typeof(EquipmentData.Revit.CmdSetup).FullName) {
                    Image = new BitmapImage(new Uri(Path.Combine(edResourceDir, "Icon_R_ED_Setup_16.png"),
                                                    UriKind.Absolute)),
                    LargeImage = new BitmapImage(new Uri(Path.Combine(edResourceDir, "Icon_R_ED_Setup_32.png"),
                                                         UriKind.Absolute)),
                    ToolTip = CMResources.Ribbon_CommandTooltip_SetupFamilies,
                    AvailabilityClassName = typeof(AvailEquipmentData).FullName
                };
            pushButtonSetup.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixEdConstants.HelpLink));

            // AddItem order sets the left-to-right order on the panel: configure first, then
            // setup.
            ribbonPanelED.AddItem(pushButtonConfigure);
            ribbonPanelED.AddItem(pushButtonSetup);
        }

        /// <summary>
        /// Builds the spatial-data panel in the same way as the equipment-data panel, taking the
        /// DLL path from the assembly of AvailSpatialData. Both buttons share that availability
        /// class and the same help link.
        /// </summary>
        private void AddPanelSD(UIControlledApplication application, string tabName) {
            var ribbonPanelSD = application.CreateRibbonPanel(tabName, CommonResources.Application_Title_SD_Short);

            // The icons are read from the Resources folder next to the spatial-data DLL, not from
            // this application's folder.
            GetDirectories(typeof(AvailSpatialData).Assembly, out string sdDllFile, out string sdResourceDir);

            var pushButtonConfigure = new PushButtonData(
                "SDConfigure",
                CMResources.Ribbon_CommandName_Setup,
                sdDllFile,
                typeof(SpatialData.Revit.CmdConfigure).FullName) {
                    Image = new BitmapImage(new Uri(Path.Combine(sdResourceDir, "Icon_R_SD_Configure_16.png"),
                                                    UriKind.Absolute)),
                    LargeImage = new BitmapImage(new Uri(Path.Combine(sdResourceDir, "Icon_R_SD_Configure_32.png"),
                                                         UriKind.Absolute)),
                    ToolTip = CMResources.Ribbon_CommandTooltip_ConfigSpatialData,
                    AvailabilityClassName = typeof(AvailSpatialData).FullName
                };
            pushButtonConfigure.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixSdConstants.HelpLink));

            // This button runs CmdSync from the module DLL. Any sync request it makes reaches
            // Revit through the DoSync event wired in RegisterSD.
            var pushButtonSync = new PushButtonData(
                "SDSync",
                CMResources.Ribbon_CommandName_Sync,
                sdDllFile,
                typeof(CmdSync).FullName) {
                    Image = new BitmapImage(new Uri(Path.Combine(sdResourceDir, "Icon_R_SD_Sync_16.png"),
                                                    UriKind.Absolute)),
                    LargeImage = new BitmapImage(new Uri(Path.Combine(sdResourceDir, "Icon_R_SD_Sync_32.png"),
                                                         UriKind.Absolute)),
                    ToolTip = CMResources.Ribbon_CommandTooltip_SyncSpatialData,
                    AvailabilityClassName = typeof(AvailSpatialData).FullName
                };
            pushButtonSync.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixSdConstants.HelpLink));

            // Configure is placed before sync on the panel.
            ribbonPanelSD.AddItem(pushButtonConfigure);
            ribbonPanelSD.AddItem(pushButtonSync);
        }

        /// <summary>
        /// Builds the standardized-data panel. The assembly of CMApp supplies both the command DLL
        /// and the icon folder.
        /// </summary>
        private void AddPanelCM(UIControlledApplication application, string tabName) {
            var ribbonPanelCM = application.CreateRibbonPanel(tabName, CommonResources.Application_Title_StD_Short);
            GetDirectories(typeof(StandardizedData.Revit.App.CMApp).Assembly, out string cmDllFile, out string cmResourceDir);

            // PickLists is created first but is added to the panel second; placement follows the
            // AddItem calls below, not the order of creation.
            var pushButtonPickLists = new PushButtonData("BIT_StD_PickLists", CMResources.Ribbon_CommandName_PickLists, cmDllFile, typeof(CmdPickLists).FullName) {
                                                                                                                                               Image = new BitmapImage(new Uri(Path.Combine(cmResourceDir, "Icon_R_StD_PickLists_16.png"), UriKind.Absolute)),
                                                                                                                                               LargeImage = new BitmapImage(new Uri(Path.Combine(cmResourceDir, "Icon_R_StD_PickLists_32.png"), UriKind.Absolute)),
                                                                                                                                               ToolTip = CMResources.Ribbon_CommandTooltip_PickLists,
                                                                                                                                               AvailabilityClassName = typeof(AvailManager).FullName
                                                                                                                                           };
            pushButtonPickLists.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixStdConstants.HelpUrl));

            // Both buttons on this panel use AvailManager, so Revit enables and disables them
            // together.
            var pushButtonClassifications = new PushButtonData("BIT_StD_Classifications", CMResources.Ribbon_CommandName_Classifications, cmDllFile, typeof(CmdClassifications).FullName) {
                                                                                                                                                              Image = new BitmapImage(new Uri(Path.Combine(cmResourceDir, "Icon_R_StD_Classifications_16.png"), UriKind.Absolute)),
                                                                                                                                                              LargeImage = new BitmapImage(new Uri(Path.Combine(cmResourceDir, "Icon_R_StD_Classifications_32.png"), UriKind.Absolute)),
                                                                                                                                                              ToolTip = CMResources.Ribbon_CommandTooltip_Assign,
                                                                                                                                                              AvailabilityClassName = typeof(AvailManager).FullName
                                                                                                                                                          };
            pushButtonClassifications.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixStdConstants.HelpUrl));

            // Classifications goes left of PickLists.
            ribbonPanelCM.AddItem(pushButtonClassifications);
            ribbonPanelCM.AddItem(pushButtonPickLists);
        }

        /// <summary>
        /// Builds the model-checker panel. Unlike the other panels, each button here has its own
        /// availability class, so Revit can enable setup, run, view and configurator separately.
        /// </summary>
        private void AddPanelMC(UIControlledApplication application, string tabName) {
            var ribbonPanelMC = application.CreateRibbonPanel(tabName, CommonResources.Application_Title_MC_Short);

            // The DLL and icon folder come from the assembly of MCApp, the same assembly that
            // RegisterMC started earlier.
            GetDirectories(typeof(MCApp).Assembly, out string mcDllFile, out string mcResourceDir);

            // This button runs the module's own configure command, named in full to tell it apart
            // from other CmdConfigure classes.
            var pushButtonSetup = new PushButtonData("Setup", CommonResources.Label_Setup, mcDllFile, typeof(ModelChecker.Revit.ExCommands.CmdConfigure).FullName) {
                                                                                                                                            Image = new BitmapImage(new Uri(Path.Combine(mcResourceDir, "Icon_R_MC_Config_16.png"), UriKind.Absolute)),
                                                                                                                                            LargeImage = new BitmapImage(new Uri(Path.Combine(mcResourceDir, "Icon_R_MC_Config_32.png"), UriKind.Absolute)),
                                                                                                                                            ToolTip = MCResources.Ribbon_Config_Tooltip,
                                                                                                                                            AvailabilityClassName = typeof(AvailConfig).FullName
                                                                                                                                        };
            pushButtonSetup.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixMcApi.HelpFile));

            // Runs the check command; AvailRun controls when Revit enables it.
            var pushButtonRun = new PushButtonData("Run", MCResources.Ribboon_Run_Title, mcDllFile, typeof(CmdRunCheck).FullName) {
                                                                                                                                     Image = new BitmapImage(new Uri(Path.Combine(mcResourceDir, "Icon_R_MC_Run_16.png"), UriKind.Absolute)),
                                                                                                                                     LargeImage = new BitmapImage(new Uri(Path.Combine(mcResourceDir, "Icon_R_MC_Run_32.png"), UriKind.Absolute)),
                                                                                                                                     ToolTip = MCResources.Ribbon_Run_Tooltip,
                                                                                                                                     AvailabilityClassName = typeof(AvailRun).FullName
                                                                                                                                 };
            pushButtonRun.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixMcApi.HelpFile));

            // Opens the report view; it is placed after a separator, apart from setup and run.
            var pushButtonView = new PushButtonData("ViewReport", MCResources.Ribbon_View_Title, mcDllFile, typeof(CmdViewReport).FullName) {
                                                                                                                                              Image = new BitmapImage(new Uri(Path.Combine(mcResourceDir, "Icon_R_MC_Report_16.png"), UriKind.Absolute)),
                                                                                                                                              LargeImage = new BitmapImage(new Uri(Path.Combine(mcResourceDir, "Icon_R_MC_Report_32.png"), UriKind.Absolute)),
                                                                                                                                              ToolTip = MCResources.Ribbon_View_Tooltip,
                                                                                                                                              AvailabilityClassName = typeof(AvailView).FullName
                                                                                                                                          };
            pushButtonView.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixMcApi.HelpFile));

            // The configurator button is always built, but it reaches the ribbon only if the
            // setting checked below allows it.
            var pushButtonCon = new PushButtonData("Configurator", MCResources.Ribbon_Configurator_Title, mcDllFile, typeof(CmdConfigurator).FullName) {
                                                                                                                                                       Image = new BitmapImage(new Uri(Path.Combine(mcResourceDir, "Icon_R_MC_Configurator_16.png"), UriKind.Absolute)),
                                                                                                                                                       LargeImage = new BitmapImage(new Uri(Path.Combine(mcResourceDir, "Icon_R_MC_Configurator_32.png"), UriKind.Absolute)),
                                                                                                                                                       ToolTip = MCResources.Ribbon_Configurator_Tooltip,
                                                                                                                                                       AvailabilityClassName = typeof(AvailConfigurator).FullName
                                                                                                                                                   };
            // The help address goes through AddLanguageArgument before use, while setup, run and
            // view take their help link directly from a constant.
            pushButtonCon.SetContextualHelp(
                new ContextualHelp(ContextualHelpType.Url, JalranixMcUtility.AddLanguageArgument("https://knowledge.vendor.example/community/collection/model-checker-configurator")));

            ribbonPanelMC.AddItem(pushButtonSetup);
            ribbonPanelMC.AddItem(pushButtonRun);
            // The separator visually splits setup and run from the report viewer.
            ribbonPanelMC.AddSeparator();
            ribbonPanelMC.AddItem(pushButtonView);

            // The setting is read once, at startup. Changing ShowConfigurator therefore takes
            // effect only after Revit restarts. When it is off, no second panel is created at all,
            // so no empty panel appears.
            if (!ServiceContainer.SettingService.GetSettings().ModelChecker.ShowConfigurator) {
                return;//if configurator disabled in settings do not add it
            }
            // The configurator gets a panel of its own, created right after the model checker
            // panel and so shown just to its right.
            var ribbonPanelConfigurator = application.CreateRibbonPanel(tabName, MCResources.Ribbon_Configurator_PanelTitle);
            ribbonPanelConfigurator.AddItem(pushButtonCon);
        }

        /// <summary>
        /// Builds the COBie panel. All its commands come from the assembly of CmdContacts. Family
        /// setup uses AvailAlways, while every other button here uses AvailProjectOnly.
        /// </summary>
        private void AddPanelCE(UIControlledApplication application, string tabName) {
            var ribbonPanelCE = application.CreateRibbonPanel(tabName, CommonResources.Application_Title_CE_Short);

            GetDirectories(typeof(CmdContacts).Assembly, out string ceDllFile, out string ceResourceDir);

            // This button's internal name is "Setup". The model checker setup button also uses
            // that name, but it sits on a different panel.
            var pushButtonSetup = new PushButtonData("Setup", CobieResources.Label_SetupProject, ceDllFile, typeof(COBie.Revit.Shell.CmdSetup).FullName) {
                                                                                                                                           Image = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Setup_16.png"), UriKind.Absolute)),
                                                                                                                                           LargeImage = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Setup_32.png"), UriKind.Absolute)),
                                                                                                                                           ToolTip = CobieResources.Label_SetupTooltip,
                                                                                                                                           AvailabilityClassName = typeof(AvailProjectOnly).FullName
                                                                                                                                       };
            pushButtonSetup.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixCoBieApi.HelpLink));

            var pushButtonContacts = new PushButtonData("Contacts", CobieResources.Label_Contacts, ceDllFile, typeof(CmdContacts).FullName) {
                                                                                                                                             Image = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Contacts_16.png"), UriKind.Absolute)),
                                                                                                                                             LargeImage = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Contacts_32.png"), UriKind.Absolute)),
                                                                                                                                             ToolTip = CobieResources.Label_ContactsTooltip,
                                                                                                                                             AvailabilityClassName = typeof(AvailProjectOnly).FullName
                                                                                                                                         };
            pushButtonContacts.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixCoBieApi.HelpLink));

            // Import and export define only a small Image: they are stacked below, and Revit shows
            // stacked buttons with their small icons.
            var buttonImportSettings = new PushButtonData("Import", CobieResources.Label_Import, ceDllFile, typeof(CmdImportSettings).FullName) {
                                                                                                                                                   Image = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Import_16.png"), UriKind.Absolute)),
                                                                                                                                                   ToolTip = CobieResources.Label_Import_Tooltip,
                                                                                                                                                   AvailabilityClassName = typeof(AvailProjectOnly).FullName
                                                                                                                                               };
            buttonImportSettings.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixCoBieApi.HelpLink));

            // Same as import: small icon only, because this button is shown in the stack.
            var buttonExportSettings = new PushButtonData("Export", CobieResources.Label_Export, ceDllFile, typeof(CmdExportSettings).FullName) {
                                                                                                                                                   Image = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Export_16.png"), UriKind.Absolute)),
                                                                                                                                                   ToolTip = CobieResources.Label_ExportTooltip,
                                                                                                                                                   AvailabilityClassName = typeof(AvailProjectOnly).FullName
                                                                                                                                               };
            buttonExportSettings.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixCoBieApi.HelpLink));

            var pushButtonZone = new PushButtonData("Zones", CobieResources.Label_Zones, ceDllFile, typeof(CmdZones).FullName) {
                                                                                                                                    Image = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Zones_16.png"), UriKind.Absolute)),
                                                                                                                                    LargeImage = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Zones_32.png"), UriKind.Absolute)),
                                                                                                                                    ToolTip = CobieResources.Label_ZonesTooltip,
                                                                                                                                    AvailabilityClassName = typeof(AvailProjectOnly).FullName
                                                                                                                                };
            pushButtonZone.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixCoBieApi.HelpLink));

            var pushButtonSelect = new PushButtonData("Select", CobieResources.Label_Select, ceDllFile, typeof(CmdSelect).FullName) {
                                                                                                                                         Image = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Select_16.png"), UriKind.Absolute)),
                                                                                                                                         LargeImage = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Select_32.png"), UriKind.Absolute)),
                                                                                                                                         ToolTip = CobieResources.Label_SelectTooltip,
                                                                                                                                         AvailabilityClassName = typeof(AvailProjectOnly).FullName
                                                                                                                                     };
            pushButtonSelect.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixCoBieApi.HelpLink));

            var pushButtonUpdate = new PushButtonData("Update", CommonResources.Label_Update, ceDllFile, typeof(CmdUpdate).FullName) {
                                                                                                                                         Image = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Update_16.png"), UriKind.Absolute)),
                                                                                                                                         LargeImage = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Update_32.png"), UriKind.Absolute)),
                                                                                                                                         ToolTip = CobieResources.Label_UpdateTooltip,
                                                                                                                                         AvailabilityClassName = typeof(AvailProjectOnly).FullName
                                                                                                                                     };
            pushButtonUpdate.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixCoBieApi.HelpLink));

            var pushButtonExport = new PushButtonData("CreateSpreadsheet", CobieResources.Label_CreateSpreadsheetRibbon, ceDllFile, typeof(CmdExport).FullName) {
                                                                                                                                                                     Image = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Create_16.png"), UriKind.Absolute)),
                                                                                                                                                                     LargeImage = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_Create_32.png"), UriKind.Absolute)),
                                                                                                                                                                     ToolTip = CobieResources.Label_CreateSpreadsheetRibbonTooltip,
                                                                                                                                                                     AvailabilityClassName = typeof(AvailProjectOnly).FullName
                                                                                                                                                                 };
            pushButtonExport.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixCoBieApi.HelpLink));

            // The only button here whose availability class is AvailAlways; the tooltip is the
            // same one the project setup button uses.
            var pushButtonFamilySetup = new PushButtonData("FamilySetup", CommonResources.Ribbon_CommandName_SetupFamilies, ceDllFile, typeof(CmdFamilySetup).FullName) {
                                                                                                                                                                         Image = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_FamilySetup_16.png"), UriKind.Absolute)),
                                                                                                                                                                         LargeImage = new BitmapImage(new Uri(Path.Combine(ceResourceDir, "Icon_R_CE_FamilySetup_32.png"), UriKind.Absolute)),
                                                                                                                                                                         ToolTip = CobieResources.Label_SetupTooltip,
                                                                                                                                                                         AvailabilityClassName = typeof(AvailAlways).FullName
                                                                                                                                                                     };
            pushButtonFamilySetup.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixCoBieApi.HelpLink));

            // Final layout: family setup | project setup, contacts, import over export | zones,
            // select, update | create spreadsheet, with separators marking the groups.
            ribbonPanelCE.AddItem(pushButtonFamilySetup);
            ribbonPanelCE.AddSeparator();
            ribbonPanelCE.AddItem(pushButtonSetup);
            ribbonPanelCE.AddItem(pushButtonContacts);
            // AddStackedItems with two buttons stacks them vertically in a single column.
            ribbonPanelCE.AddStackedItems(buttonImportSettings, buttonExportSettings);
            ribbonPanelCE.AddSeparator();
            ribbonPanelCE.AddItem(pushButtonZone);
            ribbonPanelCE.AddItem(pushButtonSelect);
            ribbonPanelCE.AddItem(pushButtonUpdate);
            ribbonPanelCE.AddSeparator();
            // The spreadsheet export button is added last, so it ends the panel on the right.
            ribbonPanelCE.AddItem(pushButtonExport);
        }

        /// <summary>
        /// Builds the info panel. Its title is the literal "BIT" rather than a localized resource,
        /// and its commands come from this application's own assembly.
        /// </summary>
        private void AddPanelInfo(UIControlledApplication application, string tabName) {
            var ribbonPanelInfo = application.CreateRibbonPanel(tabName, "BIT");

            // The Resources folder for these icons is the one next to this application's DLL.
            GetDirectories(typeof(BitApp).Assembly, out string bitDllFile, out string bitResourceDir);

            // Help has no LargeImage, because it is stacked, and no contextual help of its own.
            var pushHelp = new PushButtonData("Help", CommonResources.Label_Help, bitDllFile, typeof(CmdHelp).FullName) {
                                                                                                                              Image = new BitmapImage(new Uri(Path.Combine(bitResourceDir, "Icon_R_BIT_Help_16.png"), UriKind.Absolute)),
                                                                                                                              ToolTip = CMResources.Ribbon_CommandTooltip_BITHelp,
                                                                                                                          };

            var pushAbout = new PushButtonData("About", CommonResources.Label_About, bitDllFile, typeof(CmdAbout).FullName) {
                                                                                                                               Image = new BitmapImage(new Uri(Path.Combine(bitResourceDir, "Icon_R_BIT_About_16.png"), UriKind.Absolute)),
                                                                                                                               ToolTip = CMResources.Ribbon_CommandTooltip_AboutBIT,
                                                                                                                           };
            // As with the configurator, the About help address gets the language argument added
            // before use.
            pushAbout.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, JalranixMcUtility.AddLanguageArgument("https://interoperability.vendor.example/")));

            // Help sits on top of About in one stacked column, which is why both buttons define
            // only a small image.
            ribbonPanelInfo.AddStackedItems(pushHelp, pushAbout);
        }

        /// <summary>
        /// Gets the path to the executing assembly and the corresponding resource directory.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="executingDll">[out] The path to the executing DLL, including the file name.</param>
        /// <param name="resourceDirectory">[out] The path to the resource directory.</param>
        /// <exception cref="ArgumentNullException">assembly</exception>
        /// <exception cref="InvalidOperationException">Failed to get executing directory and dll</exception>
        private void GetDirectories(Assembly assembly, out string executingDll, out string resourceDirectory) {
            // The explicit null check gives a clear ArgumentNullException instead of a
            // NullReferenceException on Location.
            if (assembly == null) {
                throw new ArgumentNullException("assembly");
            }

            // Location is the full path of the loaded file, for example X:\Plugins\Module.dll;
            // this path becomes the DLL path every PushButtonData points at.
            executingDll = assembly.Location;
            // For X:\Plugins\Module.dll this yields X:\Plugins. It is null when the path is a
            // root.
            string executingDir = Path.GetDirectoryName(executingDll);

            //we don't want nulls here so throw if they are
            if (string.IsNullOrEmpty(executingDir) || string.IsNullOrEmpty(executingDll)) {
                // Throwing here stops the panel being built, and the exception propagates out of
                // OnStartup.
                throw new InvalidOperationException("Failed to get executing directory and dll");
            }

            // Continuing the example: X:\Plugins\Resources. The folder sits beside the module DLL,
            // so each module's icons are read from that module's own folder.
            resourceDirectory = Path.Combine(executingDir, "Resources");
        }

        //load all dependency libs from the bit directory
        [Localizable(false)]
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            // Every lookup is relative to this application's folder, whichever assembly made the
            // request.
            string executingDir = Path.GetDirectoryName(typeof(BitApp).Assembly.Location);

            // A display name has the form "Simple.Name, Version=..., Culture=...". A name without
            // a comma is left to the runtime. Returning null tells the runtime this handler could
            // not resolve the request.
            if (string.IsNullOrEmpty(args.Name) || !args.Name.Contains(",")) {
                return null;
            }

            // Example: for "Foo.Bar, Version=..., Culture=neutral" the first comma is at index 7,
            // so the simple name is "Foo.Bar".
            int commaIndex = args.Name.IndexOf(",", StringComparison.Ordinal);
            // An index of 0 means the simple name is empty. A missing directory leaves nowhere to
            // look, so both cases return null.
            if (commaIndex <= 0 || string.IsNullOrEmpty(executingDir)) {
                return null;
            }

            // Only the simple name is used, giving "Foo.Bar.dll". Version, culture and public key
            // token are ignored, so whatever file of that name is in the folder is the one chosen.
            string assemblyName = args.Name.Substring(0, commaIndex) + ".dll";
            string assemblyFilename = Path.Combine(executingDir, assemblyName);

            // When the file is absent, returning null lets any other AssemblyResolve handler try,
            // or lets the load fail as it would have anyway.
            if (!File.Exists(assemblyFilename))
            {
                return null;
            }

            // LoadFrom loads the file from that path. If an assembly with the same identity is
            // already loaded, the runtime returns that one instead.
            return Assembly.LoadFrom(assemblyFilename);
        }
    }
}
