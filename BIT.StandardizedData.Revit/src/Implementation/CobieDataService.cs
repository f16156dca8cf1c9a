using System;
using Autodesk.Revit.DB;
using JALRANIX.BIT.COBie.Revit;
using static JALRANIX.BIT.ClassificationManager.API.Enums;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services.Implementation
{
    /// <summary>
    /// Finds the document's COBie category parameter, the one that receives "key : description",
    /// through COBie's parameter map (its Classification Manager bridge).
    /// </summary>
    public class CobieDataService : ICobieDataService
    {
        /// <summary>
        /// The parameter mapped to the COBie root of the kind; a root that maps to no single
        /// parameter throws with COBie's message.
        /// </summary>
        public string GetCobieParameterName(CobieParameterType paramType, Document doc)
        {
            string root;
            switch (paramType)
            {
                case CobieParameterType.TypeCategory:
                    root = "COBie.Type.Category";
                    break;
                case CobieParameterType.SystemCategory:
                    root = "COBie.System.Category";
                    break;
                case CobieParameterType.FacilityCategory:
                    root = "COBie.Facility.Category";
                    break;
                case CobieParameterType.SpaceCategory:
                    root = "COBie.Space.Category";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(paramType));
            }

            var name = CMBridge.GetParameterName(root, doc, out var message);
            if (!string.IsNullOrEmpty(message))
            {
                throw new InvalidOperationException(message);
            }

            return name;
        }
    }
}
