/*
 * Declares one operation that returns a sequence of AreaSchemeData area schemes.
 */
using System.Collections.Generic;
using JALRANIX.BIT.SpatialData.API.DataModel;

namespace JALRANIX.BIT.SpatialData.API.Services
{
    public interface IAreaSchemeService
    {
        IEnumerable<AreaSchemeData> GetAreaSchemes();
    }
}
