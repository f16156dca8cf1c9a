using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.ClassificationManager.Revit.API.Services
{
    /// <summary>
    /// Service responsible for retrieving Cobie parameter names of a given revit Document
    /// </summary>
    public interface ICobieDataService
    {
        /// <summary>
        /// Retrieves any Cobie shared parameter names available for given type.
        /// </summary>
        string GetCobieParameterName(CobieParameterType paramType, Document doc);
    }
}
