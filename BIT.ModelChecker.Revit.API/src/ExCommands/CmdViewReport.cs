using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;
using JALRANIX.BIT.ModelChecker.Core;
using JALRANIX.BIT.ModelChecker.Core.UI;
using JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation;

namespace JALRANIX.BIT.ModelChecker.Revit.ExCommands
{
    /// <summary>
    /// View reports: the last report stored in the model and the model's reports in the cloud report
    /// service; one of those can be imported as the model's last report.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdViewReport : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiApp = commandData.Application;
            try
            {
                var vm = CreateViewModel(uiApp.ActiveUIDocument, new AvtAuthService(), new AvtReportService());
                vm.ShowReport += run => ShowReport(uiApp, run);
                var wnd = new Wnd_ReportList(vm);
                new WindowInteropHelper(wnd).Owner = uiApp.MainWindowHandle;
                wnd.ShowDialog();
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_OpenReportFailed, ex.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Error);
                return Result.Failed;
            }
        }

        /// <summary>
        /// The report list of the model: its stored report, and its cloud reports under the model's
        /// cloud id once signed in; an imported report is stored in the model.
        /// </summary>
        public static ReportListVM CreateViewModel(UIDocument uiDoc, IAvtAuthService authService, IAvtReportService reportService)
        {
            var doc = uiDoc.Document;
            MCApp.SetUnits(doc);
            var repository = new ReportRunRepository(doc, new CheckSetService(new PreBuiltOptionsService()));
            var vm = new ReportListVM(authService, reportService, new ModelIdService(doc).GetCurrentModelId())
            {
                LocalReportRun = repository.GetStoredRuns().FirstOrDefault()
            };
            vm.ImportReport += repository.SaveRun;
            return vm;
        }

        /// <summary>
        /// Shows a report, at its first file as the report list does; an element shown from it is
        /// selected and shown in the model.
        /// </summary>
        public static void ShowReport(UIApplication uiApp, ReportRun run)
        {
            if (run.ActiveResult == null && run.FileResults.Count > 0)
            {
                run.ActiveResult = run.FileResults[0];
            }

            var wnd = new Wnd_Report(run);
            new WindowInteropHelper(wnd).Owner = uiApp.MainWindowHandle;
            wnd.ShowElement += id => ShowElement(uiApp.ActiveUIDocument, id);
            wnd.ShowDialog();
        }

        public static void ShowElement(UIDocument uiDoc, int elementId)
        {
            var ids = new List<ElementId> { new ElementId(elementId) };
            try
            {
                uiDoc.Selection.SetElementIds(ids);
                uiDoc.ShowElements(ids);
            }
            catch (Exception ex)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, CommonResources.Warning_FailedTitle, ex.Message);
            }
        }
    }
}
