using System;
using System.Windows.Interop;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Services.Implementation;
using JALRANIX.BIT.COBie.Core.Settings;
using JALRANIX.BIT.COBie.Revit.API;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JALRANIX.BIT.COBie.Revit.Shell
{
    /// <summary>
    /// Writes the project's COBie settings, contacts and parameter map to a settings file, with a
    /// title, author and description, for other projects to import.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdExportSettings : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // A document that fails the check stops the command before any dialog opens.
            if (!SharedRevit.ValidateDocument(commandData.Application.ActiveUIDocument.Document))
            {
                return Result.Failed;
            }

            Document doc = commandData.Application.ActiveUIDocument.Document;
            // Defaults shown in the dialog: the document title, the Revit user name and the
            // current time.
            var config = new SettingsConfiguration { Title = doc.Title, Author = doc.Application.Username, Date = DateTime.Now };
            var dlg = new Dlg_SettingsFile(config, false);
            // Makes Revit's main window the owner so the dialog stays in front of it; the helper
            // itself needn't be kept.
            new WindowInteropHelper(dlg) { Owner = commandData.Application.MainWindowHandle };
            // ShowDialog gives a nullable bool; both false and null count as cancel.
            if (dlg.ShowDialog() != true)
            {
                return Result.Cancelled;
            }

            // The suggested file name is the settings title.
            var fileDlg = new Microsoft.Win32.SaveFileDialog { Filter = "COBie settings (*.xml)|*.xml", FileName = config.Title };
            if (fileDlg.ShowDialog() != true)
            {
                return Result.Cancelled;
            }

            ExportSettings(doc, fileDlg.FileName, config);
            return Result.Succeeded;
        }

        /// <summary>Writes the document's settings, contacts and map with the file's description.</summary>
        public static void ExportSettings(Document doc, string path, SettingsConfiguration config)
        {
            var repository = UtilityRevit.GetDocumentRepository(doc);
            var serializer = new XmlSerializer(new BuiltInCategoryService(), new CategoryDataService(doc));
            serializer.SerializeData(repository.Contacts, repository.Settings, repository.ParameterMap,
                config.Title, config.Author, config.Description, config.ImagePath, config.Date).Save(path);
        }
    }
}
