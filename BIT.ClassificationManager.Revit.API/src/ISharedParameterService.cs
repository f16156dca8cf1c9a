using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using ApplicationServices = Autodesk.Revit.ApplicationServices;

namespace JALRANIX.BIT.ClassificationManager.Revit.API.Services
{
    /// <summary>
    /// A service responsible for checking, adding and binding shared parameters.
    /// </summary>
    public interface ISharedParameterService
    {
        /// <summary>
        /// Creates a temporary shared parameters file from parameter groups.
        /// </summary>
        /// <param name="parameterGroups">List of parameter groups to be used</param>
        /// <param name="revitApp">Revit Application</param>
        /// <returns>definition file</returns>
        DefinitionFile CreateTempSharedParametersFile(IEnumerable<SharedParameterGroupData> parameterGroups, ApplicationServices.Application revitApp);

        /// <summary>
        /// Binds shared parameters from dictionary object containg parameter definitions grouped by system functions.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="bindings">defintions grouped by system functions</param>
        /// <param name="forceInstance">list of parameters names that should be added as instance regardless</param>
        void BindSharedParameters(Document doc, Dictionary<SystemFunctions, List<ExternalDefinition>> bindings, IEnumerable<string> forceInstance, out List<string> bindFailures, out List<string> unsupportedTypes);

        /// <summary>
        /// Returns the parameters that are defined in the shared parameters file but are not added to the project.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="definitionFile">Definition file containing the shared parameters</param>
        /// <param name="requiredParameters">The list of parameters that are required for the system</param>
        Dictionary<SystemFunctions, List<ExternalDefinition>> GetParametersRequiredToAdd(Document doc, DefinitionFile definitionFile, Dictionary<SystemFunctions, List<string>> requiredParameters);
    }
}
