using Autodesk.Revit.DB;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services
{
    /// <summary>
    /// Categories that project type and instance bindings target.
    /// </summary>
    public interface ICategorySetService
    {
        /// <summary>The categories to bind to.</summary>
        CategorySet BindingCategories { get; }
    }
}
