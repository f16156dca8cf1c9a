/*
 * Adapts an EPPlus worksheet to IExcelSheet, passing the sheet name and typed cell reads straight
 * through.
 */
using System;
using OfficeOpenXml;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    public class ExcelSheetEPPlus : IExcelSheet
    {
        private readonly ExcelWorksheet _sheet;

        public string Name
        {
            get { return _sheet.Name; }
            set { _sheet.Name = value; }
        }

        public ExcelSheetEPPlus(ExcelWorksheet sheet)
        {
            _sheet = sheet ?? throw new ArgumentNullException(nameof(sheet));
        }

        public T GetValue<T>(int row, int column)
        {
            T value = _sheet.GetValue<T>(row, column);

            if (typeof(T) == typeof(string))
            {
                // A null string cell comes back as "", and the detour through object lets the
                // generic T be cast from string.
                return (T)((object)(value as string ?? ""));
            }
            return value;
        }
    }
}
