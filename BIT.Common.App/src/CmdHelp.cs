using System.Windows.Interop;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.Common.Core.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JALRANIX.BIT.Common.App {
    /// <summary>
    /// The Info panel's Help button: the suite's help dialog, with the help page of each tool.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class CmdHelp : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            var dlg = new Dlg_Help(new HelpVM());
            new WindowInteropHelper(dlg).Owner = commandData.Application.MainWindowHandle;
            dlg.ShowDialog();
            return Result.Succeeded;
        }
    }
}
