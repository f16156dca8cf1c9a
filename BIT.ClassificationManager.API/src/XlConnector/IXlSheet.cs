/*
 * Abstraction over one worksheet for reading cell text, either by column name and row or from a
 * given cell. CacheHeaders records a header row, and header lookups then return a cell reference
 * for a given header text.
 */
using JALRANIX.BIT.ClassificationManager.API.Localization;
using DocumentFormat.OpenXml.Spreadsheet;
using System.ComponentModel;

namespace JALRANIX.BIT.ClassificationManager.API.XlConnector
{
	public interface IXlSheet
	{
		string SheetName { get; }

		string GetCellValue([Localizable(false)] string columnName, int rowIndex, bool useCachedStringTable = false);
		string GetCellValue(Cell c, bool useCachedStringTable = false);

		XlError CacheHeaders(int headerRow);

		string GetCellReferenceFromHeaderCache(string searchValue);

		Row GetRow(int rowIndex);

		Cell GetCell([Localizable(false)] string columnIndex, Row row);
	}
}
