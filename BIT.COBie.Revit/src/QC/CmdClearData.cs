/*
 * Resets two kinds of COBie data stored in the active Revit document, settings and zones, by
 * saving null for each through DataRepositoryExtensibleStorage, then lists the outcome of both in
 * a feedback dialog. Each reset has its own try block, so a failed settings reset still lets the
 * zone reset run, and the exception text is shown to the user rather than thrown to Revit.
 */
#region Namespaces
using System;
using System.Collections.Generic;

using static JALRANIX.BIT.COBie.API.SharedData;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.Core.QC;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
#endregion

namespace JALRANIX.BIT.COBie.Revit.QC
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class CmdClearData : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            DataRepositoryExtensibleStorage ddr = new DataRepositoryExtensibleStorage(commandData.Application.ActiveUIDocument.Document);
            List<string> results = new List<string>();
            try
            {
                // Passing null is how the reset is expressed here; the success message is added
                // only if the save returns without throwing.
                ddr.SaveSettingsData(null);
                results.Add(CobieResources.Info_ResetSettingsAndContactsSuccess);
            }
            catch (Exception e)
            {
                results.Add(string.Format(CobieResources.Warning_ResetSettingsAndContactsFailed, e));
            }

            try
            {
                ddr.SaveZoneData(null);
                results.Add(CobieResources.Info_ResetZonesSuccess);
            }
            catch (Exception e)
            {
                results.Add(string.Format(CobieResources.Warning_ResetZonesFailed, e));
            }

            // Messages appear one per line, in step order, and the command returns Succeeded even
            // if both steps failed.
            Dlg_Feedback dlg = new Dlg_Feedback(string.Join(Environment.NewLine, results));
            dlg.ShowDialog();
            return Result.Succeeded;
        }
    }
}
