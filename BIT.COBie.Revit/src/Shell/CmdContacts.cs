#region Namespaces

using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Services;
using JALRANIX.BIT.COBie.Core;
using JALRANIX.BIT.COBie.Core.Contacts;
using JALRANIX.BIT.COBie.Revit.API;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System;
using System.Windows.Interop;

#endregion Namespaces

namespace JALRANIX.BIT.COBie.Revit.Shell
{
    /// <summary>
    /// Entrance point from the Extenal Command in Revit. When the COBie contact menu option
    /// is selected in Revit, this command will be invoked eventually.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdContacts : IExternalCommand
    {
        #region Methods

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Returns Failed before any settings are read when the active document fails
            // validation.
            if (!SharedRevit.ValidateDocument(commandData.Application.ActiveUIDocument.Document))
                return Result.Failed;

            Document doc = commandData.Application.ActiveUIDocument.Document;
            // Get service containing application data and settings
            ISettingsService settingService = UtilityRevit.GetDocumentRepository(doc);
            _revApp = commandData.Application;
            // Assign VM to Database containing Contacts information
            ContactDialogVM vm = settingService.Contacts.Clone();
            vm.Clean();
            // Assign local function to VM delegate for Saving Contacts
            vm.SaveContacts += (sender => { settingService.Contacts = sender; settingService.Save(); });
            // Assign local function to VM delegate for Getting Contact Classification
            vm.GetContactClassification += Vm_GetContactClassification;

            // Start dialog
            Wnd_Contacts wndContacts = new Wnd_Contacts(vm, settingService.Settings);
            // WindowInteropHelper ties the WPF dialog to Revit's main window handle, so the dialog
            // stays in front of Revit and modal to it.
            WindowInteropHelper window = new WindowInteropHelper(wndContacts);
            window.Owner = _revApp.MainWindowHandle;
            try
            {
                wndContacts.ShowDialog();
            }
            catch (Exception)
            {
            }
            // Succeeded is returned even when the dialog threw, since the exception is swallowed.
            return Result.Succeeded;
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Static so the classification handler can reach the application; each Execute overwrites
        /// it with the current one.
        /// </summary>
        static UIApplication _revApp;

        #endregion Fields

        #region Local Functions

        // Wrapper to utility function
        private void Vm_GetContactClassification(ContactDialogVM sender, Contact contact)
        {
            SharedRevit.GetContactClassification(contact, _revApp);
        }

        #endregion Local Functions
    }
}
