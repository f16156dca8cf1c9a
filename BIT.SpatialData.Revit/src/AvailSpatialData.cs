/*
 * Enables the command only while a document is open in the UI and that document is a project
 * rather than a family.
 */
namespace JALRANIX.BIT.SpatialData.Revit
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    public class AvailSpatialData : IExternalCommandAvailability
    {

        /// <inheritdoc/>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return applicationData.ActiveUIDocument != null
                && !applicationData.ActiveUIDocument.Document.IsFamilyDocument;
        }

    }

}
