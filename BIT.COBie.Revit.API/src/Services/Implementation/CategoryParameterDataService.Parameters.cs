using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    public partial class CategoryParameterDataService
    {
        /// <summary>
        /// Adds the parameters of an element to the type or the instance list of its category, once
        /// per name. The COBie parameters that the mappings of the category bind are no attributes
        /// to offer, so they are left out.
        /// </summary>
        /// <param name="parameterData">The category's parameter lists.</param>
        /// <param name="element">A type or an instance of the category.</param>
        /// <param name="mappings">The parameter mappings.</param>
        /// <param name="isInstance">True for an instance's parameters, false for a type's.</param>
        private void AddParameter(CategoryParameterData parameterData, Element element, List<ParameterMapping> mappings, bool isInstance)
        {
            ParamList paramList = parameterData.ParamLists.First(x => x.ParamType == (isInstance ? Enums.ParameterTypes.Instance : Enums.ParameterTypes.Type));
            HashSet<string> mapped = new HashSet<string>(mappings.Where(x => x.BICategories.Contains(parameterData.BicId)).Select(x => x.RootParameterName));

            foreach (Parameter parameter in element.Parameters)
            {
                string name = parameter.Definition.Name;
                if (mapped.Contains(name) || paramList.Params.Any(x => x.ParamName == name))
                {
                    continue;
                }

                paramList.Params.Add(new ParamData
                {
                    ParamName = name,
                    IsInstance = isInstance,
                    BipId = parameter.Definition is InternalDefinition internalDefinition ? (int)internalDefinition.BuiltInParameter : -1,
                    ParameterTypeId = parameter.Definition.GetDataType().TypeId
                });
            }
        }
    }
}
