/*
 * Converts a FileReport for one-way display; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    /// <summary>
    /// Shows a file report's pass rate as a rounded percentage, for example "83%".
    /// </summary>
    [ValueConversion(typeof(FileReport), typeof(string))]
    public class ConvPassPercent : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value fails this test too, so a binding that hasn't got its report yet
            // throws.
            if (!(value is FileReport report))
                throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, nameof(FileReport)), nameof(value));
            // Math.Round rounds halves to even: 82.5 gives "82%" and 83.5 gives "84%"; the digits
            // follow the binding's culture.
            return Math.Round(report.PassPercent, 0).ToString(culture) + "%";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
