/*
 * Contract for the local cached copy of a database: where it lives, whether it exists, and
 * removing it.
 */
using JALRANIX.BIT.ClassificationManager.API.DataModel;

namespace JALRANIX.BIT.ClassificationManager.API.Services
{
   public interface ILocalCacheService
   {
      string GetLocalPathLocation(ClassificationDatabase db);
      void RemoveLocalCache(ClassificationDatabase db);
      bool HasCache(ClassificationDatabase db);
   }
}
