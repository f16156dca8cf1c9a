using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.Common.API.Localization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace JALRANIX.BIT.COBie.Revit.API;

/// <summary>
///     Provide methods to export values from Revit to COBie format.
/// </summary>
public static class ExportValueUtilities
{
    /// <summary>
    ///     Get export name.
    /// </summary>
    /// <param name="e">Element.</param>
    /// <param name="stgs">Settings data.</param>
    /// <returns></returns>
    public static string GetExportName([Localizable(false)] Element e, SettingManager stgs)
    {
        // Building/Levels/Spaces/Types
        if (e is Room || e is Space)
        {
            // Rooms and spaces are tested first so they use the space naming scheme. Every other
            // element falls through to the type, system or component scheme in this order.
            return ConstructName(e, stgs.NamingSpaces, stgs);
        }

        // Types
        if (e is FamilySymbol || e is ElementType)
        {
            return ConstructName(e, stgs.NamingType, stgs);
        }

        // Systems
        if (e is MEPSystem)
        {
            return ConstructName(e, stgs.NamingSystem, stgs);
        }

        // Others
        return ConstructName(e, stgs.NamingComponent, stgs);
    }

    /// <summary>
    ///     Get Export System Category.
    /// </summary>
    /// <param name="e">Element.</param>
    /// <param name="stgs">Settings.</param>
    /// <returns></returns>
    public static string GetExportSystemCategory([Localizable(false)] Element e, SettingManager stgs)
    {
        // Try to get category info
        Parameter pNumber = null;
        Parameter pDescription = null;

        // Type requested from an instance so redirect
        // The classification (CM) options; their names can't be read back, as the options have aliases.
        if (stgs.SystemCategoryOption is SystemCategoryOptions.CMOmniClass21 or SystemCategoryOptions.CMUniFormat or SystemCategoryOptions.CMUniclassSs && e is not ElementType)
        {
            Element rootType = e.Document.GetElement(e.GetTypeId());
            if (rootType == null)
            {
                return string.Empty;
            }

            e = rootType;
        }

        switch (stgs.SystemCategoryOption)
        {
            // None was selected
            case SystemCategoryOptions.N:
                return string.Empty;
            // UniFormat
            case SystemCategoryOptions.UN:
                pNumber = e.LookupParameter("Classification.UniFormat.II.Number");
                pDescription = e.LookupParameter("Classification.UniFormat.II.Description");
                break;
            // Uniclass
            case SystemCategoryOptions.USS:
                pNumber = e.LookupParameter("Classification.Uniclass.Ss.Number");
                pDescription = e.LookupParameter("Classification.Uniclass.Ss.Description");
                break;
            // Omniclass
            case SystemCategoryOptions.OC21:
                pNumber = e.LookupParameter("Classification.OmniClass.21.Number");
                pDescription = e.LookupParameter("Classification.OmniClass.21.Description");
                break;
        }

        // Both the number and the description parameter must exist. If either is missing, or the
        // option is N, the result is empty.
        if (pNumber != null && pDescription != null)
        {
            try
            {
                string catNumber = pNumber.AsString();
                string catDescription = pDescription.AsString();
                // Only when both values are empty is the result empty. A null number with
                // description "Doors" becomes " : Doors", which trims to ": Doors".
                return string.IsNullOrEmpty(catNumber) && string.IsNullOrEmpty(catDescription)
                    ? string.Empty
                    : (catNumber + " : " + catDescription).Trim();
            }
            catch (Exception ex1)
            {
                // Exception 
                SharedData.Log.AddLine(string.Format("Exception getting category: {0}", ex1),
                    true, "GetExportSystemCategory");
            }
        }

        return string.Empty;
    }

    /// <summary>
    ///     Get Export.
    /// </summary>
    /// <param name="e">Element.</param>
    public static string GetExportCategory([Localizable(false)] Element e, SettingManager stgs)
    {
        // start priority value
        string exportCategory = GetSettingValue(e, stgs.FirstPriority);

        // Second priority
        if (string.IsNullOrEmpty(exportCategory))
        {
            exportCategory = GetSettingValue(e, stgs.SecondPriority);
        }

        // third priority
        if (string.IsNullOrEmpty(exportCategory))
        {
            exportCategory = GetSettingValue(e, stgs.ThirdPriority);
        }

        // last priority
        if (string.IsNullOrEmpty(exportCategory))
        {
            exportCategory = GetSettingValue(e, stgs.FourthPriority);
        }

        // return value
        return exportCategory;
    }

