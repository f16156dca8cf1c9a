/*
 * Converts values between Revit internal units and the display unit held in DisplayUnitData, by
 * building a ForgeTypeId from its EnumValue and calling UnitUtils.
 */
using Autodesk.Revit.DB;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Services;

namespace BIT.Common.RevitAPI.Services.Implementation
{
    public class UnitConverter : IUnitConverter
    {
        public double ConvertToDbUnits(double value, DisplayUnitData units)
        {
            return UnitUtils.ConvertToInternalUnits(value, new ForgeTypeId(units.EnumValue));
        }

        public double ConvertFromDbUnits(double value, DisplayUnitData units)
        {
            return UnitUtils.ConvertFromInternalUnits(value, new ForgeTypeId(units.EnumValue));
        }
    }
}
