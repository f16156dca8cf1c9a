/*
 * Supplies room elements, and area elements for a given area scheme, each as a SpatialElementData
 * sequence.
 */
using System.Collections.Generic;
using JALRANIX.BIT.SpatialData.API.DataModel;

namespace JALRANIX.BIT.SpatialData.API.Services
{
    public interface ISpatialElementService
    {
        IEnumerable<SpatialElementData> GetRooms();
        IEnumerable<SpatialElementData> GetAreas(AreaSchemeData areaScheme);
    }
}
