/*
 * Contract for reading one worksheet into a classification system, given the full system list,
 * with problems returned through the errors list. The sheet's function and title can also be read.
 */
using System;
using System.Collections.Generic;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;

namespace JALRANIX.BIT.ClassificationManager.API.Services
{
   public interface IClassificationSystemService
   {
	   ClassificationSystem LoadFromSheet(IXlSheet sheet, List<ClassificationSystem> allSystems, out List<Exception> errors);
	   Enums.SystemFunctions GetFunction(IXlSheet sheet);
		string GetTitle(IXlSheet sheet);
   }
}
