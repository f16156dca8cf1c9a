/*
 * Turns a FileReport into a single comma-separated line that describes its check results, built
 * from localized format strings. The pass-percent and error parts also receive a color as a hex
 * value: the pass color comes from Utility.GetColorForRange and the error color from SharedData.
 * Conversion is one-way, and ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    [ValueConversion(typeof(FileReport), typeof(string))]
    public class ConvCheckBreakdown : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // At design time a fixed sample string is returned and the bound value is never read.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return "15%";
            // Any value that is not a FileReport throws, and that includes null.
            if (!(value is FileReport item))
                throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, nameof(String)), nameof(value));
            var color = Utility.GetColorForRange(item.PassPercent);
            // The pass and fail parts are added only after at least one check has passed or
            // failed. For example, PassCount 0 and FailCount 0 leave just the total-checks part
            // plus any optional parts below.
            var completed = item.PassCount > 0 || item.FailCount > 0;
            var messages = new List<string>() { string.Format(MCResources.ResultBreakdown_File_Checks, item.TotalCount) };
            if (completed)
            {
                // Math.Round(x, 0) rounds a midpoint to the even neighbour, so 12.5 percent shows
                // as 12 and 13.5 shows as 14.
                messages.Add(string.Format(MCResources.ResultBreakdown_File_PassPercent, item.PassCount, color.Hex, Math.Round(item.PassPercent, 0)));
                messages.Add(string.Format(MCResources.ResultBreakdown_File_Fail, item.FailCount));
            }
            // The optional parts are added only for positive counts and always in this order:
            // report count, not run, then errors.
            if (item.ReportCount > 0)
                messages.Add(string.Format(MCResources.ResultBreakdown_File_CountList, item.ReportCount));
            if (item.NotRunCount > 0)
                messages.Add(string.Format(MCResources.ResultBreakdown_File_NotRun, item.NotRunCount));
            if (item.ErrorCount > 0)
                messages.Add(string.Format(MCResources.ResultBreakdown_File_Errors, item.ErrorCount, SharedData.ErrorColor.Hex));
            // For example, the parts "10 checks", "8 passed" and "2 failed" join into one string
            // with ", " between each pair.
            return string.Join(", ", messages);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
