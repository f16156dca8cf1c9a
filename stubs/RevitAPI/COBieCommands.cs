// Stand-in for the Revit members that the COBie commands (BIT.COBie.Revit) call (RevitAPI.dll, and RevitAPIIFC.dll
// for the IFC GUIDs): the zone manager's 3D preview (3D views with their hidden elements and
// overrides, view types, floors and floor types with their layers, materials, boundaries and
// curves, failure handling, transaction groups) and what the export reads (bounding boxes, points
// and curves of locations, level filters, linked models, unit symbols, parameter ids, the
// application's version). Each does its plain work on the in-memory model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public partial class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public abstract partial class Curve
    {
        public abstract XYZ GetEndPoint(int index);
    }

    public partial class Line
    {
        /// <summary>
        /// Any index other than 0 gives the end point in this stub, unlike Revit, which throws for
        /// an index other than 0 or 1.
        /// </summary>
        public override XYZ GetEndPoint(int index) => index == 0 ? Start : End;
    }

    public partial class CurveArray : IEnumerable
    {
        private readonly List<Curve> _curves = new List<Curve>();

        public void Append(Curve curve) => _curves.Add(curve);
        public IEnumerator GetEnumerator() => _curves.GetEnumerator();
    }

    /// <summary>A closed loop: each curve starts where the one before it ends.</summary>
    public partial class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves;

        private CurveLoop(List<Curve> curves) => _curves = curves;

        public static CurveLoop Create(IList<Curve> curves)
        {
            for (int i = 0; i < curves.Count; i++)
            {
                if (curves[i].GetEndPoint(1).DistanceTo(curves[(i + 1) % curves.Count].GetEndPoint(0)) > 1e-9)
                {
                    throw new Exceptions.ArgumentException("The curves do not form a closed contiguous loop.");
                }
            }

            return new CurveLoop(curves.ToList());
        }

        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The closed shell of a room or space: here the box it covers.</summary>
    public partial class GeometryElement
    {
        private readonly BoundingBoxXYZ _box;

        internal GeometryElement(BoundingBoxXYZ box) => _box = box;
        public BoundingBoxXYZ GetBoundingBox() => _box;
    }

    public partial class SpatialElement
    {
        /// <summary>The box that a room or space covers.</summary>
        internal BoundingBoxXYZ BoundingBox() => Box is (XYZ min, XYZ max) ? new BoundingBoxXYZ { Min = min, Max = max } : null;
    }

    public partial class Element
    {
        /// <summary>
        /// A room or space covers its box; another placed element a point box at its location, or
        /// the box around its curve.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The view argument is ignored, and the box comes only from a room's or space's box or
            // from the element's location. Revit's box instead follows the element's geometry and,
            // for a given view, what that view shows.
            switch (this)
            {
                case Room room:
                    return room.BoundingBox();
                case Space space:
                    return space.BoundingBox();
            }

            switch (Location)
            {
                case LocationPoint point:
                    return new BoundingBoxXYZ { Min = point.Point, Max = point.Point };
                case LocationCurve curve:
                    XYZ a = curve.Curve.GetEndPoint(0), b = curve.Curve.GetEndPoint(1);
                    return new BoundingBoxXYZ
                    {
                        Min = new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)),
                        Max = new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z))
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// The answer rests on the element's kind alone and ignores the view, unlike Revit, which
        /// checks whether the element can be hidden in that view.
        /// </summary>
        public bool CanBeHidden(View view) => !(this is ElementType) && !(this is View);
    }

    public partial class Parameter
    {
        /// <summary>A built-in parameter's id is its negative number; another's the id of its parameter element.</summary>
        public ElementId Id =>
            Definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID
                ? new ElementId((int)d.BuiltInParameter)
                : Element.Document.ParameterElementId(Definition.Name);
    }

    public partial class Document
    {
        private readonly Dictionary<string, ElementId> _parameterElements = new Dictionary<string, ElementId>();
        private readonly Dictionary<int, string> _projectGuids = new Dictionary<int, string>();

        internal ElementId ParameterElementId(string name) =>
            _parameterElements.TryGetValue(name, out var id) ? id : _parameterElements[name] = new ElementId(_nextId++);

        internal string ProjectGuid(int type) =>
            _projectGuids.TryGetValue(type, out var guid) ? guid : _projectGuids[type] = Guid.NewGuid().ToString();

        internal TransactionGroup OpenGroup { get; set; }

        public Element GetElement(string uniqueId) => _elements.FirstOrDefault(x => x.UniqueId == uniqueId);

        /// <summary>Nothing is derived from anything else in the stand-in's model.</summary>
        public void Regenerate()
        {
        }
    }

    public partial class RevitLinkInstance
    {
        /// <summary>The open model that the instance's link type names.</summary>
        public Document GetLinkDocument() =>
            Document?.GetElement(GetTypeId()) is RevitLinkType type
                ? Document.Application.Documents.Cast<Document>().FirstOrDefault(x => x.IsLinked && x.PathName == type.PathName)
                : null;
    }

    public static partial class UnitTypeId
    {
        public static ForgeTypeId FeetFractionalInches { get; } = new ForgeTypeId("autodesk.unit.unit:feetFractionalInches-1.0.0");
    }

    public partial class FormatOptions
    {
        /// <summary>The symbol of each unit that has one.</summary>
        private static readonly Dictionary<ForgeTypeId, string> Symbols = new Dictionary<ForgeTypeId, string>
        {
            { UnitTypeId.Feet, "ft" }, { UnitTypeId.Inches, "in" }, { UnitTypeId.Meters, "m" }, { UnitTypeId.Centimeters, "cm" },
            { UnitTypeId.Millimeters, "mm" }, { UnitTypeId.SquareFeet, "ft²" }, { UnitTypeId.SquareMeters, "m²" },
            { UnitTypeId.CubicFeet, "ft³" }, { UnitTypeId.CubicMeters, "m³" }, { UnitTypeId.Degrees, "°" }
        };

        /// <summary>The unit's symbol, e.g. "ft" for feet; none for a unit without one.</summary>
        public ForgeTypeId GetSymbolTypeId() =>
            new ForgeTypeId(CanHaveSymbol() ? "autodesk.unit.symbol:" + Symbols[_unit] + "-1.0.1" : string.Empty);

        /// <summary>
        /// Only the ten units in the table have a symbol here, while Revit gives symbols to many
        /// more units.
        /// </summary>
        public bool CanHaveSymbol() => Symbols.ContainsKey(_unit);
    }

    public static partial class LabelUtils
    {
        /// <summary>
        /// The label is cut from the symbol's id text between ':' and the last '-', so
        /// "autodesk.unit.symbol:ft-1.0.1" gives "ft"; Revit returns its own display label instead.
        /// </summary>
        public static string GetLabelForSymbol(ForgeTypeId symbolTypeId) =>
            symbolTypeId.TypeId.Substring(symbolTypeId.TypeId.IndexOf(':') + 1, symbolTypeId.TypeId.LastIndexOf('-') - symbolTypeId.TypeId.IndexOf(':') - 1);
    }

    public partial class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public partial class Material : Element
    {
        public int Transparency { get; set; }
        public Color Color { get; set; }

        /// <summary>
        /// There is no check for a name already used by another material, unlike Revit, which
        /// throws in that case.
        /// </summary>
        public static ElementId Create(Document document, string name)
        {
            document.Modify(() => { });
            var material = document.AddElement(new Material { Name = name });
            document.UndoLog[document.UndoLog.Count - 1] = () => document.Remove(material);
            return material.Id;
        }
    }

    public enum ViewDetailLevel
    {
        Undefined,
        Coarse,
        Medium,
        Fine
    }

    public enum DisplayStyle
    {
        Undefined,
        Wireframe,
        HLR,
        Shading,
        ShadingWithEdges,
        Rendering,
        Realistic
    }

    public partial class ViewDisplayBackground
    {
        private ViewDisplayBackground(params Color[] colors) => Colors = colors;

        public IList<Color> Colors { get; }

        public static ViewDisplayBackground CreateGradient(Color skyColor, Color horizonColor, Color groundColor) =>
            new ViewDisplayBackground(skyColor, horizonColor, groundColor);
    }

    public partial class OverrideGraphicSettings
    {
        public bool Halftone { get; private set; }
        public ViewDetailLevel DetailLevel { get; private set; }
        public int SurfaceTransparency { get; private set; }

        public OverrideGraphicSettings SetHalftone(bool halftone)
        {
            Halftone = halftone;
            return this;
        }

        public OverrideGraphicSettings SetDetailLevel(ViewDetailLevel detailLevel)
        {
            DetailLevel = detailLevel;
            return this;
        }

        /// <summary>
        /// There is no range check here, unlike Revit, which throws for a transparency outside 0 to
        /// 100.
        /// </summary>
        public OverrideGraphicSettings SetSurfaceTransparency(int transparency)
        {
            SurfaceTransparency = transparency;
            return this;
        }
    }

    public partial class View
    {
        private readonly HashSet<ElementId> _hiddenCategories = new HashSet<ElementId>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public DisplayStyle DisplayStyle { get; set; }

        public bool GetCategoryHidden(ElementId categoryId) => _hiddenCategories.Contains(categoryId);

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            if (hide) _hiddenCategories.Add(categoryId);
            else _hiddenCategories.Remove(categoryId);
        }

        /// <summary>
        /// Category and element overrides share one dictionary here, unlike Revit, which keeps them
        /// apart.
        /// </summary>
        public void SetCategoryOverrides(ElementId categoryId, OverrideGraphicSettings overrides) => _overrides[categoryId] = overrides;
        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrides) => _overrides[elementId] = overrides;

        public void UnhideElements(ICollection<ElementId> elementIds)
        {
            var shown = elementIds.Where(HiddenElementIds.Contains).ToList();
            Document?.Modify(() => HiddenElementIds.AddRange(shown));
            shown.ForEach(x => HiddenElementIds.Remove(x));
        }
    }

    public partial class View3D : View
    {
        public bool IsLocked { get; private set; }
        public ViewDisplayBackground Background { get; private set; }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.ThreeDimensional)
            {
                throw new Exceptions.ArgumentException("The view family type is not a 3D one.");
            }

            document.Modify(() => { });
            var view = document.AddElement(new View3D { Name = "{3D}" });
            document.UndoLog[document.UndoLog.Count - 1] = () => document.Remove(view);
            return view;
        }

        public void Unlock() => IsLocked = false;
        public void SetBackground(ViewDisplayBackground background) => Background = background;
    }

    public partial class FilteredElementCollector
    {
        /// <summary>The elements that a view shows: not types, not hidden in it, not owned by another view.</summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            var view = (View)document.GetElement(viewId);
            _elements = _elements.Where(x => !(x is ElementType) && !(x is View) && !x.IsHidden(view) &&
                                             (x.OwnerViewId == ElementId.InvalidElementId || x.OwnerViewId == viewId) &&
                                             (x.Category == null || !view.GetCategoryHidden(x.Category.Id)));
        }
    }

    /// <summary>The layers of a wall, floor or roof type, from the outside in.</summary>
    public partial class CompoundStructure
    {
        public CompoundStructure(IEnumerable<double> widths)
            : this(widths.Select(x => new CompoundStructureLayer(x, MaterialFunctionAssignment.None, ElementId.InvalidElementId)).ToList())
        {
        }

        internal CompoundStructure Copy() => new CompoundStructure(_layers.Select(x => new CompoundStructureLayer(x.Width, x.Function, x.MaterialId)).ToList());

        public int LayerCount => _layers.Count;
        /// <summary>
        /// This always returns true, unlike Revit, which returns false when it cannot delete the
        /// layer.
        /// </summary>
        public bool DeleteLayer(int layerIdx)
        {
            _layers.RemoveAt(layerIdx);
            return true;
        }

        public double GetLayerWidth(int layerIdx) => _layers[layerIdx].Width;
        public void SetLayerWidth(int layerIdx, double width) => _layers[layerIdx] = new CompoundStructureLayer(width, _layers[layerIdx].Function, _layers[layerIdx].MaterialId);
        public ElementId GetMaterialId(int layerIdx) => _layers[layerIdx].MaterialId;
        public void SetMaterialId(int layerIdx, ElementId materialId) => _layers[layerIdx].MaterialId = materialId;
    }

    public partial class FloorType
    {
        public FloorType(CompoundStructure structure = null)
        {
            Category = new Category(BuiltInCategory.OST_Floors);
            _structure = structure;
        }

        /// <summary>
        /// There is no check for a type name already in use, unlike Revit, which throws in that
        /// case.
        /// </summary>
        public ElementType Duplicate(string name)
        {
            Document.Modify(() => { });
            var copy = Document.AddElement(new FloorType(_structure?.Copy()) { Name = name, FamilyName = FamilyName });
            var document = Document;
            document.UndoLog[document.UndoLog.Count - 1] = () => document.Remove(copy);
            return copy;
        }
    }

    public partial class Floor
    {
        public FloorType FloorType { get; private set; }
        public IList<CurveLoop> Profile { get; private set; }

        /// <summary>A floor of the type on the level, its height above the level a parameter.</summary>
        public static Floor Create(Document document, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId)
        {
            var type = document.GetElement(floorTypeId) as FloorType ?? throw new Exceptions.ArgumentException("The id is no floor type.");
            document.Modify(() => { });
            var floor = document.AddElement(new Floor { FloorType = type, Profile = profile, Category = new Category(BuiltInCategory.OST_Floors) });
            document.UndoLog[document.UndoLog.Count - 1] = () => document.Remove(floor);
            floor.LevelId = levelId;
            floor.AddParameter(new InternalDefinition("Height Offset From Level", SpecTypeId.Length, BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM), 0.0);
            return floor;
        }
    }

    public partial class FailuresAccessor
    {
        public void DeleteAllWarnings() => _messages.RemoveAll(x => x.GetSeverity() == FailureSeverity.Warning);
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public partial class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }
    }

    public partial class Transaction
    {
        private FailureHandlingOptions _failureOptions = new FailureHandlingOptions();

        public FailureHandlingOptions GetFailureHandlingOptions() => _failureOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _failureOptions = options;
    }

    /// <summary>
    /// Brackets several transactions: a roll-back undoes all that they committed since it started.
    /// </summary>
    public partial class TransactionGroup : IDisposable
    {
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document, string name)
        {
            _document = document;
            Name = name;
        }

        public string Name { get; }
        internal List<Action> Log { get; } = new List<Action>();

        public TransactionStatus Start()
        {
            _document.OpenGroup = this;
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Assimilate()
        {
            _document.OpenGroup = null;
            return _status = TransactionStatus.Committed;
        }

        /// <summary>
        /// This rolls back without checking that the group was started, unlike Revit, which throws
        /// for a group that is not started.
        /// </summary>
        public TransactionStatus RollBack()
        {
            for (int i = Log.Count - 1; i >= 0; i--) Log[i]();
            Log.Clear();
            _document.OpenGroup = null;
            return _status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room
    {
        public GeometryElement ClosedShell => new GeometryElement(BoundingBox());
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space
    {
        public GeometryElement ClosedShell => new GeometryElement(BoundingBox());
    }
}

namespace Autodesk.Revit.DB.IFC
{
    public enum IFCProjectLevelGUIDType
    {
        Building,
        BuildingStorey,
        Project,
        Site
    }

    public static partial class ExporterIFCUtils
    {
        /// <summary>The document's GUID for its project, site or building, the same on each call.</summary>
        public static string CreateProjectLevelGUID(Document document, IFCProjectLevelGUIDType guidType) => document.ProjectGuid((int)guidType);
    }
}
