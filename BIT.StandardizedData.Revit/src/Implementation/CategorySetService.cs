/*
 * Collects the categories of a Revit document that may carry parameter bindings. The constructor
 * walks the document's category collection and passes each entry to AnalyzeCategory.
 * AnalyzeCategory keeps only categories that allow bound parameters and whose id matches an entry
 * in the fixed built-in list, and inserts those into a CategorySet. The set is built once, in the
 * constructor, and is then read through BindingCategories.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services.Implementation
{
	/// <summary>
	/// Because the filtering happens in the constructor, a new instance must be created to see
	/// categories that are added to the document later.
	/// </summary>
	public class CategorySetService : ICategorySetService
	{
		// The list of the older Classification Manager's copy (BIT.ClassificationManager.Revit.API).
		private readonly BuiltInCategory[] _bicTypeBinding = {
			BuiltInCategory.OST_AreaSchemeLines
			, BuiltInCategory.OST_AreaTags
			, BuiltInCategory.OST_Areas
			, BuiltInCategory.OST_AreasTemp
			, BuiltInCategory.OST_CableTrayFitting
			, BuiltInCategory.OST_CableTrayHorizontalBend
			, BuiltInCategory.OST_CableTrayReducer
			, BuiltInCategory.OST_CableTrayTypeA_TagsAnno
			, BuiltInCategory.OST_CableTrayVerticalBend
			, BuiltInCategory.OST_CableTrayVerticalTee
			, BuiltInCategory.OST_CmdDetailLinesAndRegions
			, BuiltInCategory.OST_ConduitFitting
			, BuiltInCategory.OST_DbLinks
			, BuiltInCategory.OST_DetailGroups
			, BuiltInCategory.OST_DimensionLabel
			, BuiltInCategory.OST_DuctAccessory
			, BuiltInCategory.OST_DuctCouplingsConduit
			, BuiltInCategory.OST_DuctCurvesCenterLine
			, BuiltInCategory.OST_DuctCurvesDuctNetwork
			, BuiltInCategory.OST_DuctStorageFitting
			, BuiltInCategory.OST_DuctSystemAttributes
			, BuiltInCategory.OST_DuctTerminal
			, BuiltInCategory.OST_DuctTerminalTags
			, BuiltInCategory.OST_DuctTypeFabricationProperties
			, BuiltInCategory.OST_DuctTypeLiningProperties
			, BuiltInCategory.OST_FabricationDuctwork
			, BuiltInCategory.OST_FabricationHangers
			, BuiltInCategory.OST_FabricationPart
			, BuiltInCategory.OST_FaceMask
			, BuiltInCategory.OST_FilledRegion
			, BuiltInCategory.OST_FlexDuctAnno
			, BuiltInCategory.OST_FlexDuctCurves
			, BuiltInCategory.OST_FlexPipeAnno
			, BuiltInCategory.OST_FlexPipeCurves
			, BuiltInCategory.OST_FlexPipeTagsAnno
			, BuiltInCategory.OST_GenericAnnotation
			, BuiltInCategory.OST_GenericModel
			, BuiltInCategory.OST_Hatches
			, BuiltInCategory.OST_ImportObjectStyles
			, BuiltInCategory.OST_ImportObjectStylesMVCurveDuctSystem
			, BuiltInCategory.OST_InsulationLines
			, BuiltInCategory.OST_InsulationLinesTags
			, BuiltInCategory.OST_InternalAreaLoadTags
			, BuiltInCategory.OST_LightingDevices
			, BuiltInCategory.OST_LightingDeviceTags
			, BuiltInCategory.OST_LightingFixtures
			, BuiltInCategory.OST_LightingFixtureTags
			, BuiltInCategory.OST_Lines
			, BuiltInCategory.OST_MassLandScaping
			, BuiltInCategory.OST_MedialAxisLoops
			, BuiltInCategory.OST_MechanicalAreaSeparationLine
			, BuiltInCategory.OST_MechanicalEquipment
			, BuiltInCategory.OST_MechanicalEquipmentSet
			, BuiltInCategory.OST_MEPAnalyticalPipingSystem
			, BuiltInCategory.OST_MEPAnalyticalSegment
			, BuiltInCategory.OST_MEPAnalyticalSystem
			, BuiltInCategory.OST_MEPGraphBubble
			, BuiltInCategory.OST_MEPSpaceSeparationLine
			, BuiltInCategory.OST_PDWorkingPlane
			, BuiltInCategory.OST_PipeAccessory
			, BuiltInCategory.OST_PipeCurves
			, BuiltInCategory.OST_PipeFitting
			, BuiltInCategory.OST_PipeInsulations
			, BuiltInCategory.OST_PipeSegments
			, BuiltInCategory.OST_PipeStorageFitting
			, BuiltInCategory.OST_PipeSystem
			, BuiltInCategory.OST_PipeTagsAnno
			, BuiltInCategory.OST_PlumbingFixtures
			, BuiltInCategory.OST_PlumbingFixtureTags
			, BuiltInCategory.OST_ProjectInformation
			, BuiltInCategory.OST_RailingAnnotations
			, BuiltInCategory.OST_RailingSupportRules
			, BuiltInCategory.OST_RenderExposureSetting
			, BuiltInCategory.OST_RenderingSettings
			, BuiltInCategory.OST_Roofs
			, BuiltInCategory.OST_RoomSeparationLines
			, BuiltInCategory.OST_RoomTags
			, BuiltInCategory.OST_ScheduleGraphics
			, BuiltInCategory.OST_ScheduleGrids
			, BuiltInCategory.OST_SectionBox
			, BuiltInCategory.OST_SketchLines
			, BuiltInCategory.OST_SketchLinesRegionFill
			, BuiltInCategory.OST_SketchOutline
			, BuiltInCategory.OST_SketchPaths
			, BuiltInCategory.OST_SketchRegions
			, BuiltInCategory.OST_SpecialityEquipment
			, BuiltInCategory.OST_StackedWallCategoryTag
			, BuiltInCategory.OST_SteelConnectionLines
			, BuiltInCategory.OST_StructConnectionLines
			, BuiltInCategory.OST_StructConnectionLoadPath
			, BuiltInCategory.OST_StructuralCombinedFaceLoadTag
			, BuiltInCategory.OST_TextNotes
			, BuiltInCategory.OST_TitleBlocks
			, BuiltInCategory.OST_Toposolid
			, BuiltInCategory.OST_TopographySectionLineWidth
			, BuiltInCategory.OST_TrussTags
			, BuiltInCategory.OST_Truss
			, BuiltInCategory.OST_VPAcousticCeilingsandTile
			, BuiltInCategory.OST_VPBulbFixturesLine
			, BuiltInCategory.OST_VPDoors
			, BuiltInCategory.OST_VPLineLighting
			, BuiltInCategory.OST_VPMovingFixtures
			, BuiltInCategory.OST_VPPartitions
			, BuiltInCategory.OST_VPPlants
			, BuiltInCategory.OST_VPSilhouetteDisplay
			, BuiltInCategory.OST_VPWalls
			, BuiltInCategory.OST_VPWindows
			, BuiltInCategory.OST_Walls
			, BuiltInCategory.OST_WireTags
			, BuiltInCategory.OST_Wire
		};
		/// <summary>
		/// It has only a getter, so it is assigned only in the constructor, but the CategorySet it
		/// returns can still be changed by callers through its own methods. It may be empty if no
		/// category in the document passes the filter.
		/// </summary>
		public CategorySet BindingCategories { get; }

		/// <summary>
		/// Takes the document's categories that the list names into <see cref="BindingCategories"/>.
		/// </summary>
		public CategorySetService(Document doc)
		{
			// The set must exist before the loop, because AnalyzeCategory inserts into this
			// property and would otherwise dereference null.
			BindingCategories = new CategorySet();
			// Each category the collection yields is checked on its own, so the order of the
			// collection does not affect which categories end up in the set.
			foreach (Category c in doc.Settings.Categories)
				AnalyzeCategory(c);
		}

		/// <summary>
		/// Check if category should be added to the list of binding categories (if it is type binding).
		/// </summary>
		/// <param name="c"><see cref="Category"/> to check.</param>
		private void AnalyzeCategory(Category c)
		{
			// A null entry throws, and the exception leaves the constructor, so no service is
			// created. A category that does not allow bound parameters returns early, even if it
			// is in the list. For the rest, the category's integer id is checked against the
			// BuiltInCategory enum before the cast. Ids that are not enum members never match.
			// Contains then scans the list, so order in the list does not matter. For example, a
			// walls category that allows bound parameters has an id equal to OST_Walls and is
			// inserted. A doors category with an id equal to OST_Doors is skipped, because only
			// OST_VPDoors appears in the list.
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
