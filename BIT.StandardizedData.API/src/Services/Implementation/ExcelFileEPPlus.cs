/*
 * Wraps an opened EPPlus package as an IExcelFile, with its worksheets wrapped once into a fixed
 * list; Close disposes the package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeOpenXml;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    public class ExcelFileEPPlus : IExcelFile
    {
        private readonly ExcelPackage _package;

        public IEnumerable<IExcelSheet> Sheets { get; }

        public ExcelFileEPPlus(ExcelPackage package)
        {
            _package = package ?? throw new ArgumentNullException(nameof(package));
            Sheets = package.Workbook.Worksheets.Select(x => new ExcelSheetEPPlus(x)).ToList();
        }

        public void Close()
        {
            _package.Dispose();
        }
    }
}
