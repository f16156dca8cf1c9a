/*
 * Names a numbered group of shared parameters. A null name is rejected, and the group starts with
 * an empty, writable list that callers fill after construction.
 */
using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.ClassificationManager.API.DataModel 
{
   public class SharedParameterGroupData
   {
      #region Instance
      public SharedParameterGroupData(int id, string name)
      {
         ID = id;
         Name = name ?? throw new ArgumentNullException(nameof(name));
         Parameters = new List<SharedParameterData>();
      }
      #endregion

      #region Properties 
      public int ID  { get; }
      public string Name { get; }
      public List<SharedParameterData> Parameters { get; }
      #endregion
   }
}
