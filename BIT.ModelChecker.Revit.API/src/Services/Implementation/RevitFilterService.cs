/*
 * Builds Revit element filters from custom-check filter rules, reading from the one document the
 * service is built with. Most methods collect every thing of one kind (families, levels, phases,
 * views, worksets, design options), test each name with Matches or each number with Compare, and
 * merge one filter per hit through Any. When a rule cannot be resolved, Error writes a message on
 * the rule's check and the method returns null, so callers must handle a null filter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using JetBrains.Annotations;
using Conditions = JALRANIX.BIT.ModelChecker.API.Enums.Conditions;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
    /// <summary>
    /// Turns one filter of a custom check into a Revit element filter. A filter on a named thing
    /// (family, level, phase, view, workset, design option) matches the elements of every such thing
    /// whose name, or the property the filter names, meets the condition. A filter that names
    /// something the model lacks records the error on its check and gives null.
    /// </summary>
    public class RevitFilterService : IRevitFilterService
    {
        [NotNull] private readonly Document _doc;

        public RevitFilterService([NotNull] Document doc)
        {
            // Rejecting a null document here lets every collector below use _doc without its own
            // check.
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        /// <summary>Property is the category; Value "False" or the NotEquals condition excludes it.</summary>
        public ElementFilter GetCategoryFilter(Filter flt)
        {
            // GetBic takes a BuiltInCategory name or a category name from the document, and
            // returns INVALID when neither resolves.
            BuiltInCategory bic = UtilityRevit.GetBic(flt.Property, _doc);
            if (bic == BuiltInCategory.INVALID)
            {
                return Error(flt, string.Format(MCResources.Warning_CategoryNotFoundFilter, flt.Property));
            }

            // The two negations cancel out: Value "False" with Equals inverts and excludes the
            // category, but Value "False" with NotEquals does not invert and keeps it.
            return new ElementCategoryFilter(bic, IsFalse(flt) != (flt.Condition == Conditions.NotEquals));
        }

        public ElementFilter GetDesignOptionFilter(Filter flt) =>
            Any(Matching<DesignOption>(flt).Select(x => new ElementDesignOptionFilter(x.Id)));

        /// <summary>"Is In Place" is narrowed later in managed code; here it takes the family instances.</summary>
        public ElementFilter GetFamilyFilter(Filter flt)
        {
            if (flt.Property == "Is In Place")
            {
                return new ElementClassFilter(typeof(FamilyInstance));
            }

            // The family ids are kept in a list so that the symbols below can be tested against
            // them.
            var families = Matching<Family>(flt).Select(x => x.Id).ToList();
            // The symbols of the matching families are needed because FamilyInstanceFilter takes a
            // symbol id, not a family id.
            var symbols = new FilteredElementCollector(_doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .Where(x => families.Contains(x.Family.Id)).ToList();
            // A FamilySymbolFilter per family selects its types and a FamilyInstanceFilter per
            // symbol selects the instances, so the result covers both types and instances.
            return Any(families.Select(x => (ElementFilter)new FamilySymbolFilter(x))
                .Concat(symbols.Select(x => new FamilyInstanceFilter(_doc, x.Id))));
        }

        /// <summary>"Is Element Type" with the value True keeps the types, False the instances.</summary>
        public ElementFilter GetTypeOrInstanceFilter(Filter flt) =>
            new ElementIsElementTypeFilter(IsFalse(flt) != (flt.Condition == Conditions.NotEquals));

        /// <summary>The levels by name, or by elevation when the property is "Elevation".</summary>
        public ElementFilter GetLevelFilter(Filter flt)
        {
            // The collector is lazy and is enumerated once, in whichever branch runs.
            var levels = new FilteredElementCollector(_doc).OfClass(typeof(Level)).Cast<Level>();
            if (flt.Property == "Elevation")
            {
                // The invariant culture makes "3.5" parse the same under any user locale.
                if (!double.TryParse(flt.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
                {
                    return Error(flt, string.Format(MCResources.Warning_FilterApplyFailed, flt.Property));
                }

                // The converted value is compared against Level.Elevation, so both sides must be
                // in the same units.
                double elevation = UnitConverter.ConvertToDbUnits(value, flt.Unit, flt.UnitClass);
                // Compare returns false for text conditions such as Contains, so no level matches,
                // and Any then returns a filter that matches nothing.
                return Any(levels.Where(x => Compare(x.Elevation, elevation, flt.Condition)).Select(x => new ElementLevelFilter(x.Id)));
            }

            return Any(levels.Where(x => Matches(x.Name, flt)).Select(x => new ElementLevelFilter(x.Id)));
        }

        /// <summary>An element created (or demolished) in a phase has the status New (or Demolished) there.</summary>
        public ElementFilter GetPhaseFilter(Filter flt)
        {
            // Any category other than PhaseDemolished selects elements created in the matching
            // phases.
            var status = flt.Category == Enums.Categories.PhaseDemolished ? ElementOnPhaseStatus.Demolished : ElementOnPhaseStatus.New;
            return Any(Matching<Phase>(flt).Select(x => new ElementPhaseStatusFilter(x.Id, status)));
        }

        /// <summary>Property is the phase, Value the status in it.</summary>
        public ElementFilter GetPhaseStatusFilter(Filter flt)
        {
            // The name test is exact and case-sensitive, and the first phase wins when two phases
            // share a name.
            var phase = new FilteredElementCollector(_doc).OfClass(typeof(Phase)).FirstOrDefault(x => x.Name == flt.Property);
            // The status is parsed with case ignored, so "new" reads as New.
            if (phase == null || !Enum.TryParse(flt.Value, true, out ElementOnPhaseStatus status))
            {
                return Error(flt, string.Format(MCResources.Warning_FilterApplyFailed, flt.Property));
            }

            return new ElementPhaseStatusFilter(phase.Id, status, flt.Condition == Conditions.NotEquals);
        }

        /// <summary>Value is the structural type, by number or name.</summary>
        public ElementFilter GetStructuralTypeFilter(Filter flt)
        {
            // Enum.TryParse accepts any integer string, even one that no member has, so IsDefined
            // rejects such values.
            if (!Enum.TryParse(flt.Value, true, out StructuralType type) || !Enum.IsDefined(typeof(StructuralType), type))
            {
                return Error(flt, string.Format(MCResources.Warning_FilterApplyFailed, flt.Value));
            }

            return new ElementStructuralTypeFilter(type, flt.Condition == Conditions.NotEquals);
        }

        /// <summary>Value is the full name of a Revit API class, e.g. Autodesk.Revit.DB.Group.</summary>
        public ElementFilter GetApiTypeFilter(Filter flt)
        {
            // The lookup is by full, case-sensitive name and searches only the assembly that
            // defines Element.
            Type type = typeof(Element).Assembly.GetType(flt.Value);
            // ElementClassFilter needs a class derived from Element, so any other type is reported
            // instead.
            if (type == null || !typeof(Element).IsAssignableFrom(type))
            {
                return Error(flt, string.Format(MCResources.Warning_FilterApplyFailed, flt.Value));
            }

            return new ElementClassFilter(type, flt.Condition == Conditions.NotEquals);
        }

        /// <summary>"Is Defined" keeps the elements owned by a view (True) or by none (False).</summary>
        public ElementFilter GetViewFilter(Filter flt)
        {
            if (flt.Property == "Is Defined")
            {
                var views = new FilteredElementCollector(_doc).OfClass(typeof(View)).Select(x => x.Id).ToList();
                // With views A and B, False keeps the elements owned by neither view, through an
                // AND of inverted filters, and True keeps the elements owned by either view.
                return IsFalse(flt)
                    ? new LogicalAndFilter(views.Select(x => (ElementFilter)new ElementOwnerViewFilter(x, true)).ToList())
                    : Any(views.Select(x => new ElementOwnerViewFilter(x)));
            }

            return Any(Matching<View>(flt).Select(x => new ElementOwnerViewFilter(x.Id)));
        }

        /// <summary>
        /// Only user worksets are considered.
        /// </summary>
        public ElementFilter GetWorksetFilter(Filter flt) =>
            Any(new FilteredWorksetCollector(_doc).OfKind(WorksetKind.UserWorkset).Where(x => Matches(x.Name, flt))
                .Select(x => new ElementWorksetFilter(x.Id)));

        /// <summary>
        /// All elements of the class are collected and their names are tested in memory.
        /// </summary>
        private IEnumerable<T> Matching<T>(Filter flt) where T : Element =>
            new FilteredElementCollector(_doc).OfClass(typeof(T)).Cast<T>().Where(x => Matches(x.Name, flt));

        /// <summary>One filter for several things; none matches no element.</summary>
        private static ElementFilter Any(IEnumerable<ElementFilter> filters)
        {
            // The list is materialized so that its count picks the shape of the result.
            var list = filters.ToList();
            switch (list.Count)
            {
                case 0:
                    // The INVALID category matches no element, so a rule that matches nothing
                    // narrows the result to nothing.
                    return new ElementCategoryFilter(BuiltInCategory.INVALID);
                case 1:
                    return list[0];
                default:
                    return new LogicalOrFilter(list);
            }
        }

        private static ElementFilter Error(Filter flt, string message)
        {
            if (flt.Check != null)
            {
                // A later failure on the same check overwrites the earlier message.
                flt.Check.CheckResult.ErrorMessage = message;
            }

            return null;
        }

        /// <summary>
        /// The test ignores case, and any other value, null included, counts as true.
        /// </summary>
        private static bool IsFalse(Filter flt) => string.Equals(flt.Value, "False", StringComparison.OrdinalIgnoreCase);

        private static bool Matches(string name, Filter flt)
        {
            // Null becomes empty, so a null rule value with Equals matches only elements with
            // empty names.
            name = name ?? string.Empty;
            var value = flt.Value ?? string.Empty;
            // The regex cases below ignore this flag and use the pattern exactly as given.
            var comparison = flt.CaseInsensitive ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            switch (flt.Condition)
            {
                case Conditions.Equals:
                    return string.Equals(name, value, comparison);
                case Conditions.NotEquals:
                    return !string.Equals(name, value, comparison);
                case Conditions.Contains:
                    return name.IndexOf(value, comparison) >= 0;
                case Conditions.DoesNotContain:
                    return name.IndexOf(value, comparison) < 0;
                case Conditions.Begins:
                    return name.StartsWith(value, comparison);
                case Conditions.RegExMatch:
                    // An invalid pattern throws ArgumentException.
                    return Regex.IsMatch(name, value);
                case Conditions.RegExDoesNotMatch:
                    return !Regex.IsMatch(name, value);
                default:
                    // Both sides must parse as invariant numbers, so a name such as "Level 1"
                    // never matches; the name "3.5" with GreaterThan and the value "2" matches.
                    return double.TryParse(name, NumberStyles.Any, CultureInfo.InvariantCulture, out double number) &&
                           double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double limit) &&
                           Compare(number, limit, flt.Condition);
            }
        }

        private static bool Compare(double actual, double limit, Conditions condition)
        {
            switch (condition)
            {
                case Conditions.Equals:
                    // The tolerance is absolute, so 10.000004 counts as equal to 10.
                    return Math.Abs(actual - limit) < 0.00001;
                case Conditions.NotEquals:
                    return Math.Abs(actual - limit) >= 0.00001;
                case Conditions.GreaterThan:
                    return actual > limit;
                case Conditions.LessThan:
                    return actual < limit;
                case Conditions.GreaterThanOrEqualTo:
                    return actual >= limit;
                case Conditions.LessThanOrEqualTo:
                    return actual <= limit;
                default:
                    // Text conditions have no numeric meaning here and never match.
                    return false;
            }
        }
    }
}
