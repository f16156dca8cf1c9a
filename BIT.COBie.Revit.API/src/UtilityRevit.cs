using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.API.Services;
using JALRANIX.BIT.COBie.API.Services.Implementation;
using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace JALRANIX.BIT.COBie.Revit.API;
/// <summary>
/// This v0.5 UtilityRevit object has gathered together functions from across the COBie exporter.
/// </summary>
public static class UtilityRevit
{
  /// <summary>
  /// Generation of the document Settings Service for accessing the repository related to the revit model.
  /// </summary>
  /// <param name="doc">The Revit document.</param>
  /// <returns>The populated document repository.</returns>
  public static ISettingsService GetDocumentRepository(this Document doc)
  {

    if (doc == null)
    {
      throw new ArgumentNullException("doc");
    }

    // Settings are read from and written to the model's extensible storage, so each repository is
    // tied to the document passed in.
    var dataRepository = new DataRepositoryExtensibleStorage(doc);

    var builtInCategoryService = new BuiltInCategoryService();
    var categoryDataService = new CategoryDataService(doc);

    // The serializer and the category parameter service share one BuiltInCategoryService, so
    // category ids and names resolve the same way when read back.
    var xmlSerializer = new XmlSerializer(builtInCategoryService, categoryDataService);

    var categoryParameterDataService = new CategoryParameterDataService(doc, builtInCategoryService);

    var defaultSettingsService = new DefaultSettingsService(doc, categoryDataService);

    return new SettingsService(dataRepository, xmlSerializer, defaultSettingsService, categoryParameterDataService);
  }

  /// <summary>
  /// Checks to see if the component should be exported.
  /// </summary>
  /// <param name="e">Element being checked.</param>
  /// <param name="settings">The FacilitySetting object</param>
  /// <param name="docParameterMap">DocumentSettingsParametersBuilder supporting ParameterMapping reading and validation.</param>
  /// <param name="ignoreSystemComponentState">Used so we can ignore the System Components State param is have to check the
  /// check if elements should be shown.</param>
  /// <returns>True if the element have the COBie parameter else false.</returns>
  public static bool ShouldElementExport(Element e, SettingManager settings, ParameterMap docParameterMap, bool ignoreSystemComponentState = false)
  {
    //Always export project information.
    if (e is ProjectInfo)
    {
      return true;
    }

    //Check to see if using component label (COBie) in which case use that
    Parameter p = e.LookupParameter(docParameterMap.GetSingleParamName("COBie"));
    // The component label takes priority; COBie.Type is only consulted when the element has no
    // COBie parameter.
    if ((p) == null)
    {
      //Check to see if there is just component type value (COBie.Type) if not, should not be exported
      p = e.LookupParameter(docParameterMap.GetSingleParamName("COBie.Type"));
      if (p != null)
      {
        return p.AsInteger() == 1;
      }
      else
      {
        // An element with neither parameter is never exported.
        return false;
      }
    }

    var sys = e as MEPSystem;
    // Plain elements, and systems when the caller asks to skip the component check, are decided by
    // the flag alone, where 1 means export.
    if (sys == null || ignoreSystemComponentState == true)
    {
      return p.AsInteger() == 1;
    }

    //is sys
    IEnumerable<Element> elements;
    // Duct and piping systems are checked against their whole network rather than only their
    // member elements.
    if (sys is MechanicalSystem)
    {
      elements = ((MechanicalSystem)sys).DuctNetwork.Cast<Element>();
    }
    else if (sys is PipingSystem)
    {
      elements = ((PipingSystem)sys).PipingNetwork.Cast<Element>();
    }
    else
    {
      elements = sys.Elements.Cast<Element>();
    }

    // A system with the flag set is exported only if it has at least one element that has a
    // category, is not a placeholder and either passes the same check recursively or is let
    // through by ComponentsInSystems. The recursive call drops ignoreSystemComponentState, so
    // nested systems get the full check. The match ignores case.
    return p.AsInteger() == 1 && elements.FirstOrDefault(x => (x.Category != null
      && !x.Category.Name.ToLower().Contains(CobieResources.Label_Placeholder.ToLower())
      && (settings.ComponentsInSystems || ShouldElementExport(x, settings, docParameterMap))))
      != null;
  }

