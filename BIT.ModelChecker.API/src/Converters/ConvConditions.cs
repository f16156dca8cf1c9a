/*
 * Maps Enums.Conditions values to their display text and back, for one value or for a sequence of
 * values. Both directions go through Enums.GetConditionDisplay, and the reverse direction finds
 * the enum member whose display text matches the given string. Convert throws on unsupported
 * input, while ConvertBack falls back to Equal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    public class ConvConditions : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return Enums.GetConditionDisplay(Enums.Conditions.Equal);
            if (value is Enums.Conditions singleCondition)
                return Enums.GetConditionDisplay(singleCondition);
            if (value is IEnumerable<Enums.Conditions> multiCondition)
                return multiCondition.Select(Enums.GetConditionDisplay);
            throw new InvalidDataException("Object type was not supported");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Enums.Conditions.Equal;
            try
            {
                if (value is string singleStringCondition)
                    return Enum.GetValues(typeof(Enums.Conditions)).Cast<Enums.Conditions>().FirstOrDefault(x => Enums.GetConditionDisplay(x) == singleStringCondition);
                if (value is IEnumerable<string> multipleStringConditions)
                {
                    // The members are listed once, so each incoming string does not enumerate
                    // Enum.GetValues again. An unmatched string maps to the enum's default (zero)
                    // value.
                    var conditionEnums = Enum.GetValues(typeof(Enums.Conditions)).Cast<Enums.Conditions>().ToList();
                    return multipleStringConditions.Select(x => conditionEnums.FirstOrDefault(y => Enums.GetConditionDisplay(y) == x));
                }
                // The catch below swallows this exception as well, so unsupported input returns
                // Equal instead of throwing.
                throw new InvalidDataException("Object type was not supported");
            }
            catch
            {
                return Enums.Conditions.Equal;
            }
        }
    }
}
