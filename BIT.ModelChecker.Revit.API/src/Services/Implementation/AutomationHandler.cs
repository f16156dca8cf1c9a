/*
 * Runs queued automated model checks: RunAutomation loads every run file from the repository,
 * passes each listed model to RunSingleModel, then asks the repository to clean up that run file.
 * RunSingleModel gets the Revit document, runs each of its check sets through RunSingleAutomation,
 * and closes the document only when it was opened for this run. RunSingleAutomation resolves the
 * check set, either from the given path or from the location stored in the model, then runs the
 * checks and saves the report into the document. It then writes timestamped Excel and HTML exports
 * if asked. Progress and errors go to the injected logger.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Services;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
    public class AutomationHandler : IAutomationHandler
    {
        [NotNull] private readonly Application _revitApp;
        [NotNull] private readonly IAutomatedRunRepository _repository;
        [NotNull] private readonly IResultExporter _excelExporter;
        [NotNull] private readonly IResultExporter _htmlExporter;
        [NotNull] private readonly IAutomatedRunLogger _log;
        [NotNull] private readonly ICheckSetService _checkSetService;

        public AutomationHandler(
            [NotNull] Application revitApp,
            [NotNull] IAutomatedRunRepository repository,
            [NotNull] IResultExporter excelExporter,
            [NotNull] IResultExporter htmlExporter,
            [NotNull] IAutomatedRunLogger logger,
            [NotNull] ICheckSetService checkSetService)
        {
            // Null dependencies fail here at construction, so the methods below use the fields
            // without further checks.
            _revitApp = revitApp ?? throw new ArgumentNullException(nameof(revitApp));
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _excelExporter = excelExporter ?? throw new ArgumentNullException(nameof(excelExporter));
            _htmlExporter = htmlExporter ?? throw new ArgumentNullException(nameof(htmlExporter));
            _log = logger ?? throw new ArgumentNullException(nameof(logger));
            _checkSetService = checkSetService ?? throw new ArgumentNullException(nameof(checkSetService));
        }

        public void RunAutomation()
        {
            _log.LogLine("Checking for automated runs");

            // The runs are materialised once, so the logged count and the loop see the same set.
            var runs = _repository.GetAutomatedRuns().ToList();
            _log.LogLine($"Found {runs.Count} automated run files");

            foreach (var run in runs)
            {
                _log.LogLine($"Starting automation file {run.FilePath}");
                foreach (var modelRun in run.Models)
                {
                    _log.LogLine($"Starting model {modelRun.ModelPath} in run file {run.FilePath}");
                    RunSingleModel(modelRun);
                }

                _log.LogLine($"Completed automation file {run.FilePath}, starting clean up");
                // Cleanup happens after every model in the file has been tried; model failures
                // that RunSingleModel catches and logs do not prevent it.
                _repository.CleanUpRun(run.FilePath, run.CleanupOption);
            }
        }

        void RunSingleModel([NotNull] AutomatedRunModel model)
        {
            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            Document doc;
            bool docOpened;
            try
            {
                // FindRevitDoc sets docOpened, and that flag alone decides below whether this
                // method closes the document.
                doc = UtilityRevit.FindRevitDoc(_revitApp, model.ModelPath, out docOpened);
            }
            catch (Exception ex)
            {
                _log.LogLine($"Error getting document for model {model.ModelPath}: {ex}");
                // A document that cannot be obtained skips all of this model's check sets, and
                // there is nothing to close.
                return;
            }

            foreach (var checkSetRun in model.CheckSets)
            {
                try
                {
                    _log.LogLine($"Starting check set at {checkSetRun.CheckSetPath} for model {model.ModelPath}");
                    RunSingleAutomation(checkSetRun, doc);
                }
                catch (Exception ex)
                {
                    _log.LogLine($"Error running check set {checkSetRun.CheckSetPath} for model {model.ModelPath}: {ex}");
                    // Breaking here skips the remaining check sets but still reaches the close
                    // below, so a document opened for this run is not left open.
                    break;
                }
            }

            // A document that FindRevitDoc did not report as opened is left open and is not saved
            // here.
            if (docOpened)
            {
                _log.LogLine($"Closing Model {model.ModelPath}");
                try
                {
                    // Closing with save keeps the report that ReportRunRepository stored in the
                    // document; if saving throws, the document is closed without saving and that
                    // report is lost.
                    doc.Close(true);
                }
                catch (Exception ex)
                {
                    _log.LogLine($"There was an error closing and saving the model, report will not be saved.\n{ex}");
                    doc.Close(false);
                }
            }
        }

        void RunSingleAutomation([NotNull] AutomatedRunCheckSet checkSetRun, [NotNull] Document doc)
        {
            if (checkSetRun is null)
            {
                throw new ArgumentNullException(nameof(checkSetRun));
            }

            if (doc is null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            var checkSetLocation = checkSetRun.CheckSetPath;

            CheckSet checkSet;
            // In attached mode CheckSetPath is replaced by the location stored in the document; an
            // empty or whitespace location ends this check set with only a log line and no report.
            if (checkSetRun.IsAttachedCheckSet)
            {
                _log.LogLine("Check set is attached, getting attached check set");
                var locationRepo = new CheckSetLocationRepository(doc);
                checkSetLocation = locationRepo.GetCurrentCheckSetLocation();
                if (string.IsNullOrWhiteSpace(checkSetLocation))
                {
                    _log.LogLine("Check set was set to run attached but no check set path was found in the model");
                    return;
                }

                checkSet = _checkSetService.GetCheckSet(checkSetLocation);

                // Only attached check sets get the run state stored in the document applied to
                // them, and only when one exists.
                var runStateRepo = new RunStateRepository(doc);
                var runState = runStateRepo.GetRunState();
                if (runState != null)
                {
                    Utility.SetCheckSetFromRunState(checkSet, runState);
                }
            }
            else
            {
                checkSet = _checkSetService.GetCheckSet(checkSetLocation);
            }

            var runner = new DocumentCheckRunner(doc);
            // Each progress update becomes one log line with the file and step percentages.
            runner.ProgressChanged += progress =>
            {
                _log.LogLine($"Check Progress: {progress.FilePercent}% {progress.FileDescription} | {progress.StepPercent}% {progress.StepDescription}");
            };
            _log.LogLine("Starting check run");

            var reportRun = runner.RunChecks(checkSetRun.CheckLinks, checkSet, null, 1, 1);

            _log.LogLine("Check run complete, storing as last check");

            var reportRepo = new ReportRunRepository(doc, _checkSetService);
            // The report is stored in the document before any export, so a failing export does not
            // affect it.
            reportRepo.SaveRun(reportRun);

            _log.LogLine("Report saved, checking exports");

            // One timestamp is shared by both exports, using underscores in the time because
            // colons are not allowed in Windows file names.
            var now = DateTime.Now.ToString("yyyy-MM-dd H_mm_ss");


            if (checkSetRun.ExportExcel)
            {
                // Only the folder and base name of ExcelExportPath are used, and the extension is
                // always .xlsx: "C:\Reports\Check.xls" becomes "C:\Reports\Check
                // <timestamp>.xlsx".
                var dir = Path.GetDirectoryName(checkSetRun.ExcelExportPath);
                var fileName = Path.GetFileNameWithoutExtension(checkSetRun.ExcelExportPath);
                if (dir is null)
                {
                    // This exception is not caught here; RunSingleModel catches it and skips the
                    // model's remaining check sets.
                    throw new InvalidOperationException("Directory could not be determined from given path");
                }

                var fullExcelPath = Path.Combine(dir, fileName + " " + now + ".xlsx");

                _log.LogLine($"Exporting Excel to {fullExcelPath}");
                // Export errors are logged and swallowed so the HTML export and later check sets
                // still run.
                try
                {
                    _excelExporter.ExportReport(reportRun, new ExportOptions { ExportLocation = fullExcelPath, ExportLists = true });
                }
                catch (Exception ex)
                {
                    _log.LogLine($"Error in Excel export: {ex}");
                }
            }

            if (checkSetRun.ExportHtml)
            {
                // HTML goes into a subfolder named by the timestamp inside HtmlExportFolder; a
                // missing folder throws out to RunSingleModel, like the Excel path error.
                var htmlPath = Path.Combine(checkSetRun.HtmlExportFolder ?? throw new InvalidOperationException("HTML folder was not set when trying to export"), now);
                _log.LogLine($"Exporting HTML to {htmlPath}");

                try
                {
                    _htmlExporter.ExportReport(reportRun, new ExportOptions { ExportLocation = htmlPath, ExportLists = true });
                }
                catch (Exception ex)
                {
                    _log.LogLine($"Error in HTML export: {ex}");
                }
            }

            _log.LogLine("Completed Check Set");
        }
    }
}
