using System.Collections.Generic;
using System.Windows.Interop;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.Core;
using JALRANIX.BIT.COBie.Core.Modify;
using JALRANIX.BIT.COBie.Revit.API;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JALRANIX.BIT.COBie.Revit.Shell
{
    /// <summary>
    /// Marks which elements are exported: the types and instances of the COBie categories are
    /// checked in a window, and their COBie.Type / COBie flags set to match.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdSelect : IExternalCommand
    {
        /// <summary>The root parameters of the instance and type export flags.</summary>
        public static readonly List<string> FlagParameters = new List<string> { "COBie", "COBie.Type" };

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // A document that fails the check stops the command before the window opens.
            if (!SharedRevit.ValidateDocument(commandData.Application.ActiveUIDocument.Document))
            {
                return Result.Failed;
            }

            Document doc = commandData.Application.ActiveUIDocument.Document;
            // The same map builds the window's lists and later writes the flags, so both use the
            // same parameters.
            var map = UtilityRevit.GetDocumentRepository(doc).ParameterMap;
            IdentifyVM vm = new IdentifyVMService(doc).GetIdentifyVM(map, FlagParameters);

            var wnd = new Wnd_Identify(vm);
            new WindowInteropHelper(wnd) { Owner = commandData.Application.MainWindowHandle };
            if (wnd.ShowDialog() != true)
            {
                return Result.Cancelled;
            }

            // Runs only after OK; the checked states in the window are written to the elements.
            SetActiveResult result = new SetExportElementsService(doc).SetCurrentElements(vm, map);
            var errorVm = new ErrorDialogVM { Description = "Some elements could not be marked for export." };
            // Each kind of error gets its own prefix in the one list.
            result.CategoryErrors.ForEach(x => errorVm.Errors.Add("Category without the export parameter: " + x));
            result.TypeErrors.ForEach(x => errorVm.Errors.Add("Category with types not listed: " + x));
            result.StorageTypeErrors.ForEach(x => errorVm.Errors.Add("Parameter not of the Yes/No type: " + x));
            // The list shows only when something failed; the command succeeds either way.
            if (errorVm.Errors.Count > 0)
            {
                new Dlg_ErrorList(errorVm).ShowDialog();
            }

            return Result.Succeeded;
        }
    }
}
