using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JALRANIX.BIT.StandardizedData.Revit.App;

namespace JALRANIX.BIT.StandardizedData.Revit.Commands
{
    /// <summary>
    /// Opens the manager on a built-in classification database, to assign its values to the selection, the family or the project.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdClassifications : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            CMApp.ShowManager(commandData.Application, false);
            return Result.Succeeded;
        }
    }
}
