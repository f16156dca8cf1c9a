using System.Collections.Generic;
using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.Common.API.Services
{
    /// <summary>
    /// Keeps the configurations a tool used last, most recent first.
    /// </summary>
    public interface IRecentFileService
    {
        string SoftwareCode { get; }
        List<Configuration> GetRecentFiles();
        void AddRecent(Configuration config);
    }
}
