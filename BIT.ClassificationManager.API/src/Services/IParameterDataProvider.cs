/*
 * Contract for reading shared parameter groups from a spreadsheet and working out which system
 * functions need each parameter. Binding requirements come either straight from a file or from a
 * map of function to required parameter names, of the kind GetParametersRequiredBySystems returns.
 */
using System.Collections.Generic;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;

namespace JALRANIX.BIT.ClassificationManager.API.Services
{
   public interface IParameterDataProvider
   {
      IEnumerable<SharedParameterGroupData> GetParameters(IXlFile file);
      Dictionary<SharedParameterData, List<Enums.SystemFunctions>> GetParameterBindingRequirements(IEnumerable<SharedParameterData> parameters, XlFile file);
      Dictionary<SharedParameterData, List<Enums.SystemFunctions>> GetParameterBindingRequirements(IEnumerable<SharedParameterData> parameters, Dictionary<Enums.SystemFunctions, List<string>> parameterRequirements);
      Dictionary<Enums.SystemFunctions, List<string>> GetParametersRequiredBySystems(IXlFile file);
   }
}
