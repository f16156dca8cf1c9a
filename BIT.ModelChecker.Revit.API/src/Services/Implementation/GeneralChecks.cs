/*
 * Runs model-wide checks against one Revit document, held for the object's lifetime. Each public
 * check fills the passed Check's result condition and its CheckResult (list items, a custom value
 * or counts). Each check catches its own exceptions, logs them and stores a formatted error
 * message instead of throwing. The file size check works out a readable file path through
 * GetFullPathRoot, the local collaboration cache or the working directory. The family size check
 * saves a temporary copy of each editable family, with a FailuresProcessing handler attached only
 * while that family is opened and saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;
using static JALRANIX.BIT.ModelChecker.API.SharedData;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation {
    public class GeneralChecks : IGeneralChecks {
        /// <summary>
        /// Document every check reads; the constructor rejects null, so methods use it without
        /// further checks.
        /// </summary>
        [NotNull] private readonly Document _doc;

        public GeneralChecks([NotNull] Document doc) {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        public void FileSize(Check ck) {
            try {
                ck.ResultCondition = ResultConditions.OK;
                var path = _doc.PathName;
                Log.AddLine("Document path is " + path, true, "FileSize");

                // docs replicated in separate server folders will contain 360/BIM360/ACC in the path, if not, it is a local file
                if (GetFullPathRoot(_doc.PathName).Contains("360") || GetFullPathRoot(_doc.PathName).Contains("Autodesk")) {
                    Log.AddLine("Document is 360, attempt to get local cache", true, "FileSize");
                    // Recursively searches LocalAppData\Autodesk\Revit\Autodesk Revit
                    // <version>\CollaborationCache for "<central GUID>.rvt", skipping any copy
                    // whose own folder is CentralCache. FirstOrDefault yields null when nothing
                    // matches; a missing cache folder makes GetFiles throw, which the outer catch
                    // reports.
                    path = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "Autodesk", "Revit",
                        "Autodesk Revit " + _doc.Application.VersionNumber,
                        "CollaborationCache"),
                        _doc.WorksharingCentralGUID + ".rvt",
                        SearchOption.AllDirectories)
                        .FirstOrDefault(x => new FileInfo(x).Directory?.Name != "CentralCache");
                }

                Log.AddLine("Analysis path after 360 check: " + path, true, "FileSize");
                // The fallback runs only when the path is not an existing file and not rooted,
                // which covers a null path from the cache search and a relative path.
                if (!File.Exists(path) && !Path.IsPathRooted(path)) {
                    Log.AddLine("File does not exist, checking for rvt in working directory", true, "FileSize");
                    var workingDirectoryFiles =
                        Directory.GetFiles(Environment.CurrentDirectory, "*.rvt", SearchOption.TopDirectoryOnly);
                    Log.AddLine($"Found {workingDirectoryFiles.Length} files in working directory: {string.Join(", ", workingDirectoryFiles)}", true, "FileSize");
                    // check whether we have exactly one and whether it is equal to the file name without "_detached"
                    if (workingDirectoryFiles.Length == 1) {
                        var openDocName = Path.GetFileNameWithoutExtension(_doc.PathName);
                        var wdFileName = Path.GetFileNameWithoutExtension(workingDirectoryFiles[0]);
                        if (openDocName == wdFileName + "_detached") {
                            Log.AddLine("Found matching file at " + workingDirectoryFiles[0], true, "FileSize");
                            path = workingDirectoryFiles[0];
                        }
                    }
                }

                Log.AddLine("Final analysis path: " + path, true, "FileSize");
                if (File.Exists(path)) {
                    var fileInfo = new FileInfo(path ?? throw new InvalidOperationException("Analysis path was null"));
                    // 1048576 is 1024 × 1024 bytes per MB. For example, 3,670,016 bytes gives 3.5,
                    // shown as "3.5 MB" with the current culture's decimal separator.
                    var fileSize = Math.Round((decimal)fileInfo.Length / 1048576, 2).ToString() + " MB";
                    ck.CheckResult.ResultCustomValue = fileSize;
                }
                else {
                    Log.AddLine($"File does not exist, use not found result", true, "FileSize");
                    ck.CheckResult.ResultCustomValue = MCResources.DefaultText_FileResultFileNotFound;
                }
            }
            catch (Exception e) {
                Log.AddLine($"Exception in file size: {e}", true, "FileSize");
                // Formatting with the exception itself inserts its full ToString text, stack trace
                // included.
                ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FileSizeFailed, e);
            }
        }

        public void Purge(Check ck) {
            try {
                ck.ResultCondition = ResultConditions.OK;
                // The purgeable elements are reported only as a single count row.
                // InvalidElementId's integer value is used as the ID, and AllowShow is false, so
                // the row points at no element.
                var purgable = ObjectRetrieval.GetPurgableElements(_doc);

                ck.CheckResult.ListItems.Add(new ElementDataRevit {
                    Name = "Combined Items", ID = ElementId.InvalidElementId.IntegerValue, AllowShow = false,
                    ItemsCount = purgable.Count
                });
            }
            catch (Exception e) {
                Log.AddLine($"Exception in purge: {e}", true, "Purge");
                ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_PurgeCheckFailed, e);
            }
        }

        public void Warnings(Check ck) {
            try {
                // Options must be OptionsWarnings; otherwise the thrown message names the actual
                // type or "null", and the catch below turns it into the check's error message.
                if (!(ck.PrebuiltOptions is OptionsWarnings warningData))
                    throw new InvalidOperationException("Could not run Warnings, options was not properly set. (" +
                                                        (ck.PrebuiltOptions == null
                                                            ? "null"
                                                            : ck.PrebuiltOptions.GetType().ToString()) + ")");

                // ShowList selects both the result condition and the row shape: one row per
                // warning with its description text, or one "Combined Items" row carrying the
                // warning count.
                ck.ResultCondition = warningData.ShowList ? ResultConditions.List : ResultConditions.OK;

                var warnings = _doc.GetWarnings();

                if (warningData.ShowList)
                    foreach (var warning in warnings)
                        ck.CheckResult.ListItems.Add(new ElementDataRevit {
                            Name = warning.GetDescriptionText(), ID = ElementId.InvalidElementId.IntegerValue,
                            AllowShow = false
                        });
                else
                    ck.CheckResult.ListItems.Add(new ElementDataRevit {
                        Name = "Combined Items", ID = ElementId.InvalidElementId.IntegerValue, AllowShow = false,
                        ItemsCount = warnings.Count
                    });
            }
            catch (Exception e) {
                Log.AddLine($"Exception in warnings: {e}", true, "Warnings");
                ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_WarningCheckFailed, e);
            }
        }

        public void FileName(Check ck) {
            try {
                if (!(ck.PrebuiltOptions is OptionsFileName fileData))
                    throw new InvalidOperationException("Could not run FileName, options was not properly set. (" +
                                                        (ck.PrebuiltOptions == null
                                                            ? "null"
                                                            : ck.PrebuiltOptions.GetType().ToString()) + ")");

                // A passing name adds no items; a failing or empty name adds one blank
                // ElementDataRevit.
                ck.ResultCondition = ResultConditions.Empty;
                // remove "_detached" as some tools seem to add this automatically while detaching
                var fileName = Path.GetFileNameWithoutExtension(_doc.PathName);
                if (fileName.EndsWith("_detached")) {
                    // Replace removes every "_detached" in the name, not only the suffix, so
                    // "A_detached_B_detached" becomes "A_B".
                    fileName = fileName.Replace("_detached", string.Empty);
                }

                // Regex.IsMatch succeeds if the pattern matches anywhere in the name unless the
                // pattern itself is anchored. A null pattern throws and is caught as a check
                // error. An empty name, such as the name from an empty PathName, always fails.
                if (string.IsNullOrEmpty(fileName) || !Regex.IsMatch(fileName, fileData.FileNamePattern)) {
                    ck.CheckResult.ListItems.Add(new ElementDataRevit());
                }
            }
            catch (Exception e) {
                Log.AddLine($"Exception in file name: {e}", true, "FileName");
                ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FileNameCheckFailed, e);
            }
        }

        public void PhaseElements(Check ck) {
            try {
                ck.ResultCondition = ResultConditions.List;

                foreach (Phase phase in new FilteredElementCollector(_doc).OfClass(typeof(Phase)).Cast<Phase>()) {
                    // Each phase gets its own collector counting non-type, view-independent
                    // elements whose status in that phase is New. The result is one row per phase,
                    // including phases whose count is zero.
                    var filter = new ElementPhaseStatusFilter(phase.Id, ElementOnPhaseStatus.New);
                    var count = new FilteredElementCollector(_doc).WhereElementIsNotElementType()
                        .WhereElementIsViewIndependent().WherePasses(filter).Count();
                    ck.CheckResult.ListItems.Add(new ElementDataRevit {
                        Name = phase.Name, ID = ElementId.InvalidElementId.IntegerValue, ItemsCount = count,
                        AllowShow = false
                    });
                }

                ck.CheckResult.ShowCountColumn = true;
            }
            catch (Exception e) {
                Log.AddLine($"Exception in phase elements: {e}", true, "PhaseElements");
                ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_PhaseElementsFailed, e);
            }
        }

        public void Keynotes(Check ck) {
            try {
                ck.ResultCondition = ResultConditions.List;

                // Groups all element types by keynote value, reading KEYNOTE_NUMBER first and
                // falling back to KEYNOTE_PARAM, then drops null or empty keys. For example, three
                // types sharing keynote "05 12 00" produce one row with count 3.
                foreach (var grp in new FilteredElementCollector(_doc).WhereElementIsElementType().ToElements()
                             .GroupBy(e => GetKeynoteValue(e)).Where((x) => !string.IsNullOrEmpty(x.Key))) {
                    ck.CheckResult.ListItems.Add(new ElementDataRevit {
                        Name = grp.Key, ID = ElementId.InvalidElementId.IntegerValue, ItemsCount = grp.Count(),
                        AllowShow = false
                    });
                }

                ck.CheckResult.ShowCountColumn = true;
            }
            catch (Exception e) {
                Log.AddLine($"Exception in keynotes: {e}", true, "Keynotes");
                ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_KeynotesFailed, e);
            }
        }

        public void RevitVersion(Check ck) {
            try {
                ck.ResultCondition = ResultConditions.OK;
                // Joins the version name and build number with one space.
                ck.CheckResult.ResultCustomValue = _doc.Application.VersionName + " " + _doc.Application.VersionBuild;
            }
            catch (Exception e) {
                Log.AddLine($"Exception in Revit version: {e}", true, "RevitVersion");
                ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_RevitVersionFailed, e);
            }
        }

        public void SharedParametersFile(Check ck) {
            try {
                ck.ResultCondition = ResultConditions.OK;
                // Reports the configured shared parameters path exactly as the application returns
                // it, with no check that the file exists.
                ck.CheckResult.ResultCustomValue = _doc.Application.SharedParametersFilename;
            }
            catch (Exception e) {
                Log.AddLine($"Exception in shared parameters file: {e}", true, "SharedParametersFile");
                ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_SharedParametersFailed, e);
            }
        }

        public void TenLargestFamilies(Check ck) {
            try {
                double totalSizeInKb = 0;
                ck.ResultCondition = ResultConditions.List;
                var families = new Dictionary<Family, double>();

                // Only editable families are measured, because sizing calls EditFamily on each
                // one.
                foreach (Family f in new FilteredElementCollector(_doc).OfClass(typeof(Family)).Cast<Family>()
                             .Where(x => x.IsEditable)) {
                    // A separate try for each family lets one failure append its message with +=
                    // and move on, so several failures accumulate in ErrorMessage while the other
                    // families are still listed.
                    try {
                        families.Add(f, GetFileSizeInKb(f));
                    }
                    catch (Exception e) {
                        Log.AddLine($"Exception in ten largest families internal: {e}", true, "TenLargestFamilies");
                        ck.CheckResult.ErrorMessage += string.Format(MCResources.Warning_ErrorGettingFamilySize, f.Name, e.Message);
                    }
                }

                // Every measured family is listed in descending size order, and each size is added
                // to the total shown as the custom value.
                foreach (var f in families.OrderByDescending(x => x.Value))
                {
                    ck.CheckResult.ListItems.Add(new ElementDataRevit {
                        Name = UtilityRevit.GetElementDisplayName(f.Key), ID = f.Key.Id.IntegerValue, AllowShow = false,
                        Value = Math.Round(f.Value, 2).ToString("#,##0.##") + " KB"
                    });
                    totalSizeInKb += f.Value;
                }

                ck.CheckResult.NonCountedItemsListMode = ListMode.ShowOriginalParameterValuesInExpander;
                ck.CheckResult.ShowValues = true;
                ck.CheckResult.ValueSorting = ListSortDirection.Descending;

                // "#,##0.##" drops trailing zeros and groups thousands. For example, 1234.567 KB
                // is rounded to 1234.57 and shown as "1,234.57 KB" with the current culture's
                // separators.
                var valueTotal = Math.Round(totalSizeInKb, 2).ToString("#,##0.##") + " KB";
                ck.CheckResult.ResultCustomValue = valueTotal;
            }
            catch (Exception e) {
                Log.AddLine($"Exception in ten largest families: {e}", true, "TenLargestFamilies");
                ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_GetFamilySizesFailed, e);
            }
        }

        /// <summary>
        /// Returns null when the element has neither keynote parameter or the parameter holds no
        /// string; Keynotes then filters such elements out.
        /// </summary>
        [CanBeNull]
        private string GetKeynoteValue([NotNull] Element e) {
            if (e == null) {
                throw new ArgumentNullException(nameof(e));
            }

            var keynoteParameter = e.get_Parameter(BuiltInParameter.KEYNOTE_NUMBER)
                                   ?? e.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);

            return keynoteParameter?.AsString();
        }

        private double GetFileSizeInKb([NotNull] Family f) {
            if (f == null) {
                throw new ArgumentNullException(nameof(f));
            }

            // The handler is attached before EditFamily so that failures raised while opening and
            // saving the family are handled by Application_FailuresProcessing. The finally block
            // detaches it on success and on exception alike.
            f.Document.Application.FailuresProcessing += Application_FailuresProcessing;
            Document familyDoc = null;
            string path = null;
            try {
                familyDoc = f.Document.EditFamily(f);
                // The current file time is appended to the family name to give each temp file a
                // distinct name; OverwriteExistingFile covers a leftover file with the same name.
                path = Path.Combine(Path.GetTempPath(), f.Name + DateTime.Now.ToFileTime() + ".rfa");
                familyDoc.SaveAs(ModelPathUtils.ConvertUserVisiblePathToModelPath(path),
                    new SaveAsOptions { OverwriteExistingFile = true });
                var file = new FileInfo(path);
                // The size is the saved .rfa length in bytes divided by 1024, so 409,600 bytes
                // gives 400 KB. Any exception reaches the caller's per-family catch.
                double sizeInKb = file.Length / 1024d;
                return sizeInKb;
            }
            finally {
                // Closes the family document without saving and deletes the temp copy, so nothing
                // stays open or on disk whether the save succeeded or not.
                familyDoc?.Close(false);
                f.Document.Application.FailuresProcessing -= Application_FailuresProcessing;
                if (path != null && File.Exists(path)) {
                    File.Delete(path);
                }
            }
        }

        private void Application_FailuresProcessing(object sender, FailuresProcessingEventArgs e) {
            var fails = e.GetFailuresAccessor().GetFailureMessages();
            foreach (var f in fails) {
                // Warnings are deleted outright. Errors and document corruption set
                // ClearAfterRollback, which the check after the loop uses to choose rollback. A
                // severity outside the listed values throws.
                switch (f.GetSeverity()) {
                    case FailureSeverity.Warning:
                        e.GetFailuresAccessor().DeleteWarning(f);
                        break;
                    case FailureSeverity.Error:
                    case FailureSeverity.DocumentCorruption:
                        e.GetFailuresAccessor().SetFailureHandlingOptions(e.GetFailuresAccessor().GetFailureHandlingOptions()
                            .SetClearAfterRollback(true));
                        break;
                    case FailureSeverity.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // If any error set ClearAfterRollback, the transaction proceeds with rollback; with
            // only warnings, the default processing result stays.
            if (e.GetFailuresAccessor().GetFailureHandlingOptions().GetClearAfterRollback()) {
                e.SetProcessingResult(FailureProcessingResult.ProceedWithRollBack);
            }
        }
        /// <summary>
        /// The ":/" separator is tested before ":\" and only the text before the first occurrence
        /// is returned. A path with neither, such as a UNC path, yields an empty string, which
        /// makes FileSize treat the file as local.
        /// </summary>
        [NotNull]
        private string GetFullPathRoot([NotNull] string docPath) {
            if (docPath == null) {
                throw new ArgumentNullException(nameof(docPath));
            }

            if (docPath.Contains(":/")) {
                return docPath.Split(new[] {":/"}, StringSplitOptions.RemoveEmptyEntries)[0];
            }

            if (docPath.Contains(":\\")) {
                return docPath.Split(new[] {":\\"}, StringSplitOptions.RemoveEmptyEntries)[0];
            }

            return string.Empty;
        }
    }
}
