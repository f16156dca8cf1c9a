using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.Common.API.Logger;

namespace JALRANIX.BIT.COBie.API
{
    /// <summary>
    /// Static holder for the shared log, embedded-resource readers and the standardized-data event.
    /// </summary>
    public static class SharedData
    {
        private static string _cmFeedback;

        /// <summary>
        /// Whether the Classification Manager link is available; set with <see cref="CmFeedback"/>.
        /// </summary>
        public static bool IsCmEnabled { get; set; }

        /// <summary>
        /// Gets-and-sets the state of the request to look for data in Revit worksheets based on common BIM/COBie concepts/properties.
        /// </summary>
        public static string CmFeedback
        {
            get
            {
                // Reading this raises GetStandardizedDataProperties first, so handlers can set the
                // value before it is returned.
                GetStandardizedDataProperties?.Invoke();
                return _cmFeedback;
            }
            set { _cmFeedback = value; }
        }

        /// <summary>
        /// Uses Basic script to split (or "explode") strings by Upper Case letters.
        /// </summary>
        /// <param name="orString">String to split based on Upper Case letters</param>
        public static string ExpandByCapitals(string orString)
        {
            // Rebuilt by concatenation, so cost grows with the square of the length; fine for
            // short header names.
            var newString = string.Empty;

            var splitAroundChars = new List<char>
            {
                '_',
                ' '
            };
            var acronyms = new List<string>() { "CMAR", "LEED", "CLT", "COBie" };

            for (var i = 0; i < orString.Length; i++)
            {
                // Any char equal to its upper-case form counts as a capital, so digits, spaces and
                // underscores also take this branch.
                if (i != 0 && orString[i].ToString() == orString[i].ToString().ToUpper())
                {
                    var previousChar = orString[i - 1];
                    // True only where a digit meets a non-digit; that boundary always gets a
                    // space, even after '_' or inside an acronym.
                    var betweenNumber = char.IsNumber(previousChar) != char.IsNumber(orString[i]);
                    // Uses only the first occurrence of each acronym, so a repeated acronym later
                    // in the string is split letter by letter.
                    var isAcronym = acronyms.Any(x =>
                        orString.Contains(x) && orString.IndexOf(x, StringComparison.Ordinal) < i &&
                        orString.IndexOf(x, StringComparison.Ordinal) + x.Length > i);
                    // Example: "LEEDScore" gives "LEED Score", because C, L, E, E stay joined and
                    // only S is outside the acronym.
                    newString += (splitAroundChars.Contains(previousChar) || isAcronym) && !betweenNumber
                        ? orString[i].ToString()
                        : " " + orString[i];
                }
                else
                {
                    newString += orString[i].ToString();
                }
            }

            // Trim drops the doubled space left when a capital follows a space.
            return newString.Trim();

        }

        public static string GetXmlFromEmbeddedFile(string resourceFile)
        {
            // Throws when the resource name does not match an embedded manifest resource name.
            using (var reader = new StreamReader(typeof(SharedData).Assembly.GetManifestResourceStream(resourceFile) ?? throw new InvalidOperationException($"Failed to get resource stream from file {resourceFile}")))
            {
                return reader.ReadToEnd();
            }
        }

        public static List<string> GetValuesFromEmbeddedText(string resourceFile)
        {
            var mappings = new List<string>();
            using (var reader = new StreamReader(typeof(SharedData).Assembly.GetManifestResourceStream(resourceFile) ?? throw new InvalidOperationException($"Failed to get resource stream from file {resourceFile}")))
            {
                string line;
                do
                {
                    // Empty lines are skipped; the null from ReadLine ends the loop and is never
                    // added.
                    line = reader.ReadLine();
                    if (!string.IsNullOrEmpty(line))
                    {
                        mappings.Add(line);
                    }
                } while (line != null);
            }

            return mappings;
        }

        /// <summary>
        /// Writes under the roaming AppData folder of the current user.
        /// </summary>
        public static readonly ILogger Log = new Logger(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Autodesk\COBie Extension"), "COBieLog", "COBie Extension");

        /// <summary>
        /// Action that is used to seek access to standardized properties in the Revit worksheets.
        /// </summary>
        public delegate void GetStandardizedDataPropertiesDelegate();
        /// <summary>
        /// Event setup to allow data-tag access in JALRANIX.BIT.COBie
        /// </summary>
        public static event GetStandardizedDataPropertiesDelegate GetStandardizedDataProperties;
    }
}
