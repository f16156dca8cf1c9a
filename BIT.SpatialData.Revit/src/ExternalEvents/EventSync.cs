/*
 * Runs a spatial-data sync when Revit raises this external event: the caller sets ActiveVM and
 * SpatialDataSyncService, and may fill OtherParameters, before raising it. Execute passes the view
 * model's checked mappings to the service, which copies values from areas to rooms or from rooms
 * to areas inside one transaction. The service's ProgressChanged event drives a progress dialog
 * during the run. After the commit, the view model reloads its spatial data, and any unsynced
 * parameters or warnings are shown in message boxes. Errors raised after the initial checks are
 * shown to the user and are not rethrown.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.SpatialData.API.DataModel;
using JALRANIX.BIT.SpatialData.API.Localization;
using JALRANIX.BIT.SpatialData.API.Services;
using JALRANIX.BIT.SpatialData.Core.ViewModel.Execute;
using JALRANIX.BIT.StandardizedData.API.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JALRANIX.BIT.SpatialData.Revit.ExternalEvents
{
    /// <summary>
    /// Revit calls Execute through IExternalEventHandler, which gives the handler a valid API
    /// context for opening the transaction.
    /// </summary>
    public class EventSync : IExternalEventHandler
    {
        public SyncVM ActiveVM { get; set; }

        /// <summary>
        /// Created empty in the constructor and read-only, so callers add to it but cannot replace
        /// it; it is passed unchanged to both sync directions.
        /// </summary>
        public List<ParameterSetting> OtherParameters { get; }

        public ISpatialDataSyncService SpatialDataSyncService { get; set; }

        public EventSync() : base()
        {
            OtherParameters = new List<ParameterSetting>();
        }

        public void Execute(UIApplication app)
        {
            // This check runs before the try block, so its exception goes back to Revit and is not
            // turned into a message box.
            if (ActiveVM == null || OtherParameters == null || SpatialDataSyncService == null)
            {
                throw new InvalidOperationException("VM, Sync Service and Config must be set to sync");
            }

            Dlg_Progress progressDialog = new Dlg_Progress(string.Format(CommonResources.Label_DialogTitleFormat,
                CommonResources.Application_Title_SD_Short));
            // Taken off again at the end, so that a later run doesn't drive this run's closed dialog.
            ProgressChangedDelegate progressChanged = (double percent, string description) =>
            {
                progressDialog.UpdateProgress(percent, description);
            };
            try
            {
                // The handler is attached before the dialog is shown, so progress reported from
                // the start of the sync reaches the dialog.
                SpatialDataSyncService.ProgressChanged += progressChanged;
                progressDialog.Show();

                List<string> notSyncedParameters;
                List<string> warnings;

                // If the service throws, Commit is skipped, and disposing the uncommitted
                // transaction rolls back any partial changes.
                using (var transaction = new Transaction(app.ActiveUIDocument.Document, SpatialDataResources.TransactionName_SyncSpatialData))
                {
                    transaction.Start();

                    // PushToRooms chooses the direction, and unchecked mappings are filtered out;
                    // the BlanksOnly and SyncOtherValues flags go to the service as they are.
                    if (ActiveVM.PushToRooms)
                    {
                        SpatialDataSyncService.SyncFromAreasToRooms(ActiveVM.Mappings
                            .Where(x => x.IsChecked)
                            .Select(x => x.Mapping),
                            OtherParameters,
                            ActiveVM.BlanksOnly,
                            ActiveVM.SyncOtherValues,
                            out notSyncedParameters,
                            out warnings);
                    }
                    else
                    {
                        SpatialDataSyncService.SyncFromRoomsToAreas(ActiveVM.Mappings
                            .Where(x => x.IsChecked)
                            .Select(x => x.Mapping),
                            OtherParameters,
                            ActiveVM.BlanksOnly,
                            ActiveVM.SyncOtherValues,
                            out notSyncedParameters,
                            out warnings);
                    }

                    transaction.Commit();
                }

                // This runs after the commit, so the view model reloads the values just written.
                ActiveVM.UpdateSpatialData();

                // The dialog is closed before any message box opens, so it does not stay up behind
                // a modal prompt.
                progressDialog.Close();

                // Each failed parameter goes on its own line, so the names "A" and "B" appear as
                // "A\nB" in the description.
                if (notSyncedParameters.Any())
                {
                    AutodeskMessagebox.Show(
                        Title: CommonResources.Application_Title_SD_Short,
                        Header: SpatialDataResources.Error_SyncFailed_Title,
                        Text: string.Format(SpatialDataResources.Error_SyncFailed_Description, string.Join("\n", notSyncedParameters)));
                }

                if (warnings.Any())
                {
                    AutodeskMessagebox.Show(
                        Title: CommonResources.Application_Title_SD_Short,
                        Header: SpatialDataResources.Warning_SyncIncomplete_Title,
                        Text: string.Format(SpatialDataResources.Warning_SyncIncomplete_Description, string.Join("\n", warnings)));
                }
            }
            catch (Exception e)
            {
                try
                {
                    progressDialog.Close();
                }
                catch { }

                AutodeskMessagebox.Show(
                    Title: CommonResources.Application_Title_SD_Short,
                    Header: SpatialDataResources.Error_SyncDataFailed_Title,
                    Text: string.Format(SpatialDataResources.Error_SyncDataFailed_Description, e.Message));
            }
            finally
            {
                // This runs on both success and failure, so the service never keeps a reference to
                // this run's dialog.
                SpatialDataSyncService.ProgressChanged -= progressChanged;
            }
        }

        /// <summary>
        /// The transaction name also serves as the handler's name.
        /// </summary>
        public string GetName()
        {
            return SpatialDataResources.TransactionName_SyncSpatialData;
        }
    }
}
