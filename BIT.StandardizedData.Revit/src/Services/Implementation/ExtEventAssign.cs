/*
 * Revit's handler for the assign external event. Execute takes the database tab, system and value
 * selected in the shared manager and returns quietly if any is missing. It works out the target
 * ids, binds the database's shared parameters from its workbook, and writes the value, plus COBie
 * parameters if chosen, in one transaction. Afterwards it either lists the errors or tells the
 * database view model that the value was assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.StandardizedData.API.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core;
using JALRANIX.BIT.StandardizedData.Core.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using JALRANIX.BIT.StandardizedData.Revit.API.Services;
using JALRANIX.BIT.StandardizedData.Revit.API.Services.Implementation;
using INotifyService = JALRANIX.BIT.ClassificationManager.API.Services.INotifyService;
using static JALRANIX.BIT.ClassificationManager.API.Enums;

namespace JALRANIX.BIT.StandardizedData.Revit.Services.Implementation
{
    /// <summary>
    /// Writes the value chosen in the manager, in a Revit API context: to the selection, to the
    /// family's types or to the project, after the database's shared parameters are bound.
    /// </summary>
    public class ExtEventAssign : IExternalEventHandler
    {
        private readonly IApplyService _applyService;
        private readonly INotifyService _notifyService;

        public ExtEventAssign(IApplyService applyService, INotifyService notifyService = null)
        {
            _applyService = applyService ?? throw new ArgumentNullException(nameof(applyService));
            _notifyService = notifyService ?? new NotifyService();
        }

        public string GetName() => CMResources.Name_ExternalEvent_Assign;

        public void Execute(UIApplication app)
        {
            var manager = ServiceManagerStandardizedData.ManagerService.GetManager();
            var db = manager.SelectedMainTab as ClassificationDatabaseVM;
            var system = manager.SelectedSystem?.System;
            var value = manager.SelectedSystem?.SelectedValue;
            var uiDoc = app.ActiveUIDocument;
            if (db == null || system == null || value == null || uiDoc == null)
                return;

            var doc = uiDoc.Document;
            // With ApplyAll, each id whose element has a valid type id is replaced by that type
            // id, and Distinct merges the repeats: three walls of two types give two ids. Ids with
            // no element or no type stay as they are.
            var ids = uiDoc.Selection.GetElementIds().ToList();
            // Assign Similar Types: the value goes to the types of the selected elements, and so to
            // every instance of them.
            if (manager.ApplyAll)
                ids = ids.Select(x => doc.GetElement(x)?.GetTypeId() is ElementId t && t != ElementId.InvalidElementId ? t : x).Distinct().ToList();

            // In a project, an empty selection stops with a warning unless the system has the
            // project function. A family document goes on without a selection.
            if (!doc.IsFamilyDocument && system.Function != SystemFunctions.ProjectFunction && !ids.Any())
            {
                _notifyService.ShowMessageWithDescription(CMResources.Name_ExternalEvent_Assign, CMResources.Warning_NoInstances, CMResources.Warning_SelectionSkip);
                return;
            }

            // Binding runs its own transaction, before the values are written.
            var file = new ExcelFileService().ReadFile(new LocalCacheService(new FileDownloader()).GetLocalPathLocation(db.DB)).Result;
            // Execute is synchronous, so the workbook read above is waited on through Result, and
            // a failed read surfaces as an AggregateException.
            new ModelSetupService(new ParameterDataProvider(), new SharedParameterService(new CategorySetService(doc)), _notifyService)
                .BindParametersFromDb(doc, file);

            var errors = new List<Exception>();
            var noInstanceTypes = new List<string>();
            // Stays empty when COBie writing is off, so the AddRange after the commit always has a
            // list.
            var cobieErrors = new List<Exception>();
            using (var t = new Transaction(doc, CMResources.TransactionName_SetClassifications))
            {
                t.Start();
                List<Exception> setErrors;
                if (doc.IsFamilyDocument)
                {
                    _applyService.SetFamilyEntry(doc, system, value, manager.BlankOnly, out setErrors);
                    if (manager.SetCOBieParameters)
                        _applyService.SetFamilyCobie(doc, system, value, manager.BlankOnly, out cobieErrors);
                }
                else
                {
                    _applyService.SetProjectEntry(doc, system, value, manager.BlankOnly, ids, out setErrors, out noInstanceTypes);
                    if (manager.SetCOBieParameters)
                        _applyService.SetProjectCobie(doc, system, value, manager.BlankOnly, ids, out cobieErrors);
                }

                // Failures returned in the out lists do not stop the commit; they are gathered and
                // shown afterwards.
                t.Commit();
                errors.AddRange(setErrors);
                errors.AddRange(cobieErrors);
            }

            // All types that have no instances become one extra error naming them, for example "A,
            // B" for types A and B.
            if (noInstanceTypes.Any())
                errors.Add(new Exception(CMResources.Label_InvalidTypes + " " + string.Join(", ", noInstanceTypes)));

            if (errors.Any())
                _notifyService.ShowErrors(CMResources.Label_ParameterSetErrors, errors);
            else
                db.NotifyAssigned(value);
        }
    }
}
