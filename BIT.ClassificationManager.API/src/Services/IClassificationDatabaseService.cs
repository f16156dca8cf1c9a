/*
 * Contract for loading a classification database from a file path and for creating a default one
 * there.
 */
using JALRANIX.BIT.ClassificationManager.API.DataModel;

namespace JALRANIX.BIT.ClassificationManager.API.Services
{
   public interface IClassificationDatabaseService
   {
      ClassificationDatabase GetDb(string filePath);
      void CreateDefaultDB(string filePath);
   }
}
