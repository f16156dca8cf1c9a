/*
 * Fills worksheets of an Excel workbook with COBie rows and reports progress as it goes. Export
 * can first create the target by copying the template at TemplatePath. It then opens the workbook
 * with EPPlus, passes each sheet marked for export to ExportSheet and saves once at the end.
 * ExportSheet matches the first-row headers to column types and writes each object's values
 * beneath them. Problems on a sheet are collected as text and returned through errorMessage, while
 * a null model, a missing file or a missing template ends the export with an exception.
 */
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Exceptions;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.Common.API.Localization;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JALRANIX.BIT.COBie.API.Services.Implementation
{
    public class CobieExporter : ICobieExporter
    {
        private const string _modCode = "CbExp";
        #region Constructors

        public CobieExporter(string templatePath)
        {
            TemplatePath = templatePath;
        }

        #endregion

        #region Properties

        public string TemplatePath { get; }

        #endregion

        #region Public Methods

        public event ExportProgressChangedDelegate ExportProgressChanged;

        /// <summary>
        /// errorMessage is null when every sheet succeeds, otherwise it holds one line per failed
        /// sheet.
        /// </summary>
        public void Export(ExportModel model, out string errorMessage)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var exportProgress = 0d;
            // Rows share 80 of the 100 progress points; with 40 rows each adds 2. With no exported
            // rows there is nothing to share.
            var rowCount = model.Sheets.Where(x => x.Export).SelectMany(x => x.ExportObjects).Count();
            var progressPerRow = rowCount == 0 ? 0d : 80d / rowCount;

            ExportProgressChanged?.Invoke(exportProgress, model.Configuration.CreateNew ? CobieResources.ProgressSteps_CreatingExport : CobieResources.ProgressSteps_OpeningExport);
            // Creating replaces any file at FilePath with a copy of the template; otherwise the
            // existing file is opened as it is.
            if (model.Configuration.CreateNew)
            {
                CreateExcelFile(model.Configuration.FilePath);
            }

            var excelFile = new FileInfo(model.Configuration.FilePath);

            if (!excelFile.Exists)
            {
                throw new InvalidOperationException(CobieResources.Warning_OopenExcelFailed);
            }

            // The first 10 points cover opening the file and rows add up to 80, so progress
            // reaches 90 before saving and 100 after it.
            exportProgress = 10;

            var errors = new List<string>();

            using (var excel = new ExcelPackage(excelFile))
            {
                foreach (var sheet in model.Sheets.Where(x => x.Export))
                {

                    // Used only in progress and error text; ExportSheet finds the worksheet by
                    // sheet.SheetName.
                    var sheetName = sheet.SheetType == CobieSheets.Attribute ? CobieResources.SheetName_Attribute :
                         sheet.SheetType == CobieSheets.Contact ? CobieResources.SheetName_Contact :
                         sheet.SheetType == CobieSheets.Coordinate ? CobieResources.SheetName_Coordinate :
                         sheet.SheetType == CobieSheets.Facility ? CobieResources.SheetName_Facility :
                         sheet.SheetType == CobieSheets.Floor ? CobieResources.SheetName_Floor :
                         sheet.SheetType == CobieSheets.Type ? CobieResources.SheetName_Type :
                         sheet.SheetType == CobieSheets.Component ? CobieResources.SheetName_Component :
                         sheet.SheetType == CobieSheets.Space ? CobieResources.SheetName_Space :
                         sheet.SheetType == CobieSheets.System ? CobieResources.SheetName_System :
                         sheet.SheetType == CobieSheets.Zone ? CobieResources.SheetName_Zone : CommonResources.DefaultText_Error;

                    ExportProgressChanged?.Invoke(exportProgress, String.Format(CobieResources.ProgressStep_FillingWorksheet, sheetName));

                    ExportSheet(excel, sheet, model.Configuration.AppendExisting, out var error);
                    // A failed sheet does not stop the loop; later sheets are still written and
                    // the workbook is still saved.
                    if (!string.IsNullOrEmpty(error))
                    {
                        errors.Add(String.Format(CobieResources.Error_WorksheetExportFailed, sheetName, error));
                    }

                    // Advances even when the worksheet was not found and nothing was written, so
                    // the total still reaches 90.
                    exportProgress += (progressPerRow * sheet.ExportObjects.Count);
                }

                ExportProgressChanged?.Invoke(exportProgress, CobieResources.ProgressSteps_Finalizing);
                excel.Save();
                exportProgress = 100;
                ExportProgressChanged?.Invoke(exportProgress, CobieResources.ProgressSteps_Finalizing);
            }

            errorMessage = errors.Any() ? String.Join(Environment.NewLine, errors) : null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes one row per export object starting at sheet.CurrentExportRow, and leaves that
        /// counter one past the last row written.
        /// </summary>
        private void ExportSheet(ExcelPackage excel, SheetModel sheet, bool appendMode, out string error)
        {

            if (excel == null)
            {
                throw new ArgumentNullException(nameof(excel));
            }

            if (sheet == null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            var worksheet = excel.Workbook.Worksheets[sheet.SheetName];

            if (worksheet == null)
            {
                error = CobieResources.Warning_SheetNotFound;
                return;
            }

            var missingColumns = new List<ColumnTypes>();
            error = null;

            if (appendMode)
            {
                // Append mode starts after the last used row: when used cells span rows 1 to 6,
                // Dimension.Rows is 6 and writing starts at row 7. An empty sheet has no Dimension
                // and starts at row 2.
                sheet.CurrentExportRow = (worksheet.Dimension?.Rows ?? 1) + 1;
            }

            var headerRow = new Dictionary<ColumnTypes, int>();

            for (var i = 1; i <= (worksheet.Dimension?.Columns ?? 0); i++)
            {
                // Header cells that match no column type are ignored; two headers matching the
                // same type make Add throw.
                var headermatch = Enums.GetColumnType(worksheet.Cells[1, i].Value?.ToString());
                if (headermatch != null)
                {
                    headerRow.Add(headermatch.Value, i);
                }
            }

            foreach (var currentObject in sheet.ExportObjects)
            {
                foreach (var column in currentObject.Columns)
                {
                    // Values with no matching header are skipped and their column type is reported
                    // once; the row's other values are still written.
                    if (!headerRow.ContainsKey(column.Key))
                    {
                        if (!missingColumns.Contains(column.Key))
                        {
                            missingColumns.Add(column.Key);
                        }
                        continue;
                    }

                    worksheet.Cells[sheet.CurrentExportRow, headerRow[column.Key]].Value = GetFinalCellValue(column.Value);
                }

                // Advances for every object, so an object whose values were all skipped leaves an
                // empty row.
                sheet.CurrentExportRow++;
            }

            if (missingColumns.Any())
            {
                // Missing columns make Export report the sheet as failed even though the matched
                // values were written.
                error = CobieResources.Validation_Export_MissingColumns + " " + string.Join(", ", missingColumns);
            }
        }

        private string GetFinalCellValue(string cellValue)
        {
            // Null or empty values become the not-available text; whitespace-only values are
            // written unchanged.
            return !string.IsNullOrEmpty(cellValue) ? cellValue : CobieResources.DefaultText_NA;
        }

        #endregion

        #region Private Methods

        private void CreateExcelFile(string newFilePath)
        {
            if (string.IsNullOrWhiteSpace(newFilePath))
            {
                throw new ArgumentNullException(nameof(newFilePath));
            }

            SharedData.Log.AddLine("Create New", _modCode);

            if (TemplatePath == null)
            {
                throw new InvalidOperationException(CobieResources.Error_TemplateMissing);
            }

            if (!File.Exists(TemplatePath))
            {
                SharedData.Log.AddLine("Template does not exist", _modCode);
                throw new InvalidOperationException(CobieResources.Warning_Export_TemplateNotFound);
            }

            SharedData.Log.AddLine("Template Exists", _modCode);

            // The file is deleted first because File.Copy without the overwrite flag throws when
            // the target exists. A failed delete is rethrown as OverwriteFailedException wrapping
            // the original exception.
            if (File.Exists(newFilePath))
            {
                SharedData.Log.AddLine("File exists, attempting overwrite", _modCode);
                try
                {
                    File.Delete(newFilePath);
                }
                catch (Exception ex)
                {
                    SharedData.Log.AddLine("Failed to overwrite:\n" + ex, _modCode);
                    throw new OverwriteFailedException(CobieResources.Error_OverwriteFailed, ex);
                }
            }

            SharedData.Log.AddLine("Copying Template to new file: " + TemplatePath + " / " + newFilePath, _modCode);

            File.Copy(TemplatePath, newFilePath);
        }

        #endregion
    }
}
