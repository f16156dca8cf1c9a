/*
 * Runs one model check against a Revit document and writes what it finds onto the check's result.
 * RunCheck sends custom checks to an element search and every other check type to one method on
 * one of five injected check services. The search in GetElements works in two stages. For each
 * subgroup it first builds native Revit filters, with a combined category filter from
 * GetInclusionFilter and one filter per remaining rule from GetRevitFilter, and collects the
 * matching elements. It then narrows that list in managed code through a fixed chain of Process*
 * passes that replace the list by reference. Subgroups are combined by their operator, groupings
 * are unioned by element ID, and GetRevitElementData turns each element into a display record.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using JetBrains.Annotations;
using Conditions = JALRANIX.BIT.ModelChecker.API.Enums.Conditions;
using Categories = JALRANIX.BIT.ModelChecker.API.Enums.Categories;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation;

/// <summary>
/// All fields are readonly and set once in the constructor, so an instance holds no per-check state
/// and can run any number of checks against the same document.
/// </summary>
public class CheckRunnerCore : ICheckRunnerCore
{
    /// <summary>
    /// Every collector, type lookup and parameter comparison in the search runs against this
    /// document.
    /// </summary>
    [NotNull] private readonly Document _doc;
    [NotNull] private readonly IRevitFilterService _revitFilterService;
    [NotNull] private readonly IGeneralChecks _generalChecks;
    [NotNull] private readonly ILinkChecks _linkChecks;
    [NotNull] private readonly ISettingsChecks _settingsChecks;
    [NotNull] private readonly IViewsChecks _viewsChecks;
    [NotNull] private readonly IWorkShareChecks _workShareChecks;

    /// <summary>
    /// Module code that the filter passes hand to the log along with their messages.
    /// </summary>
    private const string _modCode = "CRCore";

    /// <summary>
    /// Each dependency is checked in order, and the first null one throws ArgumentNullException
    /// with that parameter's name.
    /// </summary>
    public CheckRunnerCore([NotNull] Document doc, [NotNull] IRevitFilterService revitFilterService,
        [NotNull] IGeneralChecks generalChecks, [NotNull] ILinkChecks linkChecks, [NotNull] ISettingsChecks settingsChecks,
        [NotNull] IViewsChecks viewsChecks, [NotNull] IWorkShareChecks workShareChecks)
    {
        _doc = doc ?? throw new ArgumentNullException(nameof(doc));

        _revitFilterService = revitFilterService ?? throw new ArgumentNullException(nameof(revitFilterService));
        _generalChecks = generalChecks ?? throw new ArgumentNullException(nameof(generalChecks));
        _linkChecks = linkChecks ?? throw new ArgumentNullException(nameof(linkChecks));
        _settingsChecks = settingsChecks ?? throw new ArgumentNullException(nameof(settingsChecks));
        _viewsChecks = viewsChecks ?? throw new ArgumentNullException(nameof(viewsChecks));
        _workShareChecks = workShareChecks ?? throw new ArgumentNullException(nameof(workShareChecks));
    }

    /// <summary>
    /// Only CustomCheck goes through the element search. Every other value goes to the prebuilt
    /// dispatch, which throws ArgumentOutOfRangeException for any type it does not list.
    /// </summary>
    public void RunCheck(Check ck)
    {
        if (ck.CheckType == CheckTypes.CustomCheck)
        {
            RunCustomCheck(ck);
        }
        else
        {
            RunPreBuiltCheck(ck);
        }
    }

    /// <summary>
    /// Appends to ck.CheckResult.ListItems without clearing it first, so items already on the
    /// result stay there.
    /// </summary>
    private void RunCustomCheck([NotNull] Check ck)
    {
        #region Guards

        if (ck == null)
        {
            throw new ArgumentNullException(nameof(ck));
        }

        #endregion

        // GetElements may record an error message on the check and still return a list, so the
        // result condition below runs even after a filter pass has failed.
        List<Element> caughtElements = GetElements(ck);

        switch (ck.ResultCondition)
        {
            // Inverts the usual sense of a result: with 0 elements found one blank
            // ElementDataRevit is added, and with 3 found nothing is added at all.
            case ResultConditions.NoneFound:
                if (caughtElements.Count == 0)
                {
                    ck.CheckResult.ListItems.Add(new ElementDataRevit());
                }
                break;
            // Adds one record per element. The Any branch below uses the same loop, so the two
            // conditions produce identical item lists here.
            case ResultConditions.Individual:
                foreach (Element elem in caughtElements)
                {
                    ck.CheckResult.ListItems.Add(GetRevitElementData(elem));
                }

                break;
            // Collapses the whole search into one summary record. For example, 12 elements give a
            // single item with ItemsCount 12, the invalid element ID and AllowShow false, so it
            // cannot be selected in the model.
            case ResultConditions.Combined:
                ck.CheckResult.ListItems.Add(new ElementDataRevit
                    {
                        Name = "Combined Items",
                        ID = ElementId.InvalidElementId.IntegerValue,
                        AllowShow = false,
                        ItemsCount = caughtElements.Count
                    }
                );
                break;
            case ResultConditions.Any:
                foreach (Element elem in caughtElements)
                {
                    ck.CheckResult.ListItems.Add(GetRevitElementData(elem));
                }

                break;
            // Any ResultConditions value not listed here throws instead of producing an empty
            // result.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Each listed check type maps to exactly one method on one service, and that method writes its
    /// own findings onto ck. CustomCheck is not listed because RunCheck never routes it here.
    /// </summary>
    private void RunPreBuiltCheck([NotNull] Check ck)
    {
        #region Guards

        if (ck == null)
        {
            throw new ArgumentNullException(nameof(ck));
        }

        #endregion

        switch (ck.CheckType)
        {
            case CheckTypes.AreaSchemes:
                _settingsChecks.AreaSchemes(ck);
                break;
            case CheckTypes.DesignOptions:
                _settingsChecks.DesignOptions(ck);
                break;
            case CheckTypes.FileSize:
                _generalChecks.FileSize(ck);
                break;
            case CheckTypes.LineStyles:
                _settingsChecks.LineStyles(ck);
                break;
            case CheckTypes.ObjectStyles:
                _settingsChecks.ObjectStyles(ck);
                break;
            case CheckTypes.ProjectInformation:
                _settingsChecks.ProjectInformation(ck);
                break;
            case CheckTypes.ImportedRaster:
                _linkChecks.RasterImages(ck);
                break;
            case CheckTypes.Purge:
                _generalChecks.Purge(ck);
                break;
            case CheckTypes.ViewsNotOnSheets:
                _viewsChecks.ViewsNotOnSheets(ck);
                break;
            case CheckTypes.ViewsWithHiddenElements:
                _viewsChecks.ViewsHiddenElements(ck);
                break;
            case CheckTypes.Warnings:
                _generalChecks.Warnings(ck);
                break;
            case CheckTypes.Worksets:
                _workShareChecks.Worksets(ck);
                break;
            case CheckTypes.WorksetPlacement:
                _workShareChecks.WorksetPlacement(ck);
                break;
            case CheckTypes.AreaComputation:
                _settingsChecks.AreaComputation(ck);
                break;
            case CheckTypes.FileName:
                _generalChecks.FileName(ck);
                break;
            case CheckTypes.LinkedCAD:
                _linkChecks.LinkedCad(ck);
                break;
            case CheckTypes.PinnedLinks:
                _linkChecks.PinnedLinks(ck);
                break;
            case CheckTypes.LinkMethod:
                _linkChecks.LinkMethod(ck);
                break;
            case CheckTypes.BrowserOrganization:
                _settingsChecks.BrowserOrganization(ck);
                break;
            case CheckTypes.PhaseElements:
                _generalChecks.PhaseElements(ck);
                break;
            case CheckTypes.Keynotes:
                _generalChecks.Keynotes(ck);
                break;
            case CheckTypes.Legends:
                _viewsChecks.Legends(ck);
                break;
            case CheckTypes.RevitVersion:
                _generalChecks.RevitVersion(ck);
                break;
            case CheckTypes.SharedParameterFile:
                _generalChecks.SharedParametersFile(ck);
                break;
            case CheckTypes.ProjectCoordinates:
                _settingsChecks.ProjectCoordinates(ck);
                break;
            case CheckTypes.ImportedSketchup:
                _linkChecks.ImportedSkp(ck);
                break;
            case CheckTypes.TenLargestFamilies:
                _generalChecks.TenLargestFamilies(ck);
                break;
            // A check type with no case throws, so adding a new prebuilt type needs a case here as
            // well.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    #region Supporting Methods

    /// <summary>
    /// Returns null in two situations: when the category is handled by the managed passes in
    /// GetElements, and for any category without a case, which includes Host and HostParameter.
    /// Both are then narrowed only by their own Process* pass. The caller drops null results.
    /// </summary>
    [CanBeNull]
    private ElementFilter GetRevitFilter([NotNull] Filter flt)
    {
        #region Guards

        if (flt == null)
        {
            throw new ArgumentNullException(nameof(flt));
        }

        #endregion

        // Category filters reaching this switch are those whose condition is not SetEquals,
        // because GetElements routes Category with SetEquals through GetInclusionFilter instead.
        switch (flt.Category)
        {
            case Categories.Category:
                return _revitFilterService.GetCategoryFilter(flt);
            case Categories.DesignOption:
                return _revitFilterService.GetDesignOptionFilter(flt);
            case Categories.Family:
                return _revitFilterService.GetFamilyFilter(flt);
            case Categories.InstanceType:
                return _revitFilterService.GetTypeOrInstanceFilter(flt);
            case Categories.LevelAssociation:
                return _revitFilterService.GetLevelFilter(flt);
            case Categories.NotAllowedApi:
            case Categories.NotAllowedProperty:
            case Categories.Parameter:
            case Categories.Redundancy:
            case Categories.Room:
            case Categories.Space:
                // Managed Code searches -- handled in GetElements
                return null;
            // Created and demolished phases share one builder, which tells them apart through the
            // filter it is given.
            case Categories.PhaseCreated:
            case Categories.PhaseDemolished:
                return _revitFilterService.GetPhaseFilter(flt);
            case Categories.PhaseStatus:
                return _revitFilterService.GetPhaseStatusFilter(flt);
            case Categories.StructuralType:
                return _revitFilterService.GetStructuralTypeFilter(flt);
            case Categories.TypeOf:
                return _revitFilterService.GetApiTypeFilter(flt);
            case Categories.View:
                return _revitFilterService.GetViewFilter(flt);
            case Categories.Workset:
                return _revitFilterService.GetWorksetFilter(flt);
            default:
                return null;
        }
    }
    
    /// <summary>
    /// Folds every Category/SetEquals filter of a subgroup into a single category filter. A null
    /// return means the subgroup has no category restriction from these rules; when that comes from
    /// an error, the message is left on the check.
    /// </summary>
    [CanBeNull]
    private ElementFilter GetInclusionFilter([CanBeNull, ItemNotNull] List<Filter> flts)
    {
        // No inclusion rules is the normal case and is not an error.
        if (flts is null || flts.Count == 0)
        {
            return null;
        }

        List<BuiltInCategory> bics = new();
        foreach (Filter f in flts)
        {
            // The filter's Property carries the category name, which is resolved against the
            // document to a built-in category.
            BuiltInCategory bic = UtilityRevit.GetBic(f.Property, _doc);
            if (bic == BuiltInCategory.INVALID)
            {
                // The first unresolved name ends the whole inclusion filter: categories already
                // collected are discarded and the subgroup runs without any of them.
                f.Check.CheckResult.ErrorMessage = string.Format(MCResources.Warning_CategoryNotFoundFilter, f.Property);
                return null;
            }
            // A filter that is not user-defined always contributes its category, while a
            // user-defined one contributes only when its Value is "True". For example,
            // user-defined Walls=True and Doors=False yields only the walls category.
            if (!f.FieldIsUserDefined || f.Value == "True")
            {
                bics.Add(bic);
            }
        }
        
        // This is reached when every rule was user-defined and unticked. The message goes to the
        // check that owns the first filter.
        if (bics.Count == 0)
        {
            flts[0].Check.CheckResult.ErrorMessage = MCResources.Warning_NoCategories;
            return null;
        }
        else if (bics.Count != 1)
        {
            // The multi-category filter is inverted only when no rule is user-defined and the
            // first rule's Value is "False". Three such rules with a leading "False" then select
            // elements outside all three categories.
            return new ElementMulticategoryFilter(bics, inverted: flts.FirstOrDefault(x => x.FieldIsUserDefined) == null && flts[0].Value == "False");
        }
        else
        {
            // With one category the inversion is decided by the first rule alone: it must not be
            // user-defined and its Value must be "False".
            return new ElementCategoryFilter(bics[0], inverted: !flts[0].FieldIsUserDefined && flts[0].Value == "False");
        }
    }

    /// <summary>
    /// Never returns null. The result is the union of every grouping's elements, with duplicates
    /// removed by element ID.
    /// </summary>
    [NotNull, ItemNotNull]
    private List<Element> GetElements([NotNull] Check ck)
    {
        #region Guards

        if (ck == null)
        {
            throw new ArgumentNullException(nameof(ck));
        }

        #endregion

        List<Element> completeElementList = new();

        // Groupings are alternatives: each one is evaluated on its own and merged into the result
        // by union at the end of the loop.
        foreach (FilterGrouping fg in ck.FilterGroupings)
        {
            List<Element> groupElements = new();

            // Marks the first subgroup of the current grouping. It resets for each grouping and
            // decides whether a subgroup seeds the group's list or combines with it.
            bool firstGroup = true;
            foreach (FilterGrouping sg in fg.SubGroups)
            {
                List<ElementFilter> filters = new();

                // Category/SetEquals rules are pulled out here so they become one combined
                // category filter, and the Except below keeps them from also producing separate
                // category filters.
                List<Filter> inclusionFilter = sg.Filters.Where(x => x.Category == Categories.Category && x.Condition == Conditions.SetEquals).ToList();
                ElementFilter inclusion = GetInclusionFilter(inclusionFilter);
                if (inclusion is not null)
                {
                    filters.Add(inclusion);
                }

                // Each remaining rule may yield a native filter. Those that return null are left
                // to the managed passes further down.
                foreach (Filter flt in sg.Filters.Except(inclusionFilter))
                {
                    ElementFilter fr = GetRevitFilter(flt);
                    if (fr != null)
                    {
                        filters.Add(fr);
                    }
                }

                List<Element> foundElements;
                switch (filters.Count)
                {
                    // With no native filter a later subgroup starts from the elements that the
                    // group has found so far, which its parameter, room, space or host rules
                    // narrow below; a first subgroup without one yields nothing.
                    case 0:
                        foundElements = firstGroup ? new List<Element>() : groupElements.ToList();
                        break;
                    // A single filter is passed as it is, while two or more are wrapped in a
                    // LogicalAndFilter, so an element must pass all of them. The collector is not
                    // limited to instances or types, so both kinds can be returned.
                    case 1:
                        foundElements = new FilteredElementCollector(_doc).WherePasses(filters[0]).ToList();
                        break;
                    default:
                        foundElements = new FilteredElementCollector(_doc).WherePasses(new LogicalAndFilter(filters))
                            .ToList();
                        break;
                }

                // The managed passes run in this fixed order, and each one narrows foundElements
                // in place. A pass that fails records a message and the chain carries on with the
                // list as that pass left it. Because every failure assigns ErrorMessage, a later
                // failure replaces an earlier message.
                if (!ProcessTypeFilters(ref foundElements, sg.Filters.Where(x => x.Category == Categories.NotAllowedProperty)))
                {
                    ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FilterApplyFailed,
                        MCResources.Warning_FilterTypeType);
                }

                // In-place rules are the Family rules whose Property is "Is In Place"; the pass
                // keeps or removes in-place families, their types and their instances.
                if (!ProcessInPlaceFilters(ref foundElements, sg.Filters.Where(x =>
                        x.Category == Categories.Family && x.Property == "Is In Place")))
                {
                    ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FilterApplyFailed,
                        MCResources.Warning_FilterTypeInPlace);
                }

                // Rules with the DuplicateValues condition are left out here and in the API pass,
                // because the duplication pass further down handles them across categories.
                if (!ProcessParameterFilters(ref foundElements, sg.Filters.Where(x =>
                        x.Category == Categories.Parameter && x.Condition != Conditions.DuplicateValues), out Exception e))
                {
                    ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FilterApplyFailed,
                                                    MCResources.Warning_FilterTypeParameter) +
                                                    "\\r\\n\\r\\n" +
                                                    (e?.ToString() ?? string.Empty);
                }

                if (!ProcessAPIFilter(ref foundElements, sg.Filters.Where(x =>
                        x.Category == Categories.NotAllowedApi && x.Condition != Conditions.DuplicateValues)))
                {
                    ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FilterApplyFailed,
                        MCResources.Label_ApiParameter);
                }

                // Room and Space rules are resolved through each family instance's room or space,
                // not through native filtering.
                if (!ProcessSpatialElementFilters(ref foundElements, sg.Filters.Where(x =>
                        x.Category is Categories.Room or Categories.Space)))
                {
                    ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FilterApplyFailed,
                        MCResources.Warning_FilterTypeSpace);
                }

                if (!ProcessRedundancyFilters(ref foundElements,
                        sg.Filters.Where(x => x.Category == Categories.Redundancy)))
                {
                    ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FilterApplyFailed,
                        MCResources.Warning_FilterTypeRedundant);
                }

                // This selects rules by condition alone, but the pass acts only on Parameter and
                // NotAllowedApi categories.
                if (!ProcessDuplicatedParameterFilters(ref foundElements, sg.Filters.Where(x =>
                        x.Condition == Conditions.DuplicateValues)))
                {
                    ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FilterApplyFailed,
                        MCResources.Warning_FilterTypeParameterDuplication);
                }

                if (!ProcessHostFilters(ref foundElements, sg.Filters.Where(x => x.Category == Categories.Host)))
                {
                    ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FilterApplyFailed,
                        MCResources.Warning_FilterTypeHost);
                }

                if (!ProcessHostParameterFilters(ref foundElements, sg.Filters.Where(x => x.Category == Categories.HostParameter)))
                {
                    ck.CheckResult.ErrorMessage = string.Format(MCResources.Warning_FilterApplyFailed,
                        MCResources.Warning_FilterTypeHostParameter);
                }

                // The first subgroup seeds the group's list. Later ones combine with it by
                // operator: seed {1,2,3} and found {2,3,4} give {2,3} with And and {1} with Not.
                if (firstGroup)
                {
                    groupElements = foundElements;
                }
                else
                {
                    // There is no default case, so any other operator value leaves groupElements
                    // unchanged and that subgroup has no effect on the group.
                    switch (sg.Operator)
                    {
                        case Operators.And:
                            groupElements = groupElements.Intersect(foundElements, new ElementComparerID()).ToList();
                            break;
                        case Operators.Not:
                            groupElements = groupElements.Except(foundElements, new ElementComparerID()).ToList();
                            break;
                    }
                }

                firstGroup = false;
            }

            // Union by ID removes duplicates across groupings: {1,2} and {2,5} merge into {1,2,5}.
            completeElementList = completeElementList.Union(groupElements, new ElementComparerID()).ToList();
        }

        return completeElementList;
    }

    /// <summary>
    /// Builds the display record for one element. The element's ID and category name are always
    /// set, with an empty string when there is no category, while family and type names depend on
    /// the element's runtime type.
    /// </summary>
    [NotNull]
    private ElementDataRevit GetRevitElementData([NotNull] Element e)
    {
        #region Guards

        if (e == null)
        {
            throw new ArgumentNullException(nameof(e));
        }

        #endregion

        bool allowShow = true;

        ElementDataRevit revitData = new ElementDataRevit
        {
            ID = e.Id.IntegerValue,
            CategoryName = e.Category?.Name ?? string.Empty
        };

        switch (e)
        {
            case Family fam:
                revitData.FamilyName = fam.Name;
                break;
            // This case has to stay ahead of the ElementType case, because FamilySymbol derives
            // from ElementType in the Revit API; in the other order a symbol would lose its family
            // name.
            case FamilySymbol symbol:
                revitData.FamilyName = symbol.Family.Name;
                revitData.TypeName = e.Name;
                break;
            case FamilyInstance instance:
                revitData.FamilyName = instance.Symbol.Family.Name;
                revitData.TypeName = instance.Symbol.Name;
                break;
            case ElementType type:
                revitData.TypeName = e.Name;
                break;
            case View view:
                // A view template is labelled "Template" and marked as not showable, since it
                // cannot be opened in the model like an ordinary view.
                if (view.IsTemplate)
                {
                    revitData.FamilyName = @"Template";
                    allowShow = false;
                }

                // The view's type comes from the ViewType enum name, run through ExpandByCapitals,
                // rather than from a type element.
                revitData.TypeName = view.ViewType.ToString().ExpandByCapitals();
                revitData.Name = view.Name;
                break;
            default:
                try
                {
                    // An element with no type returns InvalidElementId, and GetElement gives null
                    // for that, so the null check leaves TypeName unset. Exceptions are logged
                    // rather than thrown, so a single element cannot stop the result list.
                    Element type = e.Document.GetElement(e.GetTypeId());
                    if (type != null)
                    {
                        revitData.TypeName = type.Name;
                    }
                }
                catch (Exception eT)
                {
                    SharedData.Log.AddLine(string.Format(@"Exception trying to get element type: {0}", eT),
                        true, nameof(GetRevitElementData));
                }

                break;
        }

        // Only the View branch sets Name, so every other element takes its name from
        // GetElementDisplayName.
        if (string.IsNullOrEmpty(revitData.Name))
        {
            revitData.Name = UtilityRevit.GetElementDisplayName(e);
        }

        revitData.AllowShow = allowShow;

        return revitData;
    }
    
    /// <summary>
    /// Applies each rule in turn to the list that the previous rule left, so the rules combine as
    /// AND. On an exception it returns false with the exception in e, and elems keeps the results
    /// of the rules applied before the failing one.
    /// </summary>
    private bool ProcessParameterFilters([NotNull, ItemNotNull] ref List<Element> elems, [NotNull, ItemNotNull] IEnumerable<Filter> parameterFilters, [CanBeNull] out Exception e)
    {
        e = null;
        List<Filter> filters = parameterFilters.ToList();
        foreach (Filter f in filters)
        {
            try
            {
                // Logged once per rule, with the total rule count and the current, already
                // narrowed element count.
                SharedData.Log.AddLine($"Processing {filters.Count()} parameter filters on {elems.Count} elements.", _modCode, true);
                elems = elems.Where(x => UtilityRevit.CheckConditionMatch(x, f, _doc, false)).ToList();
                SharedData.Log.AddLine(@"Processing parameters complete", true, nameof(ProcessParameterFilters));
            }
            catch (Exception eT)
            {
                e = eT;
                SharedData.Log.AddLine($@"Exception applying parameter filters: {eT}", _modCode, true);
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Value is compared case-insensitively against Constants.TrueValues: a true value keeps hosted
    /// family instances, and any other value keeps unhosted ones.
    /// </summary>
    private bool ProcessHostFilters([NotNull, ItemNotNull] ref List<Element> elems, [NotNull, ItemNotNull] IEnumerable<Filter> hostFilters)
    {
        foreach (Filter f in hostFilters)
        {
            bool defined = Constants.TrueValues.Any(x => x.ToLower() == f.Value.ToLower());
            try
            {
                elems = elems.Where(x =>
                {
                    if (x is FamilyInstance fi)
                    {
                        if (!defined)
                        {
                            return fi.Host == null;
                        }
                        else
                        {
                            return fi.Host != null;
                        }
                    }

                    // Anything that is not a FamilyInstance is dropped by every host rule,
                    // whatever its Value.
                    return false;
                }).ToList();
            }
            catch (Exception eT)
            {
                SharedData.Log.AddLine($@"Exception applying host filters: {eT}", _modCode, true);
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Works like the parameter pass, including the AND chaining of rules, but calls
    /// CheckConditionMatch with the flag set to true where that pass uses false.
    /// </summary>
    private bool ProcessHostParameterFilters([NotNull, ItemNotNull] ref List<Element> elems, [NotNull, ItemNotNull] IEnumerable<Filter> hostParameterFilters)
    {
        foreach (Filter f in hostParameterFilters)
        {
            try
            {
                elems = elems.Where(x => UtilityRevit.CheckConditionMatch(x, f, _doc, true)).ToList();
            }
            catch (Exception eT)
            {
                SharedData.Log.AddLine($@"Exception applying host parameter filters: {eT}", _modCode, true);
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Matches the names of type elements rather than element names. An element is then kept or
    /// dropped according to whether its own ID or its type ID is among the matching types.
    /// </summary>
    private bool ProcessTypeFilters([NotNull, ItemNotNull] ref List<Element> elems, [NotNull, ItemNotNull] IEnumerable<Filter> typeFilters)
    {
        IEnumerable<Element> hasType = elems.Where(x => x is ElementType);
        // Type IDs are deduplicated by integer value before the document lookup, so each type
        // element is fetched only once. Invalid IDs and failed lookups are skipped.
        IEnumerable<Element> typeElements = elems.Select(x => x.GetTypeId()).Where(x => x != ElementId.InvalidElementId)
            .GroupBy(x => x.IntegerValue).Select(x => x.First()).Select(_doc.GetElement).Where(x => x != null);
        // Elements that are themselves types are merged with the types of the instances,
        // deduplicated by ID, because a type can be in elems and also be the type of an instance
        // there.
        List<Element> typeUnion = hasType.Concat(typeElements).GroupBy(x => x.Id).Select(x => x.First()).ToList();

        // typeUnion is built once from the incoming list, so every rule matches names against the
        // same set of types while applying its decision to the list as already narrowed.
        foreach (Filter f in typeFilters)
        {
            try
            {
                bool invertFilter;
                IEnumerable<Element> matchingElems;
                switch (f.Condition)
                {
                    // An unsupported condition throws, and the catch below turns that into a false
                    // return.
                    default:
                        throw new ArgumentOutOfRangeException();
                    case Conditions.Equals:
                    case Conditions.NotEquals:
                        invertFilter = f.Condition == Conditions.NotEquals;
                        matchingElems = typeUnion.Where(x => f.CaseInsensitive
                            ? x.Name.Equals(f.Value, StringComparison.CurrentCultureIgnoreCase)
                            : x.Name == f.Value);
                        break;
                    case Conditions.Contains:
                    case Conditions.DoesNotContain:
                        invertFilter = f.Condition == Conditions.DoesNotContain;
                        // The case-insensitive branch searches with the current UI culture's
                        // comparison, while the case-sensitive branch uses String.Contains, which
                        // compares ordinally.
                        matchingElems = typeUnion.Where(x => f.CaseInsensitive
                            ? System.Globalization.CultureInfo.CurrentUICulture.CompareInfo.IndexOf(x.Name, f.Value,
                                CompareOptions.IgnoreCase) >= 0
                            : x.Name.Contains(f.Value));
                        break;
                    case Conditions.RegExMatch:
                    case Conditions.RegExDoesNotMatch:
                        invertFilter = f.Condition == Conditions.RegExDoesNotMatch;
                        // The pattern is used as given, with no option derived from
                        // CaseInsensitive. An invalid pattern throws when the query runs on the
                        // next line, inside the try.
                        matchingElems = typeUnion.Where(x => new Regex(f.Value).IsMatch(x.Name));
                        break;
                }

                // Materialising here evaluates the lazy name match once, so the per-element test
                // below looks IDs up in a fixed list.
                List<ElementId> matchingIds = matchingElems.Select(x => x.Id).ToList();

                // Type X with ID 10 matches the rule. Equals keeps type 10 itself and every
                // instance of type 10, while NotEquals keeps only elements where neither the own
                // ID nor the type ID is 10, such as an instance of type 11.
                elems = elems.Where(x => invertFilter
                    ? !matchingIds.Contains(x.Id) && !matchingIds.Contains(x.GetTypeId())
                    : matchingIds.Contains(x.Id) || matchingIds.Contains(x.GetTypeId())).ToList();
            }
            catch (Exception eT)
            {
                SharedData.Log.AddLine($@"Exception applying type filters: {eT}", _modCode, true);
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Finds elements that share a location or a type. Value "True" keeps only those elements,
    /// "False" removes them, and any other value leaves the list unchanged.
    /// </summary>
    private bool ProcessRedundancyFilters([NotNull, ItemNotNull] ref List<Element> elems, [NotNull, ItemNotNull] IEnumerable<Filter> redundancyFilters)
    {
        List<Filter> retFilters = redundancyFilters.ToList();
        foreach (Filter f in retFilters)
        {
            try
            {
                List<Element> redundantElems = new List<Element>();

                if (f.Property == @"Location")
                {
                    // Elements are grouped by a location hash, and only groups with more than one
                    // member are examined. The "Skip" key is ignored and "Curve Based" needs
                    // pairwise checks; for any other key, a shared hash on its own counts as
                    // redundant.
                    foreach (IGrouping<string, Element> group in elems.GroupBy(ElementComparerLocation.GetLocationHash)
                        .Where(x => x.Count() > 1))
                    {
                        switch (group.Key)
                        {
                            case @"Skip":
                                break;
                            case @"Curve Based":
                                List<int> checkedListCurve = new List<int>();
                                ElementComparerLocation lc = new ElementComparerLocation();
                                // Each element is added to checkedListCurve before its inner loop
                                // runs, so each pair is compared once. Coincident walls a, b and c
                                // of one category add a,b, a,c and b,c, so elements can appear
                                // more than once.
                                foreach (Element initialElem in group.Where(x => x.Category != null))
                                {
                                    checkedListCurve.Add(initialElem.Id.IntegerValue);
                                    foreach (Element checkElem in group.Where(x =>
                                                 !checkedListCurve.Contains(x.Id.IntegerValue) &&
                                                 x.Category != null &&
                                                 x.Category.Id.IntegerValue == initialElem.Category.Id.IntegerValue &&
                                                 lc.Equals(x, initialElem)))
                                    {
                                        redundantElems.Add(initialElem);
                                        redundantElems.Add(checkElem);
                                    }
                                }

                                break;
                            default:
                                List<int> checkedList = new List<int>();
                                // Railing balusters are left out of this check, so balusters
                                // sharing a hash are never reported.
                                foreach (Element initialElem in group.Where(x => x.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StairsRailingBaluster))
                                {
                                    // Rooms and spaces count only when CheckRoom pairs them with
                                    // another room or space that has not already been used as the
                                    // starting element.
                                    if (initialElem is Room or Space)
                                    {
                                        foreach (Element checkElem in group.Where(x =>
                                                     (x is Room or Space) && !checkedList
                                                         .Contains(x.Id.IntegerValue)
                                                     && ElementComparerLocation.CheckRoom(initialElem, x)))
                                        {
                                            redundantElems.Add(initialElem);
                                            redundantElems.Add(checkElem);
                                        }

                                        if (!checkedList.Contains(initialElem.Id.IntegerValue))
                                        {
                                            checkedList.Add(initialElem.Id.IntegerValue);
                                        }
                                    }
                                    else
                                    {
                                        // A non-room element that shares a non-curve location hash
                                        // is reported on the strength of the hash alone.
                                        redundantElems.Add(initialElem);
                                    }
                                }

                                break;
                        }
                    }
                }

                if (f.Property == @"Type")
                {
                    // Flags every element whose valid type ID occurs more than once: three
                    // elements of type 10 and one of type 11 flag the three.
                    foreach (Element elem in elems
                        .GroupBy(x => x.GetTypeId().IntegerValue).Where(x =>
                            x.Key != ElementId.InvalidElementId.IntegerValue && x.Count() > 1)
                        .SelectMany(x => x))
                    {
                        redundantElems.Add(elem);
                    }
                }

                // With "True" the list becomes redundantElems and may hold repeats. The set
                // operations in GetElements later remove them by ID.
                switch (f.Value)
                {
                    case @"True":
                        elems = redundantElems;
                        break;
                    case @"False":
                        elems = elems.Except(redundantElems).ToList();
                        break;
                }
            }
            catch (Exception e)
            {
                SharedData.Log.AddLine($@"Exception applying redundancy filters: {e}", _modCode, true);
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Covers Family, FamilySymbol and FamilyInstance elements whose family is in-place. "True"
    /// keeps only those, "False" removes them, and any other value leaves the list unchanged.
    /// </summary>
    private bool ProcessInPlaceFilters([NotNull, ItemNotNull] ref List<Element> elems, [NotNull, ItemNotNull] IEnumerable<Filter> inPlaceFilters)
    {
        List<Filter> retFilters = inPlaceFilters.ToList();
        foreach (Filter f in retFilters)
        {
            try
            {
                // Get in place components
                List<Element> inPlaceComps = elems.Where(x =>
                    (x is Family fam && fam.IsInPlace) ||
                    (x is FamilySymbol symbol && symbol.Family.IsInPlace) ||
                    (x is FamilyInstance instance && instance.Symbol.Family.IsInPlace)
                ).ToList();

                switch (f.Value)
                {
                    case @"True":
                        elems = inPlaceComps;
                        break;
                    case @"False":
                        elems = elems.Except(inPlaceComps).ToList();
                        break;
                }
            }
            catch (Exception e)
            {
                SharedData.Log.AddLine($@"Exception applying in place filters: {e}", _modCode, true);
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Resolves each element's room or space through FamilyInstance; any other element has none.
    /// Only the "Name", "Number" and "Is Defined" properties add elements, so a rule with any other
    /// Property empties the list.
    /// </summary>
    private bool ProcessSpatialElementFilters([NotNull, ItemNotNull] ref List<Element> elems, [NotNull, ItemNotNull] IEnumerable<Filter> spatialFilters)
    {
        List<Filter> retFilters = spatialFilters.ToList();
        foreach (Filter f in retFilters)
        {
            try
            {
                List<Element> filteredElems = new List<Element>();

                foreach (Element elem in elems)
                {
                    SpatialElement se = null;
                    switch (f.Category)
                    {
                        case Categories.Room:
                            se = (elem as FamilyInstance)?.Room;
                            break;
                        case Categories.Space:
                            se = (elem as FamilyInstance)?.Space;
                            break;
                    }

                    if (f.Property is @"Name" or @"Number")
                    {
                        string checkValue = null;
                        if (se != null)
                        {
                            // Name has the number text removed and is then trimmed: Name "Office
                            // 101" with Number "101" gives "Office".
                            checkValue = f.Property == @"Name" ? se.Name.Replace(se.Number, string.Empty).Trim() : se.Number;
                        }
                        
                        switch (f.Condition)
                        {
                            case Conditions.Equals:
                                // Precedence groups se != null with CaseInsensitive, so an element
                                // without a room falls to the plain comparison with a null
                                // checkValue. For a non-null Value, Equals keeps none of those
                                // elements and NotEquals, below, keeps all of them.
                                if (se != null && f.CaseInsensitive ? checkValue.Equals(f.Value, StringComparison.CurrentCultureIgnoreCase) : checkValue == f.Value)
                                {
                                    filteredElems.Add(elem);
                                }

                                break;
                            case Conditions.NotEquals:
                                if (se != null && f.CaseInsensitive ? !checkValue.Equals(f.Value, StringComparison.CurrentCultureIgnoreCase) : checkValue != f.Value)
                                {
                                    filteredElems.Add(elem);
                                }

                                break;
                            case Conditions.Contains:
                                if (se != null && (f.CaseInsensitive
                                        ? System.Globalization.CultureInfo.CurrentUICulture.CompareInfo.IndexOf(
                                            checkValue, f.Value, CompareOptions.IgnoreCase) >= 0
                                        : checkValue.Contains(f.Value)))
                                {
                                    filteredElems.Add(elem);
                                }

                                break;
                            case Conditions.DoesNotContain:
                                if (se != null && (f.CaseInsensitive
                                        ? System.Globalization.CultureInfo.CurrentUICulture.CompareInfo.IndexOf(
                                            checkValue, f.Value, CompareOptions.IgnoreCase) < 0
                                        : !checkValue.Contains(f.Value)))
                                {
                                    filteredElems.Add(elem);
                                }

                                break;
                            // "True" keeps elements with no room or an empty value, and "False"
                            // keeps only those with a non-empty value.
                            case Conditions.IsEmpty:
                                if ((f.Value == @"True" && (se == null || string.IsNullOrEmpty(checkValue))) || (f.Value == @"False" && se != null && !string.IsNullOrEmpty(checkValue)))
                                {
                                    filteredElems.Add(elem);
                                }
                                    
                                break;
                            // The mirror of IsEmpty: "True" needs a room with a non-empty value,
                            // and "False" keeps elements with no room or an empty value.
                            case Conditions.IsNotEmpty:
                                if (f.Value == @"True" && se != null && !string.IsNullOrEmpty(checkValue))
                                {
                                    filteredElems.Add(elem);
                                }
                                else if (f.Value == @"False" && (se == null || string.IsNullOrEmpty(checkValue)))
                                {
                                    filteredElems.Add(elem);
                                }
                                break;
                            case Conditions.RegExMatch:
                            case Conditions.RegExDoesNotMatch:
                                // The regex is built once per element. An invalid pattern throws,
                                // and the catch turns that into a false return. Elements without a
                                // room pass neither match nor non-match.
                                Regex r = new Regex(f.Value);
                                if (se != null && (f.Condition == Conditions.RegExMatch
                                                       ? r.IsMatch(checkValue)
                                                       : !r.IsMatch(checkValue)))
                                {
                                    filteredElems.Add(elem);
                                }

                                break;
                        }
                    }

                    // Tests only whether the room or space exists: Equals "True" keeps elements
                    // that have one, and NotEquals reverses the sense of Value.
                    if (f.Property == @"Is Defined")
                    {
                        switch (f.Condition)
                        {
                            case Conditions.Equals:
                                if ((f.Value == @"True" && se is not null) || (f.Value == @"False" && se is null))
                                {
                                    filteredElems.Add(elem);
                                }

                                break;
                            case Conditions.NotEquals:
                                if (f.Value == @"True" && se is null || f.Value == @"False" && se is not null)
                                {
                                    filteredElems.Add(elem);
                                }

                                break;
                        }
                    }
                }

                // Replacing the list after each rule makes the rules combine as AND.
                elems = filteredElems;
            }
            catch (Exception e)
            {
                SharedData.Log.AddLine($@"Exception applying spatial element filters: {e}", _modCode, true);
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Reads a property named by the rule on each element's runtime type through reflection. When
    /// that yields no value, it falls back to a public method named get_ plus the property name. If
    /// looking up the property throws something other than NullReferenceException, such as
    /// AmbiguousMatchException, the pass stops with false and the list keeps its state from before
    /// this rule.
    /// </summary>
    private bool ProcessAPIFilter([NotNull, ItemNotNull] ref List<Element> elems, [NotNull, ItemNotNull] IEnumerable<Filter> apiFilters)
    {
        List<Filter> apiFlts = apiFilters.ToList();
        foreach (Filter f in apiFlts)
        {
            try
            {
                List<Element> filteredElems = new List<Element>();
                foreach (Element checkElement in elems)
                {
                    PropertyInfo propInfo;
                    try
                    {
                        propInfo = checkElement.GetType().GetProperty(f.Property);
                    }
                    catch (NullReferenceException)
                    {
                        propInfo = null;
                    }
                    catch (Exception e)
                    {
                        SharedData.Log.AddLine($@"Exception applying API Filter getting property info: {e}", true, nameof(ProcessAPIFilter));
                        return false;
                    }


                    MethodInfo getMethodInfo = checkElement.GetType().GetMethod(@"get_" + f.Property);

                    // A value is read only when the property exists, is readable and has a getter;
                    // otherwise it stays null, and the fallback may fill it.
                    object propValue = propInfo is not { CanRead : true, GetMethod: not null } ? null : propInfo?.GetValue(checkElement, null);
                    if (propValue is null && getMethodInfo is not null)
                    {
                        // The fallback value is stored as its string form, so numeric comparisons
                        // below never match it; a null from the getter stays null.
                        propValue = getMethodInfo.Invoke(checkElement, null)?.ToString();
                    }

                    switch (f.Condition)
                    {
                        // The property itself must exist and its value must be non-null. The value
                        // is compared through ToString, so numbers are compared as text in the
                        // current culture's format.
                        case Conditions.Equals:
                            if (propInfo != null && propValue != null && (f.CaseInsensitive
                                    ? propValue.ToString().Equals(f.Value, StringComparison.CurrentCultureIgnoreCase)
                                    : propValue.ToString() == f.Value))
                            {
                                filteredElems.Add(checkElement);
                            }

                            break;
                        // Elements that lack the property or have a null value count as not equal
                        // and are kept.
                        case Conditions.NotEquals:
                            if (propInfo == null || propValue == null || (f.CaseInsensitive
                                    ? !propValue.ToString()
                                        .Equals(f.Value, StringComparison.CurrentCultureIgnoreCase)
                                    : propValue.ToString() != f.Value))
                            {
                                filteredElems.Add(checkElement);
                            }

                            break;
                        case Conditions.LessThan:
                        case Conditions.LessThanOrEqualTo:
                        case Conditions.GreaterThan:
                        case Conditions.GreaterThanOrEqualTo:
                            // Only values boxed as double qualify; other numeric types are
                            // skipped. The rule's Value is parsed with the invariant culture, and
                            // an unparsable Value keeps no elements.
                            if (propInfo != null && propValue != null && (propValue is double))
                            {
                                double dPropValue = (double)propValue;
                                if (double.TryParse(f.Value, NumberStyles.Any, CultureInfo.InvariantCulture,
                                        out double dCheckVal))
                                {
                                    switch (f.Condition)
                                    {
                                        case Conditions.GreaterThan:
                                            if (dPropValue > dCheckVal)
                                            {
                                                filteredElems.Add(checkElement);
                                            }

                                            break;
                                        case Conditions.LessThan:
                                            if (dPropValue < dCheckVal)
                                            {
                                                filteredElems.Add(checkElement);
                                            }

                                            break;
                                        // The inclusive bounds are written as negations: 2.5
                                        // against "2.5" passes LessThanOrEqualTo and
                                        // GreaterThanOrEqualTo but neither strict form, and a NaN
                                        // value passes both inclusive forms.
                                        case Conditions.LessThanOrEqualTo:
                                            if (!(dPropValue > dCheckVal))
                                            {
                                                filteredElems.Add(checkElement);
                                            }

                                            break;
                                        case Conditions.GreaterThanOrEqualTo:
                                            if (!(dPropValue < dCheckVal))
                                            {
                                                filteredElems.Add(checkElement);
                                            }

                                            break;
                                    }
                                }
                            }

                            break;
                        case Conditions.Contains:
                            if (propInfo != null && propValue != null && (f.CaseInsensitive
                                    ? System.Globalization.CultureInfo.CurrentUICulture.CompareInfo.IndexOf(
                                        propValue.ToString(), f.Value, CompareOptions.IgnoreCase) >= 0
                                    : propValue.ToString().Contains(f.Value)))
                            {
                                filteredElems.Add(checkElement);
                            }

                            break;
                        // The property must exist, and a null value counts as not containing the
                        // text.
                        case Conditions.DoesNotContain:
                            if (propInfo != null && (propValue == null || (f.CaseInsensitive
                                    ? System.Globalization.CultureInfo.CurrentUICulture.CompareInfo.IndexOf(
                                        propValue.ToString(), f.Value, CompareOptions.IgnoreCase) < 0
                                    : !propValue.ToString().Contains(f.Value))))
                            {
                                filteredElems.Add(checkElement);
                            }

                            break;
                        // Decides on whether the property exists, not on its value: "True" keeps
                        // elements whose type has the property, and "False" keeps those whose type
                        // lacks it. IsNotEmpty below reverses this.
                        case Conditions.IsEmpty:
                            if ((propInfo != null && string.Equals(f.Value, @"True", StringComparison.CurrentCultureIgnoreCase)) || (propInfo == null && string.Equals(f.Value, @"False", StringComparison.CurrentCultureIgnoreCase)))
                            {
                                filteredElems.Add(checkElement);
                            }
                            
                            break;
                        case Conditions.IsNotEmpty:
                            if ((propInfo == null && string.Equals(f.Value, @"True", StringComparison.CurrentCultureIgnoreCase)) ||
                                (propInfo != null && string.Equals(f.Value, @"False", StringComparison.CurrentCultureIgnoreCase)))
                            {
                                filteredElems.Add(checkElement);
                            }
                            break;
                        // "True" needs the property and a null or whitespace value. "False" needs
                        // only a non-whitespace value, so a value found through the get_ fallback
                        // also counts.
                        case Conditions.IsEmptyOrWhitespace:
                            if ((propInfo != null && string.Equals(f.Value, @"True", StringComparison.CurrentCultureIgnoreCase) &&
                                 string.IsNullOrWhiteSpace(propValue?.ToString())) ||
                                (string.Equals(f.Value, @"False", StringComparison.CurrentCultureIgnoreCase) &&
                                 !string.IsNullOrWhiteSpace(propValue?.ToString())))
                            {
                                filteredElems.Add(checkElement);
                            }

                            break;
                        // Needs a non-null value and an existing property for either regex
                        // direction, so elements without the property are dropped by both.
                        case Conditions.RegExMatch:
                        case Conditions.RegExDoesNotMatch:
                            if (propValue != null)
                            {
                                if (propInfo != null && (f.Condition == Conditions.RegExMatch
                                        ? Regex.IsMatch(propValue.ToString(), f.Value)
                                        : !Regex.IsMatch(propValue.ToString(), f.Value)))
                                {
                                    filteredElems.Add(checkElement);
                                }
                            }

                            break;
                    }
                }

                elems = filteredElems;
            }
            catch (Exception e)
            {
                SharedData.Log.AddLine($@"Exception applying API filters: {e}", _modCode, true);
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Groups elements by the value of the named parameter or API property, and groups with a
    /// non-empty key and at least two members are duplicates. With Mark values "A", "A", "B" and
    /// "", only the two "A" elements are duplicates.
    /// </summary>
    private bool ProcessDuplicatedParameterFilters([NotNull, ItemNotNull] ref List<Element> elems, [NotNull, ItemNotNull] IEnumerable<Filter> duplicationFilters)
    {
        foreach (Filter flt in duplicationFilters)
        {
            try
            {
                List<Element> duplicatedElems = new List<Element>();
                // Categories other than these two leave duplicatedElems empty, so "True" empties
                // the list and any other value leaves it unchanged.
                switch (flt.Category)
                {
                    case Categories.Parameter:
                        foreach (IGrouping<string, Element> group in elems.GroupBy(x => UtilityRevit.GetParamValue(x, flt.Property, true, false, _doc))
                            .Where(x => !string.IsNullOrEmpty(x.Key) && x.Count() > 1))
                        {
                            duplicatedElems.AddRange(group);
                        }
                        break;
                    case Categories.NotAllowedApi:
                        foreach (IGrouping<string, Element> group in elems.GroupBy(x => UtilityRevit.GetApiParameterValue(x, flt.Property))
                            .Where(x => !string.IsNullOrEmpty(x.Key) && x.Count() > 1))
                        {
                            duplicatedElems.AddRange(group);
                        }
                        break;
                }

                // Unlike the other passes, any Value except "True", not only "False", removes the
                // duplicates.
                elems = flt.Value == @"True" ? duplicatedElems : elems.Except(duplicatedElems).ToList();
            }
            catch (Exception e)
            {
                SharedData.Log.AddLine($@"Exception applying duplicate parameter filters: {e}", _modCode, true);
                return false;
            }
        }
return true;
    }

    #endregion
}
