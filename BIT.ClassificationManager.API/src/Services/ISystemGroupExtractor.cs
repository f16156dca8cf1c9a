/*
 * Contract for building system groups from a spreadsheet. Progress is reported through
 * ProgressChanged as a percentage with a description, and problems are returned in an errors list.
 */
using System;
using System.Collections.Generic;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;

namespace JALRANIX.BIT.ClassificationManager.API.Services
{
   public delegate void ProgressChangedDelegate(double progressPercent, string progressDescription);

   public interface ISystemGroupExtractor
   {
	   event ProgressChangedDelegate ProgressChanged;
	   List<SystemGroup> GetSystemGroups(IXlFile file, out List<Exception> errors);
   }
}
