using System.Collections.Generic;

namespace JALRANIX.BIT.COBie.API.Services
{
    /// <summary>
    /// Translates Revit built-in categories between their ids and their OST_ names.
    /// </summary>
    public interface IBuiltInCategoryService
    {
        bool IsCategoryIdValid(int id);
        string GetBuiltInCategoryName(int id);
        /// <summary>
        /// An unknown name gives -1 (the invalid category).
        /// </summary>
        int GetBuiltInCategoryId(string name);
        IEnumerable<int> GetFabricationCategoryIds();
        IEnumerable<int> GetVersionSpecificCategories(string mappingBaseParameterName);
    }
}
