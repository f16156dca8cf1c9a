/*
 * Converts a stored length between invariant decimal-feet text and a formatted metric or imperial
 * display, choosing the unit system from SharedData.UseMetric. It applies the same rules as the
 * Length case of ConvFilterValue, but throws an exception on failure instead of returning a
 * warning string.
 */
using JALRANIX.BIT.ModelChecker.API.Localization;
using System;
using System.Globalization;
using System.Windows.Data;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    public class ConvNumbers : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value is turned into text and parsed invariantly. Null gives null text, TryParse
            // fails, and the method throws.
            var parsed = double.TryParse(value?.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out var val);
            if (!parsed)
                throw new Exception(MCResources.Warning_Converters_ConversionError);
            return UnitConverter.GetFormattedValue(val, SharedData.UseMetric ? Enums.UnitTypes.Metric : Enums.UnitTypes.Imperial);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var numStr = value as string;
            if (numStr == null)
                throw new Exception(MCResources.Warning_Converters_ConversionError);
            var useMetric = SharedData.UseMetric;
            // When metric is on, a ' or " in the text forces imperial parsing. When imperial is
            // on, any "m" in either case forces metric. For example, "3m" typed while imperial is
            // on is still read as metres.
            if (SharedData.UseMetric)
            {
                if (numStr.Contains("'")) useMetric = false;
                if (numStr.Contains(@"""")) useMetric = false;
            }
            else
            {
                if (numStr.ToLower().Contains("m")) useMetric = true;
            }
            if (useMetric)
            {
                if (!UnitConverter.GetDecimalFeetFromMetric(numStr, out var dFeet))
                    throw new Exception(MCResources.Warning_Converters_ConversionError);
                // Both branches return invariant decimal-feet text, which Convert can read back.
                return dFeet.ToString(CultureInfo.InvariantCulture);
            }
            if (!UnitConverter.GetDecimalFeetFromImperial(numStr, out var feet))
                throw new Exception(MCResources.Warning_Converters_ConversionError);
            return feet.ToString(CultureInfo.InvariantCulture);
        }
    }
}
