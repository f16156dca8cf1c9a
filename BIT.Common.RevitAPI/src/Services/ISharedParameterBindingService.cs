/*
 * Declares operations that bind shared parameters from a definition file to a family or to a set
 * of project categories, and that check whether a parameter is already bound.
 */
using System.Collections.Generic;
using JALRANIX.BIT.Common.API.DataModel;
using Autodesk.Revit.DB;

namespace BIT.Common.RevitAPI.Services
{
    public interface ISharedParameterBindingService
    {
        void BindToFamily(Document doc, DefinitionFile sharedParameterFile, IEnumerable<ParameterSetting> parameters);
        void BindToProject(Document doc, DefinitionFile sharedParameterFile, IEnumerable<ParameterSetting> parameters, CategorySet categories);
        bool FamilyHasBoundParameter(Document doc, SharedParameterData parameter);
        bool ProjectHasBoundParameter(Document doc, Definition parameter, CategorySet categories);
    }
}
