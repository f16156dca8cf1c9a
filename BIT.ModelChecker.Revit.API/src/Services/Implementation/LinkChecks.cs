/*
 * Collects link- and import-related elements from one Revit document into Check results. Each
 * check first marks the check as Pass, then adds one list item per matching element, holding its
 * display name and integer ID. Elements are found with FilteredElementCollector queries or
 * ObjectRetrieval.GetAllByCategory, all run against the document given at construction. An
 * exception inside a check is logged and stored as a localized error message on the check result
 * instead of propagating. LinkMethod is the only check that also fills item values and turns on
 * value display.
 */
namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation;

using System;
using System.Linq;

using Autodesk.Revit.DB;

using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Services;
using static JALRANIX.BIT.ModelChecker.API.SharedData;

using JetBrains.Annotations;

using ResourceStrings = JALRANIX.BIT.ModelChecker.API.Localization.MCResources;

/// <summary>
/// Implementation of link checks
/// </summary>
public class LinkChecks : ILinkChecks
{
	/// <summary>
	/// Every check queries this document; the constructor rejects null, so the check methods do not
	/// test it again.
	/// </summary>
	[NotNull]
	private readonly Document _doc;

	/// <summary>
	/// Constructs a new instance of LinkChecks
	/// </summary>
	/// <param name="doc">Revit document</param>
	public LinkChecks([NotNull] Document doc)
	{
		_doc = doc ?? throw new ArgumentNullException(nameof(doc));
	}

	/// <summary>
	/// Runs check for raster images
	/// </summary>
	/// <param name="ck">Check object holding results and check data</param> 
	public void RasterImages(Check ck)
	{
		try
		{
			// The condition is set to Pass before collecting, and nothing in this method changes
			// it when items are found.
			ck.ResultCondition = ModelChecker.API.Enums.ResultConditions.Pass;

			// InstanceOnly with includeGrouped and ViewOption.Any means raster image instances
			// inside groups and in any view are listed.
			foreach (Element e in ObjectRetrieval.GetAllByCategory(BuiltInCategory.OST_RasterImages, ObjectRetrieval.ObjectHeirarchy.InstanceOnly, _doc, invert: false, includeGrouped: true, viewOpt: ObjectRetrieval.ViewOption.Any))
			{
				ElementData checkItem = new ElementDataRevit
				{
					Name = UtilityRevit.GetElementDisplayName(e),
					ID = e.Id.IntegerValue,
					AllowShow = true
				};

				ck.CheckResult.ListItems.Add(checkItem);
			}
		}
		catch (Exception ex)
		{
			Log.AddLine($"Exception in raster images: {ex}", true, "RasterImages");
			// Items added before the exception stay in ListItems, and ResultCondition remains Pass
			// alongside the error message.
			ck.CheckResult.ErrorMessage = string.Format(ResourceStrings.Warning_RasterImageCheckFailed, ex);
		}
	}

	/// <summary>
	/// Runs check for linked CADs
	/// </summary>
	/// <param name="ck">Check object holding results and check data</param> 
	public void LinkedCad(Check ck)
	{
		try
		{
			ck.ResultCondition = ModelChecker.API.Enums.ResultConditions.Pass;

			// This collects link types, not placed instances, so each linked CAD type appears once
			// however many instances exist.
			foreach (CADLinkType element in new FilteredElementCollector(_doc).OfClass(typeof(CADLinkType)))
			{
				ElementData checkItem = new ElementDataRevit
				{
					Name = UtilityRevit.GetElementDisplayName(element),
					ID = element.Id.IntegerValue,
					AllowShow = true
				};

				ck.CheckResult.ListItems.Add(checkItem);
			}
		}
		catch (Exception ex)
		{
			Log.AddLine($"Exception in CAD links: {ex}", true, "LinkedCad");
			ck.CheckResult.ErrorMessage = string.Format(ResourceStrings.Warning_LinkedCadFailed, ex);
		}
	}

