/*
 * Runs the Revit command that writes COBie field values into the model's parameters. It builds a
 * FieldsVM from the document's stored contacts and settings, enables only the fields whose
 * parameter mapping is unambiguous, and lets the user choose values in Dlg_Update. If the user
 * accepts, UpdateService applies the choices inside one manual transaction while a progress window
 * mirrors its ProgressChanged events. Parameter and category failures are collected into two lists
 * and shown after the commit. A contacts window can be opened from the update dialog through the
 * GetContactDialog event, which rebuilds the view model's contact choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.Core;
using JALRANIX.BIT.COBie.Core.Contacts;
using JALRANIX.BIT.COBie.Core.Modify;
using JALRANIX.BIT.COBie.Revit.API;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.Common.API.Localization;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Result = Autodesk.Revit.UI.Result;

namespace JALRANIX.BIT.COBie.Revit.Shell
{
    [Transaction(TransactionMode.Manual)]
    public class CmdUpdate : IExternalCommand
    {
        /// <summary>
        /// Assigned in Execute before Dlg_Update is shown, so the contact handlers that read it
        /// later always see the active document.
        /// </summary>
        private Document _revDoc;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!SharedRevit.ValidateDocument(commandData.Application.ActiveUIDocument.Document))
            {
                return Result.Failed;
            }

            _revDoc = commandData.Application.ActiveUIDocument.Document;
            var settings = UtilityRevit.GetDocumentRepository(_revDoc);
            // Numbered IDs are used only when the stored ID style is Numbered; type names are used
            // for any system-category option other than CategoryNamesOnly.
            var useNumbers = (settings.Settings.IDType == IDStyle.Numbered);
            var useTypeNames = settings.Settings.SystemCategoryOption != SystemCategoryOptions.CategoryNamesOnly;
            var vm = new FieldsVM(settings.Contacts.Contacts, useNumbers, useTypeNames);

            vm.GetContactDialog += Vm_GetContactDialog;
            // Each field is reset to its default before its enabled state is decided.
            foreach (var field in vm.AllFields)
            {
                field.SetToDefault();
                // FirstOrDefault returns null when no mapping has this root name; that null
                // disables the field below.
                var mapping = settings.ParameterMap.Mappings.FirstOrDefault(x => x.RootParameterName == field.RootParameterName);
                var secondMapping = settings.ParameterMap.Mappings.FirstOrDefault(x => x.RootParameterName == field.SecondRootParameter);
                // A field stays enabled only if its mapping has exactly one parameter field and
                // its second mapping is either absent or also has exactly one; for example, a
                // mapping with two parameter fields disables it.
                field.IsEnabled = ((mapping != null) &&
                    (mapping.Fields.Count(x => x.IsParameter) == 1) &&
                    ((secondMapping == null) || (secondMapping.Fields.Count(x => x.IsParameter) == 1)));
                if (!field.IsEnabled)
                {
                    // Disabled fields are flagged with SetNone.
                    field.SetNone = true;
                }
            }

            var dlg = new Dlg_Update(vm);
            var dlg_result = dlg.ShowDialog();
            // A null or false dialog result counts as cancellation and nothing is written.
            if (dlg_result != true)
            { return Result.Cancelled; }

            using (var updateTransaction = new Transaction(_revDoc, CobieResources.TransactionName_UpdateParameterValues))
            {
                var prog = new Dlg_Progress(string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CE_Short));
                // Setting Owner to Revit's main window handle parents the progress window to
                // Revit; the helper variable itself is not read again.
                var h = new WindowInteropHelper(prog) { Owner = commandData.Application.MainWindowHandle };
                prog.Show();
                prog.UpdateProgress(0, CommonResources.ProgressSteps_Initializing);
                updateTransaction.Start();

                List<string> parameterSetErrors = new List<string>();
                List<string> categorySetErrors = new List<string>();
                var roomService = new RoomLocationService();
                var updateService = new UpdateService(_revDoc, roomService);
                // Forwards each percentage and description from the service straight to the
                // progress window.
                updateService.ProgressChanged += (percent, description) => { prog.UpdateProgress(percent, description); };
                updateService.UpdateModel(vm, settings.ParameterMap, settings.Settings, parameterSetErrors, categorySetErrors);

                // The commit happens even when the error lists are non-empty; failures are
                // reported afterwards instead of undoing the update.
                updateTransaction.Commit();
                prog.Close();

                // Category errors are shown first, then parameter errors, each in its own modal
                // list.
                if (categorySetErrors.Count > 0)
                {
                    var errorVm = new ErrorDialogVM()
                    {
                        Description = CobieResources.Warning_Update_CategoryErrors
                    };
                    foreach (var item in categorySetErrors)
                    {
                        errorVm.Errors.Add(item);
                    }

                    new Dlg_ErrorList(errorVm).ShowDialog();
                }

                if (parameterSetErrors.Count > 0)
                {
                    var errorVm = new ErrorDialogVM()
                    {
                        Description = CobieResources.Warning_Update_ParametersSetFailed
                    };
                    foreach (var item in parameterSetErrors)
                    {
                        errorVm.Errors.Add(item);
                    }

                    new Dlg_ErrorList(errorVm).ShowDialog();
                }
            }

            return Result.Succeeded;
        }
        /// <summary>
        /// Opens the contacts editor for the update dialog and, if it is accepted, rebuilds the
        /// contact choices on the view model.
        /// </summary>
        private void Vm_GetContactDialog(FieldsVM sender)
        {
            var settings = UtilityRevit.GetDocumentRepository(_revDoc);
            var contacts = settings.Contacts;
            // Each save from the contacts window writes the edited contacts back to the repository
            // and persists it straight away.
            contacts.SaveContacts += (c) =>
            {
                settings.Contacts = c;
                settings.Save();
            };
            contacts.GetContactClassification += Contacts_GetContactClassification;
            sender.ContactsVM = contacts;
            var dlg = new Wnd_Contacts(contacts, settings.Settings);
            var dlg_result = dlg.ShowDialog();
            if (dlg_result != true)
            { return; }
            // NullContact is always the first option, followed by the contacts sorted by email
            // text.
            sender.ContactOptions.Clear();
            sender.ContactOptions.Add(sender.NullContact);
            foreach (var item in sender.ContactsVM.Contacts.OrderBy(x => x.EmailText))
            {
                sender.ContactOptions.Add(item);
            }

            // The default selection is the first contact in the collection's own order, not the
            // sorted order, or NullContact when there are no contacts.
            var firstContact = sender.ContactsVM.Contacts.FirstOrDefault();
            sender.SelectedContact = firstContact ?? sender.NullContact;
        }
        private void Contacts_GetContactClassification(ContactDialogVM sender, Contact contact)
        {
            SharedRevit.GetContactClassification(contact, new UIApplication(_revDoc.Application));
        }
    }
}
