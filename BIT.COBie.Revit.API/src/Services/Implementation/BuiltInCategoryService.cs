/*
 * Maps Revit built-in category ids to and from their enum names, and supplies fixed lists of
 * category ids. An id counts as valid only if it is a defined enum value other than INVALID, and
 * an unknown name maps to INVALID's value. Version-specific categories are returned only for six
 * COBie mapping parameter names.
 */
using System;
using System.Collections.Generic;
using JALRANIX.BIT.COBie.API.Services;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation;

public class BuiltInCategoryService : IBuiltInCategoryService
{
  /// <summary>
  /// Checks whether the id is a valid built-in category.
  /// </summary>
  public bool IsCategoryIdValid(int id) => Enum.IsDefined(typeof(BuiltInCategory), id) && id != (int)BuiltInCategory.INVALID;

  /// <summary>
  /// Any int can be cast, so an undefined id gives its number as text, for example "-5".
  /// </summary>
  public string GetBuiltInCategoryName(int id) => ((BuiltInCategory)id).ToString();

  public int GetBuiltInCategoryId(string name)
  {
    // The name must match an enum member name exactly, including case.
    if (!Enum.IsDefined(typeof(BuiltInCategory), name))
    {
      return (int)BuiltInCategory.INVALID;
    }

    return (int)Enum.Parse(typeof(BuiltInCategory), name);
  }


  public IEnumerable<int> GetFabricationCategoryIds() =>
  [
    (int)BuiltInCategory.OST_FabricationContainment,
    (int)BuiltInCategory.OST_FabricationDuctwork,
    (int)BuiltInCategory.OST_FabricationHangers,
    (int)BuiltInCategory.OST_FabricationPipework,
    -2008195
  ];

  /// <summary>
  /// Names are compared exactly and case-sensitively.
  /// </summary>
  public IEnumerable<int> GetVersionSpecificCategories(string mappingBaseParameterName)
  {
    //If the mapping base parameter is not in the list of version-specific parameters, return an empty list.
    if (!new List<string> { "COBie", "COBie.CreatedBy", "COBie.CreatedOn", "COBie.Type", "COBie.Type.Name", "COBie.Component" }.Contains(mappingBaseParameterName))
    {
      return new List<int>();
    }

    // The same ten ids are returned whichever of the six names matched.
    return [-2001055,
        -2001049,
        -2001043,
        -2001036,
        -2000985,
        -2001046,
        -2001058,
        -2001052,
        -2008232,
        -2008234];
    }
  }
