using System.Collections.Generic;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// The rows to write on one sheet of the workbook.
    /// </summary>
    public class SheetModel
    {
        public SheetModel(Enums.CobieSheets sheetType)
        {
            this.SheetType = sheetType;
            this.ExportObjects = new List<ExportObjectModel>();
        }

        public Enums.CobieSheets SheetType { get; }
        /// <summary>
        /// The name of the sheet's tab in the workbook.
        /// </summary>
        public string SheetName { get { return Enums.GetSpreadsheetTabName(this.SheetType); } }
        public bool Export { get; set; }
        public List<ExportObjectModel> ExportObjects { get; }
        /// <summary>
        /// The next row to write; row 1 holds the headers.
        /// </summary>
        public int CurrentExportRow { get; set; } = 2;
    }
}
