using System.Windows.Interop;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.Common.Core.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JALRANIX.BIT.Common.App {
    /// <summary>
    /// The Info panel's About button: the about dialog, with the version of the suite.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class CmdAbout : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            var dlg = new Dlg_About(new AboutVM());
            new WindowInteropHelper(dlg).Owner = commandData.Application.MainWindowHandle;
            dlg.ShowDialog();
            return Result.Succeeded;
        }
    }
}
