using System.Collections.Generic;
using JALRANIX.BIT.ClassificationManager.API.DataModel;

namespace JALRANIX.BIT.StandardizedData.API.Services
{
    public interface IDbRepository
    {
        /// <summary>
        /// The databases that ship with Standardized Data, one for each built-in type.
        /// </summary>
        List<ClassificationDatabase> GetBuiltInDatabases();
    }
}
