using System.Collections.Generic;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.ClassificationManager.API.DataModel;

namespace JALRANIX.BIT.StandardizedData.API.Services
{
    public interface IParameterDataProvider
    {
        /// <summary>
        /// Returns the shared parameter groups read from the file, or null when it has no
        /// Parameters sheet.
        /// </summary>
        IEnumerable<SharedParameterGroupData> GetParameters(IExcelFile file);

        /// <summary>
        /// Maps each parameter to the system functions that need it; the second overload takes the
        /// requirements already read.
        /// </summary>
        Dictionary<SharedParameterData, List<Enums.SystemFunctions>> GetParameterBindingRequirements(IEnumerable<SharedParameterData> parameters, IExcelFile file);
        Dictionary<SharedParameterData, List<Enums.SystemFunctions>> GetParameterBindingRequirements(IEnumerable<SharedParameterData> parameters, Dictionary<Enums.SystemFunctions, List<string>> parameterRequirements);

        /// <summary>
        /// For each function, lists the parameter names it requires.
        /// </summary>
        Dictionary<Enums.SystemFunctions, List<string>> GetParametersRequiredBySystems(IExcelFile file);
    }
}
