/*
 * Prepares a Revit model for spatial data by binding configured shared parameters to the Rooms and
 * Areas categories and filling unset instance values with configured defaults.
 * ValidateBoundParameters looks up definitions in the config's shared parameter file by GUID and
 * binds only those not yet bound. SetDefaults writes defaults on room and area elements. Both
 * methods follow the config's ApplyToRooms and ApplyToAreas flags and leave the document work to
 * the injected services.
 */
namespace JALRANIX.BIT.SpatialData.Revit.API.Services.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using JALRANIX.BIT.Common.API.DataModel;
    using JALRANIX.BIT.Common.API.Localization;
    using JALRANIX.BIT.SpatialData.API.DataModel;
    using JALRANIX.BIT.SpatialData.API.Services;

    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;

    using global::BIT.Common.RevitAPI;
    using global::BIT.Common.RevitAPI.Services;

    public class ModelSetupService : IModelSetupService
    {
        private readonly Document _doc;
        private readonly Application _revitApp;
        private readonly ISharedParameterBindingService _sharedParameterBindingService;
        private readonly ISpatialElementService _spatialElementService;

        public ModelSetupService(Document doc, ISharedParameterBindingService sharedParameterBindingService,
                                 ISpatialElementService spatialElementService)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
            _sharedParameterBindingService = sharedParameterBindingService ?? throw new ArgumentNullException(nameof(sharedParameterBindingService));
            _revitApp = doc.Application;
            _spatialElementService = spatialElementService ?? throw new ArgumentNullException(nameof(spatialElementService));
        }

        /// <summary>
        /// Throws InvalidOperationException when the config names no shared parameter file;
        /// otherwise the application's shared parameter file setting is switched only for the
        /// duration of the call.
        /// </summary>
        public void ValidateBoundParameters(SpatialDataConfig config)
        {
            if (config.SharedParameterFile == null)
            {
                throw new InvalidOperationException(CommonResources.Error_NoSharedParametersFile);
            }

            var oldSharedParamFile = _revitApp.SharedParametersFilename;
            _revitApp.SharedParametersFilename = config.SharedParameterFile.FilePath;

            try
            {
                var file = _revitApp.OpenSharedParameterFile();
                // With both flags false the category set stays empty and is still passed to the
                // binding check and the bind call.
                var categories = new CategorySet();
                if (config.ApplyToRooms)
                {
                    categories.Insert(_doc.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms));
                }

                if (config.ApplyToAreas)
                {
                    categories.Insert(_doc.Settings.Categories.get_Item(BuiltInCategory.OST_Areas));
                }

                // Each configured parameter is matched to its definition in the file by GUID, and
                // those already bound for these categories are filtered out so that only missing
                // bindings are created.
                var paramsToBind = config.OtherParameters
                                         .Where(x => !_sharedParameterBindingService.ProjectHasBoundParameter(
                                                         _doc,
                                                         GetDefinition(file, x.Parameter.Id),
                                                         categories))
                                         .ToList();
                if (paramsToBind.Any())
                {
                    _sharedParameterBindingService.BindToProject(_doc, file, paramsToBind, categories);
                }
            }
            finally
            {
                // Restoring the previous filename and reopening it in finally leaves the
                // application's shared parameter setting as it was, even when a lookup or a
                // binding throws.
                _revitApp.SharedParametersFilename = oldSharedParamFile;
                _revitApp.OpenSharedParameterFile();
            }
        }

        public void SetDefaults(SpatialDataConfig config)
        {
            // Only parameters with a non-empty default take part; when there are none, no rooms or
            // areas are fetched.
            var paramsToSet = config.OtherParameters.Where(x => !string.IsNullOrEmpty(x.DefaultValue)).ToList();
            if (!paramsToSet.Any())
            {
                return;
            }

            var areas = config.ApplyToAreas
                            ? _spatialElementService.GetAreas(null)
                            : new List<SpatialElementData>();
            var rooms = config.ApplyToRooms ? _spatialElementService.GetRooms() : new List<SpatialElementData>();
            foreach (var spatialElementData in areas.Concat(rooms))
            {
                foreach (var paramSetting in paramsToSet)
                {
                    var parameter = _doc.GetElement(new ElementId(spatialElementData.ElementId))
                                        .get_Parameter(paramSetting.Parameter.Id);
                    // Parameters missing on the element are skipped, and existing values are never
                    // overwritten: a default is written only where HasValue is false.
                    if (parameter != null && !parameter.HasValue)
                    {
                        ParameterUtilities.SetParameter(parameter, paramSetting.DefaultValue);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the definitions of every group and returns the first whose GUID equals the id,
        /// or null when no definition matches.
        /// </summary>
        private Definition GetDefinition(DefinitionFile file, Guid id)
        {
            return file.Groups.SelectMany(x => x.Definitions).Cast<ExternalDefinition>().FirstOrDefault(x => x.GUID == id);
        }
    }
}
