/*
 * Static helpers that read Revit parameters and element names as strings and test them against a
 * filter's condition. CheckConditionMatch finds the parameter through GetParameter, which tries a
 * built-in parameter name, then a lookup by name, then the element's type and a symbol's family.
 * It then turns the value into text with GetParamValue and applies the filter condition to it. The
 * other helpers map names to built-in categories, build display names for elements and views, and
 * read .NET properties by reflection. FindRevitDoc returns an already open document or opens one,
 * and tells the caller whether to close it. The three constants name the extensible storage fields
 * that XSManagerModelChecker reads and writes.
 */
namespace JALRANIX.BIT.ModelChecker.Revit.API {
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using ModelChecker.API;
    using ModelChecker.API.DataModel;
    using static ModelChecker.API.Enums;
    using ModelChecker.API.Localization;
    using JetBrains.Annotations;
    using Common.API.Localization;

    #endregion

    internal static class UtilityRevit {
        /// <summary>
        ///     Name of first extensible storage field that is used to store the document level config path used in the report
        /// </summary>
        public const string XsNameConfigPath = "ConfigPath";

        /// <summary>
        ///     Name of second extensible storage field that is used to store the report as an xml string
        /// </summary>
        public const string XsNameLastReport = "LastReport";

        /// <summary>
        ///     Name of third extensible storage field that is used to check data information for use in subsequent reports.
        /// </summary>
        public const string XsNameCheckData = "CheckData";

