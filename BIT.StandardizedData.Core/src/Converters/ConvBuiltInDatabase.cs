/*
 * Turns a BuiltInDatabases enum value into its localized display title for WPF bindings.
 * Conversion runs one way only. Any input other than the seven enum members listed in the switch
 * raises an exception instead of returning a fallback title.
 */
using System;
using System.Globalization;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using BuiltInDatabases = JALRANIX.BIT.Common.API.Enums.BuiltInDatabases;

namespace JALRANIX.BIT.StandardizedData.Core.Converters;

public class ConvBuiltInDatabase : System.Windows.Data.IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null, a non-enum value or a boxed value of some other enum type fails this pattern
        // check and throws ArgumentException.
        if (value is not BuiltInDatabases db)
        {
            throw new ArgumentException("value was not a recognized enum type.");
        }

        // Enum values not listed here throw.
        return db switch
        {
            BuiltInDatabases.Custom => CMResources.BuiltInDbTitle_Custom,
            BuiltInDatabases.Uniclass2015 => CMResources.BuiltInDbTitle_Uniclass2015,
            BuiltInDatabases.OmniClass => CMResources.BuiltInDbTitle_OmniClass,
            BuiltInDatabases.UniFormatIIMasterFormat => CMResources.BuiltInDbTitle_UniFormatMasterFormat,
            BuiltInDatabases.IFC => CMResources.BuiltInDbTitle_IFC,
            BuiltInDatabases.AstmE1557UniFormatII => CMResources.BuiltInDbTitle_UniformatII,
            BuiltInDatabases.FICM => CMResources.BuiltInDbTitle_FICM,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Converting a title back to an enum value is not supported, so a binding that writes back
    /// through this converter throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
