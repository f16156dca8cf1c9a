/*
 * Runs view-related checks on the Revit document given to the constructor, each filling a Check's
 * result list with one row per matching view. The two view scans start from
 * ObjectRetrieval.GetAllViews and drop templates and schedules, while the legend check collects
 * View elements directly. Every method sets a Count result condition. Any exception is logged and
 * turned into a localized ErrorMessage instead of propagating, and rows added before it stay in
 * the list.
 */
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using static JALRANIX.BIT.ModelChecker.API.SharedData;
using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;
using Autodesk.Revit.DB;
using ElementData = JALRANIX.BIT.ModelChecker.API.DataModel.ElementData;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
    public class ViewsChecks : IViewsChecks
    {
        [NotNull] private readonly Document _doc;

        public ViewsChecks([NotNull] Document doc)
        {
            // A null document throws here at construction.
            _doc = doc ?? throw new System.ArgumentNullException(nameof(doc));
        }

        public void ViewsNotOnSheets(Check ck)
        {
            try
            {
                ck.ResultCondition = ResultConditions.Count;

                // A view counts as not on a sheet when its sheet number parameter is null or
                // empty; schedules and templates are never listed.
                List<View> viewCol = ObjectRetrieval.GetAllViews(_doc, true)
                    .Where(x => !x.IsTemplate).Where(x => !(x is ViewSchedule))
                    .Where(x => string.IsNullOrEmpty(x.get_Parameter(BuiltInParameter.VIEWER_SHEET_NUMBER).AsString()))
                    .ToList();

                foreach (var v in viewCol)
                {
                    var data = new ElementDataRevit
                    {
                        Name = UtilityRevit.GetViewName(v), ID = v.Id.IntegerValue,
                        AllowShow = false
                    };

                    ck.CheckResult.ListItems.Add(data);
                }
            }
            catch (System.Exception e)
            {
                Log.AddLine(string.Format("Exception in views on sheets: {0}", e), true,
                    nameof(ViewsNotOnSheets));
                ck.CheckResult.ErrorMessage = string.Format(
                    MCResources.Warning_ViewsOnSheetsFailed, e);
            }
        }

        public void ViewsHiddenElements(Check ck)
        {
            try
            {
                ck.ResultCondition = ResultConditions.Count;

                List<View> viewCol = ObjectRetrieval.GetAllViews(_doc, true)
                    .Where(x => !x.IsTemplate)
                    .Where(x => !(x is ViewSchedule))
                    .ToList();

                // Instances are gathered once and reused for every view; elements without a
                // category and those in the categories with ids -2000278 and -2000500 are left
                // out.
                List<Element> instCol = ObjectRetrieval
                    .GetAllPlacedInstances(_doc, ObjectRetrieval.CurveOption.Any,
                        true, true, true, true)
                    .Where(x => x.Category != null && x.Category.Id.IntegerValue != -2000278 &&
                                x.Category.Id.IntegerValue != -2000500)
                    .ToList();

                foreach (var v in viewCol)
                {
                    // IsHidden runs once per instance per view, so the work grows with views times
                    // instances; e.g. 3 views and 1000 instances make 3000 calls.
                    int hiddenCount = instCol.Count(x => x.IsHidden(v));
                    // Views with no hidden element get no row, so an empty list means nothing is
                    // hidden in any listed view.
                    if (hiddenCount > 0)
                    {
                        var data = new ElementDataRevit
                        {
                            Name = UtilityRevit.GetViewName(v), ID = v.Id.IntegerValue,
                            AllowShow = false, ItemsCount = hiddenCount
                        };

                        ck.CheckResult.ListItems.Add(data);
                    }
                }

                // Each view's count is its number of hidden elements.
                ck.CheckResult.ShowCountColumn = true;
            }
            catch (System.Exception e)
            {
                Log.AddLine(string.Format("Exception in views hidden elements: {0}", e), true,
                    nameof(ViewsHiddenElements));
                ck.CheckResult.ErrorMessage = string.Format(
                    MCResources.Warning_ViewsHiddenElementsFailed, e);
            }
        }

        public void Legends(Check ck)
        {
            try
            {
                ck.ResultCondition = ResultConditions.Count;

                // Takes every View whose ViewType is Legend, in collector order and unsorted;
                // unlike the rows of the other view checks, these allow showing.
                IEnumerable<View> legends = new FilteredElementCollector(_doc).OfClass(typeof(View))
                    .Cast<View>().Where(x => x.ViewType == ViewType.Legend);
                foreach (var v in legends)
                {
                    var data = new ElementDataRevit
                    {
                        Name = v.Name, ID = v.Id.IntegerValue, AllowShow = true
                    };

                    ck.CheckResult.ListItems.Add(data);
                }
            }
            catch (System.Exception e)
            {
                Log.AddLine(string.Format("Exception in legends: {0}", e), true, nameof(Legends));
                ck.CheckResult.ErrorMessage = string.Format(
                    MCResources.Warning_LegendsFailed, e);
            }
        }
    }
}
