/*
 * Declares a lookup of the display units that are valid for a unit type value.
 */
using System.Collections.Generic;
using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.Common.API.Services
{
    public interface IDisplayUnitService
    {
        List<DisplayUnitData> GetValidDisplayUnits(string unitTypeEnumValue);
    }
}
