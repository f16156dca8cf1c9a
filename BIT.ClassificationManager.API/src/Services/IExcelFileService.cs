/*
 * Contract for opening a spreadsheet file, either read-only or editable.
 */
using JALRANIX.BIT.ClassificationManager.API.XlConnector;

namespace JALRANIX.BIT.ClassificationManager.API.Services
{
   public interface IExcelFileService
   {
      IXlFile ReadFile(string filePath, bool openEditable);
   }
}
