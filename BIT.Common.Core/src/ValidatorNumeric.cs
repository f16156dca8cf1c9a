using System;
using System.Globalization;
using System.Windows.Controls;

namespace JALRANIX.BIT.Common.Core
{
    /// <summary>
    /// Accepts any text while no unit applies; with a unit class other than None the text must be a
    /// number.
    /// </summary>
    public class ValidatorNumeric : ValidationRule
    {
        /// <summary>
        /// The unit class of the value, from the tool's own unit class enum.
        /// </summary>
        public Enum UnitClass { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (UnitClass == null || UnitClass.ToString() == "None")
            {
                return ValidationResult.ValidResult;
            }

            // Parsed as the views check it before they go on: any number style in the user's culture.
            return double.TryParse(value as string, NumberStyles.Any, CultureInfo.CurrentCulture, out _)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, "A value with a unit must be a number.");
        }
    }
}
