/*
 * Value converters for WPF bindings that turn booleans, storage strings, enum collections, a
 * single category, check results and check-set paths into values for display. Most of them return
 * a fixed sample value when running in the designer, so previews show text without a bound model.
 * Null input passes through as null where a case allows it. Any other unexpected input type throws
 * an ArgumentException with a localized message.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Extensions;
using JALRANIX.BIT.ModelChecker.API.Localization;

#endregion
namespace JALRANIX.BIT.ModelChecker.API.Converters
{
	/// <summary>
	/// Converts/invert a boolean
	/// </summary>
	[ValueConversion(typeof(bool), typeof(bool))]
	public class ConvBoolInvert : IValueConverter
	{
		/// <summary>
		/// Returns the negation of the bound boolean; anything that is not a bool, null included,
		/// throws.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool boolValue;
			if (value != null && value is bool)
			{
				boolValue = (bool)value;
			}
			else
			{
				throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, "Boolean"), nameof(value));
			}
			return !boolValue;
		}

		/// <summary>
		/// Negation is its own inverse, so the same logic serves both directions and a round trip
		/// gives back the original value.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool boolValue;
			if (value != null && value is bool)
			{
				boolValue = (bool)value;
			}
			else
			{
				throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, "Boolean"), nameof(value));
			}
			return !boolValue;
		}
	}

	[ValueConversion(typeof(string), typeof(string))]
	public class ConvStorageString : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// In the designer there is no real data, so a sample label is shown instead.
			if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				return CommonResources.Label_Name;
			}

			switch (value)
			{
				case null:
					return null;
				case string stringValue:
					return stringValue.GetDisplayValue();
				case IEnumerable<string> strCol:
					// Applies the display mapping lazily to each element; the result is a
					// sequence, not a copied list.
					return strCol.Select(x => x.GetDisplayValue());
			}
			throw new ArgumentException(MCResources.Warning_ConversionNotSupported, nameof(value));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			switch (value)
			{
				case null:
					return null;
				case string stringValue:
					// Reverses the display mapping with GetCoreValue, using the same null,
					// single-string and string-collection cases as Convert.
					return stringValue.GetCoreValue();
				case IEnumerable<string> strCol:
					return strCol.Select(x => x.GetCoreValue());
			}
			throw new ArgumentException(MCResources.Warning_ConversionNotSupported, nameof(value));
		}
	}

	public class ConvUnitClasses : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				// Design-time preview lists the display text of every UnitClasses value.
				return Enum.GetValues(typeof(Enums.UnitClasses)).Cast<Enums.UnitClasses>().Select(Enums.GetUnitClassDisplay);
			}

			switch (value)
			{
				case null:
					return null;
				case IEnumerable<Enums.UnitClasses> unitClassCol:
					return unitClassCol.Select(Enums.GetUnitClassDisplay);
				default:
					throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, "UnitClasses"), nameof(value));
			}

		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Ignores the incoming value and always hands back every UnitClasses value.
			return Enum.GetValues(typeof(Enums.UnitClasses));
		}
	}

	public class ConvCategories : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				// Design-time preview lists the display text of every Categories value.
				return Enum.GetValues(typeof(Enums.Categories)).Cast<Enums.Categories>().Select(Enums.GetCategoryDisplay);
			}

			switch (value)
			{
				case null:
					return null;
				case IEnumerable<Enums.Categories> catCol:
					return catCol.Select(Enums.GetCategoryDisplay);
				default:
					throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, "Categories"), nameof(value));
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Ignores the incoming value and always hands back every Categories value.
			return Enum.GetValues(typeof(Enums.Categories));
		}
	}

	public class ConvCategory : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				// Design-time sample is the display text of the Parameter category.
				return Enums.GetCategoryDisplay(Enums.Categories.Parameter);
			}

			switch (value)
			{
				case Enums.Categories cat:
					return Enums.GetCategoryDisplay(cat);
				default:
					// Only a single Categories value is accepted; null and collections land here
					// too.
					throw new ArgumentException(MCResources.Warning_WrongFilterCategory, nameof(value));
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null maps to Categories.Category. Otherwise the enum members are searched for one
			// whose display text equals value.ToString(). If none matches, FirstOrDefault yields
			// the enum's zero value.
			return value == null ? Enums.Categories.Category : Enum.GetValues(typeof(Enums.Categories)).Cast<Enums.Categories>().FirstOrDefault(x => Enums.GetCategoryDisplay(x) == value.ToString());
		}
	}

	[ValueConversion(typeof(Enums.CheckResults), typeof(string))]
	public class ConvCheckResult : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				return MCResources.Label_Pass.ToUpper();
			}

			switch (value)
			{
				case Enums.CheckResults res:
					// Each result maps to its label in upper case; Error takes its label from the
					// common resources, the rest from MCResources. An undefined numeric enum value
					// throws ArgumentOutOfRangeException.
					switch (res)
					{
						case Enums.CheckResults.Pass:
							return MCResources.Label_Pass.ToUpper();
						case Enums.CheckResults.Fail:
							return MCResources.Label_Fail.ToUpper();
						case Enums.CheckResults.Error:
							return CommonResources.Label_Error.ToUpper();
						case Enums.CheckResults.NotRun:
							return MCResources.Label_NotRun.ToUpper();
						case Enums.CheckResults.Report:
							return MCResources.Label_Report.ToUpper();
						default:
							throw new ArgumentOutOfRangeException();
					}
				default:
					throw new ArgumentException(MCResources.Warning_ConversionNotSupported, nameof(value));
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only forward conversion is supported; any call back throws.
			throw new NotImplementedException();
		}
	}

	[ValueConversion(typeof(string), typeof(string))]
	public class ConvChecksetPathDisplayWithTemplateCheck : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null or a non-string value throws.
			if (value == null || !(value is string configString))
			{
				throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, "String"), nameof(value));
			}

			// The path is shown only when it is non-empty, not in the template folder and does not
			// start with "http" in any letter case. A string starting "HTTP" lowercases to
			// "http…", so it shows the unsaved-config text instead.
			return !string.IsNullOrEmpty(configString) && !Utility.IsPathInTemplateFolder(configString) && !configString.ToLower().StartsWith("http") ? 
				configString : 
				MCResources.DefaultText_UnsavedConfig;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
