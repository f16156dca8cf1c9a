/*
 * Holds four converters that turn Enums.ResultConditions and Enums.Operators into display text,
 * one value at a time or as whole lists. The display text comes from
 * Enums.GetResultConditionDisplay and Enums.GetOperatorDisplay. The single-value converters
 * convert back by finding the member whose display text equals the given text. The list converters
 * ignore their input when converting back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.API.Converters
{
    /// <summary>
    /// Maps a sequence of ResultConditions to a lazy sequence of display strings.
    /// </summary>
    public class ConvResultConditions : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // At design time the converter returns the display text of every ResultConditions
            // member.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return Enum.GetValues(typeof(Enums.ResultConditions)).Cast<Enums.ResultConditions>().Select(x => Enums.GetResultConditionDisplay(x));
            if (value == null)
                return null;
            // Any IEnumerable of ResultConditions is accepted, whether an array or a list. Null
            // has already returned, so the cast is non-null once the check below passes.
            var multiCondition = value as IEnumerable<Enums.ResultConditions>;
            if (!(value is IEnumerable<Enums.ResultConditions>))
                throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, nameof(Enums.ResultConditions)), nameof(value));
            return multiCondition.Select(Enums.GetResultConditionDisplay);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The input is ignored, and every ResultConditions member is returned as an Array.
            return Enum.GetValues(typeof(Enums.ResultConditions));
        }
    }

    public class ConvResultCondition : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return Enums.GetResultConditionDisplay(Enums.ResultConditions.FailMatchingElements);
            if (value == null)
                return null;
            Enums.ResultConditions condition;
            // Only a boxed ResultConditions is accepted. A plain int throws.
            if (value != null && value is Enums.ResultConditions)
                condition = (Enums.ResultConditions)value;
            else
                throw new ArgumentException(string.Format(MCResources.Warning_ValueIncorrectType, nameof(Enums.ResultConditions)), nameof(value));
            return Enums.GetResultConditionDisplay(condition);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null maps to FailMatchingElements. Otherwise First throws InvalidOperationException
            // when no member's display text equals value.ToString().
            return value == null
                ? Enums.ResultConditions.FailMatchingElements
                : Enum.GetValues(typeof(Enums.ResultConditions)).Cast<Enums.ResultConditions>().First(x => Enums.GetResultConditionDisplay(x) == value.ToString());
        }
    }

    public class ConvOperator : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return Enums.GetOperatorDisplay(Enums.Operators.And);
            if (value == null)
                return null;
            Enums.Operators operatorValue;
            // Only a boxed Operators value is accepted, and anything else throws with the
            // operator-type warning.
            if (value is Enums.Operators)
                operatorValue = (Enums.Operators)value;
            else
                throw new ArgumentException(MCResources.Warning_OperatorTypeInvalid, nameof(value));
            return Enums.GetOperatorDisplay(operatorValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null maps to And. Otherwise First throws InvalidOperationException if the text
            // matches no operator's display text.
            return value == null
                ? Enums.Operators.And
                : Enum.GetValues(typeof(Enums.Operators)).Cast<Enums.Operators>().First(x => Enums.GetOperatorDisplay(x) == value.ToString());
        }
    }

    public class ConvOperators : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return Enum.GetValues(typeof(Enums.Operators)).Cast<Enums.Operators>().Select(x => Enums.GetOperatorDisplay(x));
            if (value == null)
                return null;
            // Only an Operators array is accepted, so a List of Operators throws even though it
            // holds the same values.
            var operators = value as Enums.Operators[];
            if (!(value is Enums.Operators[]))
                throw new ArgumentException(MCResources.Warning_OperatorTypeInvalid, nameof(value));
            return operators.Select(Enums.GetOperatorDisplay);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The input is ignored, and every Operators member is returned as an Array.
            return Enum.GetValues(typeof(Enums.Operators));
        }
    }
}
