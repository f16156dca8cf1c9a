using System;
using System.Collections.Generic;

using System.IO;
using System.Linq;

using System.Windows;
using System.Collections.ObjectModel;
using System.Xml;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.API.Services;
using JALRANIX.BIT.COBie.Core.Zone_Manager;
using JALRANIX.BIT.COBie.Revit.API;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JetBrains.Annotations;

namespace JALRANIX.BIT.COBie.Revit.Zone_Manager
{
    /// <summary>
    /// Zone Manager connection class to gather relevant Spaces and Zones through the Revit API.
    /// </summary>
    internal class ZoneConnector : IZoneConnectorService
    {
        #region Private Fields

        [NotNull]
        private readonly Document _doc;

        [NotNull]
        private readonly Dictionary<string, ElementId> _spaceFloorMap;

        [NotNull]
        private readonly IDataRepository _dataRepository;


        #endregion Private Fields
       
        #region Public Properties

        /// <summary>
        /// The revit Preview View that is used to visualize the spaces.
        /// </summary>
        public View3D PreviewView { get; set; }
       
        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Creates a zone connector instance for use in Revit.
        /// </summary>
        /// <param name="doc">The Revit document this tool instance is to run on.</param>
        /// <param name="dataRepository">Repository to access COBieData resource XML.</param>
        /// <param name="preview">Preview 3d view.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public ZoneConnector([NotNull] Document doc, [NotNull]IDataRepository dataRepository, View3D preview = null)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
            _dataRepository = dataRepository ?? throw new ArgumentNullException(nameof(dataRepository));
            PreviewView = preview;
            // The map starts empty and is filled only by GetModelPreview. Until then, highlight
            // and isolate find no floors.
            _spaceFloorMap = new Dictionary<string, ElementId>();
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Gathers and creates a list of Room and Space data from the Revit data instance.
        /// </summary>
        /// <returns>A list of objects describing Room / Space data gather from the Revit.</returns>
        public IEnumerable<SpaceData> GetSpaces()
        {
            var spaceDataList = new List<SpaceData>();

            // gather all rooms and spaces
            var spaces =
                new FilteredElementCollector(_doc).OfClass(typeof(SpatialElement))
                                                  .Where(
                                                      x =>
                                                      x is Room ||
                                                      x is Space).Cast<SpatialElement>();

            foreach (var spaceElement in spaces)
            {
                var spaceName = string.Empty;
                if (!string.IsNullOrEmpty(spaceElement.Name))
                {
                    // The number is stripped from the name. For example, Name "101 Office" with
                    // Number "101" gives "Office". An empty name stays empty.
                    spaceName = string.IsNullOrEmpty(spaceElement.Number)
                        ? spaceElement.Name
                        : spaceElement.Name.Replace(spaceElement.Number, string.Empty).Trim();
                }
                SpaceData sd = new SpaceData(spaceName, spaceElement.Number)
                {
                    ID = spaceElement.UniqueId,
                    IsRoom = spaceElement is Room,
                    LevelID = spaceElement.LevelId.IntegerValue,
                    HasValidOutline = spaceElement.Area > 0
                };
                spaceDataList.Add(sd);
            }

            return spaceDataList;
        }

        /// <summary>
        /// Assigns spaces to group boxes defined by specified Revit levels, available as a list of LevelGroupings.
        /// </summary>
        /// <param name="spaces">A list of spaces to group. Typically the spaces assigned to a specific Revit level.</param>
        /// <param name="zones">A list of zones data to assign to each level group.</param>
        /// <returns>A list of levels defined as LevelGrouping objects.</returns>
        public IEnumerable<LevelGrouping> GetLevelGroupings(IEnumerable<SpaceData> spaces, ObservableCollection<ZoneData> zones)
        {
            var levelGroupings = new List<LevelGrouping>();
            // Groups come out in the order their first space appears in the input.
            var levelIDGroups = spaces.GroupBy(x => x.LevelID);
            foreach (var spaceGrouping in levelIDGroups)
            {
                // The invalid level id maps to the unplaced label. Any other key is resolved to
                // the level element's name.
                var grouping = new LevelGrouping(spaceGrouping.Key, spaceGrouping.Key == ElementId.InvalidElementId.IntegerValue ?
                    CobieResources.DefaultText_Unplaced :
                    _doc.GetElement(new ElementId(spaceGrouping.Key)).Name, zones);
                foreach (var

                    space in spaceGrouping)
                {
                    grouping.Spaces.Add(space);
                }

                levelGroupings.Add(grouping);
            }

            return levelGroupings;
        }

