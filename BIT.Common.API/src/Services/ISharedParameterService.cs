using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.Common.API.Services
{
    /// <summary>
    /// Reads the groups and parameters of a shared parameter file.
    /// </summary>
    public interface ISharedParameterService
    {
        SharedParameterFileData GetSharedParameterData(string filePath);
    }
}
