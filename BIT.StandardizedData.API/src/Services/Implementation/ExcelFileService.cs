using System.IO;
using System.Threading.Tasks;
using OfficeOpenXml;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    public class ExcelFileService : IExcelFileService
    {
        public Task<IExcelFile> ReadFile(string filePath)
        {
            // The workbook is read into memory off the calling thread. The file is opened shared, so
            // that a workbook still open in Excel can be read.
            return Task.Run(() =>
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return (IExcelFile)new ExcelFileEPPlus(new ExcelPackage(stream));
                }
            });
        }
    }
}
