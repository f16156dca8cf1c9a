/*
 * Declares three steps for adding shared parameters to a document: build a temporary definition
 * file from group data, find which of its definitions are still missing for each system function,
 * and bind those definitions.
 */
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services
{
    public interface ISharedParameterService
    {
        /// <summary>
        /// Create a temporary shared parameters file before making changes to the document.
        /// </summary>
        DefinitionFile CreateTempSharedParametersFile(IEnumerable<SharedParameterGroupData> parameterGroups, Autodesk.Revit.ApplicationServices.Application revitApp);

        /// <summary>
        /// Parameters that fail to bind and parameters with an unsupported data type come back as
        /// names through the out lists, not as exceptions.
        /// </summary>
        void BindSharedParameters(Document doc, Dictionary<SystemFunctions, List<ExternalDefinition>> bindings, IEnumerable<string> forceInstance, out List<string> bindFailures, out List<string> unsupportedTypes);

        /// <summary>
        /// The result has the same shape that BindSharedParameters takes as its bindings argument.
        /// </summary>
        Dictionary<SystemFunctions, List<ExternalDefinition>> GetParametersRequiredToAdd(Document doc, DefinitionFile definitionFile, Dictionary<SystemFunctions, List<string>> requiredParameters);
    }
}