    /// <summary>
    ///     Get export description.
    /// </summary>
    public static string GetExportDescription([Localizable(false)] Element e, SettingManager stgs)
    {
        FamilySymbol symbol;

        // Special case for instances
        if (e is FamilyInstance familyInstance)
        {
            symbol = (FamilySymbol)e.Document.GetElement(familyInstance.GetTypeId());
        }
        // Special case for symbols
        else if (e is FamilySymbol s)
        {
            symbol = s;
        }
        // Special case for general types
        else if (e is ElementType)
        {
            // With UseDescFromTypeProps set, the type's Description parameter is used. Otherwise
            // the name is "Category_TypeName", e.g. "Doors_Single 900".
            return stgs.UseDescFromTypeProps
                ? e.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).AsString()
                : e.Category.Name + "_" + e.Name;
        }
        else
        {
            // A non-family, non-type element has no type description to read. With the flag set it
            // returns empty, otherwise "Category_Name".
            return !stgs.UseDescFromTypeProps
                ? e.Category.Name + "_" + e.Name
                : string.Empty;
        }

        // Family-based elements use "FamilyName_TypeName" unless type descriptions are requested.
        return !stgs.UseDescFromTypeProps
            ? symbol.Family.Name + "_" + symbol.Name
            : symbol.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).AsString();
    }

    /// <summary>
    ///     Get export parameter value.
    /// </summary>
    /// <param name="rootParameterName">Root parameter name.</param>
    public static string GetExportParameterValue(Element e, [Localizable(false)] string rootParameterName,
        ParameterMap docParameterMap, SettingManager settings, ref List<string> errorParams, string defaultOverride = "",
        bool overrideZero = true, bool overrideNegative = false)
    {
        //ELement may be null if root element not found
        if (e == null)
        {
            return defaultOverride;
        }

        // Every requested root name must have a mapping. An unmapped name throws instead of
        // returning the default.
        ParameterMapping pm = docParameterMap.Mappings.FirstOrDefault(x => x.RootParameterName == rootParameterName);
        if (pm == null)
        {
            throw new Exception(string.Format(CobieResources.Warning_NoParameterMappingFound, rootParameterName));
        }

        // Run through and build up the real parameter name from the request and mappings
        string theValue = string.Empty;
        // The result is the concatenation of all fields in order. Plain-text fields are copied as
        // they are, and parameter fields add their formatted value.
        foreach (ParameterMappingField pmf in pm.Fields)
        {
            // Plain text return raw value
            if (pmf.IsPlainText)
            {
                theValue += pmf.Text;
                continue;
            }

            Parameter pBest = FindBestParameter(e, pmf.Text);
            if (pBest == null)
            {
                // Report error
                if (!errorParams.Contains(pmf.Text))
                {
                    errorParams.Add(pmf.Text);
                }

                continue;
            }

            string paramValue = UtilityRevit.GetParamValue(settings, pBest, overrideZero, overrideNegative,
                defaultOverride, ref errorParams);

            // Override excel values with default
            if (!string.IsNullOrEmpty(defaultOverride))
            {
                if (string.IsNullOrEmpty(paramValue) || paramValue == "0")
                {
                    paramValue = defaultOverride;
                }
            }

            theValue += paramValue;
        }

        return theValue;
    }

    /// <summary>
    ///     Get export category for a family type.
    /// </summary>
    public static string GetExportCategory(FamilyType e, SettingManager stgs, Document famDoc)
    {
        // start priority value
        string exportCategory = GetSettingValue(e, stgs.FirstPriority, famDoc);

        // Second priority
        if (string.IsNullOrEmpty(exportCategory))
        {
            exportCategory = GetSettingValue(e, stgs.SecondPriority, famDoc);
        }

        // third priority
        if (string.IsNullOrEmpty(exportCategory))
        {
            exportCategory = GetSettingValue(e, stgs.ThirdPriority, famDoc);
        }

        // last priority
        if (string.IsNullOrEmpty(exportCategory))
        {
            exportCategory = GetSettingValue(e, stgs.FourthPriority, famDoc);
        }

        // return value
        return exportCategory;
    }

    /// <summary>
    ///     Get export identifier.
    /// </summary>
    public static string GetExportID(Element e, ref List<string> errorParams, ParameterMap docParameterMap,
        SettingManager settings)
    {
        // Parameter mode reads the type or instance identifier mapping, depending on whether the
        // element is a type.
        switch (settings.IDType)
        {
            case IDStyle.UniqueId:
                return e.UniqueId;
            case IDStyle.ElementId:
                return e.Id.IntegerValue.ToString();
            case IDStyle.Parameter:
                return GetExportParameterValue(e,
                    e is ElementType ? "COBie.Type.ExternalIdentifier" : "COBie.ExternalIdentifier",
                    docParameterMap, settings, ref errorParams);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    ///     Parameters might live on both types and instances. Often they exist in both locations
    ///     but have an empty value so start looking from the supplied element and if
    ///     we don't find a parameter with a value then look on the type.
    ///     If found a non empty value then return that param otherwise return the param.
    /// </summary>
    private static Parameter FindBestParameter(Element e, [Localizable(false)] string parameterName)
    {
        Element element = e;
        Parameter foundParam = null;
        while (true)
        {
            Parameter p = element.LookupParameter(parameterName);

            if (p != null)
            {
                foundParam = p;
            }

            // if a param is found and the string returned is not empty or null then return it
            // otherwise we will go through the loop again and return the type parm
            // or if all else fails the last param we found with an empty string which is ok
            if (p != null && !string.IsNullOrEmpty(GetParameterRawValue(p)))
            {
                return p;
            }

            // Types are resolved through the starting element's document. This ends the walk once
            // GetTypeId gives an id that resolves to no element.
            element = e.Document.GetElement(element.GetTypeId()); // Get Type
            if (element == null)
            {
                return foundParam;
            }
        }
    }

    /// <summary>
    ///     Find best parameter matching name (case insensitive).
    /// </summary>
    public static Parameter FindBestParameterCaseInsensitive(Element e, string parameterName)
    {
        Element element = e;
        Parameter foundParam = null;
        while (true)
        {
            Parameter p = FindParameterCaseInsensitive(element, parameterName);

            if (p != null)
            {
                foundParam = p;
            }

            // if a param is found and the string returned is not empty or null then return it
            // otherwise we will go through the loop again and return the type parm
            // or if all else fails the last param we found with an empty string which is ok
            if (p != null && !string.IsNullOrEmpty(GetParameterRawValue(p)))
            {
                return p;
            }

            element = e.Document.GetElement(element.GetTypeId()); // Get Type
            if (element == null)
            {
                return foundParam;
            }
        }
    }

    /// <summary>
    ///     Find parameter (case insensitive).
    /// </summary>
    private static Parameter FindParameterCaseInsensitive(Element e, string parameterName)
    {
        // Returns the first parameter whose name matches. When several differ only by case, their
        // enumeration order decides which one wins.
        foreach (Parameter p in e.Parameters.OfType<Parameter>())
        {
            if (string.Equals(p.Definition.Name, parameterName, StringComparison.InvariantCultureIgnoreCase))
            {
                return p;
            }
        }

        return null;
    }

    /// <summary>
    ///     Logic to get the string representation of a parameter for export.
    /// </summary>
    private static string GetParameterRawValue(Parameter p)
    {
        switch (p.StorageType)
        {
            case StorageType.String:
                return p.AsString();
            case StorageType.Double:
                // Invariant culture keeps the emptiness check independent of the user's locale.
                return p.AsDouble().ToString(CultureInfo.InvariantCulture);
            case StorageType.ElementId:
                var eid = p.AsElementId();
                // An unset element id gives null, so it counts as empty and the lookup moves on to
                // the type.
                return eid != ElementId.InvalidElementId ? eid.IntegerValue
                    .ToString() : null;
            case StorageType.Integer:
                return p.AsInteger().ToString();
            default:
                // not applicable
                return string.Empty;
        }
    }

    /// <summary>
    ///     Construct name.
    /// </summary>
    private static string ConstructName([Localizable(false)] Element e, NamingConfiguration cfg, SettingManager settings)
    {
        string exportName = string.Empty;
        foreach (NamingFieldData field in cfg.Fields)
        {
            string value = GetFieldValue(field, e, settings);
            if (!string.IsNullOrEmpty(value))
            {
                exportName += cfg.UseSeparator ? value + cfg.Separator : value;
            }
        }

        // Only one trailing separator is removed. The check is skipped for an empty separator, so
        // EndsWith never matches an empty string.
        if (cfg.UseSeparator && !string.IsNullOrEmpty(cfg.Separator) && exportName.EndsWith(cfg.Separator))
        {
            exportName = exportName.Substring(0, exportName.Length - cfg.Separator.Length);
        }

        return exportName;
    }

    /// <summary>
    ///     Get priority option value.
    /// </summary>
    private static string GetSettingValue([Localizable(false)] Element e, PriorityOptions opt)
    {
        Parameter p = null;
        switch (opt)
        {
            // Export Category
            case PriorityOptions.EC:
                p = e.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
                break;
            // UniFormat
            case PriorityOptions.UN:
                return GetCmValue(e, "Classification.UniFormat.II.Number", "Classification.UniFormat.II.Description");
            // OmniClass Table 21
            case PriorityOptions.OC21:
                return GetCmValue(e, "Classification.OmniClass.21.Number", "Classification.OmniClass.21.Description");
            // OmniClass Table 22
            case PriorityOptions.OC22:
                return GetCmValue(e, "Classification.OmniClass.22.Number", "Classification.OmniClass.22.Description");
            // OmniClass Table 23
            case PriorityOptions.OC23:
                return GetCmValue(e, "Classification.OmniClass.23.Number", "Classification.OmniClass.23.Description");
            // MasterFormat
            case PriorityOptions.MF:
                return GetCmValue(e, "Classification.MasterFormat.Number", "Classification.MasterFormat.Description");
            // COBieCategory
            case PriorityOptions.CA:
                p = e.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                break;
            // System Category (User Defined)
            case PriorityOptions.SC:
                Parameter pCatNum = e.get_Parameter(BuiltInParameter.OMNICLASS_CODE);
                Parameter pCatDesc = e.get_Parameter(BuiltInParameter.OMNICLASS_DESCRIPTION);
                if (pCatNum != null && pCatDesc != null)
                {
                    try
                    {
                        string catNumber = pCatNum.AsString();
                        string catDescription = pCatDesc.AsString();

                        // An empty number gives an empty result even when a description exists.
                        // The chain then falls through to the next priority.
                        if (string.IsNullOrEmpty(catNumber))
                        {
                            return string.Empty;
                        }

                        // Dot-separated parts are rejoined with a hyphen after the first part and
                        // spaces after the rest. "23.30.10" builds "23-30 10 ", which trims to
                        // "23-30 10" and returns as "23-30 10 : " plus the description.
                        string[] cl = catNumber.Split('.');
                        string catNum = string.Empty;
                        for (int i = 0; i < cl.Length; i++)
                        {
                            catNum += cl[i] + (i == 0 ? "-" : " ");
                        }

                        catNum = catNum.Trim();
                        return catNum + " : " + catDescription;
                    }
                    catch
                    {
                        // not applicable
                    }
                }

                break;
            case PriorityOptions.UC:
                return GetCmValue(e, "Classification.Uniclass.Pr.Number",
                    "Classification.Uniclass.Pr.Description");
            case PriorityOptions.UCEF:
                return GetCmValue(e, "Classification.Uniclass.EF.Number",
                    "Classification.Uniclass.EF.Description");
            // NA
            case PriorityOptions.DisabledString:
                return CobieResources.DefaultText_NA;
            default:
                throw new ArgumentOutOfRangeException("opt", opt, null);
        }

        // EC and CA read a single built-in parameter. A missing parameter yields empty, and an
        // unset one may yield null, which the caller also treats as empty.
        return p != null ? p.AsString() : string.Empty;
    }

    /// <summary>
    ///     Get classification parameter combined string.
    /// </summary>
    private static string GetCmValue([Localizable(false)] Element e, [Localizable(false)] string numberParam,
        [Localizable(false)] string descriptionParam)
    {
        // This will already be associated to the element from the mappings
        Parameter pNumber = e.LookupParameter(numberParam);
        Parameter pDescription = e.LookupParameter(descriptionParam);

        // If one of these is missing...
        if (pNumber == null || pDescription == null)
        {
            return string.Empty;
        }

        try
        {
            string number = pNumber.AsString();
            string description = pDescription.AsString();
            return string.IsNullOrEmpty(number) && string.IsNullOrEmpty(description)
                ? string.Empty
                : (number + " : " + description).Trim(); // Combined
        }
        catch
        {
            // not applicable
        }

        return string.Empty;
    }

    /// <summary>
    ///     Get classification parameter combined string.
    /// </summary>
    private static string GetCmValue(FamilyType e, [Localizable(false)] string numberParam,
        [Localizable(false)] string descriptionParam, Document famDoc)
    {
        // Family parameters are looked up by name in the family document, and the values come from
        // the given family type.
        FamilyParameter pNumber = famDoc.FamilyManager.get_Parameter(numberParam);
        FamilyParameter pDescription = famDoc.FamilyManager.get_Parameter(descriptionParam);
        if (pNumber == null || pDescription == null)
        {
            return string.Empty;
        }

        try
        {
            string number = e.AsString(pNumber);
            string description = e.AsString(pDescription);
            if (string.IsNullOrEmpty(number) && string.IsNullOrEmpty(description))
            {
                return string.Empty;
            }

            // Combined
            return (number + " : " + description).Trim();
        }
        catch
        {
            // not applicable
        }

        return string.Empty;
    }

    /// <summary>
    ///     Get string value for one naming field item.
    /// </summary>
    /// <param name="field">Naming field.</param>
    /// <param name="e">Element.</param>
    /// <param name="settings">Paramter settings.</param>
    /// <returns></returns>
    private static string GetFieldValue(NamingFieldData field, Element e, SettingManager settings)
    {
        switch (field.FieldValue)
        {
            case NameFields.ElementId:
                return e.Id.IntegerValue.ToString();

            case NameFields.FamilyAndType:
                // The reference of a element symbol
                if (e is FamilySymbol symbol)
                {
                    return symbol.Family.Name;
                }

                // The reference of an element instance
                if (e is FamilyInstance inst)
                {
                    return inst.Symbol.Family.Name;
                }

                // The reference of an element family
                if (e is Family family)
                {
                    return family.Name;
                }

                // The reference of an element type
                if (e is ElementType eType)
                {
                    return string.IsNullOrEmpty(eType.FamilyName) ? eType.Category?.Name : eType.FamilyName;
                }

                // The final reference of an element instance
                if (e.Document.GetElement(e.GetTypeId()) is ElementType type)
                {
                    return string.IsNullOrEmpty(type.FamilyName) ? type.Category?.Name : type.FamilyName;
                }

                // Default to empty value
                return string.Empty;

            case NameFields.GlobalId:
                return e.UniqueId;

            case NameFields.Levels:
                Level lvl = GetLevel(e);
                return lvl == null ? string.Empty : lvl.Name;

            case NameFields.manual_input:
                return field.FieldText;

            case NameFields.PartNumber:
                Parameter pPart = e.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                return pPart == null ? string.Empty : pPart.AsString();

            case NameFields.RoomAndSpace:
                if (!(e is Room) && !(e is Space))
                {
                    return string.Empty;
                }

                // Rooms and spaces are the only SpatialElements that reach here, since other kinds
                // returned early above.
                SpatialElement spatial = (SpatialElement)e;
                if (string.IsNullOrEmpty(spatial.Name))
                {
                    return string.Empty;
                }

                if (string.IsNullOrEmpty(spatial.Number))
                {
                    return spatial.Name;
                }

                // Removes the number from the displayed name. With Name "101 Office" and Number
                // "101" this gives "Office". Every occurrence of the number text is removed, not
                // only a leading one.
                return spatial.Name.Replace(spatial.Number, string.Empty).Trim();

            case NameFields.RoomNumber:
                if (!(e is Room) && !(e is Space))
                {
                    return string.Empty;
                }

                return ((SpatialElement)e).Number;

            case NameFields.SpaceAndName:
                // The reference of an element category
                return e.Category == null ? string.Empty : e.Category.Name;

            case NameFields.SystemAbbriviation:
                return !(e is MEPSystem)
                    ? string.Empty
                    : e.get_Parameter(BuiltInParameter.RBS_SYSTEM_ABBREVIATION_PARAM)
                        .AsString();

            case NameFields.SystemName:
                if (!(e is MEPSystem))
                {
                    return string.Empty;
                }

                return e.Name;

            case NameFields.SystemType:
                if (!(e is MEPSystem sys))
                {
                    return string.Empty;
                }

                return e.Document.GetElement(sys.GetTypeId()) is not MEPSystemType sysType
                    ? string.Empty
                    : sysType.Name;

            case NameFields.Type:
                // The reference of a element symbol
                if (e is FamilySymbol || e is ElementType)
                {
                    return e.Name;
                }

                // The final reference of an element instance
                if (e is FamilyInstance familyInstance)
                {
                    return familyInstance.Symbol.Name;
                }

                // Default to the reference its type
                {
                    Element et = e.Document.GetElement(e.GetTypeId());
                    return et == null ? string.Empty : et.Name;
                }

            case NameFields.TypeMark:
                // The reference of a element symbol
                if (e is FamilySymbol || e is ElementType)
                {
                    // Type marks are read through the built-in window type id parameter for all
                    // types.
                    Parameter pMark = e.get_Parameter(BuiltInParameter.WINDOW_TYPE_ID);
                    return pMark == null ? string.Empty : pMark.AsString();
                }

                // The reference of an element instance
                if (e is FamilyInstance markInstance)
                {
                    return markInstance.Symbol.get_Parameter(BuiltInParameter.WINDOW_TYPE_ID).AsString();
                }

                // Default to the parameter of its type
                {
                    Parameter pTypeMark = e.Document.GetElement(e.GetTypeId())
                        ?.get_Parameter(BuiltInParameter.WINDOW_TYPE_ID);
                    return pTypeMark == null ? string.Empty : pTypeMark.AsString();
                }

            case NameFields.TypeDescription:
                Parameter pDesc = e.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                return pDesc == null ? string.Empty : pDesc.AsString();

            case NameFields.WorksheetParameter:
                // The instance is checked first, and its type only when the instance lacks the
                // parameter. An empty instance value is not replaced by the type's value.
                Parameter p = e.LookupParameter(field.FieldText);
                if (p == null)
                {
                    p = e.Document.GetElement(e.GetTypeId())?.LookupParameter(field.FieldText);
                }

                if (p == null)
                {
                    return string.Empty;
                }

                // Errors from name building go into a local list and are not reported to the
                // caller.
                List<string> errParams = [];
                return UtilityRevit.GetParamValue(settings, p, false, false, string.Empty, ref errParams);

            default:
                return string.Empty;
        }
    }

    /// <summary>
    ///     Get first found level for an element.
    /// </summary>
    /// <param name="e">Element.</param>
    private static Level GetLevel(Element e)
    {
        // A direct level id wins. The remaining fallbacks run only for elements whose LevelId is
        // unset.
        if (e.LevelId != ElementId.InvalidElementId)
        {
            return e.Document.GetElement(e.LevelId) as Level;
        }

        // Try: Schedule level
        Parameter p = e.get_Parameter(BuiltInParameter.SCHEDULE_LEVEL_PARAM);

        // Search for name
        if (!string.IsNullOrEmpty(p?.AsString()))
        {
            // The schedule level is text. The localized "Level : " prefix is stripped, and the
            // rest must equal a level name exactly, including case.
            var lvlName = p.AsString().Replace(CommonResources.Label_Level + " : ",
                string.Empty).Trim();
            Level lvl = new FilteredElementCollector(e.Document)
                .OfClass(typeof(Level))
                .Cast<Level>()
                .FirstOrDefault(x => x is not null && x.Name == lvlName);

            if (lvl != null)
            {
                return lvl;
            }
        }

        // Try: Base Constraint
        p = e.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
        // Family instances may keep their base level here rather than in LevelId.
        if (p != null &&
            p.AsElementId() !=
            ElementId.InvalidElementId) // The LevelID property doesn't return 'Base level' of a family instance 
        {
            return e.Document.GetElement(p.AsElementId()) as Level;
        }

        // Try: Host Level (Walls)
        p = e.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
        // Walls keep their base level in this constraint parameter.
        if (p != null && p.AsElementId() != ElementId.InvalidElementId) // LevelID doesn't find 'Base level' of walls
        {
            return e.Document.GetElement(p.AsElementId()) as Level;
        }

        // Try: Reference Level (text)
        p = e.get_Parameter(BuiltInParameter.TEXT_LEVEL_PARAM);
        if (p != null && p.AsElementId() != ElementId.InvalidElementId)
        {
            return e.Document.GetElement(p.AsElementId()) as Level;
        }

        // Try: Level (general model)
        p = e.get_Parameter(BuiltInParameter.GENERIC_LEVEL_PARAM);
        if (p != null && p.AsElementId() != ElementId.InvalidElementId)
        {
            return e.Document.GetElement(p.AsElementId()) as Level;
        }

        // Try: Reference Level (space)
        p = e.get_Parameter(BuiltInParameter.ROOM_LEVEL_ID);
        if (p != null && p.AsElementId() != ElementId.InvalidElementId)
        {
            return e.Document.GetElement(p.AsElementId()) as Level;
        }

        // Nothing found
        return null;
    }

    /// <summary>
    ///     Get priority option valude for a type.
    /// </summary>
    /// <param name="e">Family.</param>
    /// <param name="opt">Option.</param>
    /// <param name="famDoc">Family engine.</param>
    private static string GetSettingValue(FamilyType e, PriorityOptions opt, Document famDoc)
    {
        FamilyParameter p = null;
        switch (opt)
        {
            // Export Category
            case PriorityOptions.EC:
                p = famDoc.FamilyManager.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
                break;
            // UniFormat
            case PriorityOptions.UN:
                return GetCmValue(e, "Classification.UniFormat.II.Number", "Classification.UniFormat.II.Description",
                    famDoc);
            // OmniClass Table 21
            case PriorityOptions.OC21:
                return GetCmValue(e, "Classification.OmniClass.21.Number", "Classification.OmniClass.21.Description",
                    famDoc);
            // OmniClass Table 22
            case PriorityOptions.OC22:
                return GetCmValue(e, "Classification.OmniClass.22.Number", "Classification.OmniClass.22.Description",
                    famDoc);
            // OmniClass Table 23
            case PriorityOptions.OC23:
                return GetCmValue(e, "Classification.OmniClass.23.Number", "Classification.OmniClass.23.Description",
                    famDoc);
            // MasterFormat
            case PriorityOptions.MF:
                return GetCmValue(e, "Classification.MasterFormat.Number", "Classification.MasterFormat.Description",
                    famDoc);
            // COBieCategory
            case PriorityOptions.CA:
                p = famDoc.FamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                break;
            // System Category (User Defined)
            case PriorityOptions.SC:
                FamilyParameter pCatNum = famDoc.FamilyManager.get_Parameter(
                    BuiltInParameter.OMNICLASS_CODE);
                FamilyParameter pCatDesc = famDoc.FamilyManager.get_Parameter(
                    BuiltInParameter.OMNICLASS_DESCRIPTION);
                if (pCatNum != null && pCatDesc != null)
                {
                    try
                    {
                        string catNumber = e.AsString(pCatNum);
                        string catDescription = e.AsString(pCatDesc);

                        if (string.IsNullOrEmpty(catNumber))
                        {
                            return string.Empty;
                        }

                        // Same reshaping as the element overload: "23.30.10" becomes "23-30 10".
                        string[] cl = catNumber.Split('.');
                        string catNum = string.Empty;
                        for (int i = 0; i < cl.Length; i++)
                        {
                            catNum += cl[i] + (i == 0 ? "-" : " ");
                        }

                        catNum = catNum.Trim();
                        return catNum + " : " + catDescription;
                    }
                    catch
                    {
                        // not applicable
                    }
                }

                break;
            case PriorityOptions.UC:
                return GetCmValue(e, "Classification.Uniclass.Pr.Number",
                    "Classification.Uniclass.Pr.Description", famDoc);
            case PriorityOptions.UCEF:
                return GetCmValue(e, "Classification.Uniclass.EF.Number",
                    "Classification.Uniclass.EF.Description", famDoc);

            // NA
            case PriorityOptions.DisabledString:
                return CobieResources.DefaultText_NA;
            default:
                throw new ArgumentOutOfRangeException("opt", opt, null);
        }

        // A family type with no value for the parameter may return null, which the priority chain
        // treats as empty.
        return p != null ? e.AsString(p) : string.Empty;
    }
}
