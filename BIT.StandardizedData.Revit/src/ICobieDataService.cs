using static JALRANIX.BIT.ClassificationManager.API.Enums;
using Autodesk.Revit.DB;
using System;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services
{
    /// <summary>
    /// Resolves COBie shared parameter names.
    /// </summary>
    public interface ICobieDataService
    {
        /// <summary>Gets a Shared Parameter name using a Cobie parameter type.</summary>
        /// <param name="paramType">The Cobie Parameter Type.</param>
        /// <param name="doc">The document.</param>
        /// <returns>The Shared Parameter name.</returns>
        string GetCobieParameterName(CobieParameterType paramType, Document doc);
    }
}
