/*
 * Builds CategoryData records for Revit built-in categories, using the document passed in at
 * construction. Each record carries a display name, the numeric category id, the enum member name
 * and three RoomOptionTypes settings. GetCategories returns a fixed list in which each entry sets
 * its own three options. The three lookup methods instead take the options from the caller and
 * pick the category from INVALID, a name string or an int. Every path ends in the private
 * GetCategoryData, which reads the category name from the document and falls back to the enum text
 * when that lookup fails or returns null.
 */
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Services;

using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    /// <summary>
    /// Holds no state besides the document reference, so its public methods can be called in any
    /// order and as often as needed. Each call queries the document again and returns new
    /// CategoryData objects.
    /// </summary>
    public class CategoryDataService : ICategoryDataService
    {
        /// <summary>
        /// Source of the category names shown in every returned record. Set once by the constructor
        /// and never null afterwards.
        /// </summary>
        private readonly Document _doc;

        /// <summary>
        /// Binds the service to one Revit document; all later lookups read names from this
        /// document's category settings.
        /// </summary>
        public CategoryDataService(Document doc)
        {
            // Rejects a null document at construction, so later calls never have to check it.
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        /// <summary>
        /// Builds the complete category list again on every call; nothing is cached, so the names
        /// reflect the document's state at call time. The list is created eagerly rather than
        /// lazily, so every document lookup happens before this method returns.
        /// </summary>
        public IEnumerable<CategoryData> GetCategories()
        {
            // Entries appear in initializer order, and no duplicate check is done. The three
            // RoomOptionTypes arguments go, in order, to the default option, the all-MEP option
            // and the run option of each record. For example, the OST_DuctTerminal entry gets ALL,
            // ALL, NO, while OST_Walls gets NO for all three. Entries written as casts of negative
            // integers are treated like the named members. If such a value has no enum member
            // name, its ToString is the number itself, so both the stored name and any fallback
            // display name become that digit text.
            return new ObservableCollection<CategoryData>
            {
                GetCategoryData(_doc, BuiltInCategory.OST_DuctTerminal, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Assemblies, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_CableTrayFitting, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_CableTray, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_Casework, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Ceilings, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Columns, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_CommunicationDevices, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_ConduitFitting, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_Conduit, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_CurtainWallPanels, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_CurtainWallMullions, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_DataDevices, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Doors, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_DuctAccessory, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_DuctFitting, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_DuctInsulations, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_DuctLinings, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_PlaceHolderDucts, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_DuctCurves, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_ElectricalEquipment, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_ElectricalFixtures, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Entourage, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_FabricationContainment, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_FabricationDuctwork, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_FabricationHangers, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_FabricationPipework, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2008195), RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_FireAlarmDevices, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_FlexDuctCurves, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_FlexPipeCurves, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_Floors, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Furniture, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_FurnitureSystems, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_GenericModel, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_LightingDevices, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_LightingFixtures, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Mass, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2003413), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2003403), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2003415), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2003412), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2003414), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2003416), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_MechanicalEquipment, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_NurseCallDevices, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Parking, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_PipeAccessory, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_PipeFitting, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_PipeCurves, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, BuiltInCategory.OST_Planting, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_PlumbingFixtures, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2000947), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2000948), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2000949), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2000946), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2000175), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Ramps, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Roads, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2001390), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2001391), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2001393), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Roofs, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_SecurityDevices, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Site, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2001263), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_SpecialityEquipment, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Sprinklers, RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2000920), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2000919), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2000952), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Stairs, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_AreaRein, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_StructuralColumns, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_StructConnections, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_FabricAreas, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_FabricReinforcement, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_StructuralFoundation, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_StructuralFraming, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_PathRein, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_StructuralStiffener, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_StructuralTruss, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_TelephoneDevices, RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2000181), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Walls, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, BuiltInCategory.OST_Windows, RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2008039), RoomOptionTypes.ALL, RoomOptionTypes.ALL, RoomOptionTypes.ALL),
                GetCategoryData(_doc, (BuiltInCategory)(-2001055), RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2001049), RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2001043), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2001046), RoomOptionTypes.NO, RoomOptionTypes.ALL, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2001058), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2001052), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2008232), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO),
                GetCategoryData(_doc, (BuiltInCategory)(-2008234), RoomOptionTypes.NO, RoomOptionTypes.NO, RoomOptionTypes.NO)
            };
        }

        /// <summary>
        /// Produces a placeholder record for BuiltInCategory.INVALID that carries the caller's
        /// three options. GetCategoryDataByName also uses it as its result when a name is not
        /// recognised.
        /// </summary>
        public CategoryData GetInvalidCategoryData(RoomOptionTypes defaultOption, RoomOptionTypes allMepOption, RoomOptionTypes mepRun)
        {
            // The document lookup for INVALID may throw or return null. In either case the display
            // name falls back to "INVALID", because the text contains no "OST_" prefix to strip.
            return GetCategoryData(_doc, BuiltInCategory.INVALID, defaultOption, allMepOption, mepRun);
        }

        /// <summary>
        /// Resolves a category from its enum member name, such as "OST_Walls", and attaches the
        /// caller's three options. An unrecognised name yields the INVALID placeholder instead of
        /// throwing.
        /// </summary>
        public CategoryData GetCategoryDataByName(string bicName, RoomOptionTypes defaultOption, RoomOptionTypes allMepOption, RoomOptionTypes mepRun)
        {
            // Enum.IsDefined with a string compares it against member names exactly and
            // case-sensitively. So "OST_Walls" passes, but "Walls", "ost_walls" or a numeric
            // string such as "-2000011" do not, and those go to the INVALID branch.
            if (!Enum.IsDefined(typeof(BuiltInCategory), bicName))
            {
                // The options are passed through unchanged, so the caller keeps its chosen
                // settings even when the name is not valid.
                return GetInvalidCategoryData(defaultOption, allMepOption, mepRun);
            }
            // Enum.Parse cannot fail here because the name was just confirmed as a defined member.
            // The parsed value then takes the same path as every other lookup.
            return GetCategoryData(_doc, (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), bicName), defaultOption, allMepOption, mepRun);
        }

        /// <summary>
        /// Resolves a category from its integer id. The cast to BuiltInCategory accepts any int
        /// without validation. An id with no enum member still produces a record, whose enum name
        /// and fallback display name are the number written as text (for example "-2000011"). It
        /// never falls back to the INVALID placeholder.
        /// </summary>
        public CategoryData GetCategoryDataById(int bicId, RoomOptionTypes defaultOption, RoomOptionTypes allMepOption, RoomOptionTypes mepRun)
        {
            // Any problem with the id shows up only inside GetCategoryData, where a failed or null
            // document lookup is absorbed by the name fallback.
            return GetCategoryData(_doc, (BuiltInCategory)bicId, defaultOption, allMepOption, mepRun);
        }

        /// <summary>
        /// Shared builder behind all public methods. It reads the localized or document-specific
        /// category name when Revit can supply one. Otherwise it derives a name from the enum text,
        /// so it always returns a record rather than null or an exception from the lookup. The doc
        /// parameter, not the field, is the document queried.
        /// </summary>
        private CategoryData GetCategoryData(Document doc, BuiltInCategory bic, RoomOptionTypes defaultOption, RoomOptionTypes allMep, RoomOptionTypes mepRun)
        {
            // Starts as null so that a thrown lookup and a lookup that returns null both end in
            // the same fallback below.
            Category? c = null;
            // The category lookup is wrapped because categories that are INVALID, not present in
            // this document, or cast from arbitrary integers may cause the Revit call to throw.
            try
            {
                // Categories.get_Item with a BuiltInCategory returns the document's Category
                // object for that value. Its Name is preferred over the enum text whenever this
                // call succeeds and returns a category.
                c = doc.Settings.Categories.get_Item(bic);
            }
            catch { }

            // Arguments are, in order: the display name, the numeric id, the full enum text and
            // the three options. The display name falls back to the enum text with "OST_" removed,
            // so OST_Walls becomes "Walls" when no Category is available. The id and enum text
            // always come from bic itself, even when the document supplies a different display
            // name.
            return new CategoryData(c?.Name ?? bic.ToString().Replace("OST_",string.Empty),
                                    (int)bic,
                                    bic.ToString(),
                                    defaultOption,
                                    allMep,
                                    mepRun);
        }
    }
}
