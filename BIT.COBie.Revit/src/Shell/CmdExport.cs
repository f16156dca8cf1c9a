/*
 * Exports the active Revit model, and any linked models the user ticks, to a COBie workbook built
 * from an Excel template. Execute takes the user's choices from the export dialog, picks a US or
 * UK template and creates one SheetModel per COBie sheet. For each document in turn it then runs
 * the Collect methods in a fixed order: each adds rows to its sheet and problems to one shared
 * validation list, and most also return the missing-parameter names as an exception. SetAttributes
 * and SetCoordinates are called from inside those collectors and append to the Attribute and
 * Coordinate sheets held in fields, so Execute assigns those fields and _revitInfo before the
 * loop. CobieExporter then writes the workbook and reports progress onto the same progress window;
 * validation results open in a modeless window whose element requests come back through
 * Dlg_ShowElements.
 */
using System.ComponentModel;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Exceptions;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.COBie.API.Services;
using JALRANIX.BIT.COBie.API.Services.Implementation;
using JALRANIX.BIT.COBie.Core.Export;
using JALRANIX.BIT.COBie.Revit.API;
using JALRANIX.BIT.COBie.Revit.Zone_Manager;
using JALRANIX.BIT.Common.Core;
using BIT.Common.RevitAPI;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using static JALRANIX.BIT.COBie.API.SharedData;

namespace JALRANIX.BIT.COBie.Revit.Shell
{
    /// <summary>
    /// In Manual mode Revit opens no transaction around Execute, and the shown code starts none of
    /// its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdExport : IExternalCommand
    {
        #region Fields

        /// <summary>
        /// This maps the built in category id to an IFC element name to be used in the standard IfcExportAs parameter
        /// </summary>
        private static Dictionary<BuiltInCategory, string> _ifcClassMap;
        /// <summary>
        /// This list is static, so it outlives one run of the command. It is cleared before the
        /// document loop so that sheets marked in an earlier run do not carry over.
        /// </summary>
        private static readonly List<CobieSheets> _sheetsWithExportedData = new List<CobieSheets>();
        /// <summary>
        /// Holds "&lt;VersionName&gt;, Build: &lt;VersionBuild&gt;" once Execute sets it, and every
        /// collector writes it into the ExtSystem column. Until then it is empty, so the collectors
        /// rely on being called from Execute after that step.
        /// </summary>
        private string _revitInfo = string.Empty;
        /// <summary>
        /// Components found by CollectSystems that would not export on their own. CollectComponents
        /// unions them into its first category pass and then clears the list.
        /// </summary>
        private readonly List<Element> _extraComponents = new List<Element>();
        /// <summary>
        /// Element types found by CollectSystems that would not export on their own. CollectTypes
        /// unions them into its first category pass and then clears the list.
        /// </summary>
        private readonly List<Element> _extraTypes = new List<Element>();
        /// <summary>
        /// Set to the host document just before the validation window opens. Dlg_ShowElements reads
        /// it later, from the window's event, after Execute has returned.
        /// </summary>
        private Document _revitDoc;
        /// <summary>
        /// The Attribute sheet has no collector of its own. SetAttributes appends to this model
        /// while the other sheets are filled, so it must be assigned before any Collect method
        /// runs.
        /// </summary>
        private SheetModel _attributeSheet;
        /// <summary>
        /// The Coordinate sheet is filled only by ExportPoint, called through SetCoordinates during
        /// the Floor, Space and Component passes, so it too must be set before those run.
        /// </summary>
        private SheetModel _coordinateSheet;
        /// <summary>
        /// The modeless progress window opened in Execute. The gathering loop advances it directly,
        /// and Exporter_ExportProgressChanged advances it during the export phase.
        /// </summary>
        private Dlg_Progress _prog;

        /// <summary> How much of the overall progress bar should be allotted to the data gathering phase </summary>
        private const double _progPctGathering = 20;
        /// <summary> How much of the overall progress bar should be allotted to the exporting phase </summary>
        private const double _progPctExporting = 100 - _progPctGathering;

        /// <summary>
        /// Module code passed as the second argument of each Log.AddLine call made from Execute.
        /// </summary>
        [Localizable(false)] private const string _modCode = "DE";

        #endregion
        /// <summary>
        /// Returns Cancelled when the export dialog is not confirmed or the cancel link in the
        /// template warning is chosen. Returns Failed when the document check fails, the exporter
        /// throws, or any warning text has been added to message; Revit shows message to the user
        /// in that case. The workbook is still written when sheet collection reported problems.
        /// Only the failure paths of the export call itself return before the validation window.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The document check runs before anything else, so a document that fails it never
            // reaches the export dialog.
            if (!SharedRevit.ValidateDocument(commandData.Application.ActiveUIDocument.Document))
            {
                return Result.Failed;
            }

            //Generate file name and path suggestion
            string path = commandData.Application.ActiveUIDocument.Document.PathName;
            // For a saved model at Projects/Tower.rvt the suggestion is Projects/Tower_COBie
            // Export.xlsx. An unsaved model has an empty PathName, so the suggestion is empty.
            // Path.GetDirectoryName returns null for a root path, and that case throws here with
            // the localized directory error.
            string file = string.IsNullOrEmpty(path)
                ? string.Empty
                : Path.Combine(Path.GetDirectoryName(path) ?? throw new InvalidOperationException(string.Format(CommonResources.Error_GetDirectoryFailed, path)), Path.GetFileNameWithoutExtension(path) + "_COBie Export.xlsx");

            //Set up exporter data model
            var exportSettings = new ExportSettings { FilePath = file };
            //Get a list of documents
            List<Document> docsToCheck = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().Select(x => x.GetLinkDocument()).Where(x => x != null).GroupBy(x => x.PathName).Select(x => x.First()).ToList();
            //Check for extensible storage on those documents
            foreach (Document doc in docsToCheck)
            {
                // A link is pre-checked only when it already holds data in this extensible storage
                // schema and field. The user can still change the choice in the dialog.
                bool hasExtensibleStorage = XSManager.DoesDocumentHaveFieldData(doc, "6f6a9a2a-414a-4973-9307-96b37b79878d", "COBieDataStore");
                // FilePath is later matched with Contains against doc.PathName to turn the user's
                // ticks back into documents. A link without stored data is still listed in the
                // dialog, but starts unchecked.
                exportSettings.Links.Add(new LinkSettings { FilePath = doc.PathName, HasCobieData = hasExtensibleStorage, IsChecked = hasExtensibleStorage });
            }
            //Open the dialog window
            Window dialog = new Wnd_Export(exportSettings);
            // Setting the owner keeps the WPF dialog in front of the Revit main window and modal
            // to it.
            WindowInteropHelper helper = new WindowInteropHelper(dialog) { Owner = commandData.Application.MainWindowHandle };
            // ShowDialog returns a nullable bool, and both false and null count as cancelling. The
            // dialog was given exportSettings, and everything after this point reads the user's
            // choices from that same object.
            if (dialog.ShowDialog() != true)
            {
                return Result.Cancelled;
            }

            Log.AddLine("Starting Export", _modCode, true);

            //Initialize the progress indicator
            _prog = new Dlg_Progress(string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CE_Short));
            // The progress window gets the same owner as the export dialog, but it is opened with
            // Show rather than ShowDialog, so Execute carries on while it stays on screen.
            WindowInteropHelper prog_helper = new WindowInteropHelper(_prog) { Owner = commandData.Application.MainWindowHandle };
            _prog.Show();
            // The bar starts at 0 with the gathering label. The document loop moves it through the
            // first 20 points and the exporter through the rest.
            _prog.UpdateProgress(0, CobieResources.ProgressSteps_GatheringData);

            //Calculate increment percentage for progress bar
            double progIncrement = _progPctGathering / ((exportSettings.IndependentlyExportableSheets * (exportSettings.Links.Count(x => x.IsChecked) + 1)));
            // A running total across all documents. The export phase does not continue from it:
            // Exporter_ExportProgressChanged recomputes the position from the fixed 20-point
            // offset.
            double progCurrent = 0;

            //Get execution path
            string prePath = Path.GetDirectoryName(typeof(CmdExport).Assembly.Location);
            // The templates are looked up relative to this assembly, so the command throws when
            // its location yields no directory.
            if (string.IsNullOrWhiteSpace(prePath)) { throw new InvalidOperationException("Failed to get executing directory"); }
            // Templates are read from the Resources folder beside this assembly, and GetIfcMap
            // reads its CSV from the same folder.
            prePath = Path.Combine(prePath, "Resources");

