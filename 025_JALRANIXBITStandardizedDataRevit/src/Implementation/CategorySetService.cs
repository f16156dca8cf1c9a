using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services.Implementation
{
	public class CategorySetService : ICategorySetService
	{
		private readonly BuiltInCategory[] _bicTypeBinding;
		public CategorySet BindingCategories { get; }

		/// <summary>
		/// Check if category should be added to the list of binding categories (if it is type binding).
		/// </summary>
		/// <param name="c"><see cref="Category"/> to check.</param>
		private void AnalyzeCategory(Category c)
		{
			if (c == null)
				throw new ArgumentNullException(nameof(c));

			// if category does not allows binding, never mind looking
			if (!c.AllowsBoundParameters)
				return;

			// add if type bound
			if (Enum.IsDefined(typeof(BuiltInCategory), c.Id.IntegerValue) &&
			    _bicTypeBinding.Contains((BuiltInCategory)c.Id.IntegerValue))
				BindingCategories.Insert(c);
		}
	}
}
