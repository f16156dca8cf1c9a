using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API
{
    /// <summary>
    ///     Holds a list of shared utility methods used throughout this library
    /// </summary>
    public static class Utility
    {
        #region Properties

        public static bool IsConfigurator { get; set; }

        #endregion

        #region Public and Internal Methods

        [NotNull]
        public static RunState GetRunStateFromCheckSet([NotNull] CheckSet checkSet)
        {
            if (checkSet == null) throw new ArgumentNullException("checkSet");

            // Each structure item is saved with its check and expanded state. Filter values are
            // stored only for checks that have a field.
            var runState = new RunState();
            foreach (var checkItem in Utility.GetFlattenedStructure(checkSet))
            {
                var stateItem = new RunStateStructureItem(checkItem.Id)
                {
                    IsChecked = checkItem.IsChecked,
                    IsExpanded = checkItem.IsExpanded
                };
                runState.StructureItems.Add(stateItem);
                var check = checkItem as Check;
                if (check != null && check.HasField)
                {
                    foreach (var filter in check.UserDefinedFilters)
                    {
                        var filterState = new RunStateFilter(filter.Id, filter.Value);
                        stateItem.Filters.Add(filterState);
                    }
                }
            }
            return runState;
        }

        /// <summary>
        ///     Sets a given <see cref="CheckSet" />'s Checked and User-defined parameter states
        ///     based on a given <see cref="RunState" />.
        /// </summary>
        /// <param name="checkSet">The <see cref="CheckSet" /> upon which the State should be applied.</param>
        /// <param name="runState">The <see cref="RunState" /> that should be applied to the <see cref="CheckSet" /></param>
        public static void SetCheckSetFromRunState([NotNull] CheckSet checkSet, [NotNull] RunState runState)
        {
            if (checkSet == null) throw new ArgumentNullException("checkSet");
            if (runState == null) throw new ArgumentNullException("runState");

            var runStateIds = runState.StructureItems.Select(x => x.ID).ToList();
            foreach (var structureItem in GetFlattenedStructure(checkSet))
            {
                // Items absent from the run state get their default check state, but their
                // expanded state and filter values are left as they are.
                if (!runStateIds.Contains(structureItem.Id))
                {
                    //Structure Item was not present in the Run State. Set it to default check state.
                    structureItem.IsChecked = structureItem.IsCheckedDefault;
                    continue;
                }

                // First cannot throw here because the Contains check above guarantees a match;
                // with duplicate IDs in the run state, the first one wins.
                RunStateStructureItem stateInformation = runState.StructureItems.First(x => x.ID == structureItem.Id);
                structureItem.IsChecked = stateInformation.IsChecked;
                structureItem.IsExpanded = stateInformation.IsExpanded;
                var check = structureItem as Check;
                if (check != null)
                {
                    foreach (var rsFilter in stateInformation.Filters)
                    {
                        // Filters saved for IDs no longer on the check are ignored, so a stale run
                        // state still loads.
                        Filter filter = check.UserDefinedFilters.FirstOrDefault(x => x.Id == rsFilter.ID);
                        if (filter != null)
                        {
                            if (filter.FieldIsCheckbox)
                            {
                                //Checkbox filters are stored as strings, but only valid booleans are applied.
                                bool val;
                                if (Boolean.TryParse(rsFilter.Value, out val)) filter.Value = val.ToString();
                            }
                            else
                            {
                                //Only set the value if it's valid.  Otherwise we'll keep the default value for the user to see.
                                string validationMessage;
                                // Run state values are always validated with the invariant
                                // culture, the same culture used to store them, so a saved value
                                // reads the same whatever the user's locale.
                                if (Utility.IsValueValidForFilter(filter, rsFilter.Value, CultureInfo.InvariantCulture,
                                    out validationMessage)) filter.Value = rsFilter.Value;
                            }
                        }
                    }
                }
            }
        }

        [NotNull, ItemNotNull]
        public static List<StructureItem> GetFlattenedStructure([NotNull] CheckSet checkSet)
        {
            if (checkSet == null) throw new ArgumentNullException("checkSet");

            // Headings come first, then each section followed by its checks and subsections, in
            // depth-first order. Both run state methods depend on this order.
            List<StructureItem> items = new List<StructureItem>(checkSet.Headings);
            foreach (Section section in checkSet.Headings.SelectMany(x => x.Sections))
            {
                List<StructureItem> sectionItems = FlattenSection(section);
                if (sectionItems.Any())
                    items.AddRange(sectionItems);
            }
            return items;
        }

        /// <summary>
        ///     Alters a camel case string, adding spaces inbetween uppercase characters.
        /// </summary>
        /// <param name="orString">The camel case string</param>
        /// <returns>The camel case string with spaces</returns>
        [NotNull]
        public static string ExpandByCapitals([NotNull] this string orString)
        {
            if (orString == null) throw new ArgumentNullException("orString");

            string returnString = string.Empty;
            // Each uppercase letter gets a space before it, so "PassCount" becomes "Pass Count".
            // Consecutive capitals are split too: "IDValue" becomes "I D Value". Trim removes the
            // leading space when the first letter is uppercase.
            foreach (var c in orString)
                returnString += char.IsUpper(c) ? " " + c : c.ToString();
            return returnString.Trim();
        }

        /// <summary>
        ///     Checks to see if either the local or remote version of the file exists.
        /// </summary>
        /// <param name="filePath">the path to the file</param>
        /// <param name="timeout">the timeout in milliseconds for a remote request</param>
        public static bool DoesFileExist([NotNull] string filePath, int timeout = 3000)
        {
            if (filePath == null) throw new ArgumentNullException("filePath");

            // Any path starting with "http" (case-insensitive), including "https", is treated as
            // remote; everything else goes to the local file system.
            if (!filePath.ToLower().StartsWith("http")) return File.Exists(filePath);

            var exists = false;
            WebRequest request = WebRequest.Create(filePath);
            // A HEAD request asks for the headers only, so the file body is never downloaded.
            request.Method = "HEAD";
            request.Timeout = timeout;

            HttpWebResponse response = null;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
                HttpStatusCode status = response.StatusCode;
                // Only 200 and 302 count as existing. Any other status, a timeout or any exception
                // gives false.
                if (status == HttpStatusCode.OK || status == HttpStatusCode.Found)
                    exists = true;
                response.Close();
            }
            catch
            {
                if (response != null) response.Close();
            }
            return exists;
        }

        /// <summary>
        ///     Checks to see if a given path resides within a Template folder.
        /// </summary>
        /// <param name="filePath">The path to check.</param>
        /// <returns>True, if the file is located within one of the specified template folders.</returns>
        public static bool IsPathInTemplateFolder([CanBeNull] string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return false;
            try
            {
                foreach (var dbPath in ServiceContainer.SettingService.GetSettings().ModelChecker.LocalDbFolders)
                {
                    // This is a plain, case-sensitive prefix match, so a folder "C:\Db" also
                    // matches "C:\Db2\file".
                    if (filePath.StartsWith(dbPath)) return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <exception cref="ArgumentNullException"><paramref name="path" /> or <paramref name="resourceFile" /> is <see langword="null" />.</exception>
        /// <exception cref="InvalidOperationException">The resource stream located at <paramref name="resourceFile" /> could not be found.</exception>
        /// <exception cref="ArgumentException">
        ///     <paramref name="path" /> is empty.-or-contains one or more invalid
        ///     characters. -or-<paramref name="path" /> refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.
        ///     in an NTFS environment.
        /// </exception>
        /// <exception cref="NotSupportedException"><paramref name="path" /> refers to a non-file device, such as "con:", "com1:", "lpt1:", etc. in a non-NTFS environment.</exception>
        /// <exception cref="FileNotFoundException">The file cannot be found.</exception>
        /// <exception cref="DirectoryNotFoundException">The specified path is invalid (for example, it is on an unmapped drive).</exception>
        /// <exception cref="UnauthorizedAccessException">The <paramref name="path" /> is read-only.</exception>
        /// <exception cref="IOException">An I/O error occurred while opening the file.</exception>
        /// <exception cref="PathTooLongException">
        ///     The specified path, file name, or both exceed
        ///     the system-defined maximum length. For example, for
        ///     a file-based device, if path is longer than 248 characters or file name is longer than 260 characters.
        /// </exception>
        [Localizable(false)]
        public static void WriteResourceToPath([NotNull] string resourceFile, [NotNull] string path)
        {
            if (resourceFile == null) throw new ArgumentNullException("resourceFile");
            if (path == null) throw new ArgumentNullException("path");

            using (Stream istream = typeof (Utility).Assembly.GetManifestResourceStream(resourceFile))
            {
                if (istream == null)
                {
                    throw new InvalidOperationException("Could not get resource stream located at " + resourceFile);
                }
                // FileMode.Create overwrites any existing file at the path.
                using (FileStream fstream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    istream.CopyTo(fstream);
                }
            }
        }

        /// <summary>
        ///     Takes in a URL and adds the culture info to it to indicate the language to use.
        /// </summary>
        /// <param name="baseUrl">The non-localized URL, and optionally containing other arguments.</param>
        /// <returns>The localized URL.</returns>
        public static string AddLanguageArgument([Localizable(false)] string baseUrl)
        {
            //If this isn't a URL, or if it already has arguments, don't make any changes.
            if (!baseUrl.StartsWith("http", StringComparison.CurrentCultureIgnoreCase) || baseUrl.Contains("?")) return baseUrl;

            return baseUrl + "?l=" + CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        ///     Checks to see if a value is valid for a given Filter.
        /// </summary>
        /// <param name="filter">The filter to check against.</param>
        /// <param name="value">The value to check.</param>
        /// <param name="cultureInfo">The culture info to use when parsing input.</param>
        /// <param name="validationMessage">The reason that the value is not valid.</param>
        /// <returns>True, if the value is valid.</returns>
        public static bool IsValueValidForFilter([NotNull] Filter filter, [CanBeNull] string value, [NotNull] CultureInfo cultureInfo, [NotNull] out string validationMessage)
        {
            if (filter == null) throw new ArgumentNullException("filter");
            if (cultureInfo == null) throw new ArgumentNullException("cultureInfo");

            validationMessage = string.Empty;
            switch (filter.Validation)
            {
                case Enums.ValidationTypes.Integer:
                    int valInt;
                    // The given culture is honoured only when it is the invariant culture; any
                    // other culture falls back to the current culture. NumberStyles.Any also
                    // accepts thousands separators, currency symbols and parentheses, so "(1,000)"
                    // parses as -1000.
                    if (Int32.TryParse(value, NumberStyles.Any, Equals(cultureInfo, CultureInfo.InvariantCulture) ? cultureInfo : CultureInfo.CurrentCulture, out valInt)) return true;
                    validationMessage = MCResources.Validation_NotAnInteger;
                    return false;
                case Enums.ValidationTypes.Length:
                    if (string.IsNullOrEmpty(value))
                    {
                        validationMessage = MCResources.Validation_InvalidDimension;
                        return false;
                    }
                    bool useMetric = SharedData.UseMetric;
                    // The unit system follows the input where it can: a value with a foot or inch
                    // mark is read as feet even in a metric setup, and any "m" switches a feet
                    // setup to meters.
                    if (SharedData.UseMetric)
                    {
                        if (value.Contains("'") || value.Contains("\""))
                        {
                            //"ft-in" dimension entered in a "use meters" environment.
                            useMetric = false;
                        }
                    }
                    else
                    {
                        // Any letter "m" anywhere in the value counts, not only a trailing unit.
                        if (value.ToLower().Contains("m"))
                        {
                            //"meters" dimension entered in a "use feet" environment.
                            useMetric = true;
                        }
                    }

                    if (UnitConverter.ValidateDim(value, useMetric ? Enums.UnitTypes.Meter : Enums.UnitTypes.Feet)) return true;
                    validationMessage = MCResources.Validation_InvalidDimension;
                    return false;
                case Enums.ValidationTypes.None:
                    return true;
                case Enums.ValidationTypes.Numeric:
                    double valNum;
                    // Same culture rule as the integer case: stored run state is parsed
                    // invariantly, while anything else uses the current culture.
                    if (Double.TryParse(value, NumberStyles.Any, Equals(cultureInfo, CultureInfo.InvariantCulture) ? cultureInfo : CultureInfo.CurrentCulture, out valNum)) return true;
                    validationMessage = MCResources.Validation_InvallidNumber;
                    return false;
            }
            // Reached only for a validation type not handled above.
            validationMessage = MCResources.Validation_UnknownError;
            return false;
        }

        /// <summary>
        ///     Returns a colour depending on percentage.
        /// </summary>
        /// <param name="passPercent">The percentage of passed to fail checks</param>
        [NotNull]
        public static ColorData GetColorForRange(double passPercent)
        {
            // Below 70 is a fail, 70 up to (but not including) 90 is a warning, and 90 or more is
            // a pass. Example: 83 gives the warning colour.
            if (passPercent < 70)
                return SharedData.FailColor;
            return passPercent < 90 ? SharedData.WarningColor : SharedData.PassColor;
        }

        /// <summary>
        ///     Takes an enumerable of element data and returns the formatted display for total of the data.
        /// </summary>
        [NotNull]
        public static string GetTotalDisplay([NotNull, ItemNotNull] IEnumerable<ElementData> elementDataList)
        {
            // The format adds thousands separators and at most two decimals, so 12345 shows as
            // "12,345" in a culture that uses commas.
            return elementDataList.Sum(x => x.ItemsCount).ToString("#,##0.##");
        }

        /// <summary>
        ///     Takes the result breakdown of a run and prepares the summarised result, in the format: 6 checks: 5 pass (83%), 1
        ///     fail, 1 count
        /// </summary>
        /// <param name="totalChecks">The total number of checks in the file.</param>
        /// <param name="passChecks">The total number of checks that passed.</param>
        /// <param name="failChecks">The total number of checks that failed.</param>
        /// <param name="countChecks">The total number of checks that provide counting as a result.</param>
        /// <param name="errorChecks">The number of checks that caused an error.</param>
        /// <param name="skippedChecks">The number of checks that did not run.</param>
        public static string GetSummaryDisplay(int totalChecks, int passChecks, int failChecks, int countChecks, int errorChecks, int skippedChecks)
        {
            // With no pass or fail results the percentage is taken as 100 rather than dividing by
            // zero. Example: 5 pass, 1 fail gives 5 / 6 * 100 = 83.3, shown rounded as 83 and
            // coloured as a warning.
            double passPercent = passChecks == 0 && failChecks == 0 ? 100 : ((double)passChecks / (passChecks + failChecks)) * 100;
            ColorData color = GetColorForRange(passPercent);
            // Pass and fail parts are left out when neither occurred, so a run with only count
            // checks does not show "100%".
            bool displayPartialResult = passChecks > 0 || failChecks > 0;

            List<string> displayStrings = new List<string>() { string.Format(MCResources.ResultBreakdown_File_Checks, totalChecks) };
            if (displayPartialResult)
            {
                displayStrings.Add(string.Format(MCResources.ResultBreakdown_File_PassPercent, passChecks, color.Hex, Math.Round(passPercent, 0)));
                displayStrings.Add(string.Format(MCResources.ResultBreakdown_File_Fail, failChecks));
            }
            if (countChecks > 0)
                displayStrings.Add(string.Format(MCResources.ResultBreakdown_File_CountList, countChecks));
            if (skippedChecks > 0)
                displayStrings.Add(string.Format(MCResources.ResultBreakdown_File_NotRun, skippedChecks));
            if (errorChecks > 0)
                displayStrings.Add(string.Format(MCResources.ResultBreakdown_File_Errors, errorChecks, SharedData.ErrorColor.Hex));

            return string.Join(", ", displayStrings);
        }

        /// <exception cref="InvalidOperationException">The resource does not exist.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="resourceFile" /> is <see langword="null" />.</exception>
        [Localizable(false)]
        [NotNull]
        internal static string GetEmbeddedText([NotNull] string resourceFile)
        {
            if (resourceFile == null) throw new ArgumentNullException("resourceFile");

            string outputString;
            // The stream is disposed through the StreamReader that wraps it.
            Stream stream = typeof(Utility).Assembly.GetManifestResourceStream(resourceFile);
            if (stream == null)
                throw new InvalidOperationException("Could not get resource stream located at " + resourceFile);
            using (StreamReader sr = new StreamReader(stream))
            {
                outputString = sr.ReadToEnd();
            }
            return outputString;
        }

        #endregion

        #region Private Methods

        [ItemNotNull, NotNull]
        private static List<StructureItem> FlattenSection([NotNull] Section section)
        {
            if (section == null) throw new ArgumentNullException("section");

            // The section itself comes before its checks, and its checks come before its
            // subsections.
            List<StructureItem> items = new List<StructureItem> { section };
            if (section.Checks.Any())
                items.AddRange(section.Checks);

            foreach (Section subSection in section.SubSections)
            {
                List<StructureItem> subSectionItems = FlattenSection(subSection);
                if (subSectionItems.Any())
                    items.AddRange(subSectionItems);
            }
            return items;
        }

        #endregion
    }
}
