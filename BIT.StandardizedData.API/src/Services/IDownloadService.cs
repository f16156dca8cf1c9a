using JALRANIX.BIT.ClassificationManager.API.DataModel;

namespace JALRANIX.BIT.StandardizedData.API.Services
{
    public interface IDownloadService
    {
        /// <summary>
        /// Saves a copy of the database's workbook where the user chooses and returns its path, or
        /// null when the user cancels.
        /// </summary>
        string NewLocalDb(ClassificationDatabase source);
    }
}