            //Get remaining settings and data
            Log.AddLine("Getting settings and parameter map", _modCode, true);
            _revitInfo = commandData.Application.Application.VersionName + ", Build: " + commandData.Application.Application.VersionBuild;
            Log.AddLine("Revit Data: " + _revitInfo, _modCode, true);
            // The host document's settings service. Its SettingsLoadedAsDefault flag decides the
            // template question below, its Settings drive every sheet of every document in the
            // loop, and its contact list feeds the Contact sheet.
            ISettingsService docRepository = UtilityRevit.GetDocumentRepository(commandData.Application.ActiveUIDocument.Document);
            // When the template settings fell back to defaults, the user must choose the US or UK
            // template or cancel. Closing the dialog any other way leaves prePath as the bare
            // Resources folder.
            if (docRepository.SettingsLoadedAsDefault)
            {
                TaskDialog dlgWarning = new TaskDialog(CobieResources.Warning_TemplateFailedTitle) { MainInstruction = CobieResources.Warning_TemplateFailedPrimaryText, MainContent = CobieResources.Warning_TemplateFailedDescription };
                // The three command links come back as CommandLink1 to CommandLink3 in the switch
                // below: US template, UK template, cancel.
                dlgWarning.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, CobieResources.Warning_TemplateFailed_ExportUS);
                dlgWarning.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, CobieResources.Warning_TemplateFailed_ExportUK);
                dlgWarning.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, CobieResources.Warning_TemplateFailed_Cancel);
                TaskDialogResult result = dlgWarning.Show();
                switch (result)
                {
                    case TaskDialogResult.CommandLink1:
                        prePath = Path.Combine(prePath, "COBie.Extension.Template.USA.xlsx");
                        break;
                    case TaskDialogResult.CommandLink2:
                        prePath = Path.Combine(prePath, "COBie.Extension.Template.UK.xlsx");
                        break;
                    case TaskDialogResult.CommandLink3:
                        // Cancelling here returns before any sheet model is built, so no workbook
                        // is written.
                        return Result.Cancelled;
                }
            }
            else
            {
                // With settings loaded normally no question is asked: USTemplate true picks the
                // USA workbook, false the UK one.
                prePath = Path.Combine(prePath, docRepository.Settings.USTemplate ? "COBie.Extension.Template.USA.xlsx" : "COBie.Extension.Template.UK.xlsx");
            }
            // All ten sheet models are built even when unticked. Each Export flag copies the
            // dialog's choice, and the loop below calls a collector only when its sheet's flag is
            // set.
            SheetModel sMdlContact = new SheetModel(CobieSheets.Contact) { Export = exportSettings.ExportContact };
            SheetModel sMdlFacility = new SheetModel(CobieSheets.Facility) { Export = exportSettings.ExportFacility };
            SheetModel sMdlFloor = new SheetModel(CobieSheets.Floor) { Export = exportSettings.ExportFloor };
            SheetModel sMdlSpace = new SheetModel(CobieSheets.Space) { Export = exportSettings.ExportSpace };
            SheetModel sMdlSystem = new SheetModel(CobieSheets.System) { Export = exportSettings.ExportSystem };
            SheetModel sMdlType = new SheetModel(CobieSheets.Type) { Export = exportSettings.ExportType };
            SheetModel sMdlComponent = new SheetModel(CobieSheets.Component) { Export = exportSettings.ExportComponent };
            SheetModel sMdlZone = new SheetModel(CobieSheets.Zone) { Export = exportSettings.ExportZone };
            // Attribute and Coordinate are kept in fields so SetAttributes and ExportPoint can add
            // to them from inside the other collectors. The ExportAttribute and ExportCoordinate
            // choices are also passed to those collectors, so their rows are only gathered when
            // the sheet is wanted.
            _attributeSheet = new SheetModel(CobieSheets.Attribute) { Export = exportSettings.ExportAttribute };
            _coordinateSheet = new SheetModel(CobieSheets.Coordinate) { Export = exportSettings.ExportCoordinate };
            // The exporter receives the settings, including the chosen FilePath, together with the
            // list of sheet models, which the loop below fills in place.
            ExportModel exportMdl = new ExportModel(exportSettings, new List<SheetModel>()
            {
                sMdlContact,
                sMdlFacility,
                sMdlFloor,
                sMdlSpace,
                sMdlSystem,
                sMdlType,
                sMdlComponent,
                sMdlZone,
                _attributeSheet,
                _coordinateSheet
            });

            //Get the documents we're going to be exporting from
            List<Document> documents = new List<Document> { commandData.Application.ActiveUIDocument.Document };
            // Only link paths left checked are kept. Since docsToCheck was grouped by PathName,
            // each checked path selects one document, even when a model is linked several times.
            List<string> linkPaths = exportSettings.Links.Where(x => x.IsChecked).Select(x => x.FilePath).ToList();
            // The host document always comes first. Links are added only if their path was left
            // checked in the dialog.
            documents.AddRange(from doc in docsToCheck where linkPaths.Contains(doc.PathName) select doc);

            // One list gathers validation from every document and sheet. The collectors receive it
            // by ref and only add to it, or to the RelatedElements of results already in it.
            List<ValidationResult> validation = new List<ValidationResult>();

            // The sheets are filled in a fixed order. Systems must run before Types and Components
            // because CollectSystems adds to _extraTypes and _extraComponents, which those two
            // then union in and clear.
            _sheetsWithExportedData.Clear();
            // Each document runs the same fixed sheet sequence, host first, so on each sheet a
            // link's rows follow the host's.
            foreach (Document doc in documents)
            {
                // The loop document's own repository; below, only its ParameterMap is used.
                ISettingsService docRepoExp = UtilityRevit.GetDocumentRepository(doc);
                // File name without extension, used as the prefix of progress labels and in sheet
                // warnings. An unsaved document gives an empty prefix.
                string docFileName = string.IsNullOrEmpty(doc.PathName) ? string.Empty : Path.GetFileNameWithoutExtension(doc.PathName);
                // One try block covers all sheets of this document. An exception in one collector
                // skips the rest of that document's sheets, but the loop still moves on to the
                // next document.
                try
                {
                    //Get the contact information (from the user settings file)
                    if (exportSettings.ExportContact)
                    {
                        // The progress step is taken for every document, links included, even
                        // though contacts are only added with the host.
                        progCurrent += progIncrement;
                        _prog.UpdateProgress(progCurrent, docFileName + @" - " + CobieResources.ProgressSteps_FillingContacts);
                        Log.AddLine("Exporting Contacts", _modCode, true);
                        // Contacts come from the host document's settings, not from the loop's
                        // doc, so they are added once, with the host.
                        if (doc == documents[0])
                            CollectContacts(sMdlContact, docRepository, ref validation);
                    }

                    //Get the facility information
                    if (exportSettings.ExportFacility)
                    {
                        progCurrent += progIncrement;
                        _prog.UpdateProgress(progCurrent, docFileName + @" - " + CobieResources.ProgressSteps_FillingFacility);
                        Log.AddLine("Exporting Facility", _modCode, true);
                        // Facility and all later sheets use the host's settings together with the
                        // loop document's own parameter map. Only the parameter lookup follows the
                        // link.
                        Exception exception = CollectFacility(sMdlFacility, doc, docRepository.Settings, exportSettings.ExportAttribute, docRepoExp.ParameterMap, ref validation);
                        if (exception != null)
                        {
                            // A missing-parameter report does not stop the export. It goes into
                            // message, and any text in message makes the command return Failed
                            // after the file is written.
                            message += string.Format(CobieResources.Warning_Export_SheetError, docFileName, exception, CobieResources.SheetName_Facility) + Environment.NewLine + Environment.NewLine;
                            Log.AddLine(exception.ToString(), _modCode, true);
                        }
                    }

                    //Get the floors
                    if (exportSettings.ExportFloor)
                    {
                        progCurrent += progIncrement;
                        _prog.UpdateProgress(progCurrent, docFileName + @" - " + CobieResources.ProgressSteps_FillingFloor);
                        Log.AddLine("Exporting Floor", _modCode, true);
                        // Floors also pass ExportCoordinate, so each level can add rows to the
                        // Coordinate sheet through SetCoordinates.
                        Exception exception = CollectFloors(sMdlFloor, doc, docRepoExp.ParameterMap, docRepository.Settings, exportSettings.ExportAttribute, exportSettings.ExportCoordinate, ref validation);
                        if (exception != null)
                        {
                            message += string.Format(CobieResources.Warning_Export_SheetError, docFileName, exception, CobieResources.SheetName_Floor) + Environment.NewLine + Environment.NewLine;
                            Log.AddLine(exception.ToString(), _modCode, true);
                        }
                    }

                    //Get the spaces/rooms
                    if (exportSettings.ExportSpace)
                    {
                        progCurrent += progIncrement;
                        _prog.UpdateProgress(progCurrent, docFileName + @" - " + CobieResources.ProgressSteps_FillingSpace);
                        Log.AddLine("Exporting Space", _modCode, true);
                        // Rooms and MEP spaces of this document go to one Space sheet, with
                        // coordinates added when ExportCoordinate is set.
                        Exception exception = CollectSpaces(sMdlSpace, doc, docRepoExp.ParameterMap, docRepository.Settings, exportSettings.ExportAttribute, exportSettings.ExportCoordinate, ref validation);
                        if (exception != null)
                        {
                            message += string.Format(CobieResources.Warning_Export_SheetError, docFileName, exception, CobieResources.SheetName_Space) + Environment.NewLine + Environment.NewLine;
                            Log.AddLine(exception.ToString(), _modCode, true);
                        }
                    }

                    //Get the Zones
                    if (exportSettings.ExportZone)
                    {
                        progCurrent += progIncrement;
                        _prog.UpdateProgress(progCurrent, docFileName + @" - " + CobieResources.ProgressSteps_FillingZone);
                        Log.AddLine("Exporting Zone", _modCode, true);
                        // Zones take no attribute or coordinate flags, so the Zone pass never adds
                        // to the Attribute or Coordinate sheets.
                        Exception exception = CollectZones(sMdlZone, doc, docRepository.Settings, docRepoExp.ParameterMap, ref validation);
                        if (exception != null)
                        {
                            message += string.Format(CobieResources.Warning_Export_SheetError, docFileName, exception, CobieResources.SheetName_Zone) + Environment.NewLine + Environment.NewLine;
                            Log.AddLine(exception.ToString(), _modCode, true);
                        }
                    }

                    //Get the systems
                    if (exportSettings.ExportSystem)
                    {
                        progCurrent += progIncrement;
                        _prog.UpdateProgress(progCurrent, docFileName + @" - " + CobieResources.ProgressSteps_FillingSystem);
                        Log.AddLine("Exporting System", _modCode, true);
                        // With ComponentsInSystems set, this call also queues system members that
                        // would not export on their own into _extraTypes and _extraComponents.
                        Exception exception = CollectSystems(sMdlSystem, doc, docRepoExp.ParameterMap, docRepository.Settings, exportSettings.ExportAttribute, ref validation);
                        if (exception != null)
                        {
                            message += string.Format(CobieResources.Warning_Export_SheetError, docFileName, exception, CobieResources.SheetName_System) + Environment.NewLine + Environment.NewLine;
                            Log.AddLine(exception.ToString(), _modCode, true);
                        }
                    }

                    //Get the types
                    if (exportSettings.ExportType)
                    {
                        progCurrent += progIncrement;
                        _prog.UpdateProgress(progCurrent, docFileName + @" - " + CobieResources.ProgressSteps_FillingType);
                        Log.AddLine("Exporting Type", _modCode, true);
                        // Types are the one pass that reads type-level attributes: CollectTypes
                        // passes ParameterTypes.Type to SetAttributes.
                        Exception exception = CollectTypes(sMdlType, doc, docRepository.Settings, docRepoExp.ParameterMap, exportSettings.ExportAttribute, ref validation);
                        if (exception != null)
                        {
                            message += string.Format(CobieResources.Warning_Export_SheetError, docFileName, exception, CobieResources.SheetName_Type) + Environment.NewLine + Environment.NewLine;
                            Log.AddLine(exception.ToString(), _modCode, true);
                        }
                    }

                    //Get the components
                    if (exportSettings.ExportComponent)
                    {
                        progCurrent += progIncrement;
                        _prog.UpdateProgress(progCurrent, docFileName + @" - " + CobieResources.ProgressSteps_FillingComponent);
                        Log.AddLine("Exporting Component", _modCode, true);
                        // Components drain _extraComponents into their first category pass, so
                        // members queued by this document's System pass are written here.
                        Exception exception = CollectComponents(sMdlComponent, doc, docRepoExp.ParameterMap, docRepository.Settings, exportSettings.ExportAttribute, exportSettings.ExportCoordinate, ref validation);
                        if (exception != null)
                        {
                            message += string.Format(CobieResources.Warning_Export_SheetError, docFileName, exception, CobieResources.SheetName_Component) + Environment.NewLine + Environment.NewLine;
                            Log.AddLine(exception.ToString(), _modCode, true);
                        }
                    }
                }
                catch (IsolatedStorageException ex)
                {
                    // An isolated storage failure is logged and shown at once in a message box.
                    // Unlike the general case below, it leaves message and the progress window
                    // untouched, so on its own it does not make the command return Failed.
                    Log.AddLine("Caught Isolated Storage Exception:\n" + ex, _modCode, true);
                    AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Warning_ExportErrorPrimaryText, CobieResources.Warning_ExportErrorDescription + Environment.NewLine + Environment.NewLine + ex.Message, AutodeskMessagebox.AutodeskMessageboxImages.Warning, null, AutodeskMessagebox.AutodeskMessageboxResults.OK, AutodeskMessagebox.AutodeskMessageboxResults.OK);
                }
                catch (Exception ex)
                {
                    // A general error closes the progress window but does not stop the export. The
                    // workbook is still written afterwards and the run ends as Failed.
                    Log.AddLine("Caught general exception in export block:\n" + ex, _modCode, true);
                    _prog.Close();
                    // The full exception text, stack trace included, is appended to message after
                    // the localized failure label.
                    message = message + CobieResources.Warning_ExportFailed + ":" + Environment.NewLine + ex;
                }
            }

            //Call export function
            CobieExporter cobExporter = new CobieExporter(prePath);
            // Exporter_ExportProgressChanged maps the exporter's own percentages onto the
            // remaining 80 points of the bar.
            cobExporter.ExportProgressChanged += Exporter_ExportProgressChanged;
            try
            {
                // Writes the workbook from the template at prePath, reporting non-fatal problems
                // through errorMessage instead of throwing.
                cobExporter.Export(exportMdl, out string errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    // The exporter's error text is added to the sheet warnings collected
                    // earlier, and then makes the command return Failed.
                    message += errorMessage;
                }
            }
            catch (OverwriteFailedException) //Special export exception
            {
                // An overwrite failure gets its own error box and returns at once, so neither the
                // validation window nor the open-file offer appears.
                AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Warning_OverwriteFailedMainText, CobieResources.Warning_OverwriteFailedDescription, AutodeskMessagebox.AutodeskMessageboxImages.Error, null, AutodeskMessagebox.AutodeskMessageboxResults.OK, AutodeskMessagebox.AutodeskMessageboxResults.OK);
                _prog.Close();
                return Result.Failed;
            }
            catch (Exception ex) //Everything else
            {
                Log.AddLine(string.Format("Exception in export:\n{0}", ex), _modCode, true);
                // message is replaced here, not appended to, so warnings gathered during
                // collection drop out of the text Revit shows. They remain in the log.
                message = ex.Message;
                _prog.Close();
                return Result.Failed;
            }

            // The progress window is closed before the validation window opens.
            _prog.Close();

            // The validation window is modeless, so Dlg_ShowElements can select elements in the
            // host document while it stays open. _revitDoc is the host document even when a result
            // came from a link.
            if (validation.Count > 0)
            {
                _revitDoc = commandData.Application.ActiveUIDocument.Document;
                Dlg_Validation dlgv = new Dlg_Validation(validation, exportSettings.FilePath);
                WindowInteropHelper helperValidation = new WindowInteropHelper(dlgv) { Owner = commandData.Application.MainWindowHandle };
                // Each request from the validation window to show a result's elements is handled
                // by Dlg_ShowElements.
                dlgv.ShowElements += Dlg_ShowElements;
                dlgv.Show();
            }

            // Any text in message ends the run as Failed here. That text can come from a sheet
            // warning, a general loop exception or the exporter's errorMessage. This happens after
            // the file has been written and the validation window shown.
            if (!string.IsNullOrEmpty(message))
            {
                return Result.Failed;
            }
            Log.AddLine(@"Export successful", _modCode, true);

            // Offers to open the file only when there were no validation results. When it is
            // opened, the shell opens the file at the path chosen in the dialog.
            if (validation.Count == 0 && AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Info_ExportSuccess, CobieResources.Info_ExportSuccessQuestion, AutodeskMessagebox.AutodeskMessageboxImages.Information, new List<AutodeskMessagebox.AutodeskMessageboxResults> { AutodeskMessagebox.AutodeskMessageboxResults.Yes, AutodeskMessagebox.AutodeskMessageboxResults.No }, AutodeskMessagebox.AutodeskMessageboxResults.OK, AutodeskMessagebox.AutodeskMessageboxResults.OK) == AutodeskMessagebox.AutodeskMessageboxResults.Yes)
            {
                Log.AddLine(@"Opening File", _modCode, true);
                Process.Start(exportSettings.FilePath);
            }

            return Result.Succeeded;
        }

        private void Exporter_ExportProgressChanged(double progressPercent, string progressMessage)
        {
            // Maps the exporter's 0..100 percent onto the last 80 points of the bar, after the 20
            // used for gathering. For example, 50 percent exported shows as 20 + 80 * 0.5 = 60.
            double prog = _progPctGathering + _progPctExporting * (progressPercent / 100);
            _prog.UpdateProgress(prog, progressMessage);
        }

        private void Dlg_ShowElements(ValidationResult result)
        {
            // Passes the result's integer element ids to SharedRevit.ShowElements against the host
            // document held in _revitDoc.
            SharedRevit.ShowElements(_revitDoc, result.RelatedElements);
        }

        /// <summary>
        /// Adds one Contact row per contact from the settings. A blank email is reported by contact
        /// ID. A repeated email is reported once per address, however many times it repeats.
        /// </summary>
        private void CollectContacts([NotNull]SheetModel sheet, [NotNull]ISettingsService settings, [NotNull]ref List<ValidationResult> validation)
        {
            // The [NotNull] annotations are only design-time hints; these guards enforce them when
            // the method runs.
            if (sheet == null) { throw new ArgumentNullException("sheet"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (validation == null) { throw new ArgumentNullException("validation"); }
            // Email texts seen so far in this call. With emails a, b, a, a the second a adds one
            // duplication result, and the third finds that message already present, so a is
            // reported once.
            List<string> eMails = new List<string>();
            foreach (Contact item in settings.Contacts.Contacts)
            {
                // A blank email is still recorded in eMails below. Two contacts with blank emails
                // therefore get a blank-email result each, and also one duplication result for the
                // empty text.
                if (string.IsNullOrEmpty(item.EmailText))
                {
                    validation.Add(new ValidationResult
                    {
                        Message = string.Format(CobieResources.Validation_Export_ContactBlankEmail, item.ID),
                        COBieSheet = sheet.SheetName
                    });
                }
                if (eMails.Contains(item.EmailText))
                {
                    string duplicationMessage = string.Format(CobieResources.Validation_Export_EmailDuplication, item.EmailText);
                    // The search covers the whole validation list, so an equal message anywhere in
                    // it also suppresses this one.
                    if (validation.FirstOrDefault(x => x.Message == duplicationMessage) == null)
                    {
                        validation.Add(new ValidationResult
                        {
                            Message = duplicationMessage,
                            COBieSheet = sheet.SheetName
                        });
                    }
                }
                else
                {
                    eMails.Add(item.EmailText);
                }

                // With IFC GUID style, the identifier is the contact's ExternalId value. Otherwise
                // it is the numeric ID.
                string conID = settings.Settings.IDType == IDStyle.IFCGloballyUniqueID ? item.ExternalId.Value : item.ID.ToString();

                //Default Contact Values
                ExportObjectModel contactExportObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                {
                    {ColumnTypes.ExtSystem, _revitInfo},
                    {ColumnTypes.ExtObject, "IfcPersonAndOrganization"},
                    {ColumnTypes.ExtIdentifier, conID}
                });

                // Each remaining contact field adds its own column. The switch special-cases only
                // CreatedOn and ExtIdentifier.
                foreach (ContactField field in item.AllFields)
                {
                    switch (field.DataType)
                    {
                        case ColumnTypes.CreatedOn:
                            // Dates are written in ISO 8601 form without a time zone. A value that
                            // cannot be read as a date is passed through as its raw text.
                            contactExportObj.Columns.Add(field.DataType, !field.ValueAsDate.HasValue ? field.Value : field.ValueAsDate.Value.ToString("yyyy-MM-ddTHH:mm:ss"));
                            break;
                        // ExtIdentifier is already set from conID above, and adding it again would
                        // throw on a duplicate dictionary key.
                        case ColumnTypes.ExtIdentifier:
                            break;
                        default:
                            contactExportObj.Columns.Add(field.DataType, field.Value);
                            break;
                    }
                }
                // The Contains check keeps each sheet in the shared list once, however many rows
                // are added.
                if (!_sheetsWithExportedData.Contains(CobieSheets.Contact))
                {
                    _sheetsWithExportedData.Add(CobieSheets.Contact);
                }
                // Contacts are appended in the order of the settings' contact list.
                sheet.ExportObjects.Add(contactExportObj);
            }
        }

        /// <summary>
        /// Writes one Facility row from Project Information. The three external identifiers are the
        /// project-level IFC GUIDs that Revit derives for the project, site and building. Returns
        /// an exception listing any unmapped parameters instead of throwing.
        /// </summary>
        private Exception CollectFacility([NotNull]SheetModel sheet, [NotNull]Document revDoc, [NotNull]SettingManager settings, bool exportAttributes, [NotNull]ParameterMap docParameterMap, [NotNull]ref List<ValidationResult> validation)
        {
            if (sheet == null) { throw new ArgumentNullException("sheet"); }
            if (revDoc == null) { throw new ArgumentNullException("revDoc"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (docParameterMap == null) { throw new ArgumentNullException("docParameterMap"); }
            if (validation == null) { throw new ArgumentNullException("validation"); }

            // Collects the names of mapped parameters that ExportValueUtilities could not find.
            // Each lookup appends through the ref argument, and the list becomes the returned
            // exception's text.
            List<string> errorParams = new List<string>();

            // Project Information is the single element behind the Facility row, so each call adds
            // exactly one Facility row.
            ProjectInfo facility = revDoc.ProjectInformation;
            // This repository belongs to revDoc. Its Settings are used for every column except
            // Name. Name, like the attributes, uses the settings passed in by Execute, which are
            // the host's.
            ISettingsService docRepository = UtilityRevit.GetDocumentRepository(revDoc);

            //Default Facility Values
            ExportObjectModel facilityExportObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
            {
                {ColumnTypes.Name, GetValueParamWithNullValidation(ref validation, settings, docParameterMap, sheet.SheetName, facility, "COBie.Facility.Name", ref errorParams)},
                {ColumnTypes.CreatedBy, ExportValueUtilities.GetExportParameterValue(facility, "COBie.CreatedBy", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.CreatedOn, ExportValueUtilities.GetExportParameterValue(facility, "COBie.CreatedOn", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.Category, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.Category", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.ProjectName, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.ProjectName", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.SiteName, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.SiteName", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.LinearUnits, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.LinearUnits", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.AreaUnits, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.AreaUnits", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.VolumeUnits, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.VolumeUnits", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.CurrencyUnit, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.CurrencyUnit", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.AreaMeasurement, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.AreaMeasurement", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.Description, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.Description", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.ProjectDescription, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.ProjectDescription", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.SiteDescription, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.SiteDescription", docParameterMap, docRepository.Settings, ref errorParams)},
                {ColumnTypes.Phase, ExportValueUtilities.GetExportParameterValue(facility, "COBie.Facility.Phase", docParameterMap, docRepository.Settings, ref errorParams)},

                {ColumnTypes.ExtSystem, _revitInfo},
                {ColumnTypes.ExternalProjectObject, "IfcProject"},
                {ColumnTypes.ExternalProjectIdentifier, Autodesk.Revit.DB.IFC.ExporterIFCUtils.CreateProjectLevelGUID(revDoc, Autodesk.Revit.DB.IFC.IFCProjectLevelGUIDType.Project)},
                {ColumnTypes.ExternalSiteObject, "IfcSite"},
                {ColumnTypes.ExternalSiteIdentifier, Autodesk.Revit.DB.IFC.ExporterIFCUtils.CreateProjectLevelGUID(revDoc, Autodesk.Revit.DB.IFC.IFCProjectLevelGUIDType.Site)},
                {ColumnTypes.ExternalFacilityObject, "IfcBuilding"},
                {ColumnTypes.ExternalFacilityIdentifier, Autodesk.Revit.DB.IFC.ExporterIFCUtils.CreateProjectLevelGUID(revDoc, Autodesk.Revit.DB.IFC.IFCProjectLevelGUIDType.Building)},
            });

            sheet.ExportObjects.Add(facilityExportObj);
            if (!_sheetsWithExportedData.Contains(CobieSheets.Facility))
            {
                _sheetsWithExportedData.Add(CobieSheets.Facility);
            }

            //Get attributes
            if (exportAttributes)
            {
                // Facility attributes are instance parameters of Project Information, chosen
                // through the attribute settings of that element's category.
                SetAttributes(facility, sheet.SheetName, settings, docParameterMap, ParameterTypes.Instance, ref errorParams);
            }

            if (errorParams.Count > 0)
            {
                // The exception is returned, not thrown, so the caller can add its text to message
                // and carry on. For missing COBie.Facility.Phase and COBie.CreatedBy the text is
                // the localized prefix followed by "COBie.Facility.Phase, COBie.CreatedBy".
                return new Exception(CobieResources.Validation_Export_ParametersNotFound + string.Join(", ", errorParams));
            }

            return null;
        }

        /// <summary>
        /// Writes one Floor row per exported level. Names are grouped so that a name used by more
        /// than one level is reported once, with all of its element ids. Blank names are reported
        /// separately and are left out of the duplicate check.
        /// </summary>
        private Exception CollectFloors([NotNull]SheetModel sheet, [NotNull]Document revDoc, [NotNull]ParameterMap docParameterMap, [NotNull]SettingManager settings, bool exportAttributes, bool exportCoordinates, [NotNull]ref List<ValidationResult> validation)
        {
            if (sheet == null) { throw new ArgumentNullException("sheet"); }
            if (revDoc == null) { throw new ArgumentNullException("revDoc"); }
            if (docParameterMap == null) { throw new ArgumentNullException("docParameterMap"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (validation == null) { throw new ArgumentNullException("validation"); }

            List<string> errorParams = new List<string>();

            //Get Revit levels
            FilteredElementCollector levelCollector = new FilteredElementCollector(revDoc).OfClass(typeof(Level));
            // Maps each non-blank floor name to the ids of the levels using it. After the loop,
            // only names with two or more ids become duplication results.
            Dictionary<string, List<ElementId>> loopDict = new Dictionary<string, List<ElementId>>();
            // Only levels that pass ShouldElementExport, under the host settings and this
            // document's parameter map, produce rows.
            foreach (Level item in levelCollector.Cast<Level>().Where(x => UtilityRevit.ShouldElementExport(x, settings, docParameterMap)))
            {
                // A blank name still produces a row with an empty Name.
                // GetValueParamWithNullValidation records the level under the required-parameter
                // result instead.
                string flrName = GetValueParamWithNullValidation(ref validation, settings, docParameterMap, sheet.SheetName, item, "COBie.Floor.Name", ref errorParams);
                if (!string.IsNullOrEmpty(flrName))
                {
                    if (loopDict.ContainsKey(flrName))
                    {
                        loopDict[flrName].Add(item.Id);
                    }
                    else
                    {
                        loopDict.Add(flrName, new List<ElementId> { item.Id });
                    }
                }

                //Default Floor Values
                ExportObjectModel floorExportObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                {
                    {ColumnTypes.Name, flrName},
                    {ColumnTypes.CreatedBy, ExportValueUtilities.GetExportParameterValue(item, "COBie.CreatedBy", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.CreatedOn, ExportValueUtilities.GetExportParameterValue(item, "COBie.CreatedOn", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.Category, ExportValueUtilities.GetExportParameterValue(item, "COBie.Floor.Category", docParameterMap, settings, ref errorParams, CobieResources.SheetName_Floor)},

                    {ColumnTypes.ExtSystem, _revitInfo},
                    {ColumnTypes.ExtObject, GetIfcClass(item)},
                    {ColumnTypes.ExtIdentifier, ExportValueUtilities.GetExportID(item, ref errorParams, docParameterMap, settings)},
                    {ColumnTypes.Description, ExportValueUtilities.GetExportParameterValue(item, "COBie.Floor.Description", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.Elevation, ExportValueUtilities.GetExportParameterValue(item, "COBie.Floor.Elevation", docParameterMap, settings, ref errorParams, "", false)},
                    {ColumnTypes.Height, ExportValueUtilities.GetExportParameterValue(item, "COBie.Floor.Height", docParameterMap, settings, ref errorParams)},
                });
                sheet.ExportObjects.Add(floorExportObj);
                if (!_sheetsWithExportedData.Contains(CobieSheets.Floor))
                {
                    _sheetsWithExportedData.Add(CobieSheets.Floor);
                }

                //Get attributes
                if (exportAttributes)
                {
                    SetAttributes(item, sheet.SheetName, settings, docParameterMap, ParameterTypes.Instance, ref errorParams);
                }

                //Get coordinates
                if (exportCoordinates)
                {
                    // The coordinate rows take the floor name as their row name, which ties them
                    // back to this Floor row. A level without a name gives coordinate rows with a
                    // blank row name.
                    SetCoordinates(item, flrName, sheet.SheetName, settings, docParameterMap, ref errorParams);
                }
            }

            // Levels L1 with id 101 and L1 with id 205 give one duplication result naming L1 with
            // ids 101 and 205. A name used once adds nothing.
            foreach (KeyValuePair<string, List<ElementId>> item in loopDict.Where(x => x.Value.Count > 1))
            {
                validation.Add(new ValidationResult
                {
                    Message = string.Format(CobieResources.Validation_Export_NameDuplication, item.Key),
                    RelatedElements = item.Value.Select(x => x.IntegerValue).ToList(),
                    COBieSheet = sheet.SheetName
                });
            }

            if (errorParams.Count > 0)
            {
                return new Exception(CobieResources.Validation_Export_ParametersNotFound + string.Join(", ", errorParams));
            }

            return null;
        }

        /// <summary>
        /// Rooms and MEP spaces both go to the Space sheet. Other spatial elements, such as areas,
        /// are filtered out.
        /// </summary>
        private Exception CollectSpaces([NotNull]SheetModel sheet, [NotNull]Document revDoc, [NotNull]ParameterMap docParameterMap, [NotNull]SettingManager settings, bool exportAttributes, bool exportCoordinates, [NotNull]ref List<ValidationResult> validation)
        {
            if (sheet == null) { throw new ArgumentNullException("sheet"); }
            if (revDoc == null) { throw new ArgumentNullException("revDoc"); }
            if (docParameterMap == null) { throw new ArgumentNullException("docParameterMap"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (validation == null) { throw new ArgumentNullException("validation"); }

            List<string> errorParams = new List<string>();

            //Get Revit rooms
            FilteredElementCollector roomCollector = new FilteredElementCollector(revDoc).OfClass(typeof(SpatialElement));
            Dictionary<string, List<ElementId>> loopDict = new Dictionary<string, List<ElementId>>();
            // Room and Space both derive from SpatialElement and pass the type test; the export
            // filter is applied after it.
            foreach (Element item in roomCollector.Where(x => (x is Autodesk.Revit.DB.Architecture.Room || x is Autodesk.Revit.DB.Mechanical.Space) && UtilityRevit.ShouldElementExport(x, settings, docParameterMap)))
            {
                // The space name also serves as the row name of its coordinate rows and as the
                // text zones list in SpaceNames.
                string spcName = GetValueParamWithNullValidation(ref validation, settings, docParameterMap, sheet.SheetName, item, "COBie.Space.Name", ref errorParams);
                if (!string.IsNullOrEmpty(spcName))
                {
                    if (loopDict.ContainsKey(spcName))
                    {
                        loopDict[spcName].Add(item.Id);
                    }
                    else
                    {
                        loopDict.Add(spcName, new List<ElementId> { item.Id });
                    }
                }

                //SetParameter
                ExportObjectModel spaceExportObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                {
                    {ColumnTypes.Name, spcName},
                    {ColumnTypes.CreatedBy, ExportValueUtilities.GetExportParameterValue(item, "COBie.CreatedBy", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.CreatedOn, ExportValueUtilities.GetExportParameterValue(item, "COBie.CreatedOn", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.Category, ExportValueUtilities.GetExportParameterValue(item, "COBie.Space.Category", docParameterMap, settings, ref errorParams) },
                    {ColumnTypes.FloorName, item.LevelId.IntegerValue == ElementId.InvalidElementId.IntegerValue? CobieResources.DefaultText_Unplaced : ExportValueUtilities.GetExportParameterValue(revDoc.GetElement(item.LevelId), "COBie.Floor.Name", docParameterMap, settings, ref errorParams) },
                    {ColumnTypes.Description, ExportValueUtilities.GetExportParameterValue(item, "COBie.Space.Description", docParameterMap, settings, ref errorParams) },

                    {ColumnTypes.ExtSystem, _revitInfo},
                    {ColumnTypes.ExtObject, GetIfcClass(item)},
                    {ColumnTypes.ExtIdentifier, ExportValueUtilities.GetExportID(item, ref errorParams, docParameterMap, settings)},
                    {ColumnTypes.RoomTag, ExportValueUtilities.GetExportParameterValue(item, "COBie.Space.RoomTag", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.UsableHeight, ExportValueUtilities.GetExportParameterValue(item, "COBie.Space.UsableHeight", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.GrossArea, ExportValueUtilities.GetExportParameterValue(item, "COBie.Space.GrossArea", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.NetArea, ExportValueUtilities.GetExportParameterValue(item, "COBie.Space.NetArea", docParameterMap, settings, ref errorParams) },
                });
                // FloorName holds the level's COBie.Floor.Name, the same parameter written as Name
                // on the Floor sheet, or the unplaced default text when the space has no level.
                sheet.ExportObjects.Add(spaceExportObj);

                //Get attributes
                if (exportAttributes)
                {
                    SetAttributes(item, sheet.SheetName, settings, docParameterMap, ParameterTypes.Instance, ref errorParams);
                }

                //Get coordinates
                if (exportCoordinates)
                {
                    SetCoordinates(item, spcName, sheet.SheetName, settings, docParameterMap, ref errorParams);
                }

                if (!_sheetsWithExportedData.Contains(CobieSheets.Space))
                {
                    _sheetsWithExportedData.Add(CobieSheets.Space);
                }
            }

            // loopDict is local to one call, so the same name used in the host and in a link is
            // not reported as a duplicate.
            foreach (KeyValuePair<string, List<ElementId>> item in loopDict.Where(x => x.Value.Count > 1))
            {
                validation.Add(new ValidationResult
                {
                    Message = string.Format(CobieResources.Validation_Export_NameDuplication, item.Key),
                    RelatedElements = item.Value.Select(x => x.IntegerValue).ToList(),
                    COBieSheet = sheet.SheetName
                });
            }

            if (errorParams.Count > 0)
            {
                return new Exception(CobieResources.Validation_Export_ParametersNotFound + string.Join(", ", errorParams));
            }

            return null;
        }

        /// <summary>
        /// Each system writes either one row listing all its components, or one row per component,
        /// as set in ListOptionComponents.
        /// </summary>
        private Exception CollectSystems([NotNull]SheetModel sheet, [NotNull]Document revDoc, [NotNull]ParameterMap docParameterMap, [NotNull]SettingManager settings, bool exportAttributes, [NotNull]ref List<ValidationResult> validation)
        {
            if (sheet == null) { throw new ArgumentNullException("sheet"); }
            if (revDoc == null) { throw new ArgumentNullException("revDoc"); }
            if (docParameterMap == null) { throw new ArgumentNullException("docParameterMap"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (validation == null) { throw new ArgumentNullException("validation"); }

            List<string> errorParams = new List<string>();

            //Get Revit Systems
            FilteredElementCollector systemCollector = new FilteredElementCollector(revDoc).OfClass(typeof(MEPSystem));
            Dictionary<string, List<ElementId>> loopDict = new Dictionary<string, List<ElementId>>();
            // Each system that passes the export filter gets one row in same-line mode, and one
            // row per member in per-component mode.
            foreach (MEPSystem item in systemCollector.Cast<MEPSystem>().Where(x => UtilityRevit.ShouldElementExport(x, settings, docParameterMap)))
            {
                List<Element> items;
                if (item is Autodesk.Revit.DB.Mechanical.MechanicalSystem)
                {
                    // Duct and pipe systems list their whole network, which includes fittings and
                    // accessories. Other system kinds only list Elements.
                    items = ((Autodesk.Revit.DB.Mechanical.MechanicalSystem)item).DuctNetwork.Cast<Element>().ToList();
                }
                else if (item is Autodesk.Revit.DB.Plumbing.PipingSystem)
                {
                    items = ((Autodesk.Revit.DB.Plumbing.PipingSystem)item).PipingNetwork.Cast<Element>().ToList();
                }
                else
                {
                    items = item.Elements.Cast<Element>().ToList();
                }

                // Drops elements with no category, and elements whose category name contains the
                // placeholder label, compared case-insensitively.
                items = items.Where(x => x.Category != null && !x.Category.Name.ToLower().Contains(CobieResources.Label_Placeholder.ToLower())).ToList();

                // These four values are read once per system and repeated on every row written for
                // it in per-component mode.
                string sysCreatedBy = ExportValueUtilities.GetExportParameterValue(item, "COBie.CreatedBy", docParameterMap, settings, ref errorParams);
                string sysCreatedOn = ExportValueUtilities.GetExportParameterValue(item, "COBie.CreatedOn", docParameterMap, settings, ref errorParams);
                string sysCategory = ExportValueUtilities.GetExportParameterValue(item, "COBie.System.Category", docParameterMap, settings, ref errorParams);
                string sysDescription = ExportValueUtilities.GetExportParameterValue(item, "COBie.System.Description", docParameterMap, settings, ref errorParams);

                // Errors from component-name lookups are kept apart here and merged after the
                // switch.
                List<string> loopErrorParams = new List<string>();

                //SetParameter
                switch (settings.ListOptionComponents)
                {
                    // Same-line mode writes a single row whose ComponentNames lists all members.
                    case ListOptions.SameLine:
                        string sysName = GetValueParamWithNullValidation(ref validation, settings, docParameterMap, sheet.SheetName, item, "COBie.System.Name", ref errorParams);
                        if (!string.IsNullOrEmpty(sysName))
                        {
                            if (loopDict.ContainsKey(sysName))
                            {
                                loopDict[sysName].Add(item.Id);
                            }
                            else
                            {
                                loopDict.Add(sysName, new List<ElementId> { item.Id });
                            }
                        }

                        // Members' component names are joined by commas without spaces: AHU-1 and
                        // VAV-2 give "AHU-1,VAV-2". A member with no name adds an empty entry, as
                        // in "AHU-1,,VAV-2".
                        string refDesignations = string.Join(",", items.Select(x => ExportValueUtilities.GetExportParameterValue(x, "COBie.Component.Name", docParameterMap, settings, ref loopErrorParams)));

                        ExportObjectModel systemExportObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                        {
                            {ColumnTypes.Name, sysName},
                            {ColumnTypes.CreatedBy, sysCreatedBy},
                            {ColumnTypes.CreatedOn, sysCreatedOn},
                            {ColumnTypes.Category, sysCategory},

                            {ColumnTypes.ExtSystem, _revitInfo},
                            {ColumnTypes.ExtObject, GetIfcClass(item)},
                            {ColumnTypes.ExtIdentifier, ExportValueUtilities.GetExportID(item, ref errorParams, docParameterMap, settings)},
                            {ColumnTypes.ComponentNames, refDesignations},
                            {ColumnTypes.Description, sysDescription},
                        });
                        sheet.ExportObjects.Add(systemExportObj);

                        //Get attributes
                        if (exportAttributes)
                        {
                            // Attributes are written once per system in either mode, not once per
                            // row.
                            SetAttributes(item, sheet.SheetName, settings, docParameterMap, ParameterTypes.Instance, ref errorParams);
                        }

                        break;
                    // Per-component mode writes one row per member. A system with no members left
                    // after the category filter writes no row and is not registered for the
                    // duplicate check, though its attributes are still written.
                    case ListOptions.DifferentLine:
                        bool systemRegistered = false;
                        foreach (Element comp in items)
                        {
                            // Every row is named after the system, not the component. The
                            // duplicate check registers the system only once, through systemRegistered, so
                            // several rows from one system do not count as duplicates.
                            string systemName = GetValueParamWithNullValidation(ref validation, settings, docParameterMap, sheet.SheetName, item, "COBie.System.Name", ref errorParams);
                            if (!systemRegistered)
                            {
                                if (!string.IsNullOrEmpty(systemName))
                                {
                                    if (loopDict.ContainsKey(systemName))
                                    {
                                        loopDict[systemName].Add(item.Id);
                                    }
                                    else
                                    {
                                        loopDict.Add(systemName, new List<ElementId> { item.Id });
                                    }
                                    systemRegistered = true;
                                }
                            }

                            ExportObjectModel itemExportObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                            {
                                {ColumnTypes.Name, systemName},
                                {ColumnTypes.CreatedBy, sysCreatedBy},
                                {ColumnTypes.CreatedOn, sysCreatedOn},
                                {ColumnTypes.Category, sysCategory},

                                {ColumnTypes.ExtSystem, _revitInfo},
                                {ColumnTypes.ExtObject, GetIfcClass(item)},
                                {ColumnTypes.ExtIdentifier, settings.UseRevitID ? item.Id.IntegerValue.ToString() : item.UniqueId},
                                {ColumnTypes.ComponentNames, ExportValueUtilities.GetExportParameterValue(comp, "COBie.Component.Name", docParameterMap, settings, ref errorParams)},
                                {ColumnTypes.Description, sysDescription},
                            });
                            // Here the identifier is the integer element id or the UniqueId,
                            // chosen by settings.UseRevitID, instead of GetExportID as in
                            // same-line mode. Each member's name lookup adds to errorParams
                            // directly.
                            sheet.ExportObjects.Add(itemExportObj);
                        }

                        //Get attributes
                        if (exportAttributes)
                        {
                            SetAttributes(item, sheet.SheetName, settings, docParameterMap, ParameterTypes.Instance, ref errorParams);
                        }

                        break;
                }

                if (loopErrorParams.Any())
                {
                    errorParams.AddRange(loopErrorParams);
                }

                // Components of a system, and their types, that would not export on their own are
                // queued so that Types and Components still emit rows for them. The id checks keep
                // each element queued only once.
                if (settings.ComponentsInSystems)
                {
                    foreach (Element comp in items.Where(x => x.Category != null && !x.Category.Name.ToLower().Contains(CobieResources.Label_Placeholder.ToLower())))
                    {
                        // A member is queued only when it fails ShouldElementExport itself, since
                        // members that pass are written by CollectComponents anyway. The id
                        // comparison keeps an element shared by two systems from being queued
                        // twice.
                        if (!UtilityRevit.ShouldElementExport(comp, settings, docParameterMap) && _extraComponents.FirstOrDefault(x => x.Id.IntegerValue == comp.Id.IntegerValue) == null)
                        {
                            _extraComponents.Add(comp);
                        }

                        // GetTypeId gives the invalid id for elements without a type, and
                        // GetElement then returns null, which the next check skips.
                        Element eTy = revDoc.GetElement(comp.GetTypeId());
                        if (eTy != null && !UtilityRevit.ShouldElementExport(eTy, settings, docParameterMap) && _extraTypes.FirstOrDefault(x => x.Id.IntegerValue == eTy.Id.IntegerValue) == null)
                        {
                            _extraTypes.Add(eTy);
                        }
                    }
                }

                if (!_sheetsWithExportedData.Contains(CobieSheets.System))
                {
                    _sheetsWithExportedData.Add(CobieSheets.System);
                }
            }

            // Only names used by two or more systems in this document are reported.
            foreach (KeyValuePair<string, List<ElementId>> item in loopDict.Where(x => x.Value.Count > 1))
            {
                validation.Add(new ValidationResult
                {
                    Message = string.Format(CobieResources.Validation_Export_NameDuplication, item.Key),
                    RelatedElements = item.Value.Select(x => x.IntegerValue).ToList(),
                    COBieSheet = sheet.SheetName
                });
            }

            if (errorParams.Count > 0)
            {
                return new Exception(CobieResources.Validation_Export_ParametersNotFound + string.Join(", ", errorParams));
            }

            return null;
        }

        /// <summary>
        /// Writes one Type row per element type in the categories listed by the
        /// COBie.Type.AssetType mapping, plus any types queued by CollectSystems. Names are checked
        /// for blanks and duplicates as on the other sheets, and further Type-sheet mappings become
        /// extra columns.
        /// </summary>
        private Exception CollectTypes([NotNull]SheetModel sheet, [NotNull]Document revDoc, [NotNull]SettingManager settings, [NotNull]ParameterMap docParameterMap, bool exportAttributes, [NotNull]ref List<ValidationResult> validation)
        {
            if (sheet == null) { throw new ArgumentNullException("sheet"); }
            if (revDoc == null) { throw new ArgumentNullException("revDoc"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (docParameterMap == null) { throw new ArgumentNullException("docParameterMap"); }
            if (validation == null) { throw new ArgumentNullException("validation"); }

            List<string> errorParams = new List<string>();

            //Get Revit types
            Dictionary<string, List<ElementId>> loopDict = new Dictionary<string, List<ElementId>>();
            // The categories to scan come from the COBie.Type.AssetType mapping. First throws if
            // the map has no such entry.
            foreach (int item in docParameterMap.Mappings.First(x => x.RootParameterName == "COBie.Type.AssetType").BICategories)
            {
                // The mapping stores categories as integers, cast straight to BuiltInCategory.
                BuiltInCategory bic = (BuiltInCategory)item;
                // Union adds the queued system types to each category pass. Clearing _extraTypes
                // after the first category means they are emitted once, but only if there is at
                // least one category.
                foreach (Element eType in new FilteredElementCollector(revDoc).OfCategory(bic).WhereElementIsElementType().Where(x => UtilityRevit.ShouldElementExport(x, settings, docParameterMap)).Union(_extraTypes))
                {
                    // The type name is the row's Name and the key for duplicates.
                    // CollectComponents writes the same parameter as TypeName, so the two sheets
                    // match by this text.
                    string typName = GetValueParamWithNullValidation(ref validation, settings, docParameterMap, sheet.SheetName, eType, "COBie.Type.Name", ref errorParams);
                    if (!string.IsNullOrEmpty(typName))
                    {
                        if (loopDict.ContainsKey(typName))
                        {
                            loopDict[typName].Add(eType.Id);
                        }
                        else
                        {
                            loopDict.Add(typName, new List<ElementId> { eType.Id });
                        }
                    }

                    //Default Type Values
                    ExportObjectModel exportObject = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                    {
                        {ColumnTypes.Name, typName},
                        {ColumnTypes.CreatedBy, ExportValueUtilities.GetExportParameterValue(eType, "COBie.Type.CreatedBy", docParameterMap, settings, ref errorParams)},
                        {ColumnTypes.CreatedOn, ExportValueUtilities.GetExportParameterValue(eType, "COBie.Type.CreatedOn", docParameterMap, settings, ref errorParams)},
                        {ColumnTypes.Category, ExportValueUtilities.GetExportParameterValue(eType, "COBie.Type.Category", docParameterMap, settings, ref errorParams)},
                        {ColumnTypes.Description, ExportValueUtilities.GetExportParameterValue(eType, "COBie.Type.Description", docParameterMap, settings, ref errorParams)},
                        {ColumnTypes.Manufacturer, ExportValueUtilities.GetExportParameterValue(eType, "COBie.Type.Manufacturer", docParameterMap, settings, ref errorParams)},
                        {ColumnTypes.ModelNumber, ExportValueUtilities.GetExportParameterValue(eType, "COBie.Type.ModelNumber", docParameterMap, settings, ref errorParams)},

                        {ColumnTypes.ExtSystem, _revitInfo},
                        {ColumnTypes.ExtObject, GetIfcClass(eType)},
                        {ColumnTypes.ExtIdentifier, ExportValueUtilities.GetExportID(eType, ref errorParams, docParameterMap, settings)},
                        {ColumnTypes.ReplacementCost, ExportValueUtilities.GetExportParameterValue(eType, "COBie.Type.ReplacementCost", docParameterMap, settings, ref errorParams)},
                        {ColumnTypes.Length, ExportValueUtilities.GetExportParameterValue(eType, "COBie.Type.Length", docParameterMap, settings, ref errorParams, CobieResources.DefaultText_NA, true, true)},
                        {ColumnTypes.Area, ExportValueUtilities.GetExportParameterValue(eType, "COBie.Type.Area", docParameterMap, settings, ref errorParams, CobieResources.DefaultText_NA, true, true)},
                    });

                    // Any other Type-sheet mapping whose column is not already filled is appended.
                    // The ContainsKey check prevents duplicate-key exceptions.
                    foreach (ParameterMapping mappObj in docParameterMap.Mappings.Where(x => x.SheetType == CobieSheets.Type && !exportObject.Columns.ContainsKey(x.ColumnType)))
                    {
                        // Each such column is filled from the mapping's root parameter through the
                        // same lookup, with errors recorded like the fixed columns.
                        exportObject.Columns.Add(mappObj.ColumnType, ExportValueUtilities.GetExportParameterValue(eType, mappObj.RootParameterName, docParameterMap, settings, ref errorParams));
                    }

                    sheet.ExportObjects.Add(exportObject);

                    //Get attributes
                    if (exportAttributes)
                    {
                        // Type attributes use ParameterTypes.Type, so SetAttributes takes
                        // CreatedBy and CreatedOn from the COBie.Type parameters instead of the
                        // instance ones.
                        SetAttributes(eType, sheet.SheetName, settings, docParameterMap, ParameterTypes.Type, ref errorParams);
                    }

                    if (!_sheetsWithExportedData.Contains(CobieSheets.Type))
                    {
                        _sheetsWithExportedData.Add(CobieSheets.Type);
                    }
                }
                // Clearing here also means queued types from one document never reach the next
                // document.
                _extraTypes.Clear();
            }

            foreach (KeyValuePair<string, List<ElementId>> item in loopDict.Where(x => x.Value.Count > 1))
            {
                validation.Add(new ValidationResult
                {
                    Message = string.Format(CobieResources.Validation_Export_NameDuplication, item.Key),
                    RelatedElements = item.Value.Select(x => x.IntegerValue).ToList(),
                    COBieSheet = sheet.SheetName
                });
            }

            if (errorParams.Count > 0)
            {
                return new Exception(CobieResources.Validation_Export_ParametersNotFound + string.Join(", ", errorParams));
            }

            return null;
        }

        /// <summary>
        /// Writes one Component row per placed element in the AssetType categories, plus members
        /// queued by CollectSystems. Each row can also add Attribute and Coordinate rows, and names
        /// are checked for blanks and duplicates within this document.
        /// </summary>
        private Exception CollectComponents([NotNull]SheetModel sheet, [NotNull]Document revDoc, [NotNull]ParameterMap docParameterMap, [NotNull]SettingManager settings, bool exportAttributes, bool exportCoordinates, [NotNull]ref List<ValidationResult> validation)
        {
            if (sheet == null) { throw new ArgumentNullException("sheet"); }
            if (revDoc == null) { throw new ArgumentNullException("revDoc"); }
            if (docParameterMap == null) { throw new ArgumentNullException("docParameterMap"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (validation == null) { throw new ArgumentNullException("validation"); }

            List<string> errorParams = new List<string>();

            //Get Revit components
            Dictionary<string, List<ElementId>> loopDict = new Dictionary<string, List<ElementId>>();
            // Components scan the same category list as types, taken from the AssetType mapping,
            // so a category missing there yields neither types nor components.
            foreach (int item in docParameterMap.Mappings.First(x => x.RootParameterName == "COBie.Type.AssetType").BICategories)
            {
                BuiltInCategory bic = (BuiltInCategory)item;
                // This uses the same category list as Types and the same union-then-clear pattern
                // for queued system components.
                foreach (Element comp in new FilteredElementCollector(revDoc).OfCategory(bic).WhereElementIsNotElementType().Where(x => UtilityRevit.ShouldElementExport(x, settings, docParameterMap)).Union(_extraComponents))
                {
                    // This name is the row's Name, the row name of its coordinate rows, and the
                    // text that system rows list in ComponentNames.
                    string name = GetValueParamWithNullValidation(ref validation, settings, docParameterMap, sheet.SheetName, comp, "COBie.Component.Name", ref errorParams);
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (loopDict.ContainsKey(name))
                        {
                            loopDict[name].Add(comp.Id);
                        }
                        else
                        {
                            loopDict.Add(name, new List<ElementId> { comp.Id });
                        }
                    }
                    //Default Component Values

                    ExportObjectModel exportObject = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                    {
                        {ColumnTypes.Name, name},
                        {ColumnTypes.CreatedBy, ExportValueUtilities.GetExportParameterValue(comp, "COBie.CreatedBy", docParameterMap, settings, ref errorParams)},
                        {ColumnTypes.CreatedOn, ExportValueUtilities.GetExportParameterValue(comp, "COBie.CreatedOn", docParameterMap, settings, ref errorParams)},
                        {ColumnTypes.TypeName, ExportValueUtilities.GetExportParameterValue(revDoc.GetElement(comp.GetTypeId()), "COBie.Type.Name", docParameterMap, settings, ref errorParams)},
                        {ColumnTypes.Space, ExportValueUtilities.GetExportParameterValue(comp, "COBie.Component.Space", docParameterMap, settings, ref errorParams) },
                        {ColumnTypes.Description, ExportValueUtilities.GetExportParameterValue(comp, "COBie.Component.Description", docParameterMap, settings, ref errorParams)},

                        {ColumnTypes.ExtSystem, _revitInfo},
                        {ColumnTypes.ExtObject, GetIfcClass(comp)},
                        {ColumnTypes.ExtIdentifier, ExportValueUtilities.GetExportID(comp, ref errorParams, docParameterMap, settings)},
                        {ColumnTypes.Length, ExportValueUtilities.GetExportParameterValue(comp, "COBie.Component.Length", docParameterMap, settings, ref errorParams, CobieResources.DefaultText_NA, true, true)},
                        {ColumnTypes.Area, ExportValueUtilities.GetExportParameterValue(comp, "COBie.Component.Area", docParameterMap, settings, ref errorParams, CobieResources.DefaultText_NA, true, true)},
                    });

                    // TypeName above reads COBie.Type.Name from the component's type, matching the
                    // Name written on the Type sheet. Other Component-sheet mappings not yet
                    // present are added as extra columns.
                    foreach (ParameterMapping mappObj in docParameterMap.Mappings.Where(x => x.SheetType == CobieSheets.Component && !exportObject.Columns.ContainsKey(x.ColumnType)))
                    {
                        exportObject.Columns.Add(mappObj.ColumnType, ExportValueUtilities.GetExportParameterValue(comp, mappObj.RootParameterName, docParameterMap, settings, ref errorParams));
                    }
                    sheet.ExportObjects.Add(exportObject);

                    //Get attributes
                    if (exportAttributes)
                    {
                        SetAttributes(comp, sheet.SheetName, settings, docParameterMap, ParameterTypes.Instance, ref errorParams);
                    }

                    //Get coordinates
                    if (exportCoordinates)
                    {
                        SetCoordinates(comp, name, sheet.SheetName, settings, docParameterMap, ref errorParams);
                    }

                    if (!_sheetsWithExportedData.Contains(CobieSheets.Component))
                    {
                        _sheetsWithExportedData.Add(CobieSheets.Component);
                    }
                }
                // Cleared after the first category, so queued components are emitted at most once
                // per document.
                _extraComponents.Clear();
            }

            foreach (KeyValuePair<string, List<ElementId>> item in loopDict.Where(x => x.Value.Count > 1))
            {
                validation.Add(new ValidationResult
                {
                    Message = string.Format(CobieResources.Validation_Export_NameDuplication, item.Key),
                    RelatedElements = item.Value.Select(x => x.IntegerValue).ToList(),
                    COBieSheet = sheet.SheetName
                });
            }

            if (errorParams.Count > 0)
            {
                return new Exception(CobieResources.Validation_Export_ParametersNotFound + string.Join(", ", errorParams));
            }

            return null;
        }

        /// <summary>
        /// Reads zones through the zone manager's extensible storage for this document. Each zone
        /// writes one row, or one row per space, following ListOptionZones.
        /// </summary>
        private Exception CollectZones([NotNull]SheetModel sheet, [NotNull]Document revDoc, [NotNull]SettingManager settings, [NotNull]ParameterMap docParameterMap, [NotNull]ref List<ValidationResult> validation)
        {
            if (sheet == null) { throw new ArgumentNullException("sheet"); }
            if (revDoc == null) { throw new ArgumentNullException("revDoc"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (docParameterMap == null) { throw new ArgumentNullException("docParameterMap"); }
            if (validation == null) { throw new ArgumentNullException("validation"); }

            List<string> errorParams = new List<string>();

            //Get zones
            ZoneConnector revConnector = new ZoneConnector(revDoc, new DataRepositoryExtensibleStorage(revDoc), null);
            // Spaces are read first and handed to GetZones, so each zone's Spaces list refers to
            // this set.
            IEnumerable<SpaceData> spaces = revConnector.GetSpaces();
            // ToList reads the storage once; the list is then walked by the row loop, the
            // blank-name check and the GroupBy below.
            List<ZoneData> zones = revConnector.GetZones(spaces).ToList();
            foreach (ZoneData item in zones)
            {
                // In per-space mode, every row of a zone shares this same identifier.
                string zoneID = settings.IDType == IDStyle.IFCGloballyUniqueID ? item.ExternalID : item.ID;

                List<string> loopErrorParams = new List<string>();
                //SetParameter
                switch (settings.ListOptionZones)
                {
                    // Same-line mode writes one row per zone. A space whose element is no longer
                    // in the document gives an empty name, so Office 1, a deleted space and Office
                    // 3 give "Office 1,,Office 3".
                    case ListOptions.SameLine:
                        ExportObjectModel spaceExportObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                        {
                            {ColumnTypes.Name, item.Name},
                            {ColumnTypes.CreatedBy, item.CreatedBy},
                            {ColumnTypes.CreatedOn, item.CreatedOn},
                            {ColumnTypes.Category, item.Category},
                            {ColumnTypes.SpaceNames, string.Join(",", item.Spaces.Select(x => GetExportFromSpaceData(revDoc, x, docParameterMap, settings, ref loopErrorParams)))},

                            {ColumnTypes.ExtSystem, _revitInfo},
                            {ColumnTypes.ExtObject, "IfcZone"},
                            {ColumnTypes.ExtIdentifier, zoneID},
                            {ColumnTypes.Description, item.Description},
                        });
                        sheet.ExportObjects.Add(spaceExportObj);
                        break;
                    // Per-space mode repeats the zone's columns on one row per space, so a zone
                    // with no spaces writes no row.
                    case ListOptions.DifferentLine:
                        foreach (SpaceData space in item.Spaces)
                        {
                            ExportObjectModel spaceDiffLineExportObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                            {
                                {ColumnTypes.Name, item.Name},
                                {ColumnTypes.CreatedBy, item.CreatedBy},
                                {ColumnTypes.CreatedOn, item.CreatedOn},
                                {ColumnTypes.Category, item.Category},
                                {ColumnTypes.SpaceNames, GetExportFromSpaceData(revDoc, space, docParameterMap, settings, ref loopErrorParams)},

                                {ColumnTypes.ExtSystem, _revitInfo},
                                {ColumnTypes.ExtObject, "IfcZone"},
                                {ColumnTypes.ExtIdentifier, zoneID},
                                {ColumnTypes.Description, item.Description},
                            });
                            sheet.ExportObjects.Add(spaceDiffLineExportObj);
                        }
                        break;
                }

                if (loopErrorParams.Any())
                {
                    errorParams.AddRange(loopErrorParams);
                }

                // Zone is recorded here even when a zone wrote no rows in per-space mode.
                if (!_sheetsWithExportedData.Contains(CobieSheets.Zone))
                {
                    _sheetsWithExportedData.Add(CobieSheets.Zone);
                }
            }

            // A single validation result covers all blank-named zones. Duplicates are grouped by
            // exact name, and blank names are also grouped as a duplicate when more than one
            // exists.
            if (zones.Any(x => string.IsNullOrEmpty(x.Name)))
            {
                validation.Add(new ValidationResult
                {
                    Message = CobieResources.Validation_Export_BlankNameZone,
                    COBieSheet = sheet.SheetName
                });
            }
            foreach (IGrouping<string, ZoneData> item in zones.GroupBy(x => x.Name).Where(x => x.Count() > 1))
            {
                validation.Add(new ValidationResult
                {
                    Message = string.Format(CobieResources.Validation_Export_NameDuplicationZones, item.Key),
                    COBieSheet = sheet.SheetName
                });
            }

            if (errorParams.Count > 0)
            {
                return new Exception(CobieResources.Validation_Export_ParametersNotFound + string.Join(", ", errorParams));
            }

            return null;
        }


        /// <summary>
        /// Gets element parameter value with null validation for export (expecting a string type value, no numeric parameters)
        /// </summary>
        private string GetValueParamWithNullValidation(ref List<ValidationResult> validation, SettingManager settings, ParameterMap docParameterMap, string sht, Element e, [Localizable(false)]string rootParamName, ref List<string> errorParams, string defaultOverride = "", bool overrideZero = true, bool overrideNegative = false)
        {
            // Looks the value up as any other column would, passing the override arguments through
            // unchanged. Only an empty result leads to validation.
            string exportValue = ExportValueUtilities.GetExportParameterValue(e, rootParamName, docParameterMap, settings, ref errorParams, defaultOverride, overrideZero, overrideNegative);
            if (!string.IsNullOrEmpty(exportValue))
            {
                return exportValue;
            }

            // One result per parameter name and sheet collects every element missing that
            // parameter: three unnamed levels give one Floor-sheet result with three ids.
            string msg = string.Format(CobieResources.Validation_Export_RequiredParameterNotSet, rootParamName);
            ValidationResult val = validation.FirstOrDefault(x => x.Message == msg && x.COBieSheet == sht);
            if (val == null)
            {
                val = new ValidationResult { Message = msg, COBieSheet = sht };
                validation.Add(val);
            }

            // An element checked twice stays listed once, as when a system writes one row per
            // member and looks up its own name each time.
            if (!val.RelatedElements.Contains(e.Id.IntegerValue))
            {
                val.RelatedElements.Add(e.Id.IntegerValue);
            }

            // The empty or null value is returned as it is, so the caller writes a blank cell.
            return exportValue;
        }


        /// <summary>
        /// Sets the attribute values in the attribute sheet (for export), given an element and a few other references/identifiers
        /// </summary>
        private void SetAttributes(Element e, [Localizable(false)]string refSheet, SettingManager settings, ParameterMap docParameterMap, ParameterTypes pType, ref List<string> errorParams)
        {
            // Converts the category id through its number text to get the BuiltInCategory. This
            // assumes e.Category is not null.
            BuiltInCategory bic = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), e.Category.Id.IntegerValue.ToString());
            // The checked parameter names for this category and parameter kind. It is null when
            // the settings hold no list for them, and then no attribute rows are written.
            List<string> attListParam = GetExportableParams(settings, bic, pType);
            if (attListParam == null)
            {
                return;
            }
            foreach (string item in attListParam)
            {
                // Parameters are found by name on the element, and a checked name the element
                // lacks is skipped without error.
                Parameter param = e.LookupParameter(item);
                if (param == null) { continue; }

                string refObjectName;
                // The row name is looked up from the name parameter of the sheet the element
                // belongs to. Any element not matched here is treated as a component.
                if (e is ProjectInfo)
                {
                    refObjectName = "COBie.Facility.Name";
                }
                else if (e is Level)
                {
                    refObjectName = "COBie.Floor.Name";
                }
                else if (e is Autodesk.Revit.DB.Architecture.Room || e is Autodesk.Revit.DB.Mechanical.Space)
                {
                    refObjectName = "COBie.Space.Name";
                }
                else if (e is MEPSystem)
                {
                    refObjectName = "COBie.System.Name";
                }
                else if (e is ElementType)
                {
                    refObjectName = "COBie.Type.Name";
                }
                else
                {
                    refObjectName = "COBie.Component.Name";
                }

                string cellContent = null;
                // A Type Id is written as the raw element id number rather than a formatted value.
                if (param.StorageType == StorageType.ElementId && item == "Type Id")
                {
                    cellContent = param.AsElementId().IntegerValue.ToString();
                }
                if (cellContent == null)
                {
                    // Other parameters are formatted through UtilityRevit.GetParamValue under the
                    // given settings, and lookup errors join errorParams.
                    cellContent = UtilityRevit.GetParamValue(settings, param, true, false, string.Empty, ref errorParams);
                }

                ExportObjectModel attExportObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
                {
                    {ColumnTypes.Name, param.Definition.Name},
                    {ColumnTypes.CreatedBy, ExportValueUtilities.GetExportParameterValue(e, (pType == ParameterTypes.Instance) ? "COBie.CreatedBy" : "COBie.Type.CreatedBy", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.CreatedOn, ExportValueUtilities.GetExportParameterValue(e, (pType == ParameterTypes.Instance) ? "COBie.CreatedOn" : "COBie.Type.CreatedOn", docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.Category, CobieResources.Label_Approved},
                    {ColumnTypes.SheetName, refSheet},
                    {ColumnTypes.RowName, ExportValueUtilities.GetExportParameterValue(e, refObjectName, docParameterMap, settings, ref errorParams)},
                    {ColumnTypes.Value, cellContent},
                    {ColumnTypes.Unit, GetUnitString(param, settings)},

                    {ColumnTypes.ExtSystem, _revitInfo},
                    {ColumnTypes.ExtObject, typeof(Parameter).ToString()},
                    {ColumnTypes.ExtIdentifier, param.Id.IntegerValue.ToString()},
                    {ColumnTypes.Description, string.Empty},
                    {ColumnTypes.AllowedValues, string.Empty}
                });

                // Each checked parameter becomes one Attribute row. Name is the parameter's own
                // name, RowName the owner's name on refSheet, Category the approved label, and
                // ExtIdentifier the parameter's id.
                _attributeSheet.ExportObjects.Add(attExportObj);
            }
        }

        /// <summary>
        /// Sets the coordinate values in the coordinate sheet (for export), given an element and a few other references/identifiers
        /// </summary>
        private void SetCoordinates(Element e, string elemName, [Localizable(false)]string refSheet, SettingManager settings, ParameterMap docParameterMap, ref List<string> errorParams)
        {
            // Writes coordinates either as two bounding-box corners or as a point, or two line
            // ends, as the per-kind settings choose. An element without usable geometry still gets
            // its coordinate rows with blank X, Y and Z.

            BoundingBoxXYZ bb = null;

            // One of three shapes gets filled: expPoint1 alone for a point, expPoint1 with
            // expPoint2 for a line, or bb for two box corners. The writes at the end depend on
            // which are set.
            XYZ expPoint1 = null;
            XYZ expPoint2 = null;

            // Set only from a LocationPoint on the family path, so only single-point component
            // rows carry a rotation.
            double? expRotation = null;

            if (e is Level)
            {
                FilteredElementCollector levelElementCollector = new FilteredElementCollector(e.Document);
                // ElementLevelFilter selects elements whose level is this one, so the level's
                // extent is the union of their model bounding boxes.
                ElementLevelFilter lFilter = new ElementLevelFilter(e.Id);

                // These start null, so the first box sets all six values and later boxes only
                // widen them.
                double? xMin = null, yMin = null, zMin = null;
                double? xMax = null, yMax = null, zMax = null;

                // Every non-type element on the level counts, not only rooms. Elements whose box
                // cannot be read are logged and skipped.
                foreach (Element el in levelElementCollector.WhereElementIsNotElementType().WherePasses(lFilter))
                {
                    try
                    {
                        BoundingBoxXYZ box = el.get_BoundingBox(null);
                        if (box == null) { continue; }

                        if (xMin == null || box.Min.X < xMin) { xMin = box.Min.X; }
                        if (yMin == null || box.Min.Y < yMin) { yMin = box.Min.Y; }
                        if (zMin == null || box.Min.Z < zMin) { zMin = box.Min.Z; }

                        if (xMax == null || box.Max.X > xMax) { xMax = box.Max.X; }
                        if (yMax == null || box.Max.Y > yMax) { yMax = box.Max.Y; }
                        if (zMax == null || box.Max.Z > zMax) { zMax = box.Max.Z; }
                    }
                    catch (Exception ex)
                    {
                        Log.AddLine(string.Format("Exception analyzing bounding box: {0}", ex), true, MethodBase.GetCurrentMethod().Name);
                    }
                }

                // If no element on the level had a box, the nulls convert to 0 and the level box
                // collapses to the origin.
                BoundingBoxXYZ levelBox = new BoundingBoxXYZ{Min = new XYZ(Convert.ToDouble(xMin), Convert.ToDouble(yMin), Convert.ToDouble(zMin)), Max = new XYZ(Convert.ToDouble(xMax), Convert.ToDouble(yMax), Convert.ToDouble(zMax))};
                if (settings.FloorsByBoundingBox)
                {
                    bb = levelBox;
                }
                else
                {
                    // The centre point keeps the plan centre of the elements on the level but uses
                    // the level elevation as Z. For example, boxes spanning Z 0..12 on a level at
                    // elevation 10 give Z = 10, not 6.
                    expPoint1 = GetBoundingBoxCenter(levelBox, ((Level)e).Elevation);
                }
            }
            else if (e is Autodesk.Revit.DB.Architecture.Room)
            {
                if (settings.RoomsByBoundingBox)
                {
                    // An unplaced room, or one with near-zero area, has no closed shell to
                    // measure. It writes both corner rows with empty coordinates.
                    if (((Autodesk.Revit.DB.Architecture.Room)e).LevelId == ElementId.InvalidElementId || Math.Abs(((Autodesk.Revit.DB.Architecture.Room)e).Area) < 0.0001)
                    {
                        ExportPoint(e, elemName, null, string.Concat(elemName, CobieResources.Label_BoundingBoxTag_LowerLeft), docParameterMap, settings, CobieResources.Label_BoundingBoxCorner_LowerLeft, null, refSheet, ref errorParams);
                        ExportPoint(e, elemName, null, string.Concat(elemName, CobieResources.Label_BoundingBoxTag_UpperRight), docParameterMap, settings, CobieResources.Label_BoundingBoxCorner_UpperRight, null, refSheet, ref errorParams);
                    }
                    else
                    {
                        // The bounding box of the room's ClosedShell gives the two corners written
                        // at the end.
                        bb = ((Autodesk.Revit.DB.Architecture.Room)e).ClosedShell.GetBoundingBox();
                    }
                }
                else
                {
                    // A placed room's LocationPoint gives its single coordinate.
                    LocationPoint locPt = ((Autodesk.Revit.DB.Architecture.Room)e).Location as LocationPoint;
                    if (locPt == null)
                    {
                        ExportPoint(e, elemName, null, string.Concat(elemName, CobieResources.Label_PointTag), docParameterMap, settings, CobieResources.Label_Point, null, refSheet, ref errorParams);
                    }
                    else
                    {
                        expPoint1 = locPt.Point;
                    }
                }
            }
            else if (e is Autodesk.Revit.DB.Mechanical.Space)
            {
                if (settings.SpacesByBoundingBox)
                {
                    if (((Autodesk.Revit.DB.Mechanical.Space)e).LevelId == ElementId.InvalidElementId || Math.Abs(((Autodesk.Revit.DB.Mechanical.Space)e).Area) < 0.0001)
                    {
                        ExportPoint(e, elemName, null, string.Concat(elemName, CobieResources.Label_BoundingBoxTag_LowerLeft), docParameterMap, settings, CobieResources.Label_BoundingBoxCorner_LowerLeft, null, refSheet, ref errorParams);
                        ExportPoint(e, elemName, null, string.Concat(elemName, CobieResources.Label_BoundingBoxTag_UpperRight), docParameterMap, settings, CobieResources.Label_BoundingBoxCorner_UpperRight, null, refSheet, ref errorParams);
                    }
                    else
                    {
                        // Spaces follow the room rules exactly, under their own
                        // SpacesByBoundingBox switch.
                        bb = ((Autodesk.Revit.DB.Mechanical.Space)e).ClosedShell.GetBoundingBox();
                    }
                }
                else
                {
                    LocationPoint locPt = e.Location as LocationPoint;
                    if (locPt == null)
                    {
                        ExportPoint(e, elemName, null, string.Concat(elemName, CobieResources.Label_PointTag), docParameterMap, settings, CobieResources.Label_Point, null, refSheet, ref errorParams);
                    }
                    else
                    {
                        expPoint1 = locPt.Point;
                    }
                }
            }
            else
            {
                if (settings.FamilyByBoundingBox)
                {
                    // An element without a model bounding box leaves bb null, and since no point
                    // is set either, no coordinate row is written for it on this path.
                    bb = e.get_BoundingBox(null);
                }
                else //Type by location point
                {
                    LocationPoint ptLocation = e.Location as LocationPoint;
                    if (ptLocation != null)
                    {
                        // LocationPoint.Rotation is an angle in radians, later written to the
                        // ClockwiseRotation column.
                        expPoint1 = ptLocation.Point;
                        try
                        {
                            // Reading Rotation can throw for some point-based elements. In that
                            // case the point is still written, with a rotation of 0.
                            expRotation = ptLocation.Rotation;
                        }
                        catch (Exception ex)
                        {
                            SharedData.Log.AddLine(string.Format("Exception getting rotation from location point: {0}", ex), true, MethodBase.GetCurrentMethod().Name);
                        }
                    }
                    else
                    {
                        LocationCurve locCurve = e.Location as LocationCurve;
                        if (locCurve != null)
                        {
                            // Curve-based elements, such as walls or pipes, export their two end
                            // points as a line.
                            expPoint1 = locCurve.Curve.GetEndPoint(0);
                            expPoint2 = locCurve.Curve.GetEndPoint(1);
                        }
                        else
                        {
                            // The last fallback is the bounding-box centre. When there is no box
                            // at all, a point row is written with empty coordinates.
                            BoundingBoxXYZ prBox = e.get_BoundingBox(null);
                            if (prBox == null)
                            {
                                ExportPoint(e, elemName, null, string.Concat(elemName, CobieResources.Label_PointTag), docParameterMap, settings, CobieResources.Label_Point, null, refSheet, ref errorParams);
                            }
                            else
                            {
                                expPoint1 = GetBoundingBoxCenter(prBox);
                            }
                        }
                    }
                }
            }

            // A point that came with a second point is written as line end one, and line end two
            // follows below.
            if (expPoint1 != null)
            {
                // Only a lone point carries the rotation. Line ends are written with rotation
                // null, which ExportPoint turns into "0".
                if (expPoint2 == null)
                {
                    ExportPoint(e, elemName, expPoint1, string.Concat(elemName, CobieResources.Label_PointTag), docParameterMap, settings, CobieResources.Label_Point, expRotation, refSheet, ref errorParams);
                }
                else
                {
                    ExportPoint(e, elemName, expPoint1, string.Concat(elemName, CobieResources.Label_LineTag_EndOne), docParameterMap, settings, CobieResources.Label_LineEnd_One, null, refSheet, ref errorParams);
                }
            }

            if (expPoint2 != null)
            {
                ExportPoint(e, elemName, expPoint2, string.Concat(elemName, CobieResources.Label_LineTag_EndTwo), docParameterMap, settings, CobieResources.Label_LineEnd_Two, null, refSheet, ref errorParams);
            }

            if (bb != null)
            {
                // bb.Min becomes the lower-left row and bb.Max the upper-right row.
                ExportPoint(e, elemName, bb.Min, string.Concat(elemName, CobieResources.Label_BoundingBoxTag_LowerLeft), docParameterMap, settings, CobieResources.Label_BoundingBoxCorner_LowerLeft, null, refSheet, ref errorParams);
                ExportPoint(e, elemName, bb.Max, string.Concat(elemName, CobieResources.Label_BoundingBoxTag_UpperRight), docParameterMap, settings, CobieResources.Label_BoundingBoxCorner_UpperRight, null, refSheet, ref errorParams);
            }
        }

        /// <summary>
        /// Writes one Coordinate row. Coordinates are rounded to 5 decimals before unit conversion
        /// and formatted with the invariant culture, so they always use a dot as the decimal
        /// separator. A null point leaves X, Y and Z empty.
        /// </summary>
        private void ExportPoint(Element e, string elemName, XYZ expPoint, string ptName, ParameterMap docParameterMap, SettingManager settings, string category, double? rotation, [Localizable(false)]string refSheet, ref List<string> errorParams)
        {
            ExportObjectModel pointExpObj = new ExportObjectModel(new Dictionary<ColumnTypes, string>
            {
                {ColumnTypes.Name, ptName},
                {ColumnTypes.CreatedBy, ExportValueUtilities.GetExportParameterValue(e, "COBie.CreatedBy", docParameterMap, settings, ref errorParams, CobieResources.DefaultText_NA)},
                {ColumnTypes.CreatedOn, ExportValueUtilities.GetExportParameterValue(e, "COBie.CreatedOn", docParameterMap, settings, ref errorParams, CobieResources.DefaultText_NA)},
                {ColumnTypes.Category, category},
                {ColumnTypes.SheetName, refSheet},
                {ColumnTypes.RowName, elemName},

                {ColumnTypes.ExtSystem, _revitInfo},
                {ColumnTypes.ExtObject, typeof(XYZ).ToString()},
                {ColumnTypes.ExtIdentifier, typeof(XYZ).ToString()},
                {ColumnTypes.ElevationalRotation, "0"},
                {ColumnTypes.YawRotation, "0"},
                {ColumnTypes.CoordinateX, expPoint == null? string.Empty : UtilityRevit.GetConvertedUnit(UnitTypes.LinearUnit, Math.Round(expPoint.X, 5), e.Document, settings).ToString(CultureInfo.InvariantCulture)},
                {ColumnTypes.CoordinateY, expPoint == null? string.Empty : UtilityRevit.GetConvertedUnit(UnitTypes.LinearUnit, Math.Round(expPoint.Y, 5), e.Document, settings).ToString(CultureInfo.InvariantCulture)},
                {ColumnTypes.CoordinateZ, expPoint == null? string.Empty : UtilityRevit.GetConvertedUnit(UnitTypes.LinearUnit, Math.Round(expPoint.Z, 5), e.Document, settings).ToString(CultureInfo.InvariantCulture)},
                {ColumnTypes.ClockwiseRotation, !rotation.HasValue? "0" : Math.Round(Convert.ToDouble(rotation), 5).ToString(CultureInfo.InvariantCulture)}
            });
            // ElevationalRotation and YawRotation are always "0"; only ClockwiseRotation varies,
            // so a rotation of 1.5707963 is written as "1.5708". Coordinates are rounded in
            // Revit's internal units before UtilityRevit.GetConvertedUnit converts them, so
            // 12.3456789 becomes 12.34568 first.
            _coordinateSheet.ExportObjects.Add(pointExpObj);
        }

        /// <summary>
        /// Gets the unit string to be used in a cell in the attribute sheet (for export), given a parameter
        /// </summary>
        private string GetUnitString(Parameter p, SettingManager settings)
        {
            // The document's unit settings supply the symbol whenever the export settings leave a
            // quantity at Default.
            Units un = p.Element.Document.GetUnits();
            ForgeTypeId ut;
            ForgeTypeId dataType = p.Definition.GetDataType();
            // Specs are compared by their TypeId text. Area, volume and length follow the export
            // settings, and any other spec uses the document's own format.
            if (dataType.TypeId == SpecTypeId.Area.TypeId)
            {
                // A fixed unit choice returns its localized label at once, and Default falls
                // through to the document format. Any other value is shown as its enum name passed
                // through SharedData.ExpandByCapitals.
                switch (settings.Area)
                {
                    case AreaUnit.Default:
                        ut = SpecTypeId.Area;
                        break;
                    case AreaUnit.SqFt:
                        return CobieResources.Label_Unit_Area_SqFt;
                    case AreaUnit.SqMi:
                        return CobieResources.Label_Unit_Area_SqMile;
                    case AreaUnit.SqMeter:
                        return CobieResources.Label_Unit_Area_SqM;
                    case AreaUnit.SqKm:
                        return CobieResources.Label_Unit_Area_SqKm;
                    default:
                        return SharedData.ExpandByCapitals(settings.Area.ToString());
                }
            }
            else if (dataType.TypeId == SpecTypeId.Volume.TypeId)
            {
                switch (settings.Volume)
                {
                    case VolumeUnit.Default:
                        ut = SpecTypeId.Volume;
                        break;
                    case VolumeUnit.CubicFoot:
                        return CobieResources.Label_Unit_Volume_CuFt;
                    case VolumeUnit.CubicMetre:
                        return CobieResources.Label_Unit_Volume_CuMeter;
                    default:
                        return SharedData.ExpandByCapitals(settings.Volume.ToString());
                }
            }
            else if (dataType.TypeId == SpecTypeId.Length.TypeId)
            {
                switch (settings.Linear)
                {
                    case LinearUnit.Default:
                        ut = SpecTypeId.Length;
                        break;
                    case LinearUnit.Inch:
                        return CobieResources.Label_Unit_Linear_Inch;
                    case LinearUnit.Foot:
                        return CobieResources.Label_Unit_Linear_Foot;
                    case LinearUnit.MM:
                        return CobieResources.Label_Unit_Linear_MM;
                    case LinearUnit.Meter:
                        return CobieResources.Label_Unit_Linear_Meter;
                    default:
                        return SharedData.ExpandByCapitals(settings.Linear.ToString());
                }
            }
            else
            {
                ut = p.Definition.GetDataType();
            }
            // Some data types have no format options, so a lookup failure yields an empty unit
            // string rather than stopping the attribute export.
            try
            {
                return GetDefaultUnitDisplay(ut, un);
            }
            catch
            {
                return string.Empty;
            }
        }

        private string GetDefaultUnitDisplay(ForgeTypeId ut, Units un)
        {
            // GetFormatOptions gives the document's format for the spec, and its unit decides the
            // symbol shown.
            FormatOptions formatOptions = un.GetFormatOptions(ut);
            // Feet and fractional inches has no single symbol, so feet is reported instead, with
            // "ft" as the fallback.
            if (formatOptions.GetUnitTypeId().TypeId == UnitTypeId.FeetFractionalInches.TypeId) 
            { 
                formatOptions = new FormatOptions(UnitTypeId.Feet); 
                if (!formatOptions.GetSymbolTypeId().Empty()) { return LabelUtils.GetLabelForSymbol(formatOptions.GetSymbolTypeId()); } 
                return "ft";
            }
            // A unit that can show a symbol returns that symbol's label. A unit without one, or
            // with no symbol chosen, gives the N/A default text.
            if (formatOptions.CanHaveSymbol()) 
            { 
                if (!formatOptions.GetSymbolTypeId().Empty()) { return LabelUtils.GetLabelForSymbol(formatOptions.GetSymbolTypeId()); } 
                return CobieResources.DefaultText_NA;
            }
            return CobieResources.DefaultText_NA;
        }

        private string GetExportFromSpaceData(Document revDoc, SpaceData sd, ParameterMap docParameterMap, SettingManager settings, ref List<string> errorParams)
        {
            // SpaceData.ID is looked up in revDoc. A space deleted from the model gives null, and
            // then an empty name rather than an error.
            Element spaceElem = revDoc.GetElement(sd.ID);
            if (spaceElem != null)
            {
                return ExportValueUtilities.GetExportParameterValue(spaceElem, "COBie.Space.Name", docParameterMap, settings, ref errorParams);
            }
            return string.Empty;
        }

        private XYZ GetBoundingBoxCenter(BoundingBoxXYZ box, double? zOverride = null)
        {
            // The centre is computed as max minus half the span, which equals (min + max) / 2. For
            // example, 2..10 gives 6.
            double x = box.Max.X - (box.Max.X - box.Min.X) / 2;
            double y = box.Max.Y - (box.Max.Y - box.Min.Y) / 2;
            double z = box.Max.Z - (box.Max.Z - box.Min.Z) / 2;
            // Levels pass zOverride to put the point at their elevation, while other callers keep
            // the box's middle height.
            if (zOverride != null)
            {
                z = Convert.ToDouble(zOverride);
            }
            return new XYZ(x, y, z);
        }

        /// <summary>
        /// Gets the IFC class name of an element, from its IfcExportAs parameter or from the category map
        /// </summary>
        [NotNull]
        private string GetIfcClass([NotNull]Element e)
        {
            if (e == null) { throw new ArgumentNullException(nameof(e)); }
            // A non-blank text IfcExportAs parameter, matched whatever its capitalization, takes
            // precedence over the category map.
            Parameter p = ExportValueUtilities.FindBestParameterCaseInsensitive(e, "IfcExportAs");
            if (p != null)
            {
                if (p.StorageType == StorageType.String && !string.IsNullOrWhiteSpace(p.AsString()))
                {
                    return p.AsString();
                }
            }

            // The map is loaded once and kept in a static field. If it fails to load it stays null
            // and is retried on the next call, and the category name is used until then.
            if (_ifcClassMap == null)
            {
                _ifcClassMap = GetIfcMap();
            }

            //If we don't have the map or the element doesn't have a valid category or there isn't a valid IFC name for the category, we'll just use the category name
            if (_ifcClassMap == null || e.Category == null || !Enum.IsDefined(typeof(BuiltInCategory), e.Category.Id.IntegerValue) || !_ifcClassMap.ContainsKey((BuiltInCategory)e.Category.Id.IntegerValue))
            {
                // A category missing from the map falls back to the category name, and an element
                // without a category to its full .NET type name.
                if (!string.IsNullOrEmpty(e.Category?.Name))
                {
                    return e.Category.Name;
                }
                return e.GetType().ToString();
            }
            // On a map hit, the IFC class listed for the element's built-in category is returned.
            return _ifcClassMap[(BuiltInCategory)e.Category.Id.IntegerValue];
        }
        /// <summary>
        /// Reads Resources/IfcClassMap.csv beside the assembly into a map from category to IFC
        /// class. Returns null when the file is missing or reading fails, and GetIfcClass then
        /// retries on its next call.
        /// </summary>
        [CanBeNull]
        private static Dictionary<BuiltInCategory, string> GetIfcMap()
        {
            //Get Resources/IfcClassMap.csv location
            string csv = Path.Combine(Path.GetDirectoryName(typeof(CmdExport).Assembly.Location) ?? throw new InvalidOperationException("Failed to get executing directory"), "Resources", "IfcClassMap.csv");
            try
            {
                if (!File.Exists(csv))
                {
                    return null;
                }
                Dictionary<BuiltInCategory, string> retVal = new Dictionary<BuiltInCategory, string>();
                // Skips empty lines, lines of only commas, and lines starting with '#'. The class
                // name comes from the third column, and rows with fewer than three columns or an
                // unknown category are ignored. A category listed twice makes Add throw, which
                // ends with null.
                foreach (string line in File.ReadLines(csv).Where(x => !string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(x.Trim(',')) && x[0] != '#'))
                {
                    // Fields are split on every comma with no quoting, and only the first and
                    // third are read, so "OST_Doors,Doors,IfcDoor" maps OST_Doors to IfcDoor.
                    // Enum.TryParse is case-sensitive here and also accepts a numeric value.
                    string[] csvParts = line.Split(',');
                    if (csvParts.Length > 2 && Enum.TryParse(csvParts[0], out BuiltInCategory bic)) 
                    { 
                        retVal.Add(bic, csvParts[2]); 
                    }
                }
                return retVal;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets all the parameter names to export for a given parameter type
        /// </summary>
        /// <param name="stgs">Extension setting manager</param>
        /// <param name="bic">Revit Built in category id</param>
        /// <param name="pType">Type of parameters (attribute)</param>
        private List<string> GetExportableParams(SettingManager stgs, BuiltInCategory bic, ParameterTypes pType)
        {
            // Takes the first attribute entry whose BicId equals the category's integer value.
            // With none, cpd is null and the method returns null.
            CategoryParameterData cpd = stgs.Attributes.FirstOrDefault(x => x.BicId == (int)bic);
            ParamList pl = cpd?.ParamLists.FirstOrDefault(x => x.ParamType == pType);
            if (pl == null)
            {
                return null;
            }
            // Only ticked parameters are returned, in stored order. A list with nothing ticked
            // gives an empty list, not null, so SetAttributes writes no rows.
            return pl.Params.Where(x => x.IsChecked).Select(x => x.ParamName).ToList();
        }
    }
}
