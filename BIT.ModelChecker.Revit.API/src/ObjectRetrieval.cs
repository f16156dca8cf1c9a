/*
 * Answers model-checking queries against a Revit document through FilteredElementCollector:
 * elements by category or family, placed instances, open linked documents, views, and elements
 * that could be purged. GetPurgableElements combines the purge helpers. Most of them collect the
 * type ids used by instances of a class and return the types of the matching type class whose ids
 * are not among them. Several keep one unused type aside when every type of a kind or group is
 * unused. Material purging reuses GetAllPlacedInstances and then strikes materials from the full
 * material list as it finds references to them. No state is shared between calls, and each query
 * builds its own collectors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.Localization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Revit.API
{
  internal static class ObjectRetrieval
  {
    /// <summary>
    /// Selects which placed elements GetAllPlacedInstances returns: curve-driven ones,
    /// point-located non-curve-driven ones, or both.
    /// </summary>
    public enum CurveOption
    {
      Curves,
      Points,
      Any
    }

    /// <summary>
    /// Chooses whether GetAllByCategory keeps element types, placed instances, or both;
    /// TypeOrInstance adds no filter.
    /// </summary>
    public enum ObjectHeirarchy
    {
      TypeOnly,
      InstanceOnly,
      TypeOrInstance
    }

    /// <summary>
    /// ViewIndependent drops elements owned by a view; Any adds no filter.
    /// </summary>
    public enum ViewOption
    {
      ViewIndependent,
      Any
    }

    /// <summary>
    /// With invert true the category filter is reversed, so the result holds every element outside
    /// cat. Grouped elements carry a valid GroupId and are dropped unless includeGrouped is set.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    public static List<Element> GetAllByCategory(BuiltInCategory cat, ObjectHeirarchy hierarchy, [NotNull] Document doc,
      bool invert, bool includeGrouped, ViewOption viewOpt)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      FilteredElementCollector collectorByCategory =
        new FilteredElementCollector(doc).WherePasses(new ElementCategoryFilter(cat, invert));

      // Only TypeOnly and InstanceOnly narrow the collector; TypeOrInstance falls through with no
      // filter.
      switch (hierarchy)
      {
        case ObjectHeirarchy.TypeOnly:
          collectorByCategory = collectorByCategory.WhereElementIsElementType();
          break;
        case ObjectHeirarchy.InstanceOnly:
          collectorByCategory = collectorByCategory.WhereElementIsNotElementType();
          break;
      }

      switch (viewOpt)
      {
        case ViewOption.ViewIndependent:
          collectorByCategory = collectorByCategory.WhereElementIsViewIndependent();
          break;
      }

      return collectorByCategory.Where(x => includeGrouped || x.GroupId == ElementId.InvalidElementId).ToList();
    }

    /// <summary>
    /// For each FamilySymbol of the family, gathers non-type elements in that symbol's category
    /// whose type id equals the symbol id. The results of all symbols are concatenated into one
    /// list.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    public static List<Element> GetAllInstances([NotNull] Family fam, [NotNull] Document doc)
    {
      if (null == fam)
        throw new ArgumentNullException(nameof(fam));

      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<Element> retVal = new List<Element>();

      foreach (FamilySymbol sym in new FilteredElementCollector(doc).WherePasses(new FamilySymbolFilter(fam.Id))
        .OfType<FamilySymbol>())
      {
        // Narrowing by the symbol's category id keeps each per-symbol scan small, and the type id
        // comparison then picks the instances of this exact symbol.
        List<Element> elems = new FilteredElementCollector(doc)
          .WhereElementIsNotElementType()
          .OfCategoryId(sym.Category.Id)
          .Where(x => x.GetTypeId() != null && x.GetTypeId().IntegerValue == sym.Id.IntegerValue).ToList();

        if (elems.Count > 0)
        {
          retVal.AddRange(elems);
        }
      }

      return retVal;
    }

    /// <summary>
    /// Filters run in order: non-types, then optionally view-independent, then the curve option,
    /// then a non-null Location, then per-element checks. Groups, when requested, are appended last
    /// from a separate collector, so viewIndependent and includeGroupedElems do not apply to them.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    public static List<Element> GetAllPlacedInstances([NotNull] Document doc, CurveOption curves, bool includeGroupedElems,
      bool includeGroups, bool includeLines, bool viewIndependent)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      FilteredElementCollector allElemsCollector = new FilteredElementCollector(doc).WhereElementIsNotElementType();

      if (viewIndependent)
        allElemsCollector = allElemsCollector.WhereElementIsViewIndependent();

      ICollection<Element> allElems;
      switch (curves)
      {
        case CurveOption.Any:
          allElems = allElemsCollector.ToElements();
          break;
        case CurveOption.Curves:
          allElems = allElemsCollector.WhereElementIsCurveDriven().ToElements();
          break;
        case CurveOption.Points:
          // Passing true inverts the filter, so this keeps elements that are not curve-driven.
          ElementIsCurveDrivenFilter filter = new ElementIsCurveDrivenFilter(true);
          allElems = allElemsCollector.WherePasses(filter).ToElements();
          break;
        default:
          // Any enum value outside the three defined ones throws, with a localized message.
          throw new ArgumentOutOfRangeException(nameof(curves), MCResources.Warning_InvalidCurveOption);
      }

      IEnumerable<Element> allPlaced = allElems.Where(x => x.Location != null);

      List<Element> placedList = new List<Element>();
      foreach (Element placed in allPlaced)
      {
        switch (curves)
        {
          // Point mode also requires a LocationPoint, which excludes elements whose Location is
          // some other kind.
          case CurveOption.Points:
          {
            if (placed.Location is LocationPoint)
            {
              if (includeGroupedElems || placed.GroupId == ElementId.InvalidElementId)
              {
                placedList.Add(placed);
              }
            }
            break;
          }
          // Both Any and Curves land here. With includeLines false, model lines, arcs, NURBS
          // splines and ellipses are excluded before the grouped check.
          default:
          {
            if (includeLines)
            {
              if (includeGroupedElems || placed.GroupId == ElementId.InvalidElementId)
              {
                placedList.Add(placed);
              }
            }
            else
            {
              if (!(placed is ModelLine) && !(placed is ModelArc) && !(placed is ModelNurbSpline) &&
                  !(placed is ModelEllipse))
              {
                if (includeGroupedElems || placed.GroupId == ElementId.InvalidElementId)
                {
                  placedList.Add(placed);
                }
              }
            }

            break;
          }
        }
      }

      if (includeGroups)
      {
        List<Element> groupList = new FilteredElementCollector(doc).OfClass(typeof(Group)).ToList();
        placedList.AddRange(groupList);
      }

      return placedList;
    }

    /// <summary>
    /// Matches open documents against the Revit link types of parentDoc. Each link's short display
    /// name is compared with the file name part of every open linked document's path. For example,
    /// a link named "Site.rvt" matches an open linked document at "C:\Models\Site.rvt".
    /// </summary>
    [NotNull]
    [ItemNotNull]
    public static List<Document> GetLinkedDocs([NotNull] Document parentDoc)
    {
      if (null == parentDoc)
        throw new ArgumentNullException(nameof(parentDoc));

      List<string> linkNames = ExternalResourceUtils.GetAllExternalResourceReferences(parentDoc,
          ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink)
        .Select(parentDoc.GetElement).Cast<RevitLinkType>()
        .Select(x => x.GetExternalResourceReference(ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink)
          .GetResourceShortDisplayName()).ToList();

      // Path.GetFileName returns null for a null path, and the ?? false makes such documents count
      // as no match. The comparison uses string.Equals, so it is case-sensitive.
      return parentDoc.Application.Documents.Cast<Document>()
        .Where(doc => doc.IsLinked && linkNames.Any(fileName => Path.GetFileName(doc.PathName)?.Equals(fileName) ?? false)).ToList();
    }

    /// <summary>
    /// Concatenates the purge candidates of every supported kind into one list. The bool passed to
    /// GetPurgableTypes keeps one type aside only when every type of that class is unused. Walls,
    /// roofs and view family types use their own helpers, which keep one unused type per wall kind,
    /// per roof group or per view family.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    public static List<Element> GetPurgableElements([NotNull] Document doc)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<Element> retVal = new List<Element>();

      retVal.AddRange(GetPurgableFamilies(doc));
      retVal.AddRange(GetPurgableViewtypes(doc));
      retVal.AddRange(GetPurgableTypes(typeof(CableTray), typeof(CableTrayType), doc, false));
      retVal.AddRange(GetPurgableTypes(typeof(Ceiling), typeof(CeilingType), doc, false));
      retVal.AddRange(GetPurgableTypes(typeof(FilledRegion), typeof(FilledRegionType), doc, true));
      retVal.AddRange(GetPurgableTypes(typeof(Floor), typeof(FloorType), doc, true));
      retVal.AddRange(GetPurgableTypes(typeof(Pipe), typeof(PipeType), doc, true));
      retVal.AddRange(GetPurgableTypes(typeof(Railing), typeof(RailingType), doc, true));
      retVal.AddRange(GetPurgableRoofs(doc));
      retVal.AddRange(GetPurgableTypes(typeof(Stairs), typeof(StairsType), doc, true));
      retVal.AddRange(GetPurgableTypes(typeof(WallFoundation), typeof(WallFoundationType), doc, true));
      retVal.AddRange(GetPurgableTypes(typeof(Rebar), typeof(RebarBarType), doc, true));
      retVal.AddRange(GetPurgableTypes(typeof(AreaReinforcement), typeof(AreaReinforcementType), doc, true));
      retVal.AddRange(GetPurgableTypes(typeof(PathReinforcement), typeof(PathReinforcementType), doc, true));
      retVal.AddRange(GetPurgableTypes(typeof(FabricArea), typeof(FabricAreaType), doc, true));
      retVal.AddRange(GetPurgableWalls(doc));
      retVal.AddRange(GetPurgableTypes(typeof(Group), typeof(GroupType), doc, false));
      retVal.AddRange(GetPurgableTypes(typeof(Dimension), typeof(DimensionType), doc, true));
      retVal.AddRange(GetPurgableMaterials(doc));
      retVal.AddRange(GetPurgableTypes(typeof(TextNote), typeof(TextNoteType), doc, false));

      return retVal;
    }

    /// <summary>
    /// With placeableOnly true, only 3D, plan, schedule and section views are returned. Otherwise
    /// the View and ViewSheet class queries are added first, followed by the same four queries.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    public static List<View> GetAllViews([NotNull] Document doc, bool placeableOnly)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<View> retVal = new List<View>();

      if (!placeableOnly)
      {
        retVal.AddRange(new FilteredElementCollector(doc).OfClass(typeof(View))
          .Cast<View>()
          .ToList());
        retVal.AddRange(new FilteredElementCollector(doc).OfClass(typeof(ViewSheet))
          .Cast<View>()
          .ToList());
      }

      retVal.AddRange(new FilteredElementCollector(doc).OfClass(typeof(View3D))
        .Cast<View>()
        .ToList());
      retVal.AddRange(new FilteredElementCollector(doc).OfClass(typeof(ViewPlan))
        .Cast<View>()
        .ToList());

      retVal.AddRange(new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule))
        .Cast<View>()
        .ToList());
      retVal.AddRange(new FilteredElementCollector(doc).OfClass(typeof(ViewSection))
        .Cast<View>()
        .ToList());

      return retVal;
    }

    /// <summary>
    /// Starts from every Material in the document and removes each one it finds referenced.
    /// Whatever remains is returned as purgeable. References come from the placed view-independent
    /// instances (grouped ones included, groups and model lines excluded) and their ordinary and
    /// paint materials. They also come from the parameters and compound-structure layers of element
    /// types whose ids are not used by those instances.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    private static List<Material> GetPurgableMaterials([NotNull] Document doc)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<Material> total = new FilteredElementCollector(doc).OfClass(typeof(Material))
        .Cast<Material>()
        .ToList();
      List<Element> placedObjs = GetAllPlacedInstances(doc, CurveOption.Any, true, false, false, true);
      List<int> usedTypeIds = new List<int>();
      // MatCompare is the equality comparer given to Contains when testing whether a material is
      // still in the list.
      MatCompare mc = new MatCompare();

      foreach (Element e in placedObjs)
      {
        // Records each distinct valid type id of a placed element; the type scan below consults
        // this list.
        if (e.GetTypeId().IntegerValue != ElementId.InvalidElementId.IntegerValue)
        {
          if (!usedTypeIds.Contains(e.GetTypeId().IntegerValue))
            usedTypeIds.Add(e.GetTypeId().IntegerValue);
        }

        // GetMaterialIds(false) and GetMaterialIds(true) are merged so that both ordinary and
        // paint materials are struck from the list.
        IEnumerable<ElementId> m = e.GetMaterialIds(false).Concat(e.GetMaterialIds(true)).Distinct();

        foreach (ElementId elemId in m)
        {
          Element elem = doc.GetElement(elemId);
          if (elem is Material m2 && total.Contains(m2, mc))
          {
            // Contains matched through the comparer, so the entry to remove is looked up by
            // integer id. Each material therefore leaves the list at most once.
            var check = total.First(x => x.Id.IntegerValue == m2.Id.IntegerValue);
            total.Remove(check);
          }
        }
      }

      // All view-independent element types. Only those whose ids are not in usedTypeIds get their
      // parameters and layers scanned.
      List<Element> others = new FilteredElementCollector(doc).WhereElementIsElementType().WhereElementIsViewIndependent().Distinct().ToList();
      foreach (Element e in others)
      {
        if (!usedTypeIds.Contains(e.Id.IntegerValue))
        {
          RemoveMatsByParameter(e, doc, total, mc);
          if (e is HostObjAttributes host)
          {
            RemoveCsMaterials(host.GetCompoundStructure(), doc, total, mc);
          }
        }
      }

      return total;
    }

    /// <summary>
    /// A null compound structure, as on host types without layers, returns without change.
    /// Otherwise every layer's material still in mats is removed from it, in place.
    /// </summary>
    private static void RemoveCsMaterials([CanBeNull] CompoundStructure cs, [NotNull] Document doc,
      [NotNull] [ItemNotNull] List<Material> mats, [NotNull] MatCompare mc)
    {
      if (null == cs)
        return;

      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      if (null == mc)
        throw new ArgumentNullException(nameof(mc));

      foreach (CompoundStructureLayer l in cs.GetLayers())
      {
        Element mElem = doc.GetElement(l.MaterialId);
        if (mElem is Material m && mats.Contains(m, mc))
        {
          var check = mats.First(x => x.Id.IntegerValue == m.Id.IntegerValue);
          mats.Remove(check);
        }
      }
    }

    /// <summary>
    /// Only parameters stored as ElementId can point at a material. Each one that resolves to a
    /// Material still in mats removes it, in place.
    /// </summary>
    private static void RemoveMatsByParameter([NotNull] Element e, [NotNull] Document doc,
      [NotNull] [ItemNotNull] List<Material> mats, [NotNull] MatCompare mc)
    {
      if (null == e)
        throw new ArgumentNullException(nameof(e));

      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      if (null == mats)
        throw new ArgumentNullException(nameof(mats));

      if (null == mc)
        throw new ArgumentNullException(nameof(mc));

      foreach (Parameter p in e.Parameters)
      {
        if (p.StorageType != StorageType.ElementId)
          continue;

        Element mElem = doc.GetElement(p.AsElementId());
        if (mElem is Material m && mats.Contains(m, mc))
        {
          var check = mats.First(x => x.Id.IntegerValue == m.Id.IntegerValue);
          mats.Remove(check);
        }
      }
    }

    /// <summary>
    /// Returns the elements of typeType whose ids no instance of instType uses as its type id. For
    /// example, with 3 FloorTypes and none placed, all 3 qualify, and leaveOneType then drops the
    /// first, so 2 are returned. If 1 is placed, 2 are returned and nothing is kept aside.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    private static List<Element> GetPurgableTypes([NotNull] Type instType, [NotNull] Type typeType, [NotNull] Document doc,
      bool leaveOneType)
    {
      if (instType == null)
        throw new ArgumentNullException(nameof(instType));

      if (typeType == null)
        throw new ArgumentNullException(nameof(typeType));

      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<int> inst = new FilteredElementCollector(doc).OfClass(instType)
        .Where(x => x.GetTypeId().IntegerValue != ElementId.InvalidElementId.IntegerValue)
        .Select(x => x.GetTypeId().IntegerValue)
        .Distinct()
        .ToList();

      List<Element> types = new FilteredElementCollector(doc).OfClass(typeType).ToList();
      List<Element> total = types
        .Where(x => !inst.Contains(x.Id.IntegerValue))
        .ToList();

      // The Count != 0 guard makes an empty type list return empty rather than index into it.
      if (leaveOneType && total.Count != 0 && total.Count == types.Count)
      {
        total.Remove(total[0]);
      }

      return total;
    }

    /// <summary>
    /// Unused wall types are grouped by WallKind. Whenever every type of a kind is unused, the
    /// first one is kept aside so that each kind keeps one type.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    private static List<Element> GetPurgableWalls([NotNull] Document doc)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<Element> total = GetPurgableTypes(typeof(Wall), typeof(WallType), doc, false);
      List<Element> allWalls = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToList();
      Dictionary<WallKind, List<Element>> groupedWalls = new Dictionary<WallKind, List<Element>>();

      foreach (Element e in allWalls)
      {
        if (e is WallType wt)
        {
          if (groupedWalls.ContainsKey(wt.Kind))
          {
            groupedWalls[wt.Kind].Add(wt);
          }
          else
          {
            List<Element> newList = new List<Element>() {wt};
            groupedWalls.Add(wt.Kind, newList);
          }
        }
      }

      foreach (WallKind k in groupedWalls.Keys)
      {
        List<WallType> wType = total.OfType<WallType>().Where(x => x.Kind == k).ToList();
        // Each key has at least one type in groupedWalls, so equal counts mean wType is non-empty
        // and indexing it is in range.
        if (groupedWalls[k].Count == wType.Count)
        {
          total.Remove(wType[0]);
        }
      }

      return total;
    }

    /// <summary>
    /// Unused roof-category types are grouped into those with a compound structure ("basic") and
    /// those without ("sloped"). Whenever every RoofType in a group is unused, the first one is
    /// kept aside.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    private static List<Element> GetPurgableRoofs([NotNull] Document doc)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<Element> total = GetPurgableByCategory(BuiltInCategory.OST_Roofs, doc);
      List<Element> allRoofs = new FilteredElementCollector(doc).OfClass(typeof(RoofType)).ToList();
      Dictionary<string, List<RoofType>> groupedRoofs = new Dictionary<string, List<RoofType>>();

      const string basic = "basic";
      const string sloped = "sloped";

      foreach (Element e in allRoofs)
      {
        if (e is RoofType rt)
        {
          // The group is decided by whether GetCompoundStructure returns null.
          if (null != rt.GetCompoundStructure())
          {
            if (groupedRoofs.ContainsKey(basic))
            {
              groupedRoofs[basic].Add(rt);
            }
            else
            {
              List<RoofType> newList = new List<RoofType>() {rt};
              groupedRoofs.Add(basic, newList);
            }
          }
          else
          {
            if (groupedRoofs.ContainsKey(sloped))
            {
              groupedRoofs[sloped].Add(rt);
            }
            else
            {
              List<RoofType> newList = new List<RoofType>() {rt};
              groupedRoofs.Add(sloped, newList);
            }
          }
        }
      }

      foreach (string k in groupedRoofs.Keys)
      {
        if (k == basic)
        {
          List<RoofType> roofs = total.OfType<RoofType>().Where(x => null != x.GetCompoundStructure()).ToList();
          // Equal counts mean every type in the group is unused. Since the group is non-empty,
          // roofs[0] exists.
          if (groupedRoofs[k].Count == roofs.Count)
          {
            total.Remove(roofs[0]);
          }
        }
        else
        {
          List<RoofType> roofs = total.OfType<RoofType>().Where(x => null == x.GetCompoundStructure()).ToList();
          if (groupedRoofs[k].Count == roofs.Count)
          {
            total.Remove(roofs[0]);
          }
        }
      }

      return total;
    }

    /// <summary>
    /// Takes the unused FamilySymbols and then adds each user-created Family whose symbols are all
    /// in that set. A family with no symbol ids also qualifies, because All is true on an empty
    /// sequence.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    private static List<Element> GetPurgableFamilies([NotNull] Document doc)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<Element> total = GetPurgableTypes(typeof(FamilyInstance), typeof(FamilySymbol), doc, false);
      List<int> typeIds = total.Select(x => x.Id.IntegerValue).ToList();

      IEnumerable<Family> fams = new FilteredElementCollector(doc).OfClass(typeof(Family))
        .OfType<Family>();
      foreach (Family f in fams)
      {
        if (f.GetFamilySymbolIds().All(x => typeIds.Contains(x.IntegerValue)) && f.IsUserCreated)
        {
          total.Add(f);
        }
      }

      return total;
    }

    /// <summary>
    /// Collects the type ids used by instances of the category, grouped and view-specific ones
    /// included. It then returns the category's types whose ids are not among them.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    private static List<Element> GetPurgableByCategory(BuiltInCategory cat, [NotNull] Document doc)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<int> inst = GetAllByCategory(cat, ObjectHeirarchy.InstanceOnly, doc, false, true, ViewOption.Any)
        .Where(x => x.GetTypeId().IntegerValue != ElementId.InvalidElementId.IntegerValue)
        .Select(x => x.GetTypeId().IntegerValue)
        .ToList();

      return GetAllByCategory(cat, ObjectHeirarchy.TypeOnly, doc, false, true, ViewOption.Any).Where(x => !inst.Contains(x.Id.IntegerValue))
        .Distinct().ToList();
    }

    /// <summary>
    /// Collects the type ids used by 3D, plan, schedule and section views. It returns unused
    /// ViewFamilyTypes, except those of the listed view families. Whenever every type of a view
    /// family is unused, the first is kept aside.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    private static List<ViewFamilyType> GetPurgableViewtypes([NotNull] Document doc)
    {
      if (null == doc)
        throw new ArgumentNullException(nameof(doc));

      List<int> views3d = new FilteredElementCollector(doc).OfClass(typeof(View3D))
        .Where(x => x.GetTypeId().IntegerValue != ElementId.InvalidElementId.IntegerValue)
        .Select(x => x.GetTypeId().IntegerValue)
        .ToList();

      List<int> plans = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan))
        .Where(x => x.GetTypeId().IntegerValue != ElementId.InvalidElementId.IntegerValue)
        .Select(x => x.GetTypeId().IntegerValue)
        .ToList();

      List<int> scheds = new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule))
        .Where(x => x.GetTypeId().IntegerValue != ElementId.InvalidElementId.IntegerValue)
        .Select(x => x.GetTypeId().IntegerValue)
        .ToList();

      List<int> sections = new FilteredElementCollector(doc).OfClass(typeof(ViewSection))
        .Where(x => x.GetTypeId().IntegerValue != ElementId.InvalidElementId.IntegerValue)
        .Select(x => x.GetTypeId().IntegerValue)
        .ToList();

      List<ViewFamilyType> vft = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType))
        .Cast<ViewFamilyType>()
        .ToList();

      List<int> vAll = new List<int>();
      vAll.AddRange(views3d);
      vAll.AddRange(plans);
      vAll.AddRange(scheds);
      vAll.AddRange(sections);
      List<ViewFamily> excludedViewTypes = new List<ViewFamily>()
      {
        ViewFamily.CostReport,
        ViewFamily.PanelSchedule,
        ViewFamily.Invalid,
        ViewFamily.Sheet,
        ViewFamily.Elevation,
        ViewFamily.GraphicalColumnSchedule,
        ViewFamily.Drafting,
        ViewFamily.Schedule,
        ViewFamily.QuantityTakeoff,
        ViewFamily.Walkthrough
      };

      // Types of excluded families never enter total, so a check against them later finds nothing
      // to remove.
      List<ViewFamilyType> total = vft.Where(x => !vAll.Contains(x.Id.IntegerValue)).Where(x => !excludedViewTypes.Contains(x.ViewFamily))
        .ToList();

      Dictionary<ViewFamily, List<ViewFamilyType>> groupedViews = new Dictionary<ViewFamily, List<ViewFamilyType>>();
      // Groups every ViewFamilyType, excluded families included. An excluded family's group is
      // non-empty while its entry in total is empty, so the counts never match and it is skipped.
      foreach (ViewFamilyType vft2 in vft)
      {
        if (groupedViews.ContainsKey(vft2.ViewFamily))
        {
          groupedViews[vft2.ViewFamily].Add(vft2);
        }
        else
        {
          List<ViewFamilyType> newList = new List<ViewFamilyType>() {vft2};
          groupedViews.Add(vft2.ViewFamily, newList);
        }
      }

      foreach (ViewFamily vf in groupedViews.Keys)
      {
        List<ViewFamilyType> toKeep = total.Where(x => x.ViewFamily == vf).ToList();
        // Equal counts mean every type of this view family is unused. toKeep is then non-empty, so
        // toKeep[0] can be taken out of the result.
        if (groupedViews[vf].Count == toKeep.Count)
        {
          total.Remove(toKeep[0]);
        }
      }

      return total;
    }
  }
}
