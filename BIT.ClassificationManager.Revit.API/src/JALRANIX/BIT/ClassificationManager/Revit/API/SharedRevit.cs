/*
 * Static helpers shared by the Revit services. The static constructor runs once before first use
 * and creates one XSManagerRepository, plus the list of parameter spec types the project entry API
 * accepts. GetElementDisplayName builds the element text used in error messages, and
 * CreateParameterTypeMap writes a text file mapping ParameterType values to ForgeTypeId strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using BIT.Common.RevitAPI;
using BIT.Common.RevitAPI.Services.Implementation;

namespace JALRANIX.BIT.ClassificationManager.Revit.API
{
    public static class SharedRevit
    {
        /// <summary>
        /// Supported System Project Parameter Entry Types available through this API
        /// </summary>
        public static List<ForgeTypeId> SupportedParameterTypes { get; }

        /// <summary>
        /// One repository instance shared by every caller in the process.
        /// </summary>
        public static global::BIT.Common.RevitAPI.Services.IXSManagerRepository XSManagerRepository { get; }

        static SharedRevit()
        {
            XSManagerRepository = new XSManagerRepository();
            SupportedParameterTypes = new List<ForgeTypeId> {
                SpecTypeId.String.Text,
                SpecTypeId.Int.Integer,
                SpecTypeId.Number,
                SpecTypeId.String.Url,
                SpecTypeId.Boolean.YesNo
            };
        }


        /// <summary>
        /// Joins category, family and element name with " : ": an instance of family F named N in
        /// category C gives "C : F : N", and an element with no category and no family gives just
        /// its name.
        /// </summary>
        public static String GetElementDisplayName(Element e)
        {
            String returnVal = String.Empty;
            if (e.Category != null)
            {
                returnVal = returnVal + e.Category.Name + " : ";
            }

            // Types and instances of loadable families include the family name; all other elements
            // use only their own name.
            if (e is FamilySymbol typeE)
            {
                returnVal = returnVal + typeE.Family.Name + " : " + e.Name;
            }
            else if (e is FamilyInstance instanceE)
            {
                returnVal = returnVal + instanceE.Symbol.Family.Name + " : " + e.Name;
            }
            else
            {
                returnVal = returnVal + e.Name;
            }

            return returnVal;
        }

        /// <summary>
        /// Converts every ParameterType value with SpecUtils.GetSpecTypeId and writes one
        /// "NAME,typeId" line per success to fileLocation, replacing any existing file.
        /// </summary>
        public static void CreateParameterTypeMap(string fileLocation, out List<ParameterType> failed)
        {
            var parametersMapping = new Dictionary<ParameterType, ForgeTypeId>();
            failed = new List<ParameterType>();
            var parameterTypeValues = Enum.GetValues(typeof(ParameterType)).Cast<ParameterType>();
            foreach (var val in parameterTypeValues)
            {
                try
                {
                    // Values that have no spec equivalent throw; they go into failed and are left
                    // out of the file.
                    var forgeType = SpecUtils.GetSpecTypeId(val);
                    parametersMapping.Add(val, forgeType);
                }
                catch
                {
                    failed.Add(val);
                }
            }
            // Enum names are upper-cased, so a value Text is written as "TEXT,<its type id>".
            System.IO.File.WriteAllLines(fileLocation, parametersMapping.Select(x => string.Join(",", new string[] { x.Key.ToString().ToUpperInvariant(), x.Value.TypeId })));
        }
    }
}
