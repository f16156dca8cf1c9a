/*
 * Lists document-wide settings of the Revit document given to the constructor as rows in a Check's
 * result: project information parameters, design options, categories with their subcategories,
 * line styles, area computation, area schemes, browser organizations and base point coordinates.
 * Each public method takes one Check, sets its ResultCondition, appends ElementDataRevit rows to
 * CheckResult.ListItems and may turn on the value or count column. The public methods don't call
 * each other, so they can run in any order. The line style check alone relies on the private
 * GetTopCategory and ExcludeLineStyle helpers. Several methods catch any exception, log it and put
 * a localized warning into CheckResult.ErrorMessage instead of rethrowing.
 */
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using static JALRANIX.BIT.ModelChecker.API.SharedData;
using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using JALRANIX.BIT.ModelChecker.API.Services;
using Autodesk.Revit.DB;
using ElementData = JALRANIX.BIT.ModelChecker.API.DataModel.ElementData;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
    /// <summary>
    /// Holds only the document; each check reads it again when run, so nothing carries over from
    /// one check to the next.
    /// </summary>
    public class SettingsChecks : ISettingsChecks
    {
        [NotNull] private readonly Document _doc;

        public SettingsChecks([NotNull] Document doc)
        {
            // A null document fails here at construction rather than later inside a check.
            _doc = doc ?? throw new System.ArgumentNullException(nameof(doc));
        }

        public void ProjectInformation(Check ck)
        {
            ck.ResultCondition = ResultConditions.Count;

            // With no project information element, one placeholder row with the invalid element
            // id, no show action and placeholder texts is added, so the list still gets a row.
            if (_doc.ProjectInformation == null)
            {
                var empty = new ElementDataRevit
                {
                    Name = MCResources.DefaultText_NoProjectInfo,
                    ID = ElementId.InvalidElementId.IntegerValue,
                    ItemsCount = 0,
                    AllowShow = false,
                    Value = MCResources.DefaultText_NoParameters
                };
                ck.CheckResult.ListItems.Add(empty);
            }
            else
            {
                foreach (Parameter p in _doc.ProjectInformation.Parameters)
                {
                    // Parameters with no storage type hold no value and are skipped; shared
                    // parameters whose name begins with the extension tag label are skipped too,
                    // while a non-shared parameter with that same prefix is still listed.
                    var allow = p.StorageType != StorageType.None;
                    if (p.IsShared && p.Definition.Name.StartsWith(MCResources.Label_ExtensionParametersStartTag))
                    {
                        allow = false;
                    }

                    if (allow)
                    {
                        // The row carries the parameter's own id, not an element id, and its value
                        // text comes from UtilityRevit.GetParamValue with both flags set.
                        var data = new ElementDataRevit
                        {
                            Name = p.Definition.Name,
                            ID = p.Id.IntegerValue,
                            AllowShow = false,
                            Value = UtilityRevit.GetParamValue(p, true, true, _doc)
                        };

                        ck.CheckResult.ListItems.Add(data);
                    }
                }
            }

            // Turns on the value column in both branches, so the placeholder text shows as well.
            ck.CheckResult.ShowValues = true;
        }

        public void DesignOptions(Check ck)
        {
            try
            {
                // A missing or wrongly typed options object throws inside the try, so it ends up
                // in the logged error message, which names the actual type or "null".
                OptionsDesignOptions ops = ck.PrebuiltOptions as OptionsDesignOptions;
                if (ops == null)
                {
                    throw new System.InvalidOperationException(
                        "Could not run DesignOption, options was not properly set. (" +
                        ((ck.PrebuiltOptions == null) ? "null" : ck.PrebuiltOptions.GetType().ToString()) + ")");
                }

                ck.ResultCondition = ResultConditions.Count;
                // Design options are listed in name order.
                foreach (DesignOption x in new FilteredElementCollector(_doc)
                             .OfClass(typeof(DesignOption)).OrderBy(x => x.Name).Cast<DesignOption>())
                {
                    var data = new ElementDataRevit
                    {
                        Name = x.Name,
                        ID = x.Id.IntegerValue,
                        AllowShow = false,
                    };

                    if (ops.ShowCounts)
                    {
                        // One extra collector runs per option, counting all non-type elements that
                        // pass an ElementDesignOptionFilter for that option's id.
                        data.ItemsCount = new FilteredElementCollector(_doc)
                            .WhereElementIsNotElementType()
                            .WherePasses(new ElementDesignOptionFilter(x.Id)).Count();
                    }

                    ck.CheckResult.ListItems.Add(data);
                }

                // The count column is shown only when counts were computed; otherwise ItemsCount
                // keeps its default.
                if (ops.ShowCounts)
                {
                    ck.CheckResult.ShowCountColumn = true;
                }
            }
            catch (System.Exception e)
            {
                // Any failure, including the options check above, is logged and reported through
                // ErrorMessage; rows added before the failure stay in the list.
                Log.AddLine(string.Format("Exception in design options: {0}", e), true,
                    nameof(DesignOptions));
                ck.CheckResult.ErrorMessage = string.Format(
                    MCResources.Warning_DesignOptionsFailed, e);
            }
        }

        public void ObjectStyles(Check ck)
        {
            ck.ResultCondition = ResultConditions.Count;

            // Keeps categories with a positive id plus the single negative id -2000196, ordered by
            // name; every other negative id is left out.
            foreach (Category c in _doc.Settings.Categories.Cast<Category>()
                         .Where(x => x.Id.IntegerValue > 0 || x.Id.IntegerValue == -2000196)
                         .OrderBy(x => x.Name))
            {
                var data = new ElementDataRevit
                {
                    Name = c.Name,
                    ID = c.Id.IntegerValue,
                    AllowShow = false
                };

                ck.CheckResult.ListItems.Add(data);

                //look through subcats
                foreach (Category sc in c.SubCategories)
                {
                    // Subcategory rows follow their parent row directly, in the order the
                    // collection yields them, and are marked by two leading spaces, e.g. parent
                    // "X" then "  Y".
                    var subdata = new ElementDataRevit
                    {
                        Name = "  " + sc.Name,
                        ID = sc.Id.IntegerValue,
                        AllowShow = false
                    };

                    ck.CheckResult.ListItems.Add(subdata);
                }
            }
        }

        public void LineStyles(Check ck)
        {
            ck.ResultCondition = ResultConditions.Count;

            // Keeps graphics styles whose category chain ends at the Lines category, drops names
            // that ExcludeLineStyle rejects, and sorts by name.
            List<GraphicsStyle> lsNames = new FilteredElementCollector(_doc)
                .OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>()
                .Where(x => GetTopCategory(x) == BuiltInCategory.OST_Lines)
                .Where(x => !ExcludeLineStyle(x.Name)).OrderBy(x => x.Name).Distinct().ToList();

            // Names already listed, so only the first style of each name gets a row; as OrderBy
            // keeps equal names in collector order, two styles both named "A" yield one row with
            // the id of whichever the collector returned first.
            List<string> addedNames = new List<string>();
            foreach (var s in lsNames)
            {
                if (!addedNames.Contains(s.Name))
                {
                    var data = new ElementDataRevit
                    {
                        Name = s.Name,
                        ID = s.Id.IntegerValue,
                        AllowShow = false
                    };

                    ck.CheckResult.ListItems.Add(data);

                    addedNames.Add(s.Name);
                }
            }
        }

        public void AreaComputation(Check ck)
        {
            // This check adds no rows, only one custom text: areas and volumes when the document
            // computes volumes, otherwise areas only.
            ck.ResultCondition = ResultConditions.OK;
            ck.CheckResult.ResultCustomValue =
                AreaVolumeSettings.GetAreaVolumeSettings(_doc).ComputeVolumes
                    ? MCResources.Label_AreasAndVolumes
                    : MCResources.Label_AreasOnly;
        }

        public void AreaSchemes(Check ck)
        {
            ck.ResultCondition = ResultConditions.Count;

            // Area schemes are listed in collector order, unsorted.
            IEnumerable<Element> vts =
                new FilteredElementCollector(_doc).OfClass(typeof(AreaScheme)).ToElements();
            foreach (var vt in vts)
            {
                var data = new ElementDataRevit
                {
                    Name = vt.Name, ID = vt.Id.IntegerValue, AllowShow = false
                };

                ck.CheckResult.ListItems.Add(data);
            }
        }

        public void BrowserOrganization(Check ck)
        {
            try
            {
                ck.ResultCondition = ResultConditions.Count;

                var list = new FilteredElementCollector(_doc).OfClass(typeof(BrowserOrganization))
                    .Cast<BrowserOrganization>();
                // Grouping by name gives one row per name, carrying the id of the first
                // organization in that group.
                var defs = list.GroupBy(x => x.Name);
                foreach (var def in defs)
                {
                    var data = new ElementDataRevit
                    {
                        Name = def.Key, ID = def.First().Id.IntegerValue, AllowShow = false
                    };

                    ck.CheckResult.ListItems.Add(data);
                }
            }
            catch (System.Exception e)
            {
                Log.AddLine(string.Format("Exception in browser organization: {0}", e), true,
                    nameof(BrowserOrganization));
                ck.CheckResult.ErrorMessage = string.Format(
                    MCResources.Warning_BrowserOrganizationFailed, e);
            }
        }

        public void ProjectCoordinates(Check ck)
        {
            try
            {
                ck.ResultCondition = ResultConditions.Count;

                foreach (BasePoint x in new FilteredElementCollector(_doc).OfClass(typeof(BasePoint))
                             .Cast<BasePoint>())
                {
                    // IsShared separates the survey point (true) from the project base point
                    // (false) and picks the label used in every row for that point.
                    var name = x.IsShared
                        ? MCResources.Label_SurveyPoint
                        : MCResources.Label_ProjectBasePoint;

                    // North/south and east/west parameter values, as display strings and in that
                    // order, fill the localized coordinate format.
                    var coordinates = string.Format(
                        MCResources.Label_CoordinateFormat,
                        x.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM).AsValueString(),
                        x.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM).AsValueString());

                    var elevation =
                        x.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsValueString();

                    // Every base point adds a coordinates row and an elevation row, both with the
                    // point's id and a show action.
                    ck.CheckResult.ListItems.Add(new ElementDataRevit
                    {
                        Name = string.Format(MCResources.Label_CoordinateName, name),
                        ID = x.Id.IntegerValue,
                        AllowShow = true,
                        Value = coordinates
                    });

                    ck.CheckResult.ListItems.Add(new ElementDataRevit
                    {
                        Name = string.Format(MCResources.Label_ElevationName, name),
                        ID = x.Id.IntegerValue,
                        AllowShow = true,
                        Value = elevation
                    });

                    // Only the project base point adds a third row for its angle; a missing angle
                    // parameter gives a null value instead of an exception.
                    if (!x.IsShared)
                    {
                        var rotation =
                            x.get_Parameter(BuiltInParameter.BASEPOINT_ANGLETON_PARAM)?.AsValueString();

                        ck.CheckResult.ListItems.Add(new ElementDataRevit
                        {
                            Name = string.Format(MCResources.Label_RotationName, name),
                            ID = x.Id.IntegerValue,
                            AllowShow = true,
                            Value = rotation
                        });
                    }
                }

                // ShowValues is set only when the whole loop finishes without an exception.
                ck.CheckResult.ShowValues = true;
            }
            catch (System.Exception e)
            {
                Log.AddLine(string.Format("Exception in project coordinates: {0}", e), true,
                    nameof(ProjectCoordinates));
                ck.CheckResult.ErrorMessage = string.Format(
                    MCResources.Warning_ProjectCoordinatesFailed, e);
            }
        }

        /// <summary>
        /// Walks from the style's category up through Parent links to the root and returns the
        /// root's id as a BuiltInCategory; a style without a category, or any exception during the
        /// walk, gives INVALID.
        /// </summary>
        private BuiltInCategory GetTopCategory(GraphicsStyle gs)
        {
            var cat = gs.GraphicsStyleCategory;
            if (cat == null)
                return BuiltInCategory.INVALID;

            while (true)
            {
                try
                {
                    if (cat.Parent == null)
                    {
                        // Enum.Parse turns the id's decimal string into the enum value with that
                        // number, e.g. a root id n gives (BuiltInCategory)n.
                        return
                            (BuiltInCategory)
                            System.Enum.Parse(typeof(BuiltInCategory), cat.Id.IntegerValue.ToString());
                    }
                    else
                    {
                        cat = cat.Parent;
                    }
                }
                catch (System.Exception e)
                {
                    Log.AddLine(string.Format("Exception getting top category: {0}", e),
                        true, nameof(GetTopCategory));
                    return BuiltInCategory.INVALID;
                }
            }
        }

        /// <summary>
        /// Rebuilds the two-name list on every call; a style is excluded if its name equals one of
        /// the two rail path labels or ends with "&gt;" without starting with "&lt;".
        /// </summary>
        private bool ExcludeLineStyle(string styleName)
        {
            var exclude = new List<string>
            {
                MCResources.Label_LineStyle_RailPathExtension,
                MCResources.Label_LineStyle_RailPathLines
            };

            if (exclude.Contains(styleName))
            {
                return true;
            }

            // E.g. "Thin>" and "A <B>" are excluded, while "<Hidden>" and "Thin" are kept.
            return styleName.EndsWith(@">") && !styleName.StartsWith(@"<");
        }
    }
}
