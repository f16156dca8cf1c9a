/*
 * Runs the selected checks of a check set against one Revit document and, optionally, its linked
 * documents, adding one FileReport per document to a ReportRun. A ReportRun can be passed back in
 * across calls, and documents whose path it already holds are skipped. A CheckRunnerCore built for
 * each document runs its checks, while ProgressChanged reports per-check progress along with
 * overall progress across files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;
using Autodesk.Revit.DB;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
    public class DocumentCheckRunner : IDocumentCheckRunner
    {
        [NotNull] private readonly Document _doc;
        public event ProgressChangedDelegate ProgressChanged;

        public DocumentCheckRunner([NotNull] Document doc)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        /// <summary>
        /// A null results starts a new ReportRun stamped with the current time; curFileNum is
        /// treated as 1-based.
        /// </summary>
        public ReportRun RunChecks(bool checkLinks, CheckSet checkSet, ReportRun results = null, int curFileNum = 1, int totalFiles = 1)
        {
            results = results ?? new ReportRun(checkSet, DateTime.Now);
            List<Document> docs = new List<Document> { _doc };

            if (checkLinks)
            {
                docs.AddRange(ObjectRetrieval.GetLinkedDocs(_doc));
            }

            // Matching is by exact path string against reports already in results, so each path
            // gets at most one report per run.
            List<string> completedDocs = results.FileResults.Select(x => x.RevitFile).ToList();

            var duplicates = docs.Where(x => completedDocs.Contains(x.PathName)).ToList();

            if (duplicates.Count > 0)
            {
                duplicates.ForEach(x => docs.Remove(x));
            }

            // Overall progress counts only the files finished before this one: file 3 of 4 gives 2
            // / 4 * 100 = 50.
            double totalPercentComplete = ((double)curFileNum - 1) / totalFiles * 100;

            foreach (var doc in docs)
            {
                FileReport report = new FileReport(checkSet, doc.PathName);
                double progress = 5;
                // The host document shows its bare file name, and every other document gets the
                // link label prefix.
                var connectionText = doc.IsValidObject && doc.Equals(_doc) ? System.IO.Path.GetFileName(doc.PathName) : $"{MCResources.Label_LinkDesignator} {Path.GetFileName(doc.PathName)}";
                var filesStatus = $"({curFileNum}/{totalFiles}) {connectionText}";

                ProgressChanged?.Invoke(new ProgressData(progress, MCResources.ProgressSteps_BeginSectionChecks, totalPercentComplete, filesStatus));

                // With 18 selected checks the increment is 5, so progress climbs from 5 to 95
                // before the finalizing steps.
                var checks = report.GetAllChecks().Where(x => x.RunCheck).ToList();

                // 90% should be used for run checks 5% starting and finishing 
                var increment = 90d / checks.Count;
                var filterService = new RevitFilterService(doc);
                var runner = new CheckRunnerCore(doc, filterService, new GeneralChecks(doc), new LinkChecks(doc), new SettingsChecks(doc), new ViewsChecks(doc), new WorkShareChecks(doc));

                foreach (var check in checks)
                {
                    ProgressChanged?.Invoke(new ProgressData(progress, $"{MCResources.ProgressSteps_RunningCheck}: {check.Name}", totalPercentComplete, filesStatus));
                    runner.RunCheck(check);
                    // This is set only after RunCheck returns, so an exception leaves it false and
                    // ends the whole run.
                    check.CheckResult.CheckWasRun = true;
                    progress += increment;
                    ProgressChanged?.Invoke(new ProgressData(progress, $"{MCResources.ProgressSteps_RunningCheck}: {check.Name}", totalPercentComplete, filesStatus));
                }

                ProgressChanged?.Invoke(new ProgressData(progress, MCResources.ProgressSteps_Finalizing, totalPercentComplete, filesStatus));
                // This second event sets the file's progress to exactly 100, whatever the summed
                // increments reached.
                ProgressChanged?.Invoke(new ProgressData(100, MCResources.ProgressSteps_Finalizing, totalPercentComplete, filesStatus));

                results.FileResults.Add(report);
            }

            return results;
        }
    }
}
