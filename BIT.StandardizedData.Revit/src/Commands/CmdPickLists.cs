using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JALRANIX.BIT.StandardizedData.Revit.App;

namespace JALRANIX.BIT.StandardizedData.Revit.Commands
{
    /// <summary>
    /// Opens the manager on the pick list, to assign its values to the selection, the family or the project.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdPickLists : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            CMApp.ShowManager(commandData.Application, true);
            return Result.Succeeded;
        }
    }
}
