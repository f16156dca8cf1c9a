/*
 * Declares how each criterion of a Filter model is turned into a Revit ElementFilter, with one
 * method per criterion such as category, level, phase, view or workset.
 */
using JALRANIX.BIT.ModelChecker.API.DataModel;

using Autodesk.Revit.DB;

using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services
{
  public interface IRevitFilterService
  {
    /// <summary>
    /// Every method here may return null, so callers must check each result before combining or
    /// applying it.
    /// </summary>
    [CanBeNull]
    ElementFilter GetCategoryFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetDesignOptionFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetFamilyFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetTypeOrInstanceFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetLevelFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetPhaseFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetPhaseStatusFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetStructuralTypeFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetApiTypeFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetViewFilter([NotNull] Filter flt);

    [CanBeNull]
    ElementFilter GetWorksetFilter([NotNull] Filter flt);
  }
}
