using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Services;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
    /// <summary>
    /// Reads the run files (*.xml) in the Model Checker's automation folder. A run file names the
    /// models to open and the check sets to run on each ("*Attached*" for the one stored in the
    /// model), with the exports to write:
    /// <code>
    /// &lt;AutomatedRun Cleanup="None|DeleteRunFile"&gt;
    ///   &lt;Model Path="C:\Models\Tower.rvt"&gt;
    ///     &lt;CheckSet Path="C:\Checks\Basic.xml" CheckLinks="false" ExportExcel="true"
    ///               ExcelExportPath="C:\Reports\Tower.xlsx" ExportHtml="true" HtmlExportFolder="C:\Reports\Html" /&gt;
    ///   &lt;/Model&gt;
    /// &lt;/AutomatedRun&gt;
    /// </code>
    /// A file that can't be read is logged and skipped.
    /// </summary>
    public class AutomatedRunRepository : IAutomatedRunRepository
    {
        /// <summary>The automation folder under the Model Checker's folder of the user's settings.</summary>
        public static string DefaultFolder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Model Checker", "Automation");

        [NotNull] private readonly string _folder;
        [NotNull] private readonly IAutomatedRunLogger _log;

        public AutomatedRunRepository([NotNull] IAutomatedRunLogger log, [CanBeNull] string folder = null)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _folder = folder ?? DefaultFolder;
        }

        public IEnumerable<AutomatedRun> GetAutomatedRuns()
        {
            if (!Directory.Exists(_folder))
            {
                return new List<AutomatedRun>();
            }

            var runs = new List<AutomatedRun>();
            foreach (var file in Directory.GetFiles(_folder, "*.xml").OrderBy(x => x))
            {
                try
                {
                    runs.Add(Read(file));
                }
                catch (Exception ex)
                {
                    _log.LogLine($"Run file {file} could not be read: {ex.Message}");
                }
            }

            return runs;
        }

        public void CleanUpRun(string runLocation, Enums.AutomatedRunCleanupOptions cleanupOption)
        {
            if (cleanupOption == Enums.AutomatedRunCleanupOptions.DeleteRunFile && File.Exists(runLocation))
            {
                File.Delete(runLocation);
            }
        }

        [NotNull]
        private static AutomatedRun Read([NotNull] string file)
        {
            var root = XDocument.Load(file).Root;
            if (root?.Name != "AutomatedRun")
            {
                throw new InvalidDataException("The file is no automated run.");
            }

            var cleanup = (string)root.Attribute("Cleanup");
            var run = new AutomatedRun(file, cleanup == null ? Enums.AutomatedRunCleanupOptions.None
                : (Enums.AutomatedRunCleanupOptions)Enum.Parse(typeof(Enums.AutomatedRunCleanupOptions), cleanup));
            foreach (var modelNode in root.Elements("Model"))
            {
                var model = new AutomatedRunModel((string)modelNode.Attribute("Path") ?? throw new InvalidDataException("A model has no path."));
                foreach (var node in modelNode.Elements("CheckSet"))
                {
                    model.CheckSets.Add(new AutomatedRunCheckSet((string)node.Attribute("Path") ?? throw new InvalidDataException("A check set has no path."))
                    {
                        CheckLinks = (bool?)node.Attribute("CheckLinks") ?? false,
                        ExportExcel = (bool?)node.Attribute("ExportExcel") ?? false,
                        ExcelExportPath = (string)node.Attribute("ExcelExportPath"),
                        ExportHtml = (bool?)node.Attribute("ExportHtml") ?? false,
                        HtmlExportFolder = (string)node.Attribute("HtmlExportFolder")
                    });
                }

                run.Models.Add(model);
            }

            return run;
        }
    }
}
