using System;
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;

namespace JALRANIX.BIT.ClassificationManager.API.Services.Implementation
{
    public class ParameterDataProvider : IParameterDataProvider
    {
        /// <summary>
        /// Extract the shared parameter definition data from a classification spreadsheet file.
        /// </summary>
        /// <param name="file">A classification spreadsheet file to reference parameters from.</param>
        /// <returns>A list of parameter group data.</returns>
        public IEnumerable<SharedParameterGroupData> GetParameters(IXlFile file)
        {
            var sheet = file.Sheets.FirstOrDefault(x => string.Equals(x.SheetName, "Parameters", StringComparison.CurrentCultureIgnoreCase));

            if (sheet == null)
            {
                // A workbook without a Parameters sheet yields null rather than an empty list, so
                // callers must check for null.
                return null;
            }
            var groups = new List<SharedParameterGroupData>
            {
                new SharedParameterGroupData(1, "Classification Manager")
            };

            // begin processing parameter data
            // retrieve headers
            var row = 3; // headers are contained in row 3 of the parameters data sheet

            var headers = GetHeaders(sheet, row);

            // Header names are matched exactly, including case and the spaces in the optional
            // "TYPE v INSTANCE" header, as they appear in the header row.
            if (!(headers.ContainsKey("GUID")
                && headers.ContainsKey("NAME")
                && headers.ContainsKey("DATATYPE")
                && headers.ContainsKey("*PARAM")
                && headers.ContainsKey("VISIBLE")
                && headers.ContainsKey("DATACATEGORY")))
            {
                throw new InvalidOperationException(CMResources.Error_InvalidParameterHeaders);
            }
            var rowTypeColumn = headers["*PARAM"];
            var guidColumn = headers["GUID"];
            var nameColumn = headers["NAME"];
            var datatypeColumn = headers["DATATYPE"];
            var dataCategoryColumn = headers["DATACATEGORY"];
            var visibleColumn = headers["VISIBLE"];
            // Optional columns are held as null column letters when absent, and each read below
            // tests for that before touching the sheet.
            var descriptionColumn = headers.ContainsKey("DESCRIPTION") ? headers["DESCRIPTION"] : null;
            var userModifiableColumn = headers.ContainsKey("USERMODIFIABLE") ? headers["USERMODIFIABLE"] : null;
            var hideWhenNoValueColumn = headers.ContainsKey("HIDEWHENNOVALUE") ? headers["HIDEWHENNOVALUE"] : null;
            var typeOrInstanceColumn = headers.ContainsKey("TYPE v INSTANCE") ? headers["TYPE v INSTANCE"] : null;

            while (true)
            {
                // Rows are 1-based and the headers sit in row 3, so the first parameter is read
                // from row 4.
                row++;

                string rowType = sheet.GetCellValue(rowTypeColumn, row);

                // The first row whose marker cell is not exactly "PARAM" ends the data,
                // case-sensitive and with no trimming. A blank or differently cased marker row
                // therefore silently cuts off every row below it.
                if (!string.Equals(rowType, "PARAM"))
                {
                    break;
                }

                // The message identifies the failing row by its spreadsheet row number, which is
                // shared by every error raised for this row.
                string identifier = string.Format(CMResources.Error_InvalidParameter_General, row);
                var guid = ValidateGuid(sheet.GetCellValue(guidColumn, row), string.Format(CMResources.Error_InvalidParameter_IdInvalid, identifier));

                // Duplicates are checked against every group, so each GUID may appear only once in
                // the sheet. The check runs before the row is added, so the first duplicate row is
                // the one reported.
                if (groups.SelectMany(x => x.Parameters).Any(x => x.ID == guid))
                {
                    throw new InvalidOperationException(string.Format(CMResources.Error_InvalidParameter_IdDuplicate, identifier));
                }
                // VISIBLE does not allow blanks, so an empty cell fails the integer check and
                // stops the whole import.
                bool visible = ValidateBool(sheet.GetCellValue(visibleColumn, row), string.Format(CMResources.Error_InvalidParameter_VisibleNotInt, identifier), string.Format(CMResources.Error_InvalidParameter_VisibleOutOfRange, identifier), false, false);
                // Only one group is created above, so every parameter lands in that first group.
                var group = groups.First();

                var name = sheet.GetCellValue(nameColumn, row);
                var datatype = sheet.GetCellValue(datatypeColumn, row);
                var dataCategory = sheet.GetCellValue(dataCategoryColumn, row);
                // A missing DESCRIPTION column or an empty cell both give an empty string, so
                // Description is never null.
                var description = !string.IsNullOrEmpty(descriptionColumn) ? (sheet.GetCellValue(descriptionColumn, row) ?? string.Empty) : string.Empty;
                // With no USERMODIFIABLE column every parameter is user modifiable; with the
                // column, a blank cell also defaults to true, and any other value must be 0 or 1.
                var userModifiable = string.IsNullOrEmpty(userModifiableColumn) || ValidateBool(sheet.GetCellValue(userModifiableColumn, row), string.Format(CMResources.Error_InvalidParameter_UserModifiableNotInt, identifier), string.Format(CMResources.Error_InvalidParameter_UserModifiableOutOfRange, identifier), true, true);
                // With no HIDEWHENNOVALUE column the value is false without reading the sheet; a
                // blank cell in the column also gives false, and any other value must be 0 or 1.
                var hideWhenNoValue = !string.IsNullOrEmpty(hideWhenNoValueColumn) && ValidateBool(sheet.GetCellValue(hideWhenNoValueColumn, row), string.Format(CMResources.Error_InvalidParameter_HideNotInt, identifier), string.Format(CMResources.Error_InvalidParameter_HideOutOfRange, identifier), true, false);

                // Null means neither type nor instance was given: the column is absent, the cell
                // is blank, or the text is not "instance" or "type" in any casing.
                bool? instance = null;

                if (!string.IsNullOrEmpty(typeOrInstanceColumn))
                {
                    var typeOrInstance = sheet.GetCellValue(typeOrInstanceColumn, row);

                    if (!string.IsNullOrWhiteSpace(typeOrInstance))
                    {
                        // Unrecognised values fall through without error and leave instance null.
                        switch (typeOrInstance.ToLowerInvariant())
                        {
                            case "instance":
                                instance = true;
                                break;
                            case "type":
                                instance = false;
                                break;
                        }
                    }
                }

                var parameter = new SharedParameterData(guid, name, datatype)
                {
                    Visible = visible,
                    DataCategory = dataCategory,
                    Description = description,
                    UserModifiable = userModifiable,
                    HideWhenNoValue = hideWhenNoValue,
                    Instance = instance
                };

                group.Parameters.Add(parameter);
            }

            return groups;
        }

