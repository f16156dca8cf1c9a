using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Interop;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.Core;
using JALRANIX.BIT.COBie.Core.Modify;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JALRANIX.BIT.COBie.Revit.Shell
{
    /// <summary>
    /// Adds the COBie shared parameters, with the values chosen, to the current family or to every
    /// family in a folder (backed up first).
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdFamilySetup : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // ActiveUIDocument is null when no document is open; doc is then null and the view
            // model is told the current document is no family.
            Document doc = commandData.Application.ActiveUIDocument?.Document;
            var vm = new FamilyProcessVM(doc != null && doc.IsFamilyDocument);
            foreach (var field in vm.Fields.AllFields)
            {
                // Every field starts from its default, so the window opens with default values.
                field.SetToDefault();
            }

            var wnd = new Wnd_FamilySetup(vm);
            new WindowInteropHelper(wnd) { Owner = commandData.Application.MainWindowHandle };
            if (wnd.ShowDialog() != true)
            {
                return Result.Cancelled;
            }

            // doc may be null here; SetupFamilies uses it only when the current family alone is
            // set up.
            var errors = SetupFamilies(commandData.Application.Application, doc, vm);
            if (errors.Count > 0)
            {
                var errorVm = new ErrorDialogVM { Description = "Some COBie parameters or values could not be added." };
                errors.ForEach(x => errorVm.Errors.Add(x));
                new Dlg_ErrorList(errorVm).ShowDialog();
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Sets up the current family, or each family of the folder that is saved in this version,
        /// from the COBie shared parameter file beside the services; returns what failed.
        /// </summary>
        public static List<string> SetupFamilies(Autodesk.Revit.ApplicationServices.Application app, Document doc, FamilyProcessVM vm)
        {
            var errors = new List<string>();
            var service = new FamilySetupService(app);
            // The user's shared parameter file is put back in finally, also after the early return
            // or an exception.
            var oldFile = app.SharedParametersFilename;
            try
            {
                // A null assembly folder gives an empty string, so the path becomes relative.
                app.SharedParametersFilename = Path.Combine(Path.GetDirectoryName(typeof(FamilySetupService).Assembly.Location) ?? string.Empty, "Resources", "COBie Extension Shared Parameters.txt");
                DefinitionFile df = app.OpenSharedParameterFile();
                if (vm.CurrentFamilyOnly)
                {
                    service.SetupFamily(doc, vm, df, out var famErrors);
                    // Returning here still restores the shared parameter file.
                    return famErrors;
                }

                // The backups of earlier runs ("PreCOBie <date time>" folders) are not set up again.
                var files = Directory.GetFiles(vm.FamilyPath, "*.rfa", SearchOption.AllDirectories)
                    .Where(f => !f.Substring(vm.FamilyPath.Length).Split(Path.DirectorySeparatorChar).Any(d => d.StartsWith("PreCOBie "))).ToList();
                // Files reported invalid become errors and are left out; they are matched to the
                // list by file name only.
                var invalid = service.GetInvalidFiles(files);
                errors.AddRange(invalid);
                files = files.Where(f => !invalid.Any(x => x.EndsWith(Path.GetFileName(f)))).ToList();
                // Backups are made before any family is changed, and only of the files that will
                // be set up.
                service.CreateBackups(vm.FamilyPath, files);
                foreach (var file in files)
                {
                    // One family's failure is recorded and the remaining families are still set
                    // up.
                    try
                    {
                        service.SetupFamily(file, vm, df, out var famErrors);
                        errors.AddRange(famErrors);
                    }
                    catch (Exception e)
                    {
                        errors.Add(e.Message);
                    }
                }
            }
            finally
            {
                app.SharedParametersFilename = oldFile;
            }

            return errors;
        }
    }
}
