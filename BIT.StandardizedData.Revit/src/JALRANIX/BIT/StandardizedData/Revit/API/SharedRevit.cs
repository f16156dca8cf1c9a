/*
 * Builds a readable element label and exposes a fixed list of parameter spec types, namely text,
 * integer, number, URL and yes/no.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.StandardizedData.Revit.API
{
	public static class SharedRevit
	{
		public static List<ForgeTypeId> SupportedParameterTypes { get; } = new List<ForgeTypeId>
		{
			SpecTypeId.String.Text,
			SpecTypeId.Int.Integer,
			SpecTypeId.Number,
			SpecTypeId.String.Url,
			SpecTypeId.Boolean.YesNo,
		};

		public static string GetElementDisplayName(Element e)
		{
			var result = string.Empty;

			// Elements without a category get no prefix, so the label starts directly with the
			// family or element name.
			if (e.Category != null)
			{
				result = result + e.Category.Name + " : ";
			}

			var familySymbol = e as FamilySymbol;
			if (familySymbol != null)
			{
				result = result + familySymbol.Family.Name + " : " + e.Name;
				return result;
			}

			// Instances take the family name through their symbol, giving "Category : Family :
			// Name".
			var familyInstance = e as FamilyInstance;
			if (familyInstance != null)
			{
				result = result + familyInstance.Symbol.Family.Name + " : " + e.Name;
				return result;
			}

			result += e.Name;

			return result;
		}
	}
}
