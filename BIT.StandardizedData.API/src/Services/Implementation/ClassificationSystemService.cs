using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.StandardizedData.API.DataModel;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    /// <summary>
    /// Reads one classification sheet. Column B of the first rows holds the system: title (row 1),
    /// description (2), version (3), function (4), number parameter (5) and description parameter
    /// (6). Row 8 heads the values below it: level, number, description, Revit category id, then one
    /// column for each cross-mapped system, headed by that system's title.
    /// </summary>
    public class ClassificationSystemService : IClassificationSystemService
    {
        private const int HeaderRow = 8;
        private const int LevelColumn = 1;
        private const int NumberColumn = 2;
        private const int DescriptionColumn = 3;
        private const int CategoryColumn = 4;
        private const int FirstMappingColumn = 5;

        public Enums.SystemFunctions GetFunction(IExcelSheet sheet)
        {
            // Read as ParameterDataProvider reads it, so that a system and its parameters agree.
            switch (sheet.GetValue<string>(4, 2).ToLower())
            {
                case "contact":
                    return Enums.SystemFunctions.Contact;
                case "facility":
                    return Enums.SystemFunctions.Facility;
                case "space":
                    return Enums.SystemFunctions.Space;
                case "element":
                    return Enums.SystemFunctions.Element;
                default:
                    return Enums.SystemFunctions.Invalid;
            }
        }

        public string GetTitle(IExcelSheet sheet)
        {
            string title = sheet.GetValue<string>(1, 2);
            return string.IsNullOrWhiteSpace(title) ? sheet.Name : title;
        }

        public Task<ExcelSheetParseResult> LoadFromSheet(IExcelSheet sheet, ClassificationSystem system, List<ClassificationSystem> allSystems)
        {
            // The entries are made on the calling thread, which then owns the views they create.
            ExcelSheetParseResult result = new ExcelSheetParseResult(system);
            system.Description = sheet.GetValue<string>(2, 2);
            system.PublishVersion = sheet.GetValue<string>(3, 2);
            system.ParameterNameNumber = sheet.GetValue<string>(5, 2);
            system.ParameterNameDescription = sheet.GetValue<string>(6, 2);
            // The placeholder in place of a parameter name writes the value to the element's type name.
            system.NumberIsTypeName = system.ParameterNameNumber == CMResources.Placeholders_ParameterName_TypeName;
            system.DescriptionIsTypeName = system.ParameterNameDescription == CMResources.Placeholders_ParameterName_TypeName;
            system.CategoryOptions.Add(CMResources.DefaultText_Any);

            // Cross-map columns run to the first blank header; one naming no system of the workbook
            // is not read.
            Dictionary<int, ClassificationSystem> mappings = new Dictionary<int, ClassificationSystem>();
            for (int column = FirstMappingColumn; sheet.GetValue<string>(HeaderRow, column) != string.Empty; column++)
            {
                ClassificationSystem mapped = allSystems.FirstOrDefault(x => x.Title == sheet.GetValue<string>(HeaderRow, column));
                if (mapped != null)
                {
                    mappings.Add(column, mapped);
                }
            }

            // The last entry read on each level is the parent of the next entry one level below.
            Dictionary<int, ValueEntry> lastOnLevel = new Dictionary<int, ValueEntry>();
            for (int row = HeaderRow + 1; sheet.GetValue<string>(row, NumberColumn) != string.Empty; row++)
            {
                string key = sheet.GetValue<string>(row, NumberColumn);
                if (!int.TryParse(sheet.GetValue<string>(row, LevelColumn), out int level) || level < 1)
                {
                    result.Errors.Add(new Exception(string.Format(CMResources.Warning_LevelValueReadFailed, sheet.Name, row, key)));
                    continue;
                }

                ValueEntry parent = null;
                if (level > 1 && !lastOnLevel.TryGetValue(level - 1, out parent))
                {
                    result.Errors.Add(new Exception(string.Format(CMResources.Warning_FindPreviousEntryFailed, sheet.Name, row, key)));
                    continue;
                }

                ValueEntry entry = new ValueEntry(system, key) { Description = sheet.GetValue<string>(row, DescriptionColumn) };
                ReadCategory(sheet, row, entry, result.Errors);
                foreach (KeyValuePair<int, ClassificationSystem> mapping in mappings)
                {
                    string value = sheet.GetValue<string>(row, mapping.Key);
                    if (value != string.Empty)
                    {
                        entry.MappedValues.Add(new ValueMapping { Value = value, MappedSystem = mapping.Value });
                    }
                }

                // Deeper levels of the previous branch are forgotten, so that no later entry is put
                // under them.
                lastOnLevel[level] = entry;
                foreach (int deeper in lastOnLevel.Keys.Where(x => x > level).ToList())
                {
                    lastOnLevel.Remove(deeper);
                }

                if (parent == null)
                {
                    system.TopLevelEntries.Add(entry);
                }
                else
                {
                    parent.Children.Add(entry);
                }

                system.AllEntries.Add(entry);
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// A blank cell leaves the entry without a category. The names of the categories found go to
        /// the system's filter options.
        /// </summary>
        private static void ReadCategory(IExcelSheet sheet, int row, ValueEntry entry, List<Exception> errors)
        {
            string category = sheet.GetValue<string>(row, CategoryColumn);
            if (category == string.Empty)
            {
                return;
            }

            if (!int.TryParse(category, out int categoryId))
            {
                errors.Add(new Exception(string.Format(CMResources.Warning_CategoryIdNotNumeric, sheet.Name, row, category)));
                return;
            }

            entry.CategoryId = categoryId;
            if (!Utility.CategoryIdMap.TryGetValue(categoryId, out string name))
            {
                errors.Add(new Exception(string.Format(CMResources.Warning_CategoryIdNotFound, sheet.Name, row, category)));
            }
            else if (!entry.OwnerSystem.CategoryOptions.Contains(name))
            {
                entry.OwnerSystem.CategoryOptions.Add(name);
            }
        }
    }
}
