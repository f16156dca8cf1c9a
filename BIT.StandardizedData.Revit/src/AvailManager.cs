using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JALRANIX.BIT.StandardizedData.Revit
{
    /// <summary>
    /// The manager serves projects and families alike, so it needs only an open document.
    /// </summary>
    public class AvailManager : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return applicationData.ActiveUIDocument != null;
        }
    }
}
