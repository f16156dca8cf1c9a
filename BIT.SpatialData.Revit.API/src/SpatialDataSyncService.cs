/*
 * Copies name, number and chosen parameter values between mapped room and area pairs, in either
 * direction. The two public sync methods differ only in which element of each pair is the source.
 * Each walks the mappings, raises ProgressChanged with a percentage and a localized step text,
 * hands every complete pair to SyncSpatialElements, and gathers its warnings and the names of
 * parameters that could not be copied. A failure to set a name or a number becomes a warning
 * string instead of an exception, so one bad pair does not stop the run.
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
    using JALRANIX.BIT.ClassificationManager.API.Localization;
    using JALRANIX.BIT.StandardizedData.API.Services;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;

    using global::BIT.Common.RevitAPI;

    public class SpatialDataSyncService : ISpatialDataSyncService
    {
        private readonly Document _doc;

        public SpatialDataSyncService(Document doc)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        /// <summary>
        /// Raised once before the loop with 0 and an initializing message, then once per mapping
        /// with the progress reached before that mapping is processed.
        /// </summary>
        public event ProgressChangedDelegate ProgressChanged;

        public void SyncFromRoomsToAreas(IEnumerable<SpatialMapping> mappedElements, IEnumerable<ParameterSetting> otherParameters,
                                         bool blanksOnly, bool syncOtherParameters, out List<string> notSyncedParameters,
                                         out List<string> warnings)
        {
            notSyncedParameters = new List<string>();
            warnings = new List<string>();
            var mappings = mappedElements.ToList();
            // Progress is split evenly over the mappings: with 4 mappings the step is 25, and the
            // reports before each mapping read 0, 25, 50 and 75 when every pair is complete.
            var percentageStep = 100.0 / mappings.Count();
            var currentProgress = 0.0;
            ProgressChanged?.Invoke(currentProgress, CommonResources.ProgressSteps_Initializing);
            var paramsToSync = otherParameters.ToList();
            foreach (var spatialMapping in mappings)
            {
                ProgressChanged?.Invoke(
                    currentProgress,
                    string.Format(CMResources.ProgressSteps_Syncing, spatialMapping.Room?.Name, spatialMapping.Area?.Name));
                // Pairs missing a room or an area are skipped, though they still produce a
                // progress message.
                if (spatialMapping.Room != null && spatialMapping.Area != null)
                {
                    var room = (SpatialElement)_doc.GetElement(new ElementId(spatialMapping.Room.ElementId));
                    var area = (SpatialElement)_doc.GetElement(new ElementId(spatialMapping.Area.ElementId));
                    // The room is the source and the area the target; passing null for the
                    // parameter list limits the copy to name and number.
                    SyncSpatialElements(
                        room,
                        area,
                        syncOtherParameters ? paramsToSync : null,
                        blanksOnly,
                        out var notSyncedName,
                        out var currentWarning);

                    if (currentWarning.Any())
                    {
                        warnings.AddRange(currentWarning);
                    }

                    // The out parameter is copied into a local because C# lambdas cannot capture
                    // out parameters; the filter then keeps each parameter name in the result only
                    // once across all mappings.
                    var tempNotSynced = notSyncedParameters;
                    var currentNotSynced = notSyncedName.Where(x => !tempNotSynced.Contains(x)).ToList();
                    if (currentNotSynced.Any())
                    {
                        notSyncedParameters.AddRange(currentNotSynced);
                    }

                    currentProgress += percentageStep;
                }
            }
        }

        /// <summary>
        /// Mirrors SyncFromRoomsToAreas with the area as source and the room as target; the
        /// progress text also names the area first.
        /// </summary>
        public void SyncFromAreasToRooms(IEnumerable<SpatialMapping> mappedElements, IEnumerable<ParameterSetting> otherParameters,
                                         bool blanksOnly, bool syncOtherParameters, out List<string> notSyncedParameters,
                                         out List<string> warnings)
        {
            notSyncedParameters = new List<string>();
            warnings = new List<string>();
            var mappings = mappedElements.ToList();
            var percentageStep = 100.0 / mappings.Count();
            var currentProgress = 0.0;
            ProgressChanged?.Invoke(currentProgress, CommonResources.ProgressSteps_Initializing);
            var paramsToSync = otherParameters.ToList();
            foreach (var spatialMapping in mappings)
            {
                ProgressChanged?.Invoke(
                    currentProgress,
                    string.Format(CMResources.ProgressSteps_Syncing, spatialMapping.Area?.Name, spatialMapping.Room?.Name));
                if (spatialMapping.Room != null && spatialMapping.Area != null)
                {
                    var room = (SpatialElement)_doc.GetElement(new ElementId(spatialMapping.Room.ElementId));
                    var area = (SpatialElement)_doc.GetElement(new ElementId(spatialMapping.Area.ElementId));
                    SyncSpatialElements(
                        area,
                        room,
                        syncOtherParameters ? paramsToSync : null,
                        blanksOnly,
                        out var notSyncedName,
                        out var currentWarning);

                    if (currentWarning.Any())
                    {
                        warnings.AddRange(currentWarning);
                    }

                    var tempNotSynced = notSyncedParameters;
                    var currentNotSynced = notSyncedName.Where(x => !tempNotSynced.Contains(x)).ToList();
                    if (currentNotSynced.Any())
                    {
                        notSyncedParameters.AddRange(currentNotSynced);
                    }

                    currentProgress += percentageStep;
                }
            }
        }

        /// <summary>
        /// Copies from source to target, and with blanksOnly set fills only target values that are
        /// empty. Throws ArgumentNullException for a null element, such as a mapping id that
        /// GetElement does not resolve.
        /// </summary>
        private void SyncSpatialElements(SpatialElement source, SpatialElement target,
                                         IEnumerable<ParameterSetting> otherParameters, bool blanksOnly,
                                         out List<string> notSyncedParameters, out List<string> warnings)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            notSyncedParameters = new List<string>();
            warnings = new List<string>();
            // The name is written when overwriting is allowed or the target has no name, and it
            // comes from GetRealSpatialElementName rather than from Name.
            if (!blanksOnly || string.IsNullOrEmpty(target.Name))
            {
                try
                {
                    target.Name = source.GetRealSpatialElementName();
                }
                catch (Exception ex)
                {
                    // The warning gives the kind and number of both elements plus the exception
                    // message, so the caller can find the failing pair.
                    warnings.Add(
                        string.Format(
                            CMResources.Error_SyncFailed_Name,
                            source is Area ? CommonResources.Label_Area : CommonResources.Label_Room,
                            source.Number,
                            target is Area ? CommonResources.Label_Area : CommonResources.Label_Room,
                            target.Number,
                            ex.Message));
                }
            }

            // When setting the number fails, target.Number in the warning below still holds the
            // target's old number.
            if (!blanksOnly || string.IsNullOrEmpty(target.Number))
            {
                try
                {
                    target.Number = source.Number;
                }
                catch (Exception ex)
                {
                    warnings.Add(
                        string.Format(
                            CMResources.Error_SyncFailed_Number,
                            source is Area ? CommonResources.Label_Area : CommonResources.Label_Room,
                            source.Number,
                            target is Area ? CommonResources.Label_Area : CommonResources.Label_Room,
                            target.Number,
                            ex.Message));
                }
            }

            // Callers pass null when syncOtherParameters is false, so only name and number are
            // copied.
            if (otherParameters == null)
            {
                return;
            }

            foreach (var otherParameter in otherParameters)
            {
                var targetParameter = target.get_Parameter(otherParameter.Parameter.Id);
                // A parameter that is missing or read-only on the target is reported as not
                // synced, and the source is not read.
                if (targetParameter == null || targetParameter.IsReadOnly)
                {
                    notSyncedParameters.Add(otherParameter.Parameter.Name);
                    continue;
                }

                // With blanksOnly, a target that already has a value is left alone and is not
                // reported.
                if (blanksOnly && !string.IsNullOrEmpty(targetParameter.GetParameterValue()))
                {
                    continue;
                }

                var sourceParameter = source.get_Parameter(otherParameter.Parameter.Id);
                if (sourceParameter == null)
                {
                    notSyncedParameters.Add(otherParameter.Parameter.Name);
                    continue;
                }

                // Values move as text through GetParameterValue and SetParameter, and the source
                // value is copied even when it is empty.
                targetParameter.SetParameter(sourceParameter.GetParameterValue());
            }
        }
    }
}