        /// <summary>
        /// Assigns all zones from the COBieData resource into a list of Zone objects to be used during Zone Manager tool runtime.
        /// </summary>
        /// <param name="spaces">A list of known revit spaces and rooms.</param>
        /// <returns>A list of zone objects.</returns>
        public IEnumerable<ZoneData> GetZones(IEnumerable<SpaceData> spaces)
        {
            var coBieData = _dataRepository.GetZoneData();
            // A null result means there is no zone data, and the caller gets an empty list.
            if (coBieData == null)
            {
                // there are no defined zones. return empty list.
                return new List<ZoneData>();
            }

            var zoneDataList = new List<ZoneData>();

            var xmlZoneElements = coBieData.GetElementsByTagName("Zone");
            // The spaces are materialized once because they are searched again for every child
            // node of every zone.
            var enumerable = spaces as SpaceData[] ?? spaces.ToArray();

            var contactOptions =
                UtilityRevit.GetDocumentRepository(_doc).Contacts.Contacts.Select(x => x.Email.Value).ToList();
            foreach (XmlNode zoneElement in xmlZoneElements)
            {
                // use an empty zone id when none is defined
                var zd = new ZoneData(zoneElement.Attributes?["Name"].Value, zoneElement.Attributes?["ID"] == null ? string.Empty : zoneElement.Attributes["ID"].Value);

                if (zoneElement.Attributes?["ExternalID"] != null) { zd.ExternalID = zoneElement.Attributes["ExternalID"].Value; }

                zd.Category = zoneElement.Attributes?["Category"].Value;
                zd.Description = zoneElement.Attributes?["Description"].Value;
                zd.CreatedBy = zoneElement.Attributes?["CreatedBy"].Value;
                zd.CreatedOn = zoneElement.Attributes?["CreatedOn"].Value;
                // Every zone receives the full list of contact emails from the document repository
                // as its options.
                contactOptions.ForEach(x =>
                {
                    zd.ContactOptions.Add(x);
                });
                foreach (XmlNode ndSpace in zoneElement.ChildNodes)
                {
                    // Each child is matched by its ID attribute against SpaceData.ID, which is the
                    // element UniqueId. Children with no matching space are skipped.
                    var associatedSpace = enumerable.FirstOrDefault(x => x.ID == ndSpace.Attributes?["ID"].Value);
                    if (associatedSpace != null)
                    {
                        zd.Spaces.Add(associatedSpace);
                    }
                }
                zoneDataList.Add(zd);
            }
            return zoneDataList;
        }

        /// <summary>
        /// Sets the selection of relevant Spaces in the Revit View.
        /// </summary>
        /// <param name="highlight">Should the elements be displayed highlighted or not.</param>
        /// <param name="selectedZones">The selected zone data objects.</param>
        /// <param name="selectedSpaces">The selected space data ojbects.</param>
        /// <param name="selectedLevels">The selected level group box objects.</param>
        public void HighlightChange(bool highlight, IEnumerable<ZoneData> selectedZones,
                                    IEnumerable<SpaceData> selectedSpaces,
                                    IEnumerable<LevelGrouping> selectedLevels)
        {
            using (var t = new Transaction(_doc, "Highlight Change"))
            {
                t.Start();
                var uidoc = new UIDocument(_doc);

                // List of Zones and their Spaces to clear highlight
                uidoc.Selection.SetElementIds(new List<ElementId>());

                // A space picked through several zones, levels or the list appears more than once
                // here. Its floor id can then be added more than once.
                var spaces = selectedZones.SelectMany(x => x.Spaces).Concat(selectedSpaces).Concat(selectedLevels.SelectMany(x => x.Spaces)).ToList();

                if (highlight && spaces.Any())
                {
                    var ids = new List<ElementId>();
                    foreach(var space in spaces)
                    {
                        // GetElement is called with a UniqueId string here, not an ElementId.
                        var spaceElement = _doc.GetElement(space.ID);
                        if(spaceElement != null)
                        {
                            // The selection gets the temporary preview floors, not the rooms or
                            // spaces themselves. Spaces that have no preview floor are skipped.
                            if(_spaceFloorMap.ContainsKey(spaceElement.UniqueId))
                            {
                                var floorElement = _doc.GetElement(_spaceFloorMap[spaceElement.UniqueId]);
                                if(floorElement != null)
                                {
                                    ids.Add(floorElement.Id);
                                }
                            }
                        }
                    }
                    uidoc.Selection.SetElementIds(ids);
                }

                t.Commit();
            }
        }

