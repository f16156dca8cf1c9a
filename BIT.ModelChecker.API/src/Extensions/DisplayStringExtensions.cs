using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.ModelChecker.API.Extensions
{
    /// <summary>
    ///   This class has extensions specifically tailored to handle display text values.
    ///   Display text values are those strings that are shown in the UI to the user.
    ///   These strings are representitive to some core value that is used upstream.
    ///   For the most part, this is just an issue with localization and trying to display
    ///   localized text in the UI, but have the core values locked down to the English language
    ///   so we can be certain of comparisons we do. Since we can't be sure that comparing to
    ///   localized text will be certain, we lock down the core value and just translate that
    ///   core value into something the user actually expects to se.
    ///   It is a bit wordy...
    /// </summary>
    public static class DisplayStringExtensions
    {
        //!\
        // Do not modify or remove the category key translation names.
        // These values need to be kept the same for alignment to the
        // Revit API. Any text we display to the user can be modified
        // because it's not used as a comparison function.
        //\!
        private static readonly Dictionary<string, string> _valueDictionary = new Dictionary<string, string>
        {
            //--Category Keys--
            {"Name", CommonResources.Label_Name},
            {"Number", CommonResources.Label_Number},
            {"Is Defined", MCResources.Label_Defined},
            {"Is In Place", MCResources.Label_InPlace},
            {"Is Element Type", MCResources.Label_ElementType},
            {"Elevation", MCResources.Label_Elevation},
            {"Value", CommonResources.Label_Value},
            {"Full Class Name", MCResources.Label_ClassName},
            {"Location", MCResources.Label_Location},
            {"Type", CommonResources.Label_Type},

            //--Boolean Keys--
            {"True", MCResources.Label_True},
            {"False", MCResources.Label_False},

            //--Phase Keys--
            {"Existing", MCResources.Label_PhaseExisting},
            {"New", MCResources.Label_New},
            {"Demolished", MCResources.Label_PhaseDemolished},
            {"Temporary", MCResources.Label_PhaseTemporary},
            {"Future", MCResources.Label_PhaseFuture},
        };

        /// <summary>
        ///   Accepts a core value and returns the value that we display to the user.
        ///   If the value passed isn't a core value then you just get back the text
        ///   passed in originally, so this should be pretty safe to call on any string.
        /// </summary>
        /// <param name="coreValue">Value to potentially translate.</param>
        /// <returns>Value we use to display to the user.</returns>
        public static string? GetDisplayValue(this string? coreValue)
        {
            // Null passes through as null. Lookup is case-sensitive, so "true" is returned
            // unchanged while "True" is translated.
            if (coreValue == null) return null;
            if (!_valueDictionary.ContainsKey(coreValue)) return coreValue;

            return _valueDictionary[coreValue];
        }

        /// <summary>
        ///   Accepts a value from the UI and returns the underlying core value that we use
        ///   to compare against for filtering functions. If the value isn't one that we recognize
        ///   as something to translate then we will just throw back the item you passed in on the
        ///   off chance it's something just regular text.
        /// </summary>
        /// <param name="displayValue">Value to compare for translation.</param>
        /// <returns>Core representive value, if one can be found.</returns>
        public static string? GetCoreValue(this string? displayValue)
        {
            // Any input equal to a localized label is mapped back, even if it was typed as
            // ordinary text.
            if (displayValue == null) return null;
            if (!_valueDictionary.ContainsValue(displayValue)) return displayValue;

            // This is a linear scan over the values. If two keys share the same localized text,
            // whichever entry First reaches is returned.
            var result = _valueDictionary.First(x => x.Value == displayValue);
            return result.Key;
        }
    }
}
