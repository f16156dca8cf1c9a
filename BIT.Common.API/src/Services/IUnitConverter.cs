using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.Common.API.Services
{
    /// <summary>
    /// Converts values between the database units and a display unit.
    /// </summary>
    public interface IUnitConverter
    {
        double ConvertToDbUnits(double value, DisplayUnitData units);
        double ConvertFromDbUnits(double value, DisplayUnitData units);
    }
}
