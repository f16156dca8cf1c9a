using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.Common.API.Services
{
    /// <summary>
    /// Reads the metadata of a tool's configuration file.
    /// </summary>
    public interface IConfigInfoService
    {
        Configuration GetConfigurationFromFile(string filePath);
    }
}
