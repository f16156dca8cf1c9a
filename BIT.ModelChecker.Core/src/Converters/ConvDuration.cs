using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using JALRANIX.BIT.ModelChecker.API.Avt;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Core.Converters
{
	/// <summary>
	/// Convert a time represented as a <see cref="ReportSummaryDto" /> object to a
	/// formatted time string in the form: Xh Xm Xs
	/// where h, m and s indicate hours, minutes and seconds i.e. 2h 3m 45s
	/// </summary>
	public class ConvDuration : IValueConverter
	{
		/// <summary>Converts a value.</summary>
		/// <exception cref="InvalidOperationException">Item was not ReportSummaryDto</exception>
		[CanBeNull]
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The designer has no ReportSummaryDto to bind, so a sample string avoids the
			// exception below.
			if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				return "13m 38s";
			}

			if (!(value is ReportSummaryDto item))
			{
				throw new InvalidOperationException("Item was not ReportSummaryDto");
			}

			var duration = item.EndTime - item.StartTime;

			// Zero hours or minutes are left out, but seconds always show. For example, 45.6 s
			// gives "46s".
			var hStr = duration.Hours > 0
				           ? $"{duration.Hours}h "
				           : string.Empty;

			var mStr = duration.Minutes > 0
				           ? $"{duration.Minutes}m "
				           : string.Empty;

			// Math.Round rounds half to even, so 2h 3m 2.5s shows as "2h 3m 2s".
			var totalSeconds = Math.Round(duration.Seconds + (duration.Milliseconds / 1000.0), 0);
			var sStr = $"{totalSeconds}s";

			var output = hStr + mStr + sStr;

			return output;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
