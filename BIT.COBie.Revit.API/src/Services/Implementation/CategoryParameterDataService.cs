using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Services;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    /// <summary>
    /// Provides category and parameter data from Revit documents.
    /// </summary>
    public partial class CategoryParameterDataService : ICategoryParameterDataService
    {
        private readonly Document _doc;
        private readonly BuiltInCategoryService _builtInCategoryService;

        /// <summary>
        /// Initializes a new instance of the CategoryParameterDataService class.
        /// </summary>
        /// <param name="doc">The Revit document to analyze.</param>
        /// <param name="builtInCategoryService">The service for built-in category operations.</param>
        public CategoryParameterDataService(Document doc, BuiltInCategoryService builtInCategoryService)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
            _builtInCategoryService = builtInCategoryService ?? throw new ArgumentNullException(nameof(builtInCategoryService));
        }

        /// <summary>
        /// Gets parameter data for all categories found in the document based on the provided mappings.
        /// </summary>
        /// <param name="mappings">The parameter mappings to apply.</param>
        /// <returns>List of category parameter data with matching parameters.</returns>
        public List<CategoryParameterData> GetParameterData(IEnumerable<ParameterMapping> mappings)
        {
            List<CategoryParameterData> parameterDataList = new List<CategoryParameterData>();
            List<ParameterMapping> mappingList = mappings.ToList();

            // Get all categories that are mapped and available in this Revit version
            IEnumerable<BuiltInCategory> relevantCategories = mappingList
                .SelectMany(x => x.BICategories)
                .Concat(_builtInCategoryService.GetVersionSpecificCategories("COBie"))
                .Distinct()
                .Select(x => (BuiltInCategory)x)
                .Except(new List<BuiltInCategory> { BuiltInCategory.OST_HVAC_Zones });

            // Categories come from the mappings plus the version-specific list, deduplicated, with
            // OST_HVAC_Zones always excluded.
            foreach (BuiltInCategory builtInCategory in relevantCategories)
            {
                // parameterDataList only gains entries at the end of an iteration and the category
                // sequence is distinct, so this lookup finds nothing and isNewCategory is true on
                // every pass.
                CategoryParameterData parameterData = parameterDataList.FirstOrDefault(x => x.BicId == (int)builtInCategory);
                bool isNewCategory = (parameterData == null);

                if (parameterData == null)
                {
                    // Create new category data
                    parameterData = new CategoryParameterData((int)builtInCategory, builtInCategory.ToString());

                    Category cat = _doc.Settings.Categories.get_Item(builtInCategory);
                    // Skips categories the document does not define, so they never appear in the
                    // result.
                    if (cat == null)
                        continue;

                    // Subcategories are shown as "Parent » Child" so that sorting by CatName keeps
                    // them beside their parent.
                    parameterData.CatName = (cat.Parent == null) ? (cat.Name) : (cat.Parent.Name + " » " + cat.Name);
                }

                // Get element types and instances for this category
                FilteredElementCollector collector = new FilteredElementCollector(_doc);
                List<ElementType> types = collector.OfCategory(builtInCategory).WhereElementIsElementType().Cast<ElementType>().ToList();

                collector = new FilteredElementCollector(_doc);
                List<Element> instances = collector.OfCategory(builtInCategory).WhereElementIsNotElementType().ToList();

                // Group instances by their type ID
                Dictionary<int, Element> instancesByType = instances
                    .GroupBy(x => x.GetTypeId().IntegerValue)
                    .ToDictionary(x => x.Key, x => x.First());

                // Types take priority: instances are read directly only when the category has no
                // element types at all.
                if (types.Count == 0 && instances.Count > 0)
                {
                    // No types, but have instances - use first instance to get instance parameters
                    if (instances.Any())
                    {
                        AddParameter(parameterData, instances[0], mappingList, true);
                    }
                }
                else
                {
                    // Process all types
                    foreach (ElementType type in types)
                    {
                        // Each type is read for type parameters (false), and only one
                        // representative instance per type is read for instance parameters (true).
                        AddParameter(parameterData, type, mappingList, false);

                        // If there are instances of this type, also get their instance parameters
                        if (instancesByType.ContainsKey(type.Id.IntegerValue))
                        {
                            AddParameter(parameterData, instancesByType[type.Id.IntegerValue], mappingList, true);
                        }
                    }
                }

                // Categories in which no mapped parameter was found are left out of the result.
                if (parameterData.ParamLists.Any(x => x.Params.Count > 0) && isNewCategory)
                {
                    parameterDataList.Add(parameterData);
                }
            }

            // Sort parameters in each category alphabetically
            foreach (CategoryParameterData catData in parameterDataList)
            {
                foreach (ParamList paramList in catData.ParamLists)
                {
                    // Sorting happens after collection, so AddParameter may add parameters in any
                    // order.
                    paramList.Params = paramList.Params.OrderBy(x => x.ParamName).ToObservableCollection();
                }
            }

            // The final list is ordered by display name, so subcategories follow their parents.
            parameterDataList = parameterDataList.OrderBy(x => x.CatName).ToList();
            return parameterDataList;
        }
    }
}
