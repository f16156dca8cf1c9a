/*
 * Reports the equipment data command as available in every Revit context, regardless of document
 * or selected categories.
 */
using Autodesk.Revit.UI;

namespace JALRANIX.BIT.EquipmentData.Revit
{
    public class AvailEquipmentData : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            return true;
        }
    }
}
