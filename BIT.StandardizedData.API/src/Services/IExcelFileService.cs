using System.Threading.Tasks;

namespace JALRANIX.BIT.StandardizedData.API.Services
{
    public interface IExcelFileService
    {
        /// <summary>
        /// Opens the workbook for reading; its sheets can be read until the file is closed.
        /// </summary>
        Task<IExcelFile> ReadFile(string filePath);
    }
}