  /// <summary>
  /// Change the format to aid with the Excel format.
  /// </summary>
  public static string GetParamValue(SettingManager settings, Parameter p, bool overrideZero, bool overrideNegative, string overrideValue, ref List<string> errorParams)
  {
    switch (p.StorageType)
    {
      case StorageType.String:
        return p.AsString();

      case StorageType.Double:
      {
        double val;

        // Area, volume, length and currency use the unit the user picked, and every other spec
        // uses the document's display unit.
        ForgeTypeId uType = p.Definition.GetDataType();
        if (uType.TypeId == SpecTypeId.Area.TypeId)
        {
          val = GetConvertedUnit(UnitTypes.area, p.AsDouble(), p.Element.Document, settings);
        }
        else if (uType.TypeId == SpecTypeId.Volume.TypeId)
        {
          val = GetConvertedUnit(UnitTypes.volume, p.AsDouble(), p.Element.Document, settings);
        }
        else if (uType.TypeId == SpecTypeId.Length.TypeId)
        {
          val = GetConvertedUnit(UnitTypes.linear, p.AsDouble(), p.Element.Document, settings);
        }
        else if (uType.TypeId == SpecTypeId.Currency.TypeId)
        {
          val = GetConvertedUnit(UnitTypes.currency, p.AsDouble(), p.Element.Document, settings);
        }
        else
        {
          try
          {
            val = UnitUtils.ConvertFromInternalUnits(p.AsDouble(), p.Element.Document.GetUnits().GetFormatOptions(uType).GetUnitTypeId());
          }
          catch
          {
            // If the spec has no format options, the raw internal value is written, with the
            // invariant culture so the decimal point stays a dot.
            return p.AsDouble().ToString(CultureInfo.InvariantCulture);
          }
        }

        // A double counts as zero within 0.0001, which matches the four-place rounding in
        // GetConvertedUnit.
        if ((overrideNegative && val < 0) || (overrideZero && Math.Abs(val) < 0.0001))
        {
          return overrideValue;
        }
        else
        {
          // The invariant culture keeps the decimal separator as a dot whatever the user's locale.
          return (val).ToString(CultureInfo.InvariantCulture);
        }
      }

      case StorageType.ElementId:
      {
        Element element = p.Element.Document.GetElement(p.AsElementId());
        if (element != null)
        {
          return element.Name;
        }

        var elementId = p.AsElementId();
        // An id that resolves to no element may be a built-in category id, which is negative, so
        // only defined enum values are looked up.
        if (!Enum.IsDefined(typeof(BuiltInCategory), elementId.IntegerValue))
        {
          return string.Empty;
        }

        if (elementId.IntegerValue == (int)BuiltInCategory.INVALID)
        {
          return string.Empty;
        }

        // Falls back to an empty string when the document does not have the category.
        return p.Element.Document.Settings.Categories.get_Item((BuiltInCategory)elementId.IntegerValue)?.Name ?? string.Empty;
      }

      case StorageType.Integer:
      {
        var val = p.AsInteger();
        if ((overrideNegative && val < 0) || (overrideZero && val == 0))
        {
          return overrideValue;
        }
        else
        {
          return val.ToString();
        }
      }

      default:
      {
        // Each unsupported parameter name is recorded once, however many elements carry it.
        if (!errorParams.Contains(p.Definition.Name))
        {
          errorParams.Add(p.Definition.Name);
        }

        return string.Empty;
      }
    }
  }


  /// <summary>
  /// This function uses the new unit for of 2022 to get the user defined rounded unit value.
  /// </summary>
  /// <param name="uType">The unit type requested.</param>
  /// <param name="val">The internal value double.</param>
  /// <param name="revDoc">The Revit document.</param>
  /// <param name="settings">SettingsManagger</param>
  /// <returns>Returns the converted unit value rounded to four decimal places.</returns>
  public static double GetConvertedUnit(UnitTypes uType, double val, Document revDoc, SettingManager settings)
  {
    // Currency, and any unit setting not listed below, keep the internal value unchanged.
    double ret = val;

    switch (uType)
    {
      case UnitTypes.area:
      {
        switch (settings.Area)
        {
          case AreaUnit.projectUnit:
            ret = UnitUtils.ConvertFromInternalUnits(val, revDoc.GetUnits().GetFormatOptions(SpecTypeId.Area).GetUnitTypeId());
            break;

          case AreaUnit.squareFeet:
            ret = UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.SquareFeet);
            break;

          case AreaUnit.hectares:
            ret = UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.SquareMeters) / 1000000;
            break;

          case AreaUnit.squareMeters:
            ret = UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.SquareMeters);
            break;

          case AreaUnit.mailes:
            // 27,878,400 is 5280 squared, the number of square feet in a square mile.
            ret = (UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.SquareFeet) / 27878400);
            break;
        }

        break;
      }

      case UnitTypes.currency:
      {
        ret = val;
        break;
      }

      case UnitTypes.linear:
      {
        switch (settings.Linear)
        {
          case LinearUnit.projectUnit:
            ret = UnitUtils.ConvertFromInternalUnits(val, revDoc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId());
            break;

          case LinearUnit.inches:
            ret = UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.Inches);
            break;

          case LinearUnit.feet:
            ret = UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.Feet);
            break;

          case LinearUnit.millimeter:
            ret = UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.Millimeters);
            break;

          case LinearUnit.meter:
            ret = UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.Meters);
            break;
        }
        break;
      }

      case UnitTypes.volume:
      {
        switch (settings.Volume)
        {
          case VolumeUnit.projectUnit:
          {
            ret = UnitUtils.ConvertFromInternalUnits(val, revDoc.GetUnits().GetFormatOptions(SpecTypeId.Volume).GetUnitTypeId());
            break;
          }
          case VolumeUnit.cubicFeet:
          {
            ret = UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.CubicFeet);
            break;
          }
          case VolumeUnit.cubicMeters:
          {
            ret = UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.CubicMeters);
            break;
          }
        }

        break;
      }
    }
    // Every result is rounded to four decimal places. For example, 12.345678 becomes 12.3457.
    return Math.Round(ret, 4);
  }
}