	/// <summary>
	/// Runs check for pinned links
	/// </summary>
	/// <param name="ck">Check object holding results and check data</param> 
	public void PinnedLinks(Check ck)
	{
		try
		{
			ck.ResultCondition = ModelChecker.API.Enums.ResultConditions.Pass;

			// One multiclass filter gathers Revit link instances and import instances in a single
			// collector pass.
			ElementFilter filter = new ElementMulticlassFilter(new System.Collections.Generic.List<Type> { typeof(RevitLinkInstance), typeof(ImportInstance) });

			// Unpinned Revit link instances are always kept, but an unpinned ImportInstance is
			// kept only if its type is a CADLinkType; imports whose type resolves to another class
			// are skipped.
			foreach (Element link in new FilteredElementCollector(_doc).WherePasses(filter).Where(x => !x.Pinned && (x is RevitLinkInstance || _doc.GetElement(x.GetTypeId()) is CADLinkType)))
			{
				ElementData checkItem = new ElementDataRevit
				{
					Name = UtilityRevit.GetElementDisplayName(link),
					ID = link.Id.IntegerValue,
					AllowShow = true
				};

				ck.CheckResult.ListItems.Add(checkItem);
			}
		}
		catch (Exception ex)
		{
			Log.AddLine($"Exception in pinned links: {ex}", true, "PinnedLinks");
			ck.CheckResult.ErrorMessage = string.Format(ResourceStrings.Warning_PinnedLinksFailed, ex);
		}
	}

	/// <summary>
	/// Runs check for link methods
	/// </summary>
	/// <param name="ck">Check object holding results and check data</param> 
	public void LinkMethod(Check ck)
	{
		try
		{
			ck.ResultCondition = ModelChecker.API.Enums.ResultConditions.Pass;

			foreach (RevitLinkType link in new FilteredElementCollector(_doc).OfClass(typeof(RevitLinkType)).Cast<RevitLinkType>())
			{
				// Any attachment type other than Attachment gets the overlay label.
				string linkTypeString = link.AttachmentType == AttachmentType.Attachment ? ResourceStrings.Lavel_Attachment : ResourceStrings.Label_Overlay;

				ElementData checkItem = new ElementDataRevit
				{
					Name = UtilityRevit.GetElementDisplayName(link),
					ID = link.Id.IntegerValue,
					AllowShow = true,
					Value = linkTypeString
				};

				ck.CheckResult.ListItems.Add(checkItem);
			}

			// This is set only after the loop finishes, so if an exception occurs it stays unset.
			ck.CheckResult.ShowValues = true;
		}
		catch (Exception ex)
		{
			Log.AddLine($"Exception in link method: {ex}", true, "LinkMethod");
			ck.CheckResult.ErrorMessage = string.Format(ResourceStrings.Warning_LinkMethodFailed, ex);
		}
	}

	/// <summary>
	/// Runs check for imported Sketchup
	/// </summary>
	/// <param name="ck">Check object holding results and check data</param> 
	public void ImportedSkp(Check ck)
	{
		try
		{
			ck.ResultCondition = ModelChecker.API.Enums.ResultConditions.Pass;

			// This keeps only non-linked import instances whose CADLinkType name ends in ".skp",
			// compared in lower case: "Site.SKP" matches, but "site.skp.dwg" does not.
			foreach (ImportInstance link in new FilteredElementCollector(_doc).OfClass(typeof(ImportInstance)).Cast<ImportInstance>().Where(x => x.IsLinked == false && _doc.GetElement(x.GetTypeId()) is CADLinkType type && type.Name.ToLower().EndsWith(".skp")))
			{
				ElementData checkItem = new ElementDataRevit
				{
					Name = UtilityRevit.GetElementDisplayName(link),
					ID = link.Id.IntegerValue,
					AllowShow = true
				};

				ck.CheckResult.ListItems.Add(checkItem);
			}
		}
		catch (Exception ex)
		{
			Log.AddLine($"Exception in import sketchup: {ex}", true, "ImportedSkp");
			ck.CheckResult.ErrorMessage = string.Format(ResourceStrings.Warning_ImportedSketchupFailed, ex);
		}
	}
}
