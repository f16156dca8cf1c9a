using System;
using System.Collections.Generic;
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
using JALRANIX.BIT.ModelChecker.Core.UI;
using JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation;
using Dlg_Progress = JALRANIX.BIT.ModelChecker.Core.UI.Dlg_Progress;
using Utility = JALRANIX.BIT.ModelChecker.API.Utility;

namespace JALRANIX.BIT.ModelChecker.Revit.ExCommands
{
    /// <summary>
    /// Run: the model's check set, with the checks chosen in its setup, on the model and the files
    /// added in the run options; the run is stored in the model as its last report and shown.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdRunCheck : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiApp = commandData.Application;
            var doc = uiApp.ActiveUIDocument.Document;
            try
            {
                var checkSetService = new CheckSetService(new PreBuiltOptionsService());
                var options = CreateViewModel(doc, checkSetService);
                if (options == null)
                {
                    AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_ConfigNotLoaded, string.Empty);
                    return Result.Cancelled;
                }

                var dlg = new Dlg_RunOptions(options);
                new WindowInteropHelper(dlg).Owner = uiApp.MainWindowHandle;
                if (dlg.ShowDialog() != true)
                {
                    return Result.Cancelled;
                }

                var progress = new Dlg_Progress();
                new WindowInteropHelper(progress).Owner = uiApp.MainWindowHandle;
                progress.Show();
                ReportRun run;
                List<Exception> errors;
                try
                {
                    run = RunChecks(doc, options, checkSetService,
                        p => progress.UpdateProgress(p.StepPercent, p.StepDescription, p.FilePercent, p.FileDescription), out errors);
                }
                finally
                {
                    progress.Close();
                }

                if (errors.Count > 0)
                {
                    new Dlg_Errors(new ErrorDialogVM(errors)).ShowDialog();
                }

                CmdViewReport.ShowReport(uiApp, run);
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, CommonResources.Warning_FailedTitle, ex.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Error);
                return Result.Failed;
            }
        }

        /// <summary>
        /// The run options over the check set stored in the model, with the checks chosen in its setup,
        /// and the model as the first file; null when the model has no check set.
        /// </summary>
        public static BatchVM CreateViewModel(Document doc, ICheckSetService checkSetService)
        {
            MCApp.SetUnits(doc);
            var path = new CheckSetLocationRepository(doc).GetCurrentCheckSetLocation();
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            var checkSet = checkSetService.GetCheckSet(path);
            var runState = new RunStateRepository(doc).GetRunState();
            if (runState != null)
            {
                Utility.SetCheckSetFromRunState(checkSet, runState);
            }

            return new BatchVM(doc.PathName) { CheckSet = checkSet, CurrentFilePath = doc.PathName };
        }

        /// <summary>Runs the check set on the chosen files and stores the run in the model.</summary>
        public static ReportRun RunChecks(Document doc, BatchVM options, ICheckSetService checkSetService, ProgressChangedDelegate progress, out List<Exception> errors)
        {
            var runner = new BatchCheckRunner(doc.Application);
            runner.ProgressChanged += progress;
            var run = runner.RunChecks(options.FileList, options.CheckSet, out errors);
            new ReportRunRepository(doc, checkSetService).SaveRun(run);
            return run;
        }
    }
}
