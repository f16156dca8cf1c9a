/*
 * Turns each workbook sheet not named in Constants.IgnoredSheets (matched regardless of case) into
 * a ClassificationSystem in two passes, reporting progress through ProgressChanged. The first pass
 * asks the service for each sheet's function and title; the second has it load every system,
 * handing over the full list built in the first pass. Warnings and sheet errors returned by the
 * service are gathered into the result, and the workbook is closed at the end.
 */
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    public class SystemExtractor : ISystemExtractor
    {
        private readonly IClassificationSystemService _classificationSystemService;

        public SystemExtractor(IClassificationSystemService classificationSystemService)
        {
            _classificationSystemService = classificationSystemService ?? throw new ArgumentNullException(nameof(classificationSystemService));
        }

        public event ProgressChangedDelegate ProgressChanged;

        public async Task<ExcelParseResult> GetSystemGroups(IExcelFile file)
        {
            ExcelParseResult result = new ExcelParseResult();

            ProgressChanged?.Invoke(10, CMResources.ProgressSteps_Reading);

            Dictionary<IExcelSheet, ClassificationSystem> toLoad = new Dictionary<IExcelSheet, ClassificationSystem>();
            foreach (IExcelSheet sheet in file.Sheets.Where(x => !Constants.IgnoredSheets.Any(s => s.Equals(x.Name, StringComparison.CurrentCultureIgnoreCase))))
            {
                Enums.SystemFunctions function = _classificationSystemService.GetFunction(sheet);
                if (function == Enums.SystemFunctions.Invalid)
                {
                    // A sheet with no recognisable function becomes a warning and is left out of
                    // the second pass.
                    result.Errors.Add(new Exception(string.Format(CMResources.Warning_ClassificationNoFunction, sheet.Name)));
                    continue;
                }

                string title = _classificationSystemService.GetTitle(sheet);
                toLoad.Add(sheet, new ClassificationSystem { Title = title, Function = function });
            }

            ProgressChanged?.Invoke(15, CMResources.ProgressSteps_Populating);

            double currentProgress = 15;
            // The remaining 85 percent is split evenly: with four sheets each step is 21.25, so
            // progress reads 15, 36.25, 57.5 and 78.75 before 100. With no sheets the step is
            // infinite but never used.
            double progStep = 85d / toLoad.Count;

            List<ClassificationSystem> allSystems = toLoad.Select(x => x.Value).ToList();
            List<ClassificationSystem> finalSystems = new List<ClassificationSystem>();
            foreach (KeyValuePair<IExcelSheet, ClassificationSystem> formattedSheet in toLoad)
            {
                ProgressChanged?.Invoke(currentProgress, CMResources.ProgressSteps_PopulatingSystem + formattedSheet.Value.Title);

                // Sheets load one at a time; because of ConfigureAwait(false), later progress
                // events may be raised on a different thread than the caller's.
                ExcelSheetParseResult sheetResult = await _classificationSystemService.LoadFromSheet(formattedSheet.Key, formattedSheet.Value, allSystems).ConfigureAwait(false);
                if (sheetResult.Errors.Any())
                {
                    result.Errors.AddRange(sheetResult.Errors);
                }

                finalSystems.Add(sheetResult.System);
                currentProgress += progStep;
            }

            // The system returned by the service is kept, and the final list is ordered by
            // function.
            result.Systems.AddRange(finalSystems.OrderBy(x => x.Function));

            ProgressChanged?.Invoke(100, Common.API.Localization.CommonResources.ProgressSteps_Complete);

            // Close is reached only when every sheet loaded without throwing.
            file.Close();
            return result;
        }
    }
}
