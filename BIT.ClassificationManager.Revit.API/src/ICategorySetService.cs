using Autodesk.Revit.DB;

namespace JALRANIX.BIT.ClassificationManager.Revit.API.Services
{
    /// <summary>
    /// Service responsible for retrieving and caching element categories that are compatible with a specified target element. The availability of categories is based on the Revit API rules - see the Revit API CategorySet class remarks for details.
    /// </summary>
    public interface ICategorySetService
    {
        /// <summary>
        /// CategorySet for shared parameter binding.
        /// </summary>
        CategorySet BindingCategories { get; }

        /// <summary>
        /// Retrieves a <see cref="CategorySet"/> containing all categories in which a shared parameter may be created as an instance parameter, making it available for the specified element.
        /// </summary>    
        CategorySet InstanceCategories { get; }

        /// <summary>
        /// Retrieves a <see cref="CategorySet"/> containing all categories in which a shared parameter may be created as an type parameter, making it available for the specified element.
        /// </summary>
        CategorySet TypeCategories { get; }
    }
}
