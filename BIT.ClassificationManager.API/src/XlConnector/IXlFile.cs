/*
 * Abstraction over an open spreadsheet: its sheets, its shared string table and shared string
 * items, and a way to close it.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;

namespace JALRANIX.BIT.ClassificationManager.API.XlConnector
{
	public interface IXlFile
	{
		List<IXlSheet> Sheets { get; }

		SharedStringTable StringTable { get; }

		SharedStringItem[] SharedStrings { get; }

		void Close();
	}
}
