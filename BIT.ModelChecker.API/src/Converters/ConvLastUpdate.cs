/*
 * Formats a DateTime as a long date string, or shows a localized "unknown" label when the value is
 * DateTime.MinValue. Any value that is not a DateTime throws, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class ConvLastUpdate : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime dt;
            if (value != null && value is DateTime time)
                dt = time;
            else
                throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, nameof(DateTime)), nameof(value));
            // MinValue marks an unknown date, and default(DateTime) equals it. ToString("D") uses
            // the current thread culture, not the culture argument passed to the converter.
            return dt == DateTime.MinValue ? MCResources.Label_UnknownLastUpdateDate : dt.ToString("D");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