        /// <summary>
        /// Find which parameters are required by which systems in a spreadsheet,
        /// and the parameters to apply those settings to.
        /// </summary>
        /// <param name="parameters">A list of the parameters to apply requirements to.</param>
        /// <param name="file">A file to extract system configuration from to determing parameter requirements.</param>
        /// <returns>A dictionary of parameter and then the Systems that require it.</returns>
        public Dictionary<SharedParameterData, List<Enums.SystemFunctions>> GetParameterBindingRequirements(IEnumerable<SharedParameterData> parameters, XlFile file)
        {
            var systemParameters = GetParametersRequiredBySystems(file);

            return GetParameterBindingRequirements(parameters, systemParameters);
        }

        public Dictionary<SharedParameterData, List<Enums.SystemFunctions>> GetParameterBindingRequirements(IEnumerable<SharedParameterData> parameters, Dictionary<Enums.SystemFunctions, List<string>> parameterRequirements)
        {
            // Distinct names across all systems act as a filter, so parameters required by no
            // system are left out of the result rather than mapped to an empty list.
            var allParameterNames = parameterRequirements.SelectMany(x => x.Value).Distinct().ToList();

            // ToDictionary throws if the same parameter object appears twice in the input. A name
            // found in several systems maps to all of them.
            return parameters
                .Where(x => allParameterNames.Contains(x.Name))
                .ToDictionary(parameter => parameter, parameter => parameterRequirements
                    .Where(x => x.Value.Contains(parameter.Name))
                    .Select(x => x.Key)
                    .ToList());
        }

