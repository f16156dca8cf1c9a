/*
 * Converts a SpatialDataConfig to text and back, each direction taking a root for relative paths.
 */
using JALRANIX.BIT.SpatialData.API.DataModel;

namespace JALRANIX.BIT.SpatialData.API.Services
{
    public interface IConfigurationTranslator
    {
        string TranslateConfiguration(SpatialDataConfig config, string relativePathRoot);
        SpatialDataConfig ParseConfiguration(string configText, string relativePathRoot);
    }
}
