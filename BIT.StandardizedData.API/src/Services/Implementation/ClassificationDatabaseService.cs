using JALRANIX.BIT.ClassificationManager.API.Services;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    /// <summary>
    /// Standardized Data describes and creates its databases as the Classification Manager does.
    /// </summary>
    public class ClassificationDatabaseService : ClassificationManager.API.Services.Implementation.ClassificationDatabaseService
    {
        public ClassificationDatabaseService(IDbPublicDataService publicDataService) : base(publicDataService)
        {
        }
    }
}
