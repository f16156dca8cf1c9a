using System.Threading.Tasks;
using JALRANIX.BIT.StandardizedData.API.DataModel;

namespace JALRANIX.BIT.StandardizedData.API.Services
{
    /// <summary>
    /// Reports progress as a percentage together with a text describing the current step.
    /// </summary>
    public delegate void ProgressChangedDelegate(double progressPercent, string progressDescription);

    public interface ISystemExtractor
    {
        event ProgressChangedDelegate ProgressChanged;

        /// <summary>
        /// Reads each classification sheet of the file into a system and closes the file. Problems
        /// are returned in the result rather than thrown.
        /// </summary>
        Task<ExcelParseResult> GetSystemGroups(IExcelFile file);
    }
}
