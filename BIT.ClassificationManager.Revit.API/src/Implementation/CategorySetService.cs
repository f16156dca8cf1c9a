/*
 * Sorts Revit categories into three category sets by looking each one up in fixed lists of
 * built-in categories. AnalyzeCategory ignores categories that cannot take bound parameters, then
 * tests the category against each list on its own. A category can therefore be inserted into more
 * than one set: OST_GenericModel is in both _bicTypeBinding and _bicSupportsType, so it goes into
 * both BindingCategories and TypeCategories. Categories whose id is not a defined BuiltInCategory
 * value never reach any set.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.ClassificationManager.Revit.API.Services.Implementation
{
    public class CategorySetService : ICategorySetService
    {
        /// <summary>
        /// Categories that AnalyzeCategory inserts into BindingCategories. Membership is tested
        /// with a linear Contains, so the order of entries has no effect.
        /// </summary>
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
        /// Categories that AnalyzeCategory inserts into TypeCategories; OST_GenericModel is also in
        /// _bicTypeBinding.
        /// </summary>
        private readonly BuiltInCategory[] _bicSupportsType = {
            BuiltInCategory.OST_BuildingPad
            , BuiltInCategory.OST_Casework
            , BuiltInCategory.OST_ElectricalCircuit
            , BuiltInCategory.OST_ElectricalCircuitTags
            , BuiltInCategory.OST_ElectricalFixtures
            , BuiltInCategory.OST_ElectricalFixtureTags
            , BuiltInCategory.OST_ElectricalLoadClassifications
            , BuiltInCategory.OST_ElectricalLoadClassificationTags
            , BuiltInCategory.OST_ElectricalSystem
            , BuiltInCategory.OST_ElectricalSystemTags
            , BuiltInCategory.OST_Floors
            , BuiltInCategory.OST_FurnitureSystems
            , BuiltInCategory.OST_Furniture
            , BuiltInCategory.OST_GenericModel
            , BuiltInCategory.OST_FaceWall
            , BuiltInCategory.OST_StairsRailing
            , BuiltInCategory.OST_StairsRailingBaluster
            , BuiltInCategory.OST_StairsLandings
            , BuiltInCategory.OST_StairsRuns
            , BuiltInCategory.OST_StairsSupports
            , BuiltInCategory.OST_PathOfTravelLines
            , BuiltInCategory.OST_PathOfTravelLinesTags
        };

        /// <summary>
        /// Categories that AnalyzeCategory inserts into InstanceCategories; none of these entries
        /// appear in the other two lists.
        /// </summary>
        private readonly BuiltInCategory[] _bicSupportsInstance = new[] {
            BuiltInCategory.OST_WallSweep
            , BuiltInCategory.OST_StructuralFramingSystem
            , BuiltInCategory.OST_StructuralFramingOther
            , BuiltInCategory.OST_StructuralFoundation
            , BuiltInCategory.OST_StructuralDefectAnnotationTags
            , BuiltInCategory.OST_StructuralConnections
            , BuiltInCategory.OST_StructuralColumns
            , BuiltInCategory.OST_StructuralBracing
            , BuiltInCategory.OST_StructuralBeamSystem
            , BuiltInCategory.OST_SpecialityEquipmentTags
            , BuiltInCategory.OST_SiteProperty
            , BuiltInCategory.OST_Site
            , BuiltInCategory.OST_ShaftOpening
            , BuiltInCategory.OST_Parts
            , BuiltInCategory.OST_Ceilings
        };

        /// <summary>
        /// Get-only, so the set object itself cannot be swapped; AnalyzeCategory adds to it through
        /// Insert.
        /// </summary>
        public CategorySet BindingCategories { get;  }

        public CategorySet InstanceCategories { get; }

        public CategorySet TypeCategories { get; }


        /// <summary>
        /// Adds one category to every set whose list names it. A category can end up in none, one
        /// or several sets.
        /// </summary>
        private void AnalyzeCategory(Category c)
        {
            // A null category is rejected rather than skipped.
            if (c == null) throw new ArgumentNullException(nameof(c));
            // A category that cannot take bound parameters is left out of all three sets, even if
            // a list names it.
            if (!c.AllowsBoundParameters)
            {
                return;
            }

            // The id is checked against the enum before the cast. Ids that are not BuiltInCategory
            // values fail this check and are never compared with the lists.
            if (Enum.IsDefined(typeof(BuiltInCategory), c.Id.IntegerValue) && _bicSupportsInstance.Contains((BuiltInCategory)c.Id.IntegerValue))
            {
                InstanceCategories.Insert(c);
            }

            if (Enum.IsDefined(typeof(BuiltInCategory), c.Id.IntegerValue) && _bicSupportsType.Contains((BuiltInCategory)c.Id.IntegerValue))
            {
                TypeCategories.Insert(c);
            }

            // Checked independently of the two tests above, so a category already added to
            // TypeCategories can still be added here.
            if (Enum.IsDefined(typeof(BuiltInCategory), c.Id.IntegerValue) && _bicTypeBinding.Contains((BuiltInCategory)c.Id.IntegerValue))
            {
                BindingCategories.Insert(c);
            }
        }
    }
}
