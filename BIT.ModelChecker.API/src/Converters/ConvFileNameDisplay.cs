/*
 * Shows only the file-name part of a file path. An empty or whitespace path shows the shared
 * unsaved-file label from CommonResources instead. Null or non-string input throws, and
 * ConvertBack is not supported.
 */
using JALRANIX.BIT.Common.API.Localization;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class ConvFileNameDisplay : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value != null && value is string))
                throw new ArgumentException(string.Format(Localization.MCResources.Warning_ValueIncorrectType, nameof(String)), nameof(value));
            var path = value as string;
            // For example, "models\site.rvt" gives "site.rvt", while a whitespace-only path gives
            // the unsaved-file label.
            return !string.IsNullOrWhiteSpace(path) ? Path.GetFileName(path) : CommonResources.DefaultText_UnsavedFile;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
