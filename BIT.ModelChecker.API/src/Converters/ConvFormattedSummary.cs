/*
 * Produces a summary display of check counts for whichever result object is bound: a
 * StructureItem, ReportRun, FileReport or ReportSummaryDto. Every case feeds
 * Utility.GetSummaryDisplay with the same six counts in the same order: total, passed, failed,
 * count, errors, skipped. Null gives null and any other type throws. Conversion is one-way.
 */
using JALRANIX.BIT.ModelChecker.API.Avt;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    [ValueConversion(typeof(StructureItem), typeof(string))]
    public class ConvFormattedSummary : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // At design time a fixed sample span is returned instead of a summary.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return "<Span>This is a sample summary</Span>";
            if (value == null)
                return null;
            // The type tests run in order and the first match wins, so each case reads its own
            // count properties.
            if (value != null && value is StructureItem item)
                return Utility.GetSummaryDisplay(item.TotalChecks, item.PassChecks, item.FailChecks, item.CountChecks, item.ErrorChecks, item.SkippedChecks);
            if (value != null && value is ReportRun runs)
            {
                // A run's counts are summed over every entry in FileResults. For example, two
                // files with TotalCount 10 and 5 give a total of 15, and an empty list gives zeros
                // throughout.
                var total = runs.FileResults.Sum(f => f.TotalCount);
                var passed = runs.FileResults.Sum(f => f.PassCount);
                var failed = runs.FileResults.Sum(f => f.FailCount);
                var errors = runs.FileResults.Sum(f => f.ErrorCount);
                var counts = runs.FileResults.Sum(f => f.ReportCount);
                // Skipped checks are read from each file's headings, so here they are summed
                // across the headings of every file in the run.
                var skipped = runs.FileResults.SelectMany(f => f.Headings).Sum(h => h.SkippedChecks);
                return Utility.GetSummaryDisplay(total, passed, failed, counts, errors, skipped);
            }
            if (value != null && value is FileReport file)
                return Utility.GetSummaryDisplay(file.TotalCount, file.PassCount, file.FailCount, file.ReportCount, file.ErrorCount, file.Headings.Sum(h => h.SkippedChecks));
            if (value != null && value is ReportSummaryDto summary)
                return Utility.GetSummaryDisplay(summary.TotalChecks, summary.PassChecks, summary.FailChecks, summary.CountChecks, summary.ErrorChecks, summary.SkippedChecks);
            throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, string.Join("|", new[] { nameof(StructureItem), nameof(ReportRun), nameof(ReportSummaryDto) })), nameof(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
