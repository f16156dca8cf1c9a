/*
 * Declares room-to-area and area-to-room synchronization over a set of mappings, with a progress
 * event.
 */
using System.Collections.Generic;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.SpatialData.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.Services;

namespace JALRANIX.BIT.SpatialData.API.Services
{
    public interface ISpatialDataSyncService
    {
        event ProgressChangedDelegate ProgressChanged;

        /// <summary>
        /// Both directions take the same inputs: a list of other parameter settings and the
        /// blanksOnly and syncOtherParameters flags. They return names of parameters that were not
        /// synced and any warnings through out lists.
        /// </summary>
        void SyncFromRoomsToAreas(IEnumerable<SpatialMapping> mappedElements, IEnumerable<ParameterSetting> otherParameters, bool blanksOnly, bool syncOtherParameters, out List<string> notSyncedParameters, out List<string> warnings);

        void SyncFromAreasToRooms(IEnumerable<SpatialMapping> mappedElements, IEnumerable<ParameterSetting> otherParameters, bool blanksOnly, bool syncOtherParameters, out List<string> notSyncedParameters, out List<string> warnings);
    }
}
