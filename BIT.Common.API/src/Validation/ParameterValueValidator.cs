/*
 * Validates parameter text by type. Null or empty text passes only when AllowEmptyValues is set.
 * Integers and doubles must parse in the invariant culture, and yes/no text must be in one of the
 * true or false option lists. Any other type accepts any non-empty text.
 */
using System.Globalization;
using JALRANIX.BIT.Common.API.Enums;

namespace JALRANIX.BIT.Common.API.Validation
{
    /// <summary>
    /// Checks that a text can be stored in a parameter of a given type.
    /// </summary>
    public class ParameterValueValidator
    {
        public bool AllowEmptyValues { get; set; }

        public bool Validate(string value, ParameterTypes type, out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(value))
            {
                if (AllowEmptyValues) return true;
                errorMessage = "A value is required.";
                return false;
            }

            switch (type)
            {
                case ParameterTypes.Integer:
                    // With the invariant culture, "-42" and "+7" pass, but "1,000" and values
                    // outside the int range fail.
                    if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)) return true;
                    errorMessage = $"'{value}' is not a whole number.";
                    return false;
                case ParameterTypes.ValueDouble:
                    // The Float style accepts "1.5e3" and "-0.25" but rejects a comma decimal such
                    // as "1,5".
                    if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) return true;
                    errorMessage = $"'{value}' is not a number.";
                    return false;
                case ParameterTypes.YesNo:
                    // The text is lowered before the lookup, so it is matched against the option
                    // lists in lowercase.
                    string lower = value.ToLowerInvariant();
                    if (Constants.TrueOptions.Contains(lower) || Constants.FalseOptions.Contains(lower)) return true;
                    errorMessage = $"'{value}' is not a yes or no value.";
                    return false;
                default:
                    return true;
            }
        }
    }
}
