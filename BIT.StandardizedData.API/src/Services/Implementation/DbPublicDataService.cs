using System;
using System.Linq;
using System.Threading.Tasks;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Services;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    public class DbPublicDataService : IDbPublicDataService
    {
        private readonly IConfigurationService _configurationService;

        public DbPublicDataService(IConfigurationService configurationService)
        {
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
        }

        /// <summary>
        /// The entry of the public list whose file is the database's, or null when the list has none
        /// or could not be read.
        /// </summary>
        public async Task<Configuration> GetPublicData(ClassificationDatabase db)
        {
            // Public databases are listed under the code that the setup window asks for.
            var result = await _configurationService.GetConfigs("SDT").ConfigureAwait(false);
            return result.ResultContent.FirstOrDefault(x => x.FilePath == db.FilePath);
        }
    }
}
