/*
 * Runs the Revit command that opens the zone manager and stores the resulting zone data in the
 * document's extensible storage. Every model change made while the dialog is open happens inside a
 * transaction group that is rolled back once it closes. The zone data is then saved through
 * DataRepositoryExtensibleStorage, either after an accepted dialog or from data already captured
 * if the dialog closed another way. A save failure is shown as a warning and the command still
 * reports success.
 */
using System.Linq;
using JALRANIX.BIT.COBie.Revit.API;
using JALRANIX.BIT.COBie.Core.Zone_Manager;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using JALRANIX.BIT.COBie.Revit.Zone_Manager;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.COBie.API.Localization;

namespace JALRANIX.BIT.COBie.Revit.Shell
{
    [Transaction(TransactionMode.Manual)]
    public class CmdZones : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!SharedRevit.ValidateDocument(commandData.Application.ActiveUIDocument.Document))
            {
                return Result.Failed;
            }

            var _revDoc = commandData.Application.ActiveUIDocument.Document;
            var settings = UtilityRevit.GetDocumentRepository(_revDoc);
            var ext = new DataRepositoryExtensibleStorage(_revDoc);
            // The group wraps all work the zone manager does on the model so that all of it can be
            // discarded together.
            using (var zoneTemp = new TransactionGroup(_revDoc, "temp"))
            {
                zoneTemp.Start();
                var zonevm = new ZoneManagerVM(new ZoneConnector(_revDoc, ext, null),
                                               settings.Settings.IDType == IDStyle.Numbered);

                // Only contact email values are offered as zone contact options.
                foreach (var item in settings.Contacts.Contacts.Select(x => x.Email.Value))
                {
                    zonevm.ContactOptions.Add(item);
                }

                var dlg = new Wnd_ZoneManager(zonevm);
                var dlg_result = dlg.ShowDialog();
                // Rolled back on every close, whether accepted or not, and before any save, so
                // nothing the dialog did to the model is kept.
                zoneTemp.RollBack();
                Exception error = null;
                // An accepted dialog first captures its current state into TempSaveData, then
                // saves it.
                if (dlg_result == true) //Save the data to a temp variable
                {
                    zonevm.SaveTempData();
                    try
                    {
                        ext.SaveZoneData(zonevm.TempSaveData);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                else if (zonevm.TempSaveData != null)   //Save it if the dialog is closed via other pathways 
                {
                    // Reached when the dialog was not accepted but TempSaveData already holds
                    // data, which is then saved as well.
                    try
                    {
                        ext.SaveZoneData(zonevm.TempSaveData);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                // Any exception from either save path is held here and shown once, with its text
                // formatted into the warning message.
                if (error != null)
                {
                    AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short,
                                            CommonResources.Warning_FailedTitle,
                                            string.Format(CobieResources.Warning_SaveZonesFailed, error),
                                            AutodeskMessagebox.AutodeskMessageboxImages.Warning,
                                            null,
                                            AutodeskMessagebox.AutodeskMessageboxResults.Cancel,
                                            AutodeskMessagebox.AutodeskMessageboxResults.Cancel);
                }
            }

            return Result.Succeeded;
        }
    }
}
