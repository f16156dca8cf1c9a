/*
 * Two prebuilt checks that fill a Check's result from the document's user worksets. One lists
 * every user workset, optionally with its count of non-type elements. The other lists elements
 * placed on the workset whose name contains both the level and grid labels, excluding levels and
 * grids themselves. Both first set ResultCondition to NoResults and report a non-workshared model
 * through ResultCustomValue. Any exception is logged and written to ErrorMessage rather than
 * rethrown.
 */
using System;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using JALRANIX.BIT.ModelChecker.API.Localization;
using static JALRANIX.BIT.ModelChecker.API.SharedData;
using JALRANIX.BIT.ModelChecker.API.Services;
using Autodesk.Revit.DB;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
	/// <summary>
	/// Prebuilt check helpers for workshared Revit models.
	/// </summary>
	public class WorkShareChecks : IWorkShareChecks
	{
		[NotNull] private readonly Document _doc;

		public WorkShareChecks([NotNull] Document doc)
		{
			_doc = doc ?? throw new ArgumentNullException(nameof(doc));
		}

		public void Worksets(Check ck)
		{
			try
			{
				// Missing or wrongly typed options throw here and end up in the catch below, so
				// ErrorMessage names the actual options type or "null".
				OptionsWorksets worksetOptions = ck.PrebuiltOptions as OptionsWorksets;
				if (worksetOptions == null)
				{
					throw new InvalidOperationException("Could not run Worksets, options was not properly set. (" + (ck.PrebuiltOptions == null ? "null" : ck.PrebuiltOptions.GetType().ToString()) + ")");
				}
				ck.ResultCondition = ResultConditions.NoResults;
				if (_doc.IsWorkshared)
				{
					FilteredWorksetCollector worksetCollector = new FilteredWorksetCollector(_doc);
					// Restricts the collector to user-created worksets, leaving out worksets of
					// other kinds.
					worksetCollector.OfKind(WorksetKind.UserWorkset);
					foreach (Workset workset in worksetCollector.ToList())
					{
						ElementDataRevit row = new ElementDataRevit { Name = workset.Name, ID = workset.Id.IntegerValue, AllowShow = false };
						if (worksetOptions.ShowCounts)
						{
							// Counts every non-type element on this workset, using a separate
							// collector for each workset.
							row.ItemsCount = new FilteredElementCollector(_doc).WhereElementIsNotElementType().WherePasses(new ElementWorksetFilter(workset.Id)).Count();
						}
						ck.CheckResult.ListItems.Add(row);
					}
					// Set once after the loop whenever counts were requested, even if no user
					// worksets were found.
					if (worksetOptions.ShowCounts)
					{
						ck.CheckResult.ShowCountColumn = true;
					}
				}
				else
				{
					ck.CheckResult.ResultCustomValue = MCResources.DefaultText_NotWorkshared;
				}
			}
			catch (Exception ex)
			{
				Log.AddLine($"Exception in worksets: {ex}", true);
				ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_CheckWorksetsFailed, ex);
			}
		}

		public void WorksetPlacement(Check ck)
		{
			try
			{
				ck.ResultCondition = ResultConditions.NoResults;
				if (_doc.IsWorkshared)
				{
					// Both names are lowercased before matching; with labels "Level" and "Grid", a
					// workset named "Shared Levels and Grids" is the first match and is the one
					// checked.
					Workset checkWorkset = new FilteredWorksetCollector(_doc).OfKind(WorksetKind.UserWorkset).FirstOrDefault(x => x.Name.ToLower().Contains(Common.API.Localization.CommonResources.Label_Level.ToLower()) && x.Name.ToLower().Contains(MCResources.Label_Grid.ToLower()));
					if (checkWorkset != null)
					{
						// Keeps elements that have a category and a valid created phase and are
						// not levels or grids; whatever remains is listed as misplaced.
						var worksetElements = from x in new FilteredElementCollector(_doc).WherePasses(new ElementWorksetFilter(checkWorkset.Id))
											  where x.Category != null && x.CreatedPhaseId.IntegerValue != ElementId.InvalidElementId.IntegerValue && !UtilityRevit.CompareCategory(x.Category, BuiltInCategory.OST_Levels) && !UtilityRevit.CompareCategory(x.Category, BuiltInCategory.OST_Grids)
											  select x;
						foreach (Element item in worksetElements.ToList())
						{
							// Skips elements whose lowercased category name contains the
							// analytical tag label; the tag is compared as stored, without being
							// lowercased.
							if (!item.Category.Name.ToLower().Contains(MCResources.Label_AnalyticalCategoryTag))
							{
								ElementDataRevit row = new ElementDataRevit { Name = UtilityRevit.GetElementDisplayName(item), ID = item.Id.IntegerValue, AllowShow = true };
								ck.CheckResult.ListItems.Add(row);
							}
						}
					}
					else
					{
						// A missing level-and-grid workset is reported as an error rather than as
						// an empty list.
						ck.CheckResult.ErrorMessage = MCResources.Warning_LevelAndGridWorksetNotFound;
					}
				}
				else
				{
					ck.CheckResult.ResultCustomValue = MCResources.DefaultText_NotWorkshared;
				}
			}
			catch (Exception ex)
			{
				Log.AddLine($"Exception in workset placement: {ex}", true);
				ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_WorksetPlacementFailed, ex);
			}
		}
	}
}
