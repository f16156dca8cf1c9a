/*
 * Converts a filter's stored value text into display text and back, using the Validation of the
 * Filter held in MyFilter to pick the rule. Stored text uses the invariant culture: lengths are
 * decimal feet, and numbers are invariant text. Displayed text follows SharedData.UseMetric for
 * lengths and the current culture for numbers. A parse failure does not throw. Instead each
 * direction returns its own localized warning string, which then becomes the bound value.
 */
using JALRANIX.BIT.ModelChecker.API.Localization;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    public class ConvFilterValue : IValueConverter
    {
        /// <summary>
        /// Must be set before any conversion, because both methods throw when it is null, except
        /// that ConvertBack returns null for a non-string value before this check.
        /// </summary>
        public DataModel.Filter MyFilter { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return "x'-x\"";
            // A non-string value gives null here. TryParse then fails, so the Length, Integer and
            // Numeric cases return the config error, and the None case returns null.
            var valStr = value as string;
            if (MyFilter == null)
                throw new Exception(MCResources.Warning_Converters_FilterNotSet);
            switch (MyFilter.Validation)
            {
                case Enums.ValidationTypes.Length:
                    // The stored length is parsed as invariant decimal feet. For example, "2.5"
                    // becomes 2.5, which UnitConverter formats in metric or imperial according to
                    // SharedData.UseMetric.
                    var parsed = double.TryParse(valStr, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out var val);
                    if (parsed)
                        return UnitConverter.GetFormattedValue(val, SharedData.UseMetric ? Enums.UnitTypes.Metric : Enums.UnitTypes.Imperial);
                    return MCResources.Warning_Converters_ConfigError;
                case Enums.ValidationTypes.Integer:
                    var parsedInt = int.TryParse(valStr, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out var valInt);
                    if (!parsedInt)
                        return MCResources.Warning_Converters_ConfigError;
                    // Integer values come back as the original text, not reformatted; parsing
                    // only validates them.
                    return valStr;
                case Enums.ValidationTypes.None:
                    return valStr;
                case Enums.ValidationTypes.Numeric:
                    // Numeric values are shown in the current culture, which ConvertBack reads.
                    var parsedNum = double.TryParse(valStr, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out var valNum);
                    if (!parsedNum)
                        return MCResources.Warning_Converters_ConfigError;
                    // For example, a stored "1234.5" displays as "1234,5" under a culture that
                    // uses a comma as its decimal separator.
                    return valNum.ToString(CultureInfo.CurrentCulture);
                default:
                    break;
            }
            // Any Validation value without a case of its own ends here with the config error.
            return MCResources.Warning_Converters_ConfigError;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valStr = value as string;
            if (valStr == null)
                return null;
            if (MyFilter == null)
                throw new Exception(MCResources.Warning_Converters_FilterNotSet);
            switch (MyFilter.Validation)
            {
                case Enums.ValidationTypes.Integer:
                    // Integer text is read in the current culture with NumberStyles.Integer, which
                    // allows no group separators or decimals, so "1,000" and "1.5" both fail. Text
                    // that passes is kept as typed.
                    var parsedInt = int.TryParse(valStr, System.Globalization.NumberStyles.Integer, CultureInfo.CurrentCulture, out var valInt);
                    if (!parsedInt)
                        return MCResources.Warning_Converters_ConversionError;
                    return valStr;
                case Enums.ValidationTypes.Length:
                    // The unit system is inferred from the typed text. When metric is on, a ' or "
                    // switches to imperial parsing, so 5'6" is read as feet and inches. When
                    // imperial is on, any "m" in either case switches to metric parsing, so "1.2m"
                    // is read as metres.
                    var useMetric = SharedData.UseMetric;
                    if (SharedData.UseMetric)
                    {
                        if (valStr.Contains("'")) useMetric = false;
                        if (valStr.Contains(@"""")) useMetric = false;
                    }
                    else
                    {
                        if (valStr.ToLower().Contains("m")) useMetric = true;
                    }
                    if (useMetric)
                    {
                        if (!UnitConverter.GetDecimalFeetFromMetric(valStr, out var dFeet))
                            return MCResources.Warning_Converters_ConversionError;
                        // Both branches store invariant decimal-feet text, which is the form the
                        // Length case of Convert parses.
                        return dFeet.ToString(CultureInfo.InvariantCulture);
                    }
                    if (!UnitConverter.GetDecimalFeetFromImperial(valStr, out var feet))
                        return MCResources.Warning_Converters_ConversionError;
                    return feet.ToString(CultureInfo.InvariantCulture);
                case Enums.ValidationTypes.None:
                    // The original object is returned unchanged, not the string copy.
                    return value;
                case Enums.ValidationTypes.Numeric:
                    // This reverses Convert: text is read in the current culture and written back
                    // invariant. For example, "1,5" under a comma-decimal culture is stored as
                    // "1.5".
                    var parsedNum = double.TryParse(valStr, System.Globalization.NumberStyles.Any, CultureInfo.CurrentCulture, out var valNum);
                    if (!parsedNum)
                        return MCResources.Warning_Converters_ConversionError;
                    return valNum.ToString(CultureInfo.InvariantCulture);
                default:
                    break;
            }
            return MCResources.Warning_Converters_ConversionError;
        }
    }
}
