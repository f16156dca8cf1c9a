/*
 * Builds a list of category check entries for a Revit document from category names read from an
 * embedded text resource. The list is built once per service instance and cached. Each name is
 * parsed as a BuiltInCategory, looked up in the document's categories, and given a display label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
	public class CategoryCheckService : API.Services.ICategoryCheckService
	{
		public CategoryCheckService(Document doc)
		{
			_doc = doc ?? throw new ArgumentNullException(nameof(doc));
		}

		public List<API.DataModel.CategoryCheckData> GetCategoryChecks()
		{
			// The first call fills the cache and later calls return that same list object, so any
			// changes a caller makes to it are seen by every later caller.
			if (this._categoryMap != null)
			{
				return this._categoryMap;
			}

			this._categoryMap = new List<API.DataModel.CategoryCheckData>();

			var keys = API.SharedData.GetValuesFromEmbeddedText(typeof(API.SharedData).Namespace + ".Resources.BaseCategories.txt");
			foreach (var k in keys)
			{
				try
				{
					if (k == "OST_FabricationParts" || k == "OST_FabricationServiceElements")
					{
						continue;
					}

					var builtInCategory = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory),k);
					var category = _doc.Settings.Categories[builtInCategory];
					// A subcategory is labelled as "Parent » Child"; a top-level category uses its
					// own name.
					var cg = new API.DataModel.CategoryCheckData((int)builtInCategory, category.Parent == null ? category.Name : category.Parent.Name + " » " + category.Name, false);
					this._categoryMap.Add(cg);
				}
				catch (Exception ex)
				{
					// A name that fails to parse, or has no usable category in the document, is
					// logged and skipped, so the list can be shorter than the resource file.
					API.SharedData.Log.AddLine($"Exception getting category check data from '{k}': {ex}", true);
				}
			}
			return this._categoryMap;
		}

		private readonly Document _doc = null;

		private List<API.DataModel.CategoryCheckData> _categoryMap = null;
	}
}
