/*
 * Reads shared parameter definitions and per-system parameter requirements from a classification
 * workbook. GetParameters parses the Parameters sheet into one group, checking headers and each
 * row's values and throwing InvalidOperationException with a row-specific message on the first bad
 * value. GetParametersRequiredBySystems reads, from every sheet other than Instructions and
 * Parameters, which system function it describes and which parameter names it uses, and
 * GetParameterBindingRequirements joins that map with parsed parameters so each needed parameter
 * is paired with the functions that require it.
 */
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    public class ParameterDataProvider : IParameterDataProvider
    {
        public IEnumerable<SharedParameterGroupData> GetParameters(IExcelFile file)
        {
            // Sheet names match regardless of case; without a Parameters sheet the result is null
            // rather than an empty list, so callers must check.
            IExcelSheet parameterSheet = file.Sheets.FirstOrDefault(x => string.Equals(x.Name, "Parameters", StringComparison.CurrentCultureIgnoreCase));
            if (parameterSheet == null)
            {
                return null;
            }

            // Every parsed parameter goes into this single group with ID 1; the loop fetches it
            // with First().
            List<SharedParameterGroupData> parameters = new List<SharedParameterGroupData>
            {
                    new SharedParameterGroupData(1, "Classification Manager")
            };

            // Headers sit on row 3; the loop increments before reading, so the first parameter
            // comes from row 4.
            int startRow = 3;

            Dictionary<string, int> headers = GetHeaders(parameterSheet, startRow);
            // Header text is matched exactly and case-sensitively, so these six columns must be
            // spelled as shown.
            if (!headers.ContainsKey("GUID") ||
                !headers.ContainsKey("NAME") ||
                !headers.ContainsKey("DATATYPE") ||
                !headers.ContainsKey("*PARAM") ||
                !headers.ContainsKey("VISIBLE") ||
                !headers.ContainsKey("DATACATEGORY"))
            {
                throw new InvalidOperationException(CMResources.Error_InvalidParameterHeaders);
            }

            int paramModeIndex = headers["*PARAM"];
            int guidIndex = headers["GUID"];
            int nameIndex = headers["NAME"];
            int typeIndex = headers["DATATYPE"];
            int categoryIndex = headers["DATACATEGORY"];
            int visibleIndex = headers["VISIBLE"];

            // Optional columns get -1 when absent, which later selects each field's default.
            int descriptionIndex = headers.ContainsKey("DESCRIPTION") ? headers["DESCRIPTION"] : -1;
            int userModifiableIndex = headers.ContainsKey("USERMODIFIABLE") ? headers["USERMODIFIABLE"] : -1;
            int hideIndex = headers.ContainsKey("HIDEWHENNOVALUE") ? headers["HIDEWHENNOVALUE"] : -1;
            int typeInstanceIndex = headers.ContainsKey("TYPE v INSTANCE") ? headers["TYPE v INSTANCE"] : -1;

            while (true)
            {
                startRow++;
                // Rows are read until the first whose *PARAM cell is not exactly PARAM, so a blank
                // row or a lower-case value ends the list.
                if (parameterSheet.GetValue<string>(startRow, paramModeIndex) != "PARAM")
                {
                    break;
                }

                // The row number is folded into every error message for this row.
                string paramStr = string.Format(CMResources.Error_InvalidParameter_General, startRow);
                Guid guid = ValidateGuid(parameterSheet.GetValue<string>(startRow, guidIndex), string.Format(CMResources.Error_InvalidParameter_IdInvalid, paramStr));
                // Duplicate GUIDs are checked against all parameters read so far, across all
                // groups.
                if (parameters.SelectMany(x => x.Parameters).Any(x => x.ID == guid))
                {
                    throw new InvalidOperationException(string.Format(CMResources.Error_InvalidParameter_IdDuplicate, paramStr));
                }

                // VISIBLE allows no blanks: an empty cell fails integer parsing and raises the
                // not-an-integer error.
                bool visibility = ValidateBool(parameterSheet.GetValue<string>(startRow, visibleIndex), string.Format(CMResources.Error_InvalidParameter_VisibleNotInt, paramStr), string.Format(CMResources.Error_InvalidParameter_VisibleOutOfRange, paramStr), false, false);
                var group = parameters.First();
                string parameterName = parameterSheet.GetValue<string>(startRow, nameIndex);
                string parameterType = parameterSheet.GetValue<string>(startRow, typeIndex);
                string category = parameterSheet.GetValue<string>(startRow, categoryIndex);
                string description = descriptionIndex == -1 ? string.Empty : parameterSheet.GetValue<string>(startRow, descriptionIndex) ?? string.Empty;
                // A missing USERMODIFIABLE column or a blank cell means true; otherwise the cell
                // must be 0 or 1.
                bool userModifiable = userModifiableIndex == -1 || ValidateBool(
                    parameterSheet.GetValue<string>(startRow, userModifiableIndex),
                    string.Format(CMResources.Error_InvalidParameter_UserModifiableNotInt, paramStr),
                    string.Format(CMResources.Error_InvalidParameter_UserModifiableOutOfRange, paramStr),
                    true,
                    true);
                // A missing HIDEWHENNOVALUE column or a blank cell means false.
                bool hideWhenNoValue = hideIndex != -1 && ValidateBool(
                    parameterSheet.GetValue<string>(startRow, hideIndex),
                    string.Format(CMResources.Error_InvalidParameter_HideNotInt, paramStr),
                    string.Format(CMResources.Error_InvalidParameter_HideOutOfRange, paramStr),
                    true,
                    false);

                // Instance stays null unless the cell reads instance or type in any case; other
                // text is ignored rather than rejected.
                bool? instance = null;
                if (typeInstanceIndex != -1)
                {
                    string val = parameterSheet.GetValue<string>(startRow, typeInstanceIndex);
                    if (val != null && !string.IsNullOrWhiteSpace(val))
                    {
                        switch (val.ToLowerInvariant())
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

                SharedParameterData data = new SharedParameterData(guid, parameterName, parameterType)
                {
                    Visible = visibility,
                    DataCategory = category,
                    Description = description,
                    UserModifiable = userModifiable,
                    HideWhenNoValue = hideWhenNoValue,
                    Instance = instance
                };

                group.Parameters.Add(data);
            }

            return parameters;
        }

        public Dictionary<SharedParameterData, List<Enums.SystemFunctions>> GetParameterBindingRequirements(IEnumerable<SharedParameterData> parameters, IExcelFile file)
        {
            Dictionary<Enums.SystemFunctions, List<string>> parameterRequirements = GetParametersRequiredBySystems(file);
            return GetParameterBindingRequirements(parameters, parameterRequirements);
        }

        public Dictionary<SharedParameterData, List<Enums.SystemFunctions>> GetParameterBindingRequirements(IEnumerable<SharedParameterData> parameters, Dictionary<Enums.SystemFunctions, List<string>> parameterRequirements)
        {
            // Example: if Contact needs A and Space needs A and B, parameters A, B and C give A
            // mapped to Contact and Space, B to Space, and C left out because no system names it;
            // ToDictionary throws if the same key appears twice.
            List<string> allParameterNames = parameterRequirements.SelectMany(x => x.Value).Distinct().ToList();
            return parameters
                .Where(x => allParameterNames.Contains(x.Name))
                .ToDictionary(parameter => parameter, parameter => parameterRequirements.Where(x => x.Value.Contains(parameter.Name)).Select(x => x.Key).ToList());
        }

        public Dictionary<Enums.SystemFunctions, List<string>> GetParametersRequiredBySystems(IExcelFile file)
        {
            Dictionary<Enums.SystemFunctions, List<string>> parameterRequirements = new Dictionary<Enums.SystemFunctions, List<string>>();

            foreach (IExcelSheet sheet in file.Sheets.Where(x => !string.Equals(x.Name, "Instructions", StringComparison.CurrentCultureIgnoreCase) &&
                                                                 !string.Equals(x.Name, "Parameters", StringComparison.CurrentCultureIgnoreCase)))
            {
                // Cell B4 names the function; text matching none of the four cases, or an empty
                // cell, leaves Invalid, and such sheets are still collected under that key.
                string classNotation = sheet.GetValue<string>(4, 2) ?? string.Empty;
                Enums.SystemFunctions systemFunction = Enums.SystemFunctions.Invalid;
                switch (classNotation.ToLower())
                {
                    case "contact":
                        systemFunction = Enums.SystemFunctions.Contact;
                        break;

                    case "facility":
                        systemFunction = Enums.SystemFunctions.Facility;
                        break;

                    case "space":
                        systemFunction = Enums.SystemFunctions.Space;
                        break;

                    case "element":
                        systemFunction = Enums.SystemFunctions.Element;
                        break;
                }

                // Sheets with the same function share one list, so their names are merged.
                if (!parameterRequirements.ContainsKey(systemFunction))
                {
                    parameterRequirements.Add(systemFunction, new List<string>());
                }

                List<string> parameterNames = parameterRequirements[systemFunction];
                // B5 and B6 hold the number and description parameter names; empty cells are
                // skipped and a repeated name is added once.
                string numberParameter = sheet.GetValue<string>(5, 2);
                string descriptionParameter = sheet.GetValue<string>(6, 2);
                if (!string.IsNullOrEmpty(numberParameter) && !parameterNames.Contains(numberParameter))
                {
                    parameterNames.Add(numberParameter);
                }

                if (!string.IsNullOrEmpty(descriptionParameter) && !parameterNames.Contains(descriptionParameter))
                {
                    parameterNames.Add(descriptionParameter);
                }
            }

            return parameterRequirements;
        }

        /// <summary>
        /// Reads header names left to right from column 1 until the first blank cell, mapping each
        /// to its 1-based column; a repeated header makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, int> GetHeaders(IExcelSheet sheet, int row)
        {
            Dictionary<string, int> headers = new Dictionary<string, int>();
            int column = 1;

            while (true)
            {
                string val = sheet.GetValue<string>(row, column);
                if (string.IsNullOrWhiteSpace(val))
                {
                    break;
                }

                headers.Add(val, column);
                column++;
            }

            return headers;
        }

        private int ValidateInt(string value, string errorTemplate)
        {
            if (!int.TryParse(value, out int intVal))
            {
                throw new InvalidOperationException(errorTemplate);
            }

            return intVal;
        }

        /// <summary>
        /// Rejects any text Guid.TryParse cannot read, null or blank cells included, with the given
        /// message.
        /// </summary>
        private Guid ValidateGuid(string value, string errorTemplate)
        {
            if (!Guid.TryParse(value, out Guid guid))
            {
                throw new InvalidOperationException(errorTemplate);
            }

            return guid;
        }

        /// <summary>
        /// Turns a 0/1 cell into a bool: a blank returns defaultValue only when allowBlank is set,
        /// other non-integers raise the first message, and integers other than 0 or 1 the second.
        /// Example: "1" gives true, "2" throws the out-of-range error.
        /// </summary>
        private bool ValidateBool(string value, string nonIntErrorTemplate, string outOfRangeErrorTemplate, bool allowBlank, bool defaultValue)
        {
            if (allowBlank && string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            int intVal = ValidateInt(value, nonIntErrorTemplate);

            if (intVal != 0 && intVal != 1)
            {
                throw new InvalidOperationException(outOfRangeErrorTemplate);
            }

            return intVal == 1;
        }
    }
}