        /// <summary>
        /// Isolates spaces in the preview view.
        /// </summary>
        /// <param name="isolate">Whether to isolate or un-isolate.</param>
        /// <param name="selectedZones">List of selected zones.</param>
        /// <param name="selectedSpaces">List of selected spaces.</param>
        /// <param name="selectedLevels">List of seleced levels.</param>
        public void IsolateChange(bool isolate, IEnumerable<ZoneData> selectedZones,
                                     IEnumerable<SpaceData> selectedSpaces,
                                     IEnumerable<LevelGrouping> selectedLevels)
        {
            // Without a preview view there is nothing to hide, so the call does nothing.
            if(PreviewView == null) { return; }
            // These are UniqueIds, the same keys used in _spaceFloorMap.
            var select = selectedZones.SelectMany(x => x.Spaces).Concat(selectedSpaces).Concat(selectedLevels.SelectMany(x => x.Spaces)).Select(x => x.ID).ToList();
            // If isolate is true but nothing is selected, neither branch runs and visibility stays
            // as it is.
            if (isolate && select.Any())
            {
                // isolate
                var isolated = _spaceFloorMap.Keys.Where(x => select.Contains(x)).Select(x => _spaceFloorMap[x]).Distinct().ToList();
                var hideIds = _spaceFloorMap.Keys.Where(x => !select.Contains(x)).Select(x => _spaceFloorMap[x]).Distinct().ToList();
                
                using (Transaction t = new Transaction(_doc, "Isolate Change"))
                {
                    t.Start();
                    // hide
                    var hideElements = hideIds.Select(x => _doc.GetElement(x)).Where(x => x != null && !x.IsHidden(PreviewView) && x.CanBeHidden(PreviewView)).ToList();
                    if(hideElements.Any())
                    {
                        PreviewView.HideElements(hideElements.Select(x => x.Id).ToList());
                    }
                    // unhide
                    var unhideElements = isolated.Select(x => _doc.GetElement(x)).Where(x => x != null && x.IsHidden(PreviewView)).ToList();
                    if(unhideElements.Any())
                    {
                        PreviewView.UnhideElements(unhideElements.Select(x => x.Id).ToList());
                    }
                    t.Commit();
                }
            }
            else if (!isolate)
            {
                // Un-isolating restores every mapped floor, whatever the current selection is. It
                // returns early when no floors have been created yet.
                var isolated = _spaceFloorMap.Keys.Select(x => _spaceFloorMap[x]).Distinct().ToList();
                if(isolated.Count <= 0)
                {
                    return;
                }
                var unhideElements = isolated.Select(x => _doc.GetElement(x)).Where(x => x != null && x.IsHidden(PreviewView)).ToList();
                if(unhideElements.Any())
                {
                    using (Transaction t = new Transaction(_doc, "Isolate Change"))
                    {
                        t.Start();
                        // unhide
                        PreviewView?.UnhideElements(unhideElements.Select(x => x.Id).ToList());
                        t.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Returns an image of the current filter space visible in the 3D preview view.
        /// </summary>
        /// <param name="spaces">List of spaces subject to filtering.</param>
        /// <returns>Image of the 3d view.</returns>
        public FrameworkElement GetModelPreview(IEnumerable<SpaceData> spaces)
        {
            var categoryExceptions = new List<BuiltInCategory>
                {
                    BuiltInCategory.OST_Walls,
                    BuiltInCategory.OST_Roofs,
                    BuiltInCategory.OST_Doors,
                    BuiltInCategory.OST_Windows
                };
            FloorType defaultFloor;
            var previewFloorTypes = new Dictionary<double, FloorType>();
            using (Transaction t = new Transaction(_doc, "Temp Mods"))
            {
                t.Start();
                // First throws if the document has no 3D view family type.
                var viewFamilyTypeElement = new FilteredElementCollector(_doc).OfClass(typeof (ViewFamilyType)).Cast<ViewFamilyType>().First(x => x.ViewFamily == ViewFamily.ThreeDimensional);

                // create 3d view for filtering
                var _3dView = View3D.CreateIsometric(_doc, viewFamilyTypeElement.Id);

                // if the 3d view is locked unlock it.
                if(_3dView.IsLocked) { _3dView.Unlock(); }
                
                // remove any view templates.
                if(_3dView.ViewTemplateId != ElementId.InvalidElementId) { _3dView.ViewTemplateId = ElementId.InvalidElementId; }
                
                // set 3d background color
                _3dView.SetBackground(
                        ViewDisplayBackground.CreateGradient(new Color(189, 209, 208), new Color(242, 242, 242),
                                                             new Color(165, 165, 165)));

                // retrieve all element categories within the default 3d view
                var cats = new List<Category>();
                var catIds = new List<int>();
                foreach (var viewElement in new FilteredElementCollector(_doc, _3dView.Id).WhereElementIsNotElementType().Where(x => x.Category != null && x.Category.AllowsBoundParameters))
                {
                    // catIds holds the integer ids of the categories already added to cats, so
                    // each category is added only once.
                    if (!catIds.Contains(viewElement.Category.Id.IntegerValue))
                    {
                        cats.Add(viewElement.Category);
                        catIds.Add(viewElement.Category.Id.IntegerValue);
                    }
                }

                /* Hide every category that is not in the exception list per type.
                 Transparent surface & Halftone for exceptions and floors
                  */
                var exceptionOverrides = new OverrideGraphicSettings();
                exceptionOverrides.SetHalftone(true);
                exceptionOverrides.SetDetailLevel(ViewDetailLevel.Coarse);
                exceptionOverrides.SetSurfaceTransparency(70);
                foreach (var cat in cats)
                {
                    // Floors are handled apart from the other categories. The category is made
                    // visible and each floor that exists right now gets the halftone override.
                    // Temporary floors created later are not in this loop, so they show through
                    // the category and the transparent green material instead.
                    if (cat.Id.IntegerValue == (int)BuiltInCategory.OST_Floors)
                    {
                        // show floors with transparent surface and halftone lines
                        try
                        {
                            _3dView.SetCategoryHidden(cat.Id, false);
                            foreach (var el in new FilteredElementCollector(_doc, _3dView.Id).OfCategoryId(cat.Id)
                                                                                             .WhereElementIsNotElementType())
                            {
                                _3dView.SetElementOverrides(el.Id, exceptionOverrides);
                            }
                        }
                        catch (Exception ex)
                        {
                            SharedData.Log.AddLine(string.Format("Exception setting category hidden for category {0}: {1}", cat.Name, ex), true, "GetModelPreview");
                        }
                        continue;
                    }
                    // The category id is cast to BuiltInCategory for the comparison. Categories
                    // that match none of the listed values are hidden.
                    if (categoryExceptions.Contains((BuiltInCategory)cat.Id.IntegerValue))
                    {
                        // set transparent surface with halftone lines
                        try
                        {
                            _3dView.SetCategoryOverrides(cat.Id, exceptionOverrides);
                        }
                        catch (Exception ex)
                        {
                            SharedData.Log.AddLine(string.Format("Exception setting category overrides for category {0}: {1}", cat.Name, ex), true, "GetModelPreview");
                        }
                    }
                    else
                    {
                        // hide
                        try
                        {
                            _3dView.SetCategoryHidden(cat.Id, true);
                        }
                        catch (Exception ex)
                        {
                            SharedData.Log.AddLine(string.Format("Exception setting category visibility for category {0}: {1}", cat.Name, ex), true, "GetModelPreview");
                        }
                    }
                }

                // Display in Shaded mode with edges
                _3dView.DisplayStyle = DisplayStyle.ShadingWithEdges;

                // Every call builds a new isometric view and replaces PreviewView, so later
                // isolate calls act on the newest view.
                PreviewView = _3dView;

                // create a default floor to build upon
                defaultFloor = new FilteredElementCollector(_doc).OfClass(typeof(FloorType)).Cast<FloorType>().FirstOrDefault(x => x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors && FloorHasCompoundStructure(x));
                
                if(defaultFloor != null && defaultFloor.GetCompoundStructure().LayerCount > 1)
                {
                    // for preview purposes only single layers, thank you very much.
                    var singleStru = defaultFloor.GetCompoundStructure();
                    for (int i = singleStru.LayerCount - 1; i >= 1; i--)
                    {
                        singleStru.DeleteLayer(i);
                    }
                    defaultFloor.SetCompoundStructure(singleStru);
                }

                // create a transparent material or use the already created one.
                var tempMaterialName = "##COBie Temp Display Material##";
                // The material is looked up by name so that repeated previews reuse it rather than
                // create another material with the same name.
                var tempMaterial =
                    new FilteredElementCollector(_doc).OfClass(typeof(Material))
                                                      .Where(x => x.Name == tempMaterialName)
                                                      .Cast<Material>()
                                                      .FirstOrDefault();
                if(tempMaterial == null)
                {
                    // create material
                    var materialId = Material.Create(_doc, tempMaterialName);
                    tempMaterial = _doc.GetElement(materialId) as Material;
                }

                // set transparency to 60 and put some green colors in there for good measure
                tempMaterial.Transparency = 60;
                tempMaterial.Color = new Color(0, 255, 0);

                // change the compound structure to include the new material with transparency.
                if(defaultFloor != null)
                {
                    var oldStru = defaultFloor.GetCompoundStructure();
                    // Layer 0 gets the transparent material, and the structure is written back
                    // with SetCompoundStructure.
                    oldStru.SetMaterialId(0, tempMaterial.Id);
                    // update compound structure with new material
                    defaultFloor.SetCompoundStructure(oldStru);
                    // The default type is registered under its layer width, which is compared
                    // against rounded room heights in the loop below.
                    previewFloorTypes.Add(defaultFloor.GetCompoundStructure().GetLayerWidth(0), defaultFloor);
                }
                
                t.Commit();
            }

            // create a transaction to hold the temporary floors
            using (Transaction outerTransaction = new Transaction(_doc, "Create Temporary Roofs"))
            {
                outerTransaction.Start();
                // handle all the duplicated types errors due to per level processing of spaces
                var failOptions = outerTransaction.GetFailureHandlingOptions();
                var failureProcessor = new FloorsFailureProcessor();
                failOptions.SetFailuresPreprocessor(failureProcessor);
                outerTransaction.SetFailureHandlingOptions(failOptions);
                

                // HasValidOutline reflects the area at the time the list was built. The check below
                // tests the live element again in case it was removed or changed since then.
                foreach (var space in spaces.Where(x => x.HasValidOutline))
                {
                    var spaceElement = _doc.GetElement(space.ID) as SpatialElement;
                    if (spaceElement != null && spaceElement.Area > 0)
                    {
                        try
                        {
                            // get edges of the Space/ Room
                            var curveArray = new CurveArray();
                            // Only the first boundary loop is used, so inner loops get no opening
                            // in the floor. A space with no boundary segments throws on the index,
                            // and the failure is logged below.
                            foreach (var seg in spaceElement.GetBoundarySegments(new SpatialElementBoundaryOptions())[0])
                            {
                                curveArray.Append(seg.GetCurve());
                            }

                            // determine height of Space/ Room object
                            var spaceHeight = Math.Round(spaceElement.get_Parameter(BuiltInParameter.ROOM_HEIGHT).AsDouble(), 1);

                            // define floor type
                            FloorType floor;
                            // Keys are the layer widths of the preview types. The default type is
                            // registered under its own width, so a space whose rounded height
                            // matches it uses the default type unchanged.
                            if (previewFloorTypes.ContainsKey(spaceHeight))
                            {
                                floor = previewFloorTypes[spaceHeight];
                            }
                            else
                            {
                                // new out of bounds height case
                                floor = defaultFloor.Duplicate("height " + spaceHeight) as FloorType;
                                // set to new height
                                var newStru = floor.GetCompoundStructure();
                                newStru.SetLayerWidth(0, spaceHeight);
                                floor.SetCompoundStructure(newStru);
                                previewFloorTypes.Add(spaceHeight, floor);
                            }

                            // CurveLoop.Create needs the segments to be contiguous and closed. A
                            // broken boundary throws and is logged by the catch below.
                            var floorCurve = CurveLoop.Create(curveArray.Cast<Curve>().ToList());

                            // create a temprary floor to display the spaces
                            var tempProcessFloor = Floor.Create(_doc,
                                                      new List<CurveLoop> { floorCurve }, 
                                                      floor.Id,
                                                      spaceElement.LevelId);

                            // keep track of which floor represents which space
                            _spaceFloorMap[spaceElement.UniqueId] = tempProcessFloor.Id;

                            // A floor's top sits at its offset and its thickness extends downward.
                            // Setting the offset equal to the layer width puts the bottom on the
                            // level and the top at the rounded room height. For example, a height
                            // of 9.8 gives a solid from the level up to 9.8.
                            tempProcessFloor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).Set(
                                floor.GetCompoundStructure().GetLayerWidth(0));
                        }
                        catch (Exception ex)
                        {
                            SharedData.Log.AddLine(string.Format("Exception creating temporary floor for space '{0} : {1}': {2}", space.Number, space.Name, ex), true, "GetModelPreview");
                        }
                    }
                }

                // rather than return component image return the whole preview control
                var preview = new PreviewControl(_doc, PreviewView.Id);
                preview.IsManipulationEnabled = true;
                
                outerTransaction.Commit();
                return preview;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// This returns false only when GetCompoundStructure throws. A call that returns without an
        /// exception counts as true.
        /// </summary>
        private bool FloorHasCompoundStructure(FloorType ft)
        {
            try
            {
                var test = ft.GetCompoundStructure();
            }
            catch { return false; }
            return true;
        }

        #endregion Private Methods
    }
}
