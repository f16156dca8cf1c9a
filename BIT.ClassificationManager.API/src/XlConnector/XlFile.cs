/*
 * Opens an Open XML workbook, read-only or editable, and wraps each worksheet in an XlSheet that
 * reads shared strings back through this object. The constructor loads the shared string table, if
 * present, and also copies its items into an array that sheets can index directly. The document
 * stays open until Close is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;
using JALRANIX.BIT.ClassificationManager.API.Localization;

namespace JALRANIX.BIT.ClassificationManager.API.XlConnector
{
    public class XlFile : IXlFile
    {
        private readonly SpreadsheetDocument _document;

        public List<IXlSheet> Sheets { get; }
        public SharedStringTable StringTable { get; }
        public SharedStringItem[] SharedStrings { get; }

        public XlFile(string filePath, bool openEditable)
        {
            if (filePath == null) throw new ArgumentNullException(nameof(filePath));
            // Markup compatibility is processed for all parts against the Office 2010 file format
            // set.
            var settings = new OpenSettings
            {
                MarkupCompatibilityProcessSettings =
                    new MarkupCompatibilityProcessSettings
                        (MarkupCompatibilityProcessMode.ProcessAllParts, FileFormatVersions.Office2010)
            };

            _document = SpreadsheetDocument.Open(filePath, openEditable, settings);
            StringTable = _document.WorkbookPart.SharedStringTablePart?.SharedStringTable;

            Sheets = new List<IXlSheet>();
            foreach (var s in _document.WorkbookPart.Workbook.Descendants<Sheet>())
            {
                var sP = _document.WorkbookPart.GetPartById(s.Id) as WorksheetPart;
                // Sheet entries whose part is not a worksheet, such as chart sheets, are skipped.
                if (sP == null) continue;
                string shName = string.Empty;
                // The name comes from the sheet element's name attribute; a sheet without one
                // keeps an empty name.
                foreach (var attr in s.GetAttributes())
                {
                    if (attr.LocalName == "name")
                    {
                        shName = attr.Value;
                    }
                }
                Sheets.Add(new XlSheet(this, sP.Worksheet, shName));
            }

            // A workbook with no shared string part gets an empty array, so the array is never
            // null.
            SharedStrings = StringTable == null
                ? new SharedStringItem[0]
                : StringTable.Elements<SharedStringItem>().ToArray();
        }

        public void Close()
        {
            _document.Close();
        }
    }
}
