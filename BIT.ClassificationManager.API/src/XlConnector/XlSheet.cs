/*
 * Reads cell values from one worksheet by column letter and row number, and maps header text to
 * column letters. A cell is found by walking the sheet's rows for a matching row index, then that
 * row's cells for a matching reference such as "C5". Shared-string cells are resolved through the
 * owning XlFile. CacheHeaders must run first for header lookups to return anything but an empty
 * string.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;
using JALRANIX.BIT.ClassificationManager.API.Localization;

namespace JALRANIX.BIT.ClassificationManager.API.XlConnector
{
    [Localizable(false)]
    public class XlSheet : MarshalByRefObject, IXlSheet
    {
        /// <summary>
        /// Maps column letters to header text; filled by CacheHeaders and refilled on each call.
        /// </summary>
        private readonly Dictionary<string, string> _headerCache = new Dictionary<string, string>();
        private readonly SheetData _mySd;
        private readonly XlFile _myFile;

        public string SheetName { get; }

        public XlSheet(XlFile f, Worksheet s, string name)
        {
            _mySd = s.GetFirstChild<SheetData>();
            _myFile = f;
            SheetName = name;
        }

        public string GetCellValue([Localizable(false)] string columnName, int rowIndex, bool useCachedStringTable = false)
        {
            var c = GetCell(columnName, rowIndex);
            return c != null ? GetCellValue(c, useCachedStringTable) : null;
        }

        public string GetCellValue(Cell c, bool useCachedStringTable = false)
        {
            string rslt;
            if (c == null)
            {
                return null;
            }

            // A cell with no data type returns its raw text, or an empty string when it holds no
            // value.
            if (c.DataType == null)
            {
                return c.CellValue == null ? string.Empty : c.CellValue.InnerText;
            }

            if (c.DataType.Value == CellValues.InlineString)
                rslt = c.InlineString?.InnerText ?? c.CellValue?.InnerText;
            else if (c.DataType.Value == CellValues.Date)
                rslt = c.CellValue.InnerText;
            else if (c.DataType.Value == CellValues.Boolean)
                rslt = c.CellValue.InnerText;
            else if (c.DataType.Value == CellValues.Error)
                rslt = c.CellValue.InnerText;
            else if (c.DataType.Value == CellValues.Number)
                rslt = c.CellValue.InnerText;
            else if (c.DataType.Value == CellValues.SharedString)
            {
                // The cell text is an index into the shared strings; index 3 gives the text of the
                // fourth item.
                var sIdx = int.Parse(c.CellValue.InnerText);
                // The cached array is indexed directly; the live table is walked with ElementAt
                // and throws if the workbook has no shared strings.
                rslt = (!useCachedStringTable
                    ? (_myFile.StringTable ?? throw new InvalidOperationException("StringTable was null")).ElementAt(sIdx)
                    : _myFile.SharedStrings[sIdx]).InnerText;
            }
            else if (c.DataType.Value == CellValues.String)
                rslt = c.CellValue.InnerText;
            else
                rslt = null;

            return rslt;
        }

        /// <summary>
        /// Cache attempts to cache the headers from the active sheet for easier reference.
        /// For spreadsheets that use this function, it is not recommended to provide the reference cells as this allows
        /// you to move columns around while the application keeps working. Users generally are unaware of column positions,
        /// and will likely move cells around.
        /// </summary>
        /// <param name="headerRow">The row containing headers (Sheet Name) to cache</param>
        /// <returns>null if all goes well (query HeaderCache for cache), or an error as described by the XlError object</returns>
        public XlError CacheHeaders(int headerRow)
        {
            // A missing header row is returned as an error with the row number in ErrorData rather
            // than thrown.
            var row = this.GetRow(headerRow);
            if (row == null)
            {
                var ret = new XlError(XlError.ErType.RowDoesNotExist,
                    String.Format("The row '{0}' does not exist", headerRow),
                    null);
                ret.ErrorData = headerRow.ToString() ;
                return ret;
            }

            // Cleared only after the row is found, so a failed call keeps the previous headers.
            _headerCache.Clear();
            foreach (var cell in row.Elements<Cell>())
            {
                // The key is the column part of the reference, e.g. "D1" gives "D".
                _headerCache.Add(XlSheet.GetColumn(cell.CellReference.Value),
                    GetCellValue(cell));
            }

            return null;
        }

        public string GetCellReferenceFromHeaderCache(string searchValue)
        {
            // Exact, case-sensitive match; an unknown header gives an empty string.
            if (!_headerCache.ContainsValue(searchValue))
            {
                return string.Empty;
            }
            return _headerCache.FirstOrDefault(x => x.Value == searchValue).Key;
        }

        public Row GetRow(int rowIndex)
        {
            // Returns null when the sheet stores no row element with this index.
            return _mySd.Elements<Row>().FirstOrDefault(rw => rw.RowIndex == (uint)rowIndex);
        }

        public Cell GetCell([Localizable(false)] string columnIndex, Row row)
        {
            // Matches the full reference, so column "C" on row 5 looks for "C5"; returns null if
            // that cell is not stored.
            return row.Elements<Cell>()
                .FirstOrDefault(x => x.CellReference.Value == columnIndex + row.RowIndex);
        }

        private Cell GetCell(string columnIndex, int rowIndex)
        {
            var d = GetRow(rowIndex);
            return d != null ? GetCell(columnIndex, d) : null;
        }

        /// <summary>
        /// Collects digits from the end of the reference leftward and stops at the first non-digit,
        /// so "AB12" gives 12.
        /// </summary>
        private static int GetRow(string cellRef)
        {
            var row = string.Empty;
            for (var i = 0; i < cellRef.Length; i++)
            {
                if (char.IsNumber(cellRef, cellRef.Length - 1 - i))
                {
                    row = row.Insert(0, cellRef[cellRef.Length - 1 - i].ToString());
                }
                else
                {
                    return int.Parse(row);
                }
            }

            // Reached when no non-digit is met, as for an empty or all-digit reference.
            return -1;
        }

        private static string GetColumn(string cellRef)
        {
            // Removes the row number text to leave the column letters: "AB12" becomes "AB".
            var row = GetRow(cellRef);
            return cellRef.Replace(row.ToString(), string.Empty);
        }
    }
}
