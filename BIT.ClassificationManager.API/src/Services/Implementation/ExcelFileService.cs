using JALRANIX.BIT.ClassificationManager.API.XlConnector;

namespace JALRANIX.BIT.ClassificationManager.API.Services.Implementation
{
    public class ExcelFileService : IExcelFileService
    {
        /// <summary>
        /// Each call opens a new XlFile; nothing is cached.
        /// </summary>
        public IXlFile ReadFile(string filePath, bool openEditable)
        {
            return new XlFile(filePath, openEditable);
        }
    }
}