        /// <summary>
        /// Returns whether the element satisfies one filter: flt.Property names the parameter,
        /// flt.Condition picks the test, and flt.Value is the operand. Numeric conditions parse
        /// both sides with the invariant culture and throw FormatException when either side is not
        /// a number. This happens, for example, with a text parameter or with an ElementId
        /// parameter, which is rendered here as an element name. Unknown conditions return false.
        /// </summary>
        public static bool CheckConditionMatch(
            [NotNull] Element e, [NotNull] Filter flt, [NotNull] Document doc, bool hostParameter = false) {
            if( e == null ) {
                throw new ArgumentNullException(nameof(e));
            }

            if( flt == null ) {
                throw new ArgumentNullException(nameof(flt));
            }

            if( doc == null ) {
                throw new ArgumentNullException(nameof(doc));
            }

            Parameter checkParam;

            // With hostParameter set, the parameter is read from the host of a family instance.
            // Any element that is not a family instance, or has no host, makes the whole check
            // return false.
            if( hostParameter ) {
                // if hostParameter, check host for host param, if non-host do not skip the element.....
                var fi = e as FamilyInstance;
                if( fi?.Host != null ) {
                    checkParam = GetParameter(flt.Property, fi.Host);
                }
                else {
                    return false;
                }
            }
            else {
                checkParam = GetParameter(flt.Property, e);
            }

            // Yes/no parameters are stored as integers and render as "1" or "0". These lists let a
            // filter value equal to the localized yes/true or no/false label (compared after
            // ToLower), or to "1"/"0", match them in the case-sensitive string branches.
            var tfValsForStringCompare = new List<string> {
                CommonResources.Label_Yes.ToLower(), MCResources.Label_True.ToLower(), "1"
            };
            var ftValsForStringCompare = new List<string> { CommonResources.Label_No.ToLower(), MCResources.Label_False.ToLower(), "0" };
            // Element ids are rendered as the referenced element's display name, so filters
            // compare names rather than ids. Doubles come back as raw invariant numbers such as
            // "0.5", not as unit-formatted text.
            var paramValueString = GetParamValue(checkParam, true, false, doc);
            var truefalseMatchForStringComparison =
                paramValueString == "1" && tfValsForStringCompare.Contains(flt.Value.ToLower()) ||
                paramValueString == "0" && ftValsForStringCompare.Contains(flt.Value.ToLower());


            switch( flt.Condition ) {
                // Doubles are rounded to 5 decimals and accepted within 0.00001. For example,
                // 3.000004 rounds to 3.0, which matches a filter value of "3". Other storage types
                // compare strings: exact with the yes/no flag when case matters, or by
                // current-culture ignore-case otherwise, which skips the yes/no flag. A missing
                // parameter gives false.
                case Conditions.Equals: {
                    if( checkParam != null ) {
                        return (checkParam.StorageType == StorageType.Double &&
                                Math.Abs(
                                    Math.Round(
                                        double.Parse(
                                            paramValueString,
                                            CultureInfo.InvariantCulture),
                                        5) -
                                    Math.Round(
                                        double.Parse(
                                            flt.Value,
                                            CultureInfo.InvariantCulture),
                                        5)) < 0.00001) ||
                               (checkParam.StorageType != StorageType.Double &&
                                (!flt.CaseInsensitive
                                    ? paramValueString == flt.Value || truefalseMatchForStringComparison
                                    : paramValueString.Equals(
                                        flt.Value, StringComparison.CurrentCultureIgnoreCase)));
                    }

                    return false;
                }

                // Mirrors Equals with the comparisons negated. A missing parameter also gives
                // false here, so it does not count as "does not equal".
                case Conditions.DoesNotEqual: {
                    if( checkParam != null ) {
                        return (checkParam.StorageType == StorageType.Double &&
                                Math.Abs(
                                    Math.Round(
                                        double.Parse(
                                            paramValueString,
                                            CultureInfo.InvariantCulture),
                                        5) -
                                    Math.Round(
                                        double.Parse(
                                            flt.Value,
                                            CultureInfo.InvariantCulture),
                                        5)) > 0.00001) ||
                               (checkParam.StorageType != StorageType.Double &&
                                (!flt.CaseInsensitive
                                    ? paramValueString != flt.Value && !truefalseMatchForStringComparison
                                    : !paramValueString.Equals(
                                        flt.Value, StringComparison.CurrentCultureIgnoreCase)));
                    }

                    return false;
                }

                // This and the next three cases round both numbers to 5 decimals before comparing.
                // A missing parameter short-circuits to false before any parsing.
                case Conditions.GreaterThan: {
                    return checkParam != null &&
                           Math.Round(
                               double.Parse(
                                   paramValueString, CultureInfo.InvariantCulture), 5) >
                           Math.Round(
                               double.Parse(
                                   flt.Value,
                                   CultureInfo.InvariantCulture), 5);
                }

                case Conditions.LessThan: {
                    return checkParam != null &&
                           Math.Round(
                               double.Parse(
                                   paramValueString, CultureInfo.InvariantCulture), 5) <
                           Math.Round(
                               double.Parse(
                                   flt.Value,
                                   CultureInfo.InvariantCulture), 5);
                }

                case Conditions.GreaterOrEqual: {
                    return checkParam != null &&
                           Math.Round(
                               double.Parse(
                                   paramValueString, CultureInfo.InvariantCulture), 5) >=
                           Math.Round(
                               double.Parse(
                                   flt.Value,
                                   CultureInfo.InvariantCulture), 5);
                }

                case Conditions.LessOrEqual: {
                    return checkParam != null &&
                           Math.Round(
                               double.Parse(
                                   paramValueString, CultureInfo.InvariantCulture), 5) <=
                           Math.Round(
                               double.Parse(
                                   flt.Value,
                                   CultureInfo.InvariantCulture), 5);
                }

                // Case-insensitive matching uses the current UI culture's IndexOf. A missing
                // parameter falls to the plain Contains on an empty string, which is true only
                // when the filter value is empty.
                case Conditions.Contains: {
                    return checkParam == null || !flt.CaseInsensitive
                        ? paramValueString.Contains(flt.Value)
                        : CultureInfo.CurrentUICulture.CompareInfo.IndexOf(
                              paramValueString,
                              flt.Value,
                              CompareOptions.IgnoreCase) >=
                          0;
                }

                // Negation of Contains with the same branch rule. A missing parameter is tested as
                // an empty string, so any non-empty filter value gives true.
                case Conditions.DoesNotContain: {
                    return checkParam == null || !flt.CaseInsensitive
                        ? !paramValueString.Contains(flt.Value)
                        : CultureInfo.CurrentUICulture.CompareInfo.IndexOf(
                              paramValueString, flt.Value, CompareOptions.IgnoreCase) <
                          0;
                }

                // A presence test only: a value of "True" asks for the parameter to exist, and
                // "False" asks for it to be absent. Any other filter value gives false.
                case Conditions.IsType: {
                    return checkParam != null &&
                           string.Equals(
                               flt.Value, "True",
                               StringComparison.CurrentCultureIgnoreCase) ||
                           checkParam == null &&
                           string.Equals(
                               flt.Value, "False",
                               StringComparison.CurrentCultureIgnoreCase);
                }

                // Inverse of IsType: "True" asks for the parameter to be absent, and "False" asks
                // for it to exist. Other values give false.
                case Conditions.IsNotType: {
                    return checkParam == null &&
                           string.Equals(
                               flt.Value, "True",
                               StringComparison.CurrentCultureIgnoreCase) ||
                           checkParam != null &&
                           string.Equals(
                               flt.Value, "False",
                               StringComparison.CurrentCultureIgnoreCase);
                }

                // For "True", the parameter must exist, report HasValue, and render to non-empty
                // text with ids as integers. An ElementId parameter set to the invalid id renders
                // as empty, so it counts as having no value. Any other filter value returns the
                // exact negation.
                case Conditions.HasValue: {
                    return string.Equals(
                               flt.Value, "True",
                               StringComparison.CurrentCultureIgnoreCase)
                        ? checkParam?.HasValue != null &&
                          checkParam.HasValue &&
                          !string.IsNullOrEmpty(
                              GetParamValue(checkParam, false, false, doc))
                        : checkParam?.HasValue == null ||
                          !checkParam.HasValue ||
                          string.IsNullOrEmpty(
                              GetParamValue(checkParam, false, false, doc));
                }

                // Same test as HasValue with the two branches swapped.
                case Conditions.HasNoValue: {
                    return string.Equals(
                               flt.Value, "True",
                               StringComparison.CurrentCultureIgnoreCase)
                        ? checkParam?.HasValue == null ||
                          !checkParam.HasValue ||
                          string.IsNullOrEmpty(
                              GetParamValue(checkParam, false, false, doc))
                        : checkParam?.HasValue != null &&
                          checkParam.HasValue &&
                          !string.IsNullOrEmpty(
                              GetParamValue(checkParam, false, false, doc));
                }

                case Conditions.Matches:
                case Conditions.DoesNotMatch: {
                    // The regex is built from the filter value on every call, so an invalid
                    // pattern throws ArgumentException here. DoesNotMatch, or a missing parameter,
                    // returns the negated match against the rendered text.
                    var regEx = new Regex(flt.Value);
                    return checkParam == null || flt.Condition != Conditions.Matches
                        ? !regEx.IsMatch(paramValueString)
                        : regEx.IsMatch(paramValueString);
                }

                case Conditions.IsTheSameAs: {
                    // flt.Value names a second parameter that is always read from the element
                    // itself, even when hostParameter is set. Both values are compared as raw
                    // text, with ids as integers.
                    var param2 = GetParameter(flt.Value, e);
                    return checkParam != null && param2 != null &&
                           GetParamValue(checkParam, false, false, doc) ==
                           GetParamValue(param2, false, false, doc);
                }

                case Conditions.IsNotTheSameAs: {
                    // Both parameters must exist. If either is missing, the result is false rather
                    // than "not the same".
                    var param2 = GetParameter(flt.Value, e);
                    return checkParam != null && param2 != null &&
                           GetParamValue(checkParam, false, false, doc) !=
                           GetParamValue(param2, false, false, doc);
                }

                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads a .NET property of the element by reflection: returns null when no property has
        /// that name or its value is null, and an empty string when the lookup throws, e.g. an
        /// AmbiguousMatchException.
        /// </summary>
        [CanBeNull]
        public static string GetApiParameterValue(
            [NotNull] Element e, [NotNull] string apiProperty) {
            if( e == null ) {
                throw new ArgumentNullException(nameof(e));
            }

            if( apiProperty == null ) {
                throw new ArgumentNullException(nameof(apiProperty));
            }

            PropertyInfo thePropInfo;

            try {
                thePropInfo = e.GetType().GetProperty(apiProperty);
            }
            catch( NullReferenceException nullReferenceException ) {
                return string.Empty;
            }
            catch( Exception exception ) {
                return string.Empty;
            }

            if( thePropInfo == null ) {
                return null;
            }

            // The property value is turned into text with ToString. Exceptions thrown by the
            // getter are outside the try and propagate to the caller.
            return thePropInfo.GetValue(e, null)?.ToString();
        }
        /// <summary>
        /// Maps a name to a BuiltInCategory: an enum member name is tried first, and then a
        /// category of the document with that name. Returns INVALID when neither resolves.
        /// </summary>
        public static BuiltInCategory GetBic(
            [NotNull] string filterValue, [NotNull] Document revDoc) {
            if( filterValue == null ) {
                throw new ArgumentNullException(nameof(filterValue));
            }

            if( revDoc == null ) {
                throw new ArgumentNullException(nameof(revDoc));
            }

            // check for built-in category
            if( Enum.IsDefined(typeof(BuiltInCategory), filterValue) ) {
                return (BuiltInCategory)Enum.Parse(
                    typeof(BuiltInCategory), filterValue);
            }

            // check subcategories
            try {
                // Any exception from the category lookup, including a null result dereferenced at
                // .Id, is swallowed by the empty catch. The category's id integer is cast directly
                // to the enum type.
                return (BuiltInCategory)revDoc.Settings.Categories[filterValue].Id.IntegerValue;
            }
            catch {
                // ignored
            }

            return BuiltInCategory.INVALID;
        }

        [NotNull]
        public static string GetParamValue(
            [NotNull] Element e,
            [NotNull] string paramName,
            bool getElemNameForIdParams,
            bool returnValueStringIfAvailable,
            [CanBeNull] Document doc = null) {
            if( e == null ) {
                throw new ArgumentNullException(nameof(e));
            }

            if( paramName == null ) {
                throw new ArgumentNullException(nameof(paramName));
            }

            // Uses the same resolution chain as the filters (element, then type, then family), so
            // a type parameter can be read through an instance.
            var thePar = GetParameter(paramName, e);
            return thePar == null
                ? string.Empty
                : GetParamValue(
                    thePar, getElemNameForIdParams, returnValueStringIfAvailable, doc);
        }

        /// <summary>
        /// Renders a parameter as text. Null or None storage gives an empty string. Doubles give
        /// AsValueString when requested and non-empty, otherwise the invariant raw number. Integers
        /// use ToString. Strings give an empty string in place of null.
        /// </summary>
        [NotNull]
        public static string GetParamValue(
            [CanBeNull] Parameter p,
            bool getElemNameForIdParams,
            bool returnValueStringIfAvailable,
            [CanBeNull] Document doc = null) {
            if( p == null ) {
                return string.Empty;
            }

            switch( p.StorageType ) {
                case StorageType.Double: {
                    return returnValueStringIfAvailable &&
                           !string.IsNullOrEmpty(p.AsValueString())
                        ? p.AsValueString()
                        : p.AsDouble().ToString(CultureInfo.InvariantCulture);
                }

                case StorageType.ElementId: {
                    if( getElemNameForIdParams ) {
                        // Resolving an id to a name needs the document. Without one, this branch
                        // throws instead of falling back to the integer.
                        if( doc == null ) {
                            throw new InvalidOperationException(MCResources.Warning_NoDocument);
                        }

                        var el = doc.GetElement(p.AsElementId());
                        return el == null ? string.Empty : GetElementDisplayName(el);
                    }

                    // The invalid element id renders as an empty string, which the HasValue checks
                    // treat as no value.
                    return p.AsElementId() == ElementId.InvalidElementId
                        ? string.Empty
                        : p.AsElementId().IntegerValue.ToString();
                }

                case StorageType.Integer: {
                    return p.AsInteger().ToString();
                }

                case StorageType.None: {
                    return string.Empty;
                }

                case StorageType.String: {
                    return p.AsString() ?? string.Empty;
                }

                default:
                    return string.Empty;
            }
        }

        public static bool CompareCategory(
            [NotNull] Category c, BuiltInCategory bic) {
            if( c == null ) {
                throw new ArgumentNullException(nameof(c));
            }

            // The id is parsed back from its decimal string. Enum.Parse accepts numeric strings
            // even when they are not a defined member, so every category id converts before the
            // comparison.
            return (BuiltInCategory)Enum.Parse(
                       typeof(BuiltInCategory), c.Id.IntegerValue.ToString()) ==
                   bic;
        }

        /// <summary>
        /// Builds a name such as "Cat : Fam : Sym" for an instance whose type is a family symbol,
        /// or "Cat : Type : Fam : Sym" for the symbol itself. An element without a category returns
        /// just its Name.
        /// </summary>
        [NotNull]
        public static string GetElementDisplayName([NotNull] Element e) {
            if( e == null ) {
                throw new ArgumentNullException(nameof(e));
            }

            if (e.Category == null) {
                return e.Name;
            }
            
            var name = e.Category.Name + " : ";
            name += e is ElementType ? CommonResources.Label_Type + " : " : string.Empty;

            if( e is FamilySymbol fs ) {
                name += fs.Family.Name + " : " + fs.Name;
            }
            else if( e.GetTypeId().IntegerValue == ElementId.InvalidElementId.IntegerValue) {
                name += e.Name;
            }
            else {
                var lType = e.Document.GetElement(e.GetTypeId());
                name += lType is FamilySymbol symbol
                    ? symbol.Family.Name + " : " +
                      lType.Name
                    : lType.Name;
            }

            return name;
        }

        [NotNull]
        public static string GetViewName([NotNull] View view) {
            if( view == null ) {
                throw new ArgumentNullException(nameof(view));
            }

            // 3D views use the localized label. Every other view type passes the ViewType enum
            // name through Utility.ExpandByCapitals, and each result ends with " - " and the view
            // name.
            return view.ViewType == ViewType.ThreeD
                ? $"{MCResources.Label_3DView} - {view.Name}"
                : $"{Utility.ExpandByCapitals(view.ViewType.ToString())} - {view.Name}";
        }

        [CanBeNull]
        private static Parameter GetParameter(string filterValue, Element e) {
            Parameter checkParam;
            try {
                // A name that is a BuiltInParameter member uses get_Parameter. Any other name uses
                // LookupParameter, which matches by the parameter's displayed name.
                checkParam = Enum.IsDefined(typeof(BuiltInParameter), filterValue)
                    ? e.get_Parameter(
                        (BuiltInParameter)Enum.Parse(
                            typeof(BuiltInParameter), filterValue))
                    : e.LookupParameter(filterValue);
            }
            catch {
                // If the built-in lookup throws, the name is tried as an ordinary parameter name
                // instead.
                checkParam = e.LookupParameter(filterValue);
            }

            // if not found and this is an instance, check the type
            if( checkParam == null ) {
                // NOTE: because FamilyInstance no longer exposes the Symbol property,
                // we have to get the element type ID and check there
                var type = e.Document.GetElement(e.GetTypeId());
                // A family symbol has no type id, so GetElement returns null and control falls
                // through to the family check below.
                if( type != null ) {
                    return GetParameter(filterValue, type);
                }

                {
                    if( e is FamilySymbol symbol ) {
                        // check family
                        return GetParameter(filterValue, symbol.Family);
                    }
                }
            }

            return checkParam;
        }

        /// <summary>
        /// Looks for an open document whose PathName equals filePath exactly, as an ordinal string
        /// comparison. If none matches, it opens the file. closeFile is true only when this call
        /// opened the document, so the caller owns closing it.
        /// </summary>
        public static Document FindRevitDoc(
            [NotNull] Autodesk.Revit.ApplicationServices.Application revitApp, [NotNull] string filePath,
            out bool closeFile) {
            if( revitApp == null ) {
                throw new ArgumentNullException(nameof(revitApp));
            }

            if( filePath == null ) {
                throw new ArgumentNullException(nameof(filePath));
            }

            // The out parameter must be assigned before any return, so it starts as false.
            closeFile = false;

            // check for document already open with this path
            foreach( Document revitDoc in revitApp.Documents ) {
                if( revitDoc.PathName != filePath ) {
                    continue;
                }

                closeFile = false;
                return revitDoc;
            }

            // this document is not yet open
            closeFile = true;
            return revitApp.OpenDocumentFile(filePath);
        }
    }
}
