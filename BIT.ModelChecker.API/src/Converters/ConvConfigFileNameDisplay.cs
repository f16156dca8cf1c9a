/*
 * Shows only the file-name part of a configuration file path. An empty or whitespace path shows
 * the localized unsaved-configuration label instead. Null or non-string input throws, and
 * ConvertBack is not supported.
 */
using JALRANIX.BIT.ModelChecker.API.Localization;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class ConvConfigFileNameDisplay : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value != null && value is string))
                throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, nameof(String)), nameof(value));
            var path = value as string;
            // For example, "configs\rules.xml" gives "rules.xml", while "" or "   " gives the
            // unsaved-configuration label.
            return !string.IsNullOrWhiteSpace(path) ? Path.GetFileName(path) : MCResources.DefaultText_UnsavedConfig;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
