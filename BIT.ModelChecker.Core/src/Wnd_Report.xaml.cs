/*
 * Shows a ReportRun in a WPF window and lets the user copy it to the clipboard, export it to HTML
 * or Excel, expand or collapse the report tree, open help and ask for an element to be shown. The
 * constructor builds private RoutedCommands, gives some of them key gestures, binds each one to a
 * handler on the window and attaches them to buttons and menu items. The export and expansion
 * handlers all read the same ReportRun kept in _vm, which is also the DataContext. Export handlers
 * follow one pattern: create the exporter, ask the user through dialogs, report failures in
 * message boxes, then offer to open the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;
using JALRANIX.BIT.ModelChecker.Core.UI;
using JetBrains.Annotations;
using Clipboard = System.Windows.Clipboard;
using DataObject = System.Windows.DataObject;

namespace JALRANIX.BIT.ModelChecker.Core
{
    /// <summary>
    ///     Interaction logic for Wnd_Report.xaml
    /// </summary>
    public partial class Wnd_Report : Window
    {
        /// <summary>
        /// Each command belongs to this window. Clipboard, HTML, help and cancel get key gestures
        /// in the constructor. Excel, expand and collapse have none, so they run only through the
        /// controls they are attached to.
        /// </summary>
        private readonly RoutedCommand _cmdClipboard = new RoutedCommand();
        private readonly RoutedCommand _cmdExcel = new RoutedCommand();
        private readonly RoutedCommand _cmdHtml = new RoutedCommand();
        private readonly RoutedCommand _cmdCancel = new RoutedCommand();
        private readonly RoutedCommand _cmdHelp = new RoutedCommand();
        private readonly RoutedCommand _cmdExpand = new RoutedCommand();
        private readonly RoutedCommand _cmdCollapse = new RoutedCommand();
        /// <summary>
        /// The run being displayed. It is the same object as DataContext, so the bindings and the
        /// handlers see one shared state.
        /// </summary>
        private readonly ReportRun _vm;

        public Wnd_Report([NotNull] ReportRun result)
        {
            // Null is rejected before InitializeComponent, so no window is built for a missing
            // result.
            if (result is null)
                throw new ArgumentNullException(nameof(result));

            InitializeComponent();

            // The gestures are Ctrl+C, Ctrl+H, F1 and Escape. They fire while focus is anywhere
            // inside the window, because the matching bindings sit on the window itself.
            _cmdClipboard.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
            _cmdHtml.InputGestures.Add(new KeyGesture(Key.H, ModifierKeys.Control));
            _cmdHelp.InputGestures.Add(new KeyGesture(Key.F1));
            _cmdCancel.InputGestures.Add(new KeyGesture(Key.Escape));

            // Every binding uses avail_Always, so none of these commands is ever disabled.
            var cmdClipboard = new CommandBinding(_cmdClipboard, exec_Clipboard, avail_Always);
            var cmdHtml      = new CommandBinding(_cmdHtml, exec_Html, avail_Always);
            var cmdExcel     = new CommandBinding(_cmdExcel, exec_Excel, avail_Always);
            var cmdCancel    = new CommandBinding(_cmdCancel, exec_Cancel, avail_Always);
            var cmdHelp      = new CommandBinding(_cmdHelp, exec_Help, avail_Always);
            var cmdExpand    = new CommandBinding(_cmdExpand, exec_Expand, avail_Always);
            var cmdCollapse  = new CommandBinding(_cmdCollapse, exec_Collapse, avail_Always);
            CommandBindings.Add(cmdClipboard);
            CommandBindings.Add(cmdHtml);
            CommandBindings.Add(cmdExcel);
            CommandBindings.Add(cmdCancel);
            CommandBindings.Add(cmdHelp);
            CommandBindings.Add(cmdExpand);
            CommandBindings.Add(cmdCollapse);

            // Setting Command makes each button run its handler through the window's command
            // bindings.
            BtnClipboard.Command = _cmdClipboard;
            BtnExportHtml.Command = _cmdHtml;
            BtnExportExcel.Command = _cmdExcel;
            BtnCancel.Command = _cmdCancel;
            MiExpandAll.Command = _cmdExpand;
            MiCollapseAll.Command = _cmdCollapse;

            DataContext = result;
            _vm = result;
        }

        /// <summary>
        /// Puts the report on the clipboard in two formats in one DataObject: the ClipboardHTML
        /// wrapping of the report text as HTML, and the raw text as plain text, so the paste target
        /// can pick either. If the exporter cannot be created, a warning is shown and nothing is
        /// copied.
        /// </summary>
        private void exec_Clipboard(object sender, ExecutedRoutedEventArgs e)
        {
            ResultExporterHtml resExporter;
            try
            {
                resExporter = new ResultExporterHtml();
            }
            catch (Exception ex)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_HtmlReadFailed, ex.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Warning);
                return;
            }

            var txt = resExporter.GetReportText(_vm, null);
            var maintext = resExporter.ClipboardHTML(txt);

            var dataObject = new DataObject();
            dataObject.SetText(maintext, System.Windows.TextDataFormat.Html);
            dataObject.SetText(txt);

            Clipboard.SetDataObject(dataObject);

            AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Info_ReportCopiedTitle,
                MCResources.Info_ReportCopiedText);
        }

        /// <summary>
        /// Exports the report to a folder the user picks, then opens the active result's HTML file.
        /// Cancelling the folder dialog or the overwrite dialog, or failing to create the folder,
        /// stops before anything is written.
        /// </summary>
        private void exec_Html(object sender, ExecutedRoutedEventArgs e)
        {
            ResultExporterHtml resExporter;
            try
            {
                resExporter = new ResultExporterHtml();
            }
            catch (Exception ex)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_HtmlReadFailed, ex.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Warning);
                return;
            }

            var dl = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = MCResources.Label_HtmlFolderTitle, ShowNewFolderButton = true
            };
            // The dialog starts at the last export folder if it still exists, otherwise at the
            // folder of the active result's Revit file. Any exception here is only logged, and the
            // dialog then opens without a preset path.
            try
            {
                if (Directory.Exists(SharedData.HtmlExportLocation))
                    dl.SelectedPath = SharedData.HtmlExportLocation;
                else 
                    dl.SelectedPath =
                        Path.GetDirectoryName(_vm.ActiveResult?.RevitFile);
            }
            catch (Exception ex)
            {
                // some test was ponit to data which result to null or Invalid or even restricted data and cause Application crash
                SharedData.Log.AddLine(string.Format(MCResources.Error_SetSelectedPathFailed, ex), true);
            }

            if (dl.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            // create folder if not exist
            if (!Directory.Exists(dl.SelectedPath))
            {
                try
                {
                    Directory.CreateDirectory(dl.SelectedPath);
                }
                catch (Exception ex)
                {
                    AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_HtmlCreateDirectoryFailed, ex.Message,
                        AutodeskMessagebox.AutodeskMessageboxImages.Error);
                    return;
                }
            }

            // The folder is remembered once it exists. This happens even if the user later
            // declines to overwrite.
            SharedData.HtmlExportLocation = dl.SelectedPath;

            // Collects the target files that already exist. Each file result maps to the chosen
            // folder plus its Revit file name without extension plus ".html", so C:\Models\A.rvt
            // becomes <folder>\A.html.
            var alreadyExists = _vm.FileResults
                .Where(x =>
                    File.Exists(Path.Combine(dl.SelectedPath, Path.GetFileNameWithoutExtension(x.RevitFile) + ".html")))
                .Select(x => Path.Combine(dl.SelectedPath, Path.GetFileNameWithoutExtension(x.RevitFile) + ".html")).ToList();
            if (alreadyExists.Count > 0)
            {
                var owDl = new Dlg_Overwrite(alreadyExists);
                // The dialog returns a nullable bool. Only true continues; both false and null
                // cancel the export.
                if (owDl.ShowDialog() != true)
                    return;
            }

            try
            {
                resExporter.ExportReport(_vm,
                    new ExportOptions { ExportLocation = dl.SelectedPath, ExportLists = true });
            }
            catch (Exception ex)
            {
                // An export failure is shown but does not return. If the active result's HTML file
                // is still in the folder from an earlier run, that file is opened next.
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, string.Format(MCResources.Warning_SaveFailed, dl.SelectedPath), ex.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Error);
            }

            // Without an active result there is no file name to open, so the user is told and the
            // method ends.
            if (_vm.ActiveResult is null)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_OpenReportFailed,
                    MCResources.Warning_OpenReportFailed_Detail);
                return;
            }

            var resHtml = Path.Combine(dl.SelectedPath,
                Path.GetFileNameWithoutExtension(_vm.ActiveResult.RevitFile) + ".html");
            // Launches the file only if it exists at the computed path.
            if (File.Exists(resHtml))
                Process.Start(resHtml);
        }

        /// <summary>
        /// Exports to Excel. If the check set's file format is not current, the user is first asked
        /// whether to go on, and No ends the method. The options dialog then edits an ExcelExportVM
        /// built from _vm.
        /// </summary>
        private void exec_Excel(object sender, ExecutedRoutedEventArgs e)
        {
            // issue warning for old versions
            if (!_vm.CheckSet.FileFormatIsCurrent)
                if (AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
                        MCResources.Warning_OldVersionTitle, MCResources.Warning_OldVersionText,
                        AutodeskMessagebox.AutodeskMessageboxImages.Warning,
                        new List<AutodeskMessagebox.AutodeskMessageboxResults>
                        {
                            AutodeskMessagebox.AutodeskMessageboxResults.Yes, AutodeskMessagebox.AutodeskMessageboxResults.No
                        }) == AutodeskMessagebox.AutodeskMessageboxResults.No)
                    return;

            // The exporter is given vm.Options, the options as they were left when the options
            // dialog closed with true.
            var vm = new ExcelExportVM(_vm);
            var dl = new Dlg_ExcelExportOptions(vm);
            if (dl.ShowDialog() != true)
                return;

            var resExporter = new ResultExporterExcel();
            try
            {
                // A failure here returns before the open prompt, so no half-written export is
                // offered.
                resExporter.ExportReport(_vm, vm.Options);
            }
            catch (Exception ex)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, CommonResources.Warning_FailedTitle,
                    string.Format(MCResources.Warning_ExportFailedText, ex.Message),
                    AutodeskMessagebox.AutodeskMessageboxImages.Error);
                return;
            }

            // check if report should be opened
            if (!string.IsNullOrEmpty(vm.Options.ExportLocation) &&
               File.Exists(vm.Options.ExportLocation))
                if (AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Info_OpenExportTitle,
                        MCResources.Info_OpenExportText, AutodeskMessagebox.AutodeskMessageboxImages.Question,
                        new List<AutodeskMessagebox.AutodeskMessageboxResults>
                        {
                            AutodeskMessagebox.AutodeskMessageboxResults.Ok, AutodeskMessagebox.AutodeskMessageboxResults.Cancel
                        }) == AutodeskMessagebox.AutodeskMessageboxResults.Ok)
                    try
                    {
                        // This is reached only when ExportLocation is non-empty, names an existing
                        // file, and the user chose Ok. It is treated as the path of the written
                        // workbook.
                        Process.Start(vm.Options.ExportLocation);
                    }
                    catch (Exception ex)
                    {
                        // A failure to launch the file is shown to the user and not rethrown.
                        AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, CommonResources.Warning_FailedTitle, string.Format(MCResources.Warning_ExcelOpenFailed, ex.Message));
                    }
            
        }

        /// <summary>
        /// Runs for the Escape gesture and for BtnCancel.
        /// </summary>
        private void exec_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void exec_Help(object sender, ExecutedRoutedEventArgs e)
        {
            Common.Core.UIUtility.ShowHelp();
        }

        /// <summary>
        /// Acts only on the active result. If there is none, nothing happens.
        /// </summary>
        private void exec_Expand(object sender, ExecutedRoutedEventArgs e)
        {
            _vm.ActiveResult?.SetGlobalExpansion(true);
        }

        private void exec_Collapse(object sender, ExecutedRoutedEventArgs e)
        {
            _vm.ActiveResult?.SetGlobalExpansion(false);
        }

        /// <summary>
        /// Setting Handled stops the CanExecute query from routing further, so these commands stay
        /// enabled regardless of outer elements.
        /// </summary>
        private void avail_Always(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Passes the element ID to subscribers of ShowElement. If there are no subscribers, the
        /// call does nothing.
        /// </summary>
        private void UC_Report_ShowElement(int elemId)
        {
            ShowElement?.Invoke(elemId);
        }

        /// <summary>
        /// The button's DataContext must be an ElementDataRevit. Any other context is ignored, and
        /// no event is raised.
        /// </summary>
        private void BtnShowElement_Click(object sender, RoutedEventArgs e)
        {
            // The button sits in a listed element's row.
            if (sender is FrameworkElement { DataContext: ElementDataRevit element })
                UC_Report_ShowElement(element.ID);
        }

        /// <summary>
        /// Expands the branch under the clicked item, but only when its DataContext is a Heading or
        /// a Section. Other StructureItems and other senders are ignored.
        /// </summary>
        private void MiExpandBranch_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement uc)) return;
            if (!(uc.DataContext is StructureItem elem)) return;

            if (elem is Heading hdg)
                hdg.SetBranchExpandState(true);
            else if (elem is Section sec)
                sec.SetBranchExpandState(true);
        }

        /// <summary>
        /// Same as MiExpandBranch_Click, but collapses the branch.
        /// </summary>
        private void MiCollapseBranch_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement uc)) return;
            if (!(uc.DataContext is StructureItem elem)) return;

            if (elem is Heading hdg)
                hdg.SetBranchExpandState(false);
            else if (elem is Section sec)
                sec.SetBranchExpandState(false);
        }

        /// <summary>
        /// Has the same effect as exec_Expand: the whole active result is expanded, if there is
        /// one.
        /// </summary>
        private void MiExpandAll_Click(object sender, RoutedEventArgs e)
        {
            _vm.ActiveResult?.SetGlobalExpansion(true);
        }

        /// <summary>
        /// Has the same effect as exec_Collapse.
        /// </summary>
        private void MiCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            _vm.ActiveResult?.SetGlobalExpansion(false);
        }

        /// <summary>
        /// Hands the wheel event on from the TreeView, so the enclosing ScrollViewer scrolls.
        /// Senders that are not a TreeView are ignored.
        /// </summary>
        private void TreeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(sender is TreeView tv)) return;

            // make sure the ScrollViewer catches scrolling command
            Common.Core.UIUtility.PassScrollingEventToParent(tv, MouseWheelEvent, e);
        }

        #region Events

        /// <summary>
        /// Carries the ID of the element a row asks to show.
        /// </summary>
        public delegate void ShowEvent(int elemId);

        /// <summary>
        /// Raised only from UC_Report_ShowElement. Code outside the window subscribes here to act
        /// on the element ID.
        /// </summary>
        public event ShowEvent ShowElement;
        #endregion
    }
}
