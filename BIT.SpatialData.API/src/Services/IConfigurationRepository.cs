/*
 * Declares loading and saving of a SpatialDataConfig, each addressed by a file path string.
 */
using JALRANIX.BIT.SpatialData.API.DataModel;

namespace JALRANIX.BIT.SpatialData.API.Services
{
    public interface IConfigurationRepository
    {
        SpatialDataConfig GetConfig(string filePath);
        void SaveConfig(SpatialDataConfig config, string filePath);
    }
}
