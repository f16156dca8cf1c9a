using System;
using System.Linq;
using System.Windows.Interop;
using System.Xml;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Services;
using JALRANIX.BIT.COBie.API.Services.Implementation;
using JALRANIX.BIT.COBie.Core.Settings;
using JALRANIX.BIT.COBie.Revit.API;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using JALRANIX.BIT.Common.API.Localization;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static JALRANIX.BIT.COBie.API.Enums;

namespace JALRANIX.BIT.COBie.Revit.Shell
{
    /// <summary>
    /// Loads the settings, contacts and parameter map of a COBie settings file into the project,
    /// replacing what it holds or added to it.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdImportSettings : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!SharedRevit.ValidateDocument(commandData.Application.ActiveUIDocument.Document))
            {
                return Result.Failed;
            }

            Document doc = commandData.Application.ActiveUIDocument.Document;
            var fileDlg = new Microsoft.Win32.OpenFileDialog { Filter = "COBie settings (*.xml)|*.xml" };
            if (fileDlg.ShowDialog() != true)
            {
                return Result.Cancelled;
            }

            SettingsConfiguration config;
            try
            {
                config = Core.UIUtility.GetSettingsConfiguration(fileDlg.FileName);
            }
            catch (Exception ex)
            {
                TaskDialog.Show(CommonResources.Application_Title_CE_Short, ex.Message);
                return Result.Failed;
            }

            var dlg = new Dlg_SettingsFile(config, true);
            new WindowInteropHelper(dlg) { Owner = commandData.Application.MainWindowHandle };
            if (dlg.ShowDialog() != true)
            {
                return Result.Cancelled;
            }

            ImportSettings(doc, fileDlg.FileName, dlg.Mode);
            return Result.Succeeded;
        }

        /// <summary>
        /// Reads the file's contacts, map and settings and saves them to the document's repository:
        /// Replace takes each part that the file holds; AddIgnore adds the contacts (by e-mail) and
        /// mappings (by root parameter) that the project lacks and keeps its settings; AddOverwrite
        /// adds them too, the file's winning, and takes the file's settings.
        /// </summary>
        public static void ImportSettings(Document doc, string path, ImportMode mode)
        {
            var xDoc = new XmlDocument();
            xDoc.Load(path);
            ISettingsService repository = UtilityRevit.GetDocumentRepository(doc);
            var builtInCategoryService = new BuiltInCategoryService();
            var serializer = new XmlSerializer(builtInCategoryService, new CategoryDataService(doc));

            var contacts = serializer.DeSerializeContacts(xDoc);
            if (contacts != null)
            {
                if (mode == ImportMode.Replace)
                {
                    repository.Contacts = contacts;
                }
                else
                {
                    foreach (var contact in contacts.Contacts)
                    {
                        var existing = repository.Contacts.Contacts.FirstOrDefault(x => x.EmailText == contact.EmailText);
                        if (existing != null && mode == ImportMode.AddIgnore) continue;
                        if (existing != null) repository.Contacts.Contacts.Remove(existing);
                        repository.Contacts.Contacts.Add(contact);
                    }
                }
            }

            var map = serializer.DeSerializeParameterMap(xDoc);
            if (map != null)
            {
                if (mode == ImportMode.Replace)
                {
                    repository.ParameterMap = map;
                }
                else
                {
                    foreach (var mapping in map.Mappings.ToList())
                    {
                        var existing = repository.ParameterMap.Mappings.FirstOrDefault(x => x.RootParameterName == mapping.RootParameterName);
                        if (existing != null && mode == ImportMode.AddIgnore) continue;
                        if (existing != null) repository.ParameterMap.Mappings.Remove(existing);
                        repository.ParameterMap.Mappings.Add(mapping);
                    }
                }
            }

            if (mode != ImportMode.AddIgnore)
            {
                // The settings' attribute lists are read against the map they go with.
                var template = new CategoryParameterDataService(doc, builtInCategoryService).GetParameterData(repository.ParameterMap.Mappings);
                repository.Settings = serializer.DeSerializeSettings(xDoc, template) ?? repository.Settings;
            }

            repository.Save();
        }
    }
}
