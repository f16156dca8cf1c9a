/*
 * Holds a full set of configuration services in settable properties. When Revit runs it as an
 * external event, it passes them to CmdConfigure.DoConfigure together with the standardized data
 * manager and the active document.
 */
namespace JALRANIX.BIT.SpatialData.Revit.ExternalEvents
{
    using Autodesk.Revit.UI;
    using JALRANIX.BIT.Common.API.DataModel;
    using JALRANIX.BIT.Common.API.Services;

    public class EventConfig : IExternalEventHandler
    {
        /// <summary>
        /// Every property must be set before the event is raised, because DoConfigure throws
        /// ArgumentNullException for any that is null.
        /// </summary>
        public IConfigurationService ConfigServicePublic { get; set; }
        public IConfigurationService ConfigServiceLocal { get; set; }
        public IRecentFileService RecentFileService { get; set; }
        public SettingsSpatialData Settings { get; set; }
        public ISharedParameterService SharedParameterService { get; set; }
        public SpatialData.API.Services.IConfigurationRepository ConfigRepository { get; set; }
        public SpatialData.API.Services.IConfigurationRepository ConfigRepositoryExport { get; set; }
        public IRevitParameterGroupService RevitParameterGroupService { get; set; }
        public SpatialData.API.Services.IModelSetupService ModelSetupService { get; set; }
        public SpatialData.API.Services.IConfigurationTranslator ConfigurationTranslator { get; set; }
        public IConfigInfoService ConfigInfoService { get; set; }
        public IDisplayUnitService DisplayUnitService { get; set; }

        public void Execute(UIApplication app)
        {
            // The document is taken when Revit runs the handler, not when the properties were set.
            // The returned configuration is discarded, and exceptions are not caught here.
            CmdConfigure.DoConfigure(ConfigServicePublic, ConfigServiceLocal, RecentFileService, Settings, SharedParameterService
                , ConfigRepository, ConfigRepositoryExport, RevitParameterGroupService, ModelSetupService, ConfigurationTranslator, ConfigInfoService, DisplayUnitService, StandardizedData.Core.ServiceManagerStandardizedData.ManagerService
                , app.ActiveUIDocument.Document);
        }

        public string GetName()
        {
            // This is the name Revit reports for this external event handler.
            return "Spatial Data Configure";
        }

    }

}
