/*
 * Shows the COBie settings stored in the active document as raw XML in a feedback dialog. It reads
 * them through DataRepositoryExtensibleStorage.
 */
#region Namespaces

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using static JALRANIX.BIT.COBie.API.SharedData;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.Core.QC;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
#endregion

namespace JALRANIX.BIT.COBie.Revit.QC
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class CmdShowSettings : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            DataRepositoryExtensibleStorage myDataRepository = new DataRepositoryExtensibleStorage(commandData.Application.ActiveUIDocument.Document);
            // When no settings are stored the dialog opens empty rather than failing on a null
            // document.
            Dlg_Feedback dlg = new Dlg_Feedback(myDataRepository.GetSettingsData()?.OuterXml ?? string.Empty);
            dlg.ShowDialog();
            return Result.Succeeded;
        }
    }
}
