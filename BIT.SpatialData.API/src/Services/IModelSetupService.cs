/*
 * Declares two operations on a SpatialDataConfig: validating its bound parameters and setting its
 * defaults.
 */
using JALRANIX.BIT.SpatialData.API.DataModel;

namespace JALRANIX.BIT.SpatialData.API.Services
{
    public interface IModelSetupService
    {
        void ValidateBoundParameters(SpatialDataConfig config);
        void SetDefaults(SpatialDataConfig config);
    }
}
