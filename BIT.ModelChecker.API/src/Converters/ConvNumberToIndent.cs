/*
 * Turns a nesting level into a left margin of 15 units per level, with the other sides set to
 * zero, and turns such a margin back into a level. Either direction throws if the value is not of
 * the expected type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    [ValueConversion(typeof(int), typeof(Thickness))]
    public class ConvNumberToIndent : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int amt;
            if (value is int i)
                amt = i;
            else
                throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, nameof(Int32)), nameof(value));
            // For example, level 3 gives Thickness(45, 0, 0, 0), and a negative level gives a
            // negative left margin.
            return new Thickness(amt * 15, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Thickness margin;
            if (value is Thickness t)
                margin = t;
            else
                throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, nameof(Thickness)), nameof(value));
            // The left margin is cast to int and then divided as integers, so both steps truncate.
            // For example, 44.9 becomes 44, and 44 / 15 gives level 2.
            return (int)margin.Left / 15;
        }
    }
}
