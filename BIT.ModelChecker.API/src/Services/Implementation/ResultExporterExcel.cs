/*
 * Writes a check report run to an Excel workbook built from an embedded template. ExportReport
 * checks its arguments, prepares the target folder and replaces any existing file with a fresh
 * copy of the template. It then opens that copy with EPPlus and fills three sheets: one row per
 * file report, one row per check, and, when list export is on, one row per listed element. The
 * element sheet layout is chosen once for the whole run, so every file goes through the same
 * layout. The three row counters are shared across all files, so each file's rows follow on from
 * the previous file's rows.
 */
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using OfficeOpenXml;
using System;
using System.Linq;
using System.IO;
using System.Globalization;

namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    /// <summary>
    /// Holds no state of its own, so each export works only on its arguments and on the file at
    /// ExportLocation.
    /// </summary>
    public class ResultExporterExcel : IResultExporter
    {
        #region Implement IResultExporter
        /// <summary>
        /// The output path serves both as the target of the template copy and as the source the
        /// package opens. Anything already at that path is deleted first, so an export silently
        /// overwrites an earlier one.
        /// </summary>
        public void ExportReport(ReportRun report, ExportOptions options)
        {
            #region ERROR CHECKING
            //check for null options
            if (report == null)
                throw new ArgumentNullException(nameof(report));
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            //check to make sure export location is set
            if (String.IsNullOrEmpty(options.ExportLocation))
                throw new ArgumentOutOfRangeException(nameof(options.ExportLocation), MCResources.Warning_ExportExcel_LocationBlank);

            // GetDirectoryName returns an empty string for a bare name such as "out.xlsx" and null
            // for a root path. Either case ends the export here, before any folder or file is
            // touched.
            string outFolder = Path.GetDirectoryName(options.ExportLocation);
            if (String.IsNullOrEmpty(outFolder))
                throw new InvalidOperationException(
                    String.Format(Common.API.Localization.CommonResources.Error_GetDirectoryFailed, options.ExportLocation));

            //make sure export location folder exists
            if (!Directory.Exists(outFolder))
                Directory.CreateDirectory(outFolder);
            //delete old file if it exists
            if (File.Exists(options.ExportLocation))
                File.Delete(options.ExportLocation);

            //create blank excel document from template            
            try
            {
                // The resource name is built from Utility's namespace plus
                // "Resources.ExcelExportTemplate.xlsx", so moving Utility to another namespace
                // changes the name that is looked up.
                Utility.WriteResourceToPath($"{typeof(Utility).Namespace}.Resources.ExcelExportTemplate.xlsx", options.ExportLocation);
            }
            catch (Exception e)
            {
                // Any failure while writing the template is rethrown with a localized message, and
                // the original exception is kept as the inner exception.
                throw new Exception(MCResources.Warning_ExcelExport_WriteFailed, e);
            }
            #endregion

            //create excel package for editing
            using (ExcelPackage excel = new ExcelPackage(new FileInfo(options.ExportLocation)))
            {

                //find target worksheets
                //files
                ExcelWorksheet wsFiles = excel.Workbook.Worksheets["Files"];
                // All four template sheets must exist up front, even though one of the two element
                // sheets is deleted below.
                if (wsFiles == null)
                    throw new InvalidDataException(MCResources.Warning_ExcelExport_FileSheetMissing);
                //checks
                ExcelWorksheet wsChecks = excel.Workbook.Worksheets["Checks"];
                if (wsChecks == null)
                    throw new InvalidDataException(MCResources.Warning_ExcelExport_CheckSheetMissing);
                //Revit Elements
                ExcelWorksheet wsElementsRevit = excel.Workbook.Worksheets["Elements_Revit"];
                if (wsElementsRevit == null)
                    throw new InvalidDataException(MCResources.Warning_ExcelExport_ElementSheetMissing);
                //ACAD Elements
                ExcelWorksheet wsElementsCad = excel.Workbook.Worksheets["Elements_ACAD"];
                if (wsElementsCad == null)
                    throw new InvalidDataException(MCResources.Warning_ExcelExport_ElementSheetMissing);

                //find out what item type exist in this output, delete sheet for other item type
                bool hasListRevit = !report.FileResults
                    .SelectMany(x => x.GetAllChecks())
                    .Select(x => x.CheckResult)
                    .SelectMany(x => x.ListItems)
                    .OfType<ElementDataCad>().Any();
                // Only one element sheet survives, chosen by whether any check in the whole run
                // has drawing list items. Only a run with drawing items gets the drawing layout
                // and drawing headers.
                if (hasListRevit)
                {
                    // The delete and rename happen only in memory and reach disk at the Save
                    // inside the file loop. A run with no file results therefore leaves the plain
                    // template on disk, with both element sheets still present.
                    excel.Workbook.Worksheets.Delete(wsElementsCad);
                    wsElementsRevit.Name = "Elements";
                }
                else
                {
                    excel.Workbook.Worksheets.Delete(wsElementsRevit);
                    wsElementsCad.Name = "Elements";

                    //rename file column headers
                    wsFiles.Cells[1, 2].Value = "ACAD File";
                    // Only the header is renamed here; the data rows in this column still take
                    // file.RevitFile in both layouts.
                    wsChecks.Cells[1, 1].Value = "ACAD File";
                }
                ExcelWorksheet wsElements = hasListRevit ? wsElementsRevit : wsElementsCad;


                // Row 1 of each sheet holds the template headers, so data starts at row 2. The
                // counters advance independently: a first file with 3 checks and 5 exported
                // elements moves the file row from 2 to 3, the check row from 2 to 5, and the
                // element row from 2 to 7.
                int fileListIndex = 2;
                int checkListIndex = 2;
                int checkElementIndex = 2;

                //iterate over each file
                foreach (FileReport file in report.FileResults)
                {
                    #region FILE TAB
                    wsFiles.Cells[fileListIndex, 1].Value = file.DateDisplay;
                    wsFiles.Cells[fileListIndex, 2].Value = file.RevitFile;
                    wsFiles.Cells[fileListIndex, 3].Value = file.CheckSetFile;
                    // A missing CheckSet leaves the title, author and description cells empty
                    // instead of throwing.
                    wsFiles.Cells[fileListIndex, 4].Value = file.CheckSet?.Title;
                    wsFiles.Cells[fileListIndex, 5].Value = file.CheckSet?.Author;
                    wsFiles.Cells[fileListIndex, 6].Value = file.CheckSet?.Description;
                    wsFiles.Cells[fileListIndex, 7].Value = file.OverallResult.ToString();
                    // Math.Round without a mode rounds halves to even, so 62.5 becomes "62" and
                    // 63.5 becomes "64". The invariant culture keeps the text independent of the
                    // machine's culture.
                    wsFiles.Cells[fileListIndex, 8].Value = Math.Round(file.PassPercent,0).ToString(CultureInfo.InvariantCulture);
                    wsFiles.Cells[fileListIndex, 9].Value = file.PassCount.ToString();
                    wsFiles.Cells[fileListIndex, 10].Value = file.FailCount.ToString();
                    wsFiles.Cells[fileListIndex, 11].Value = file.ReportCount.ToString();
                    wsFiles.Cells[fileListIndex, 12].Value = file.ErrorCount.ToString();
                    wsFiles.Cells[fileListIndex, 13].Value = file.NotRunCount.ToString();
                    #endregion

                    #region CHECK TAB + ELEMENTS TAB
                    foreach (Check check in file.GetAllChecks())
                    {
                        wsChecks.Cells[checkListIndex, 1].Value = file.RevitFile;
                        wsChecks.Cells[checkListIndex, 2].Value = check.Id.ToString();
                        wsChecks.Cells[checkListIndex, 3].Value = check.Name;
                        wsChecks.Cells[checkListIndex, 4].Value = check.Description;
                        wsChecks.Cells[checkListIndex, 5].Value = check.CheckResult.Result.ToString();
                        wsChecks.Cells[checkListIndex, 6].Value = check.FailureMessage;
                        wsChecks.Cells[checkListIndex, 7].Value = check.CheckResult.ResultCustomValue;
                        wsChecks.Cells[checkListIndex, 8].Value = check.CheckResult.ErrorMessage;
                        // The total comes from ListItems whether or not ExportLists is set, so the
                        // count appears even when no element rows are written.
                        wsChecks.Cells[checkListIndex, 9].Value = Utility.GetTotalDisplay(check.CheckResult.ListItems);

                        //add any list items
                        if (options.ExportLists && check.CheckResult.ShowList)
                        {
                            // OfType skips items of the other kind. In a run that contains any
                            // drawing items, Revit items are therefore never written to the
                            // Elements sheet, and the reverse also holds.
                            if (hasListRevit)
                                foreach (ElementDataRevit data in check.CheckResult.ListItemsView.OfType<ElementDataRevit>())
                                {
                                    // Check ids can repeat from one file to the next, so the file
                                    // name in the last column is what ties an element row to a
                                    // single row on the Checks sheet.
                                    wsElements.Cells[checkElementIndex, 1].Value = check.Id.ToString();
                                    wsElements.Cells[checkElementIndex, 2].Value = data.ID.ToString();
                                    wsElements.Cells[checkElementIndex, 3].Value = data.CategoryName;
                                    wsElements.Cells[checkElementIndex, 4].Value = data.FamilyName;
                                    wsElements.Cells[checkElementIndex, 5].Value = data.TypeName;
                                    wsElements.Cells[checkElementIndex, 6].Value = data.Name;
                                    wsElements.Cells[checkElementIndex, 7].Value = data.Value;
                                    wsElements.Cells[checkElementIndex, 8].Value = data.ItemsCount.ToString();
                                    wsElements.Cells[checkElementIndex, 9].Value = file.RevitFile;
                                    checkElementIndex++;
                                }
                            else
                                foreach (ElementDataCad data in check.CheckResult.ListItemsView.OfType<ElementDataCad>())
                                {
                                    wsElements.Cells[checkElementIndex, 1].Value = check.Id.ToString();
                                    wsElements.Cells[checkElementIndex, 2].Value = data.FileName;
                                    wsElements.Cells[checkElementIndex, 3].Value = data.FilePath;
                                    wsElements.Cells[checkElementIndex, 4].Value = data.PropertySetName;
                                    wsElements.Cells[checkElementIndex, 5].Value = data.PropertyName;
                                    wsElements.Cells[checkElementIndex, 6].Value = data.PropertyValue;
                                    wsElements.Cells[checkElementIndex, 7].Value = data.SoftwareObjectType;
                                    wsElements.Cells[checkElementIndex, 8].Value = data.ObjectType;
                                    wsElements.Cells[checkElementIndex, 9].Value = data.ObjectName;
                                    wsElements.Cells[checkElementIndex, 10].Value = data.ObjectHandle;
                                    wsElements.Cells[checkElementIndex, 11].Value = data.ItemsCount.ToString();
                                    wsElements.Cells[checkElementIndex, 12].Value = file.RevitFile;
                                    checkElementIndex++;
                                }
                        }
                        // Advances once per check, whether or not any element rows were written
                        // for it.
                        checkListIndex++;
                    }
                    #endregion

                    fileListIndex++;

                    // Runs once per file, after that file's rows are in place, and each time
                    // writes the whole package to ExportLocation.
                    excel.Save();
                }
            }
        }
        #endregion
    }
}
