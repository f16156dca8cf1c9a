/*
 * Small Revit helpers: removing a room or space number from its name, mapping a document's
 * category ids to category names, and testing whether a parameter or a raw spec id string is of
 * the yes/no type.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace BIT.Common.RevitAPI
{
    public static class RevitUtilities
    {
        /// <summary>
        /// When Name ends with Number, the number is cut off and the rest is trimmed. For example,
        /// Name "Office 101" with Number "101" gives "Office"; otherwise Name is returned
        /// unchanged.
        /// </summary>
        public static string GetRealSpatialElementName(this SpatialElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            if (!element.Name.EndsWith(element.Number))
            {
                // in RVT2022 the Room.Name is just the name, not the name + number
                return element.Name;
            }

            return element.Name.Substring(0,
                    element.Name.Length - element.Number.Length)
                .Trim();
        }

        public static Dictionary<int, string> CreateCategoryIdMap(this Document doc)
        {
            var categoryDictionary = new Dictionary<int, string>();
            // Add throws if two categories share an id, so the map never holds more than one name
            // per id.
            foreach (Category category in doc.Settings.Categories)
            {
                categoryDictionary.Add(category.Id.IntegerValue, category.Name);
            }

            // The extra category is looked up by its built-in id only when the loop has not
            // already added it, which avoids a duplicate-key exception.
            if (!categoryDictionary.ContainsKey(-2008132))
            {
                // the category list sometimes leaves this category out
                var cat = doc.Settings.Categories[(BuiltInCategory)(-2008132)];
                if (cat != null)
                {
                    categoryDictionary.Add(cat.Id.IntegerValue, cat.Name);
                }
            }

            return categoryDictionary;
        }

        public static bool IsParameterYesNo(this Parameter p)
        {
            if (p == null)
            {
                throw new ArgumentNullException(nameof(p));
            }

            return p.Definition.GetDataType().TypeId == SpecTypeId.Boolean.YesNo.TypeId;
        }

        public static bool IsParameterYesNo(this FamilyParameter p)
        {
            if (p == null)
            {
                throw new ArgumentNullException(nameof(p));
            }

            return p.Definition.GetDataType().TypeId == SpecTypeId.Boolean.YesNo.TypeId;
        }

        /// <summary>
        /// Takes a spec type id string, for example one stored outside Revit, and compares it with
        /// the yes/no spec's full TypeId.
        /// </summary>
        public static bool IsParameterYesNo(string parameterTypeId)
        {
            if (parameterTypeId == null)
            {
                throw new ArgumentNullException(nameof(parameterTypeId));
            }

            return parameterTypeId == SpecTypeId.Boolean.YesNo.TypeId;
        }
    }
}
