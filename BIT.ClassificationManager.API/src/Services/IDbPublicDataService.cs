/*
 * Contract for fetching a database's public configuration asynchronously.
 */
using System.Threading.Tasks;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.ClassificationManager.API.Services
{
   public interface IDbPublicDataService
   {
      Task<Configuration> GetPublicData(ClassificationDatabase db);
   }
}
