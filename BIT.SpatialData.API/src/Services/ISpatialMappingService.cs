/*
 * Builds SpatialMapping objects from a sequence of room elements and a sequence of area elements.
 */
using System.Collections.Generic;
using JALRANIX.BIT.SpatialData.API.DataModel;

namespace JALRANIX.BIT.SpatialData.API.Services
{
    public interface ISpatialMappingService
    {
        IEnumerable<SpatialMapping> GetMappings(IEnumerable<SpatialElementData> rooms, IEnumerable<SpatialElementData> areas);
    }
}
