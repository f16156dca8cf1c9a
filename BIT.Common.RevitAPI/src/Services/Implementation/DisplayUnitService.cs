/*
 * Lists the units valid for a spec given as a type id string, pairing each unit's TypeId with the
 * display label Revit gives that unit.
 */
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Services;
using Autodesk.Revit.DB;

namespace BIT.Common.RevitAPI.Services.Implementation
{
    public class DisplayUnitService : IDisplayUnitService
    {
        public List<DisplayUnitData> GetValidDisplayUnits(string unitTypeEnumValue)
        {
            return UnitUtils.GetValidUnits(new ForgeTypeId(unitTypeEnumValue)).Select(x => new DisplayUnitData(x.TypeId, LabelUtils.GetLabelForUnit(x))).ToList();
        }
    }
}