        /// <summary>
        /// Provide a list of parameters required by which systems based upon a classification data file.
        /// </summary>
        /// <param name="file">A classification data spreadsheet</param>
        /// <returns>A dictionary of system function enumeration values and a list of their required parameter names</returns>
        public Dictionary<Enums.SystemFunctions, List<string>> GetParametersRequiredBySystems(IXlFile file)
        {
            var result = new Dictionary<Enums.SystemFunctions, List<string>>();

            // Every sheet other than Instructions and Parameters is treated as a system sheet,
            // whatever it is called.
            foreach (var sheet in file.Sheets.Where(x => !string.Equals(x.SheetName, "Instructions", StringComparison.CurrentCultureIgnoreCase) &&
                                           !string.Equals(x.SheetName, "Parameters", StringComparison.CurrentCultureIgnoreCase)))
            {
                string systemString = sheet.GetCellValue("B", 4) ?? string.Empty;
                // Sheets whose B4 cell is blank or unrecognised are grouped under Invalid, so the
                // result may contain an Invalid key with their parameters.
                Enums.SystemFunctions system = Enums.SystemFunctions.Invalid;

                // Matching is case-insensitive, but surrounding spaces in B4 prevent a match.
                switch (systemString.ToLower())
                {
                    case "contact":
                        system = Enums.SystemFunctions.Contact;
                        break;
                    case "facility":
                        system = Enums.SystemFunctions.Facility;
                        break;
                    case "space":
                        system = Enums.SystemFunctions.Space;
                        break;
                    case "element":
                        system = Enums.SystemFunctions.Element;
                        break;
                }

                // Several sheets may name the same system, and their parameters merge into one
                // list.
                if (!result.ContainsKey(system))
                {
                    result.Add(system, new List<string>());
                }
                var systemParameters = result[system];

                // Read definition and value parameters from the sheet
                var definitionParam = sheet.GetCellValue("B", 5);
                var valueParam = sheet.GetCellValue("B", 6);

                // Empty cells are skipped and names already listed are not added again, so each
                // list holds unique names in first-seen order.
                if (!string.IsNullOrEmpty(definitionParam) && !systemParameters.Contains(definitionParam))
                {
                    systemParameters.Add(definitionParam);
                }

                if (!string.IsNullOrEmpty(valueParam) && !systemParameters.Contains(valueParam))
                {
                    systemParameters.Add(valueParam);
                }
            }

            return result;
        }

        /// <summary>
        /// Extract the column headers of a Parameter Editor spreadsheet
        /// </summary>
        /// <param name="sheet">The sheet object to extract the headers from</param>
        /// <param name="row">The row that contains the headers to collect</param>
        /// <returns>A dictionary of column name, and column letter</returns>
        private Dictionary<string, string> GetHeaders(IXlSheet sheet, int row)
        {
            var result = new Dictionary<string, string>();

            // Only columns A to Z are scanned, so headers beyond Z are never found.
            for (int i = 'A'; i <= 'Z'; i++)
            {
                var column = ((char)i).ToString();
                var value = sheet.GetCellValue(column, row);

                // The first blank header cell ends the scan, so a gap in the header row hides
                // every column to its right.
                if (string.IsNullOrWhiteSpace(value))
                {
                    break;
                }
                // Add throws if the same header text appears twice, since header text is the key.
                result.Add(value, column);
            }
            return result;
        }

        /// <summary>
        /// Test a string value against the expectation of being an integer
        /// </summary>
        /// <param name="value">The string to test</param>
        /// <param name="errorTemplate">The error message to use if the value is invalid</param>
        /// <returns>The converted data type of this request</returns>
        /// <exception cref="InvalidOperationException">Thrown, if the value is not a valid integer.</exception>
        private int ValidateInt(string value, string errorTemplate)
        {
            int result;

            if (!int.TryParse(value, out result))
            {
                throw new InvalidOperationException(errorTemplate);
            }
            return result;
        }

        /// <summary>
        /// Test a string value against the definition of being a guid.
        /// </summary>
        /// <param name="value">The string to test</param>
        /// <param name="errorTemplate">The error message to use if the value is invalid</param>
        /// <returns>The converted data type of this request</returns>
        /// <exception cref="InvalidOperationException">Thrown, if the value is not a valid guid.</exception>
        private Guid ValidateGuid(string value, string errorTemplate)
        {
            Guid result;

            if (!Guid.TryParse(value, out result))
            {
                throw new InvalidOperationException(errorTemplate);
            }
            return result;
        }

        /// <summary>
        /// Test a string value to see if it has a zero or one value.
        /// </summary>
        /// <param name="value">The string to test</param>
        /// <param name="nonIntErrorTemplate">Error message if the value is not an int</param>
        /// <param name="outOfRangeErrorTemplate">Error message if the value is an int, but not within valid range.</param>
        /// <param name="allowBlank">If the parameter can be blank</param>
        /// <param name="defaultValue">Default value if allow blank is true, and no value is provided</param>
        /// <returns>Whether the value is true</returns>
        /// <exception cref="InvalidOperationException">Thrown, if the value is not zero or one.</exception>
        private bool ValidateBool(string value, string nonIntErrorTemplate, string outOfRangeErrorTemplate, bool allowBlank, bool defaultValue)
        {
            // When blanks are not allowed, a blank value reaches the integer parse and fails with
            // the non-integer message.
            if (allowBlank && string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }
            var result = ValidateInt(value, nonIntErrorTemplate);

            // Only 0 and 1 are accepted; for example "2" parses but is rejected as out of range,
            // while "1.0" fails the integer parse.
            if (result != 0 && result != 1)
            {
                throw new InvalidOperationException(outOfRangeErrorTemplate);
            }
            return result == 1;
        }

    }
}
