// Stand-in for the Revit members that the COBie commands (005) call (RevitAPI.dll, and RevitAPIIFC.dll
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

    public partial class Line : Curve
    {
        private readonly XYZ _start;
        private readonly XYZ _end;

        private Line(XYZ start, XYZ end)
        {
            _start = start;
            _end = end;
        }

        public static Line CreateBound(XYZ start, XYZ end) => new Line(start, end);
        public override XYZ GetEndPoint(int index) => index == 0 ? _start : _end;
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

    public partial class LocationPoint
    {
        public double Rotation { get; set; }
    }

    public partial class LocationCurve : Location
    {
        public LocationCurve(Curve curve) => Curve = curve;
        public Curve Curve { get; }
    }

    public partial class BoundarySegment
    {
        private readonly Curve _curve;

        internal BoundarySegment(Curve curve) => _curve = curve;
        public Curve GetCurve() => _curve;
    }

    public partial class SpatialElementBoundaryOptions
    {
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
        /// <summary>The outline of the box that a room or space covers, one loop at its bottom.</summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            var box = get_BoundingBox(null);
            var loops = new List<IList<BoundarySegment>>();
            if (box == null) return loops;
            double z = box.Min.Z;
            var corners = new[] { new XYZ(box.Min.X, box.Min.Y, z), new XYZ(box.Max.X, box.Min.Y, z), new XYZ(box.Max.X, box.Max.Y, z), new XYZ(box.Min.X, box.Max.Y, z) };
            loops.Add(corners.Select((c, i) => new BoundarySegment(Line.CreateBound(c, corners[(i + 1) % 4]))).ToList());
            return loops;
        }
    }

    public partial class Element
    {
        private readonly HashSet<ElementId> _hiddenIn = new HashSet<ElementId>();

        /// <summary>
        /// A room or space covers its box; another placed element a point box at its location, or
        /// the box around its curve.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            switch (this)
            {
                case Room room:
                    return room.Box();
                case Space space:
                    return space.Box();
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

        public bool IsHidden(View view) => _hiddenIn.Contains(view.Id);
        public bool CanBeHidden(View view) => !(this is ElementType) && !(this is View);

        internal void SetHidden(View view, bool hidden)
        {
            bool was = IsHidden(view);
            Document?.Modify(() => SetHiddenNow(view, was));
            SetHiddenNow(view, hidden);
        }

        private void SetHiddenNow(View view, bool hidden)
        {
            if (hidden) _hiddenIn.Add(view.Id);
            else _hiddenIn.Remove(view.Id);
        }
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

    public partial class ElementLevelFilter : ElementFilter
    {
        private readonly ElementId _levelId;

        public ElementLevelFilter(ElementId levelId) => _levelId = levelId;
        internal override bool Passes(Element element) => element.LevelId == _levelId;
    }

    /// <summary>A link to another model, which it holds.</summary>
    public partial class RevitLinkInstance : Element
    {
        private readonly Document _linked;

        public RevitLinkInstance(Document linked) => _linked = linked;
        public Document GetLinkDocument() => _linked;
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

        public bool CanHaveSymbol() => Symbols.ContainsKey(_unit);
    }

    public static partial class LabelUtils
    {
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

        public static ElementId Create(Document document, string name)
        {
            document.Modify(() => { });
            var material = document.AddElement(new Material { Name = name });
            document.UndoLog[document.UndoLog.Count - 1] = () => document.Remove(material);
            return material.Id;
        }
    }

    public enum ViewFamily
    {
        Invalid,
        ThreeDimensional,
        FloorPlan,
        Schedule
    }

    public partial class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; set; }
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

        public void SetCategoryOverrides(ElementId categoryId, OverrideGraphicSettings overrides) => _overrides[categoryId] = overrides;
        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrides) => _overrides[elementId] = overrides;

        public void HideElements(ICollection<ElementId> elementIds)
        {
            foreach (var id in elementIds) Document.GetElement(id).SetHidden(this, true);
        }

        public void UnhideElements(ICollection<ElementId> elementIds)
        {
            foreach (var id in elementIds) Document.GetElement(id).SetHidden(this, false);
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
        private readonly List<(double Width, ElementId Material)> _layers;

        public CompoundStructure(IEnumerable<double> widths) => _layers = widths.Select(x => (x, ElementId.InvalidElementId)).ToList();
        private CompoundStructure(CompoundStructure other) => _layers = other._layers.ToList();

        internal CompoundStructure Copy() => new CompoundStructure(this);

        public int LayerCount => _layers.Count;
        public bool DeleteLayer(int layerIdx)
        {
            _layers.RemoveAt(layerIdx);
            return true;
        }

        public double GetLayerWidth(int layerIdx) => _layers[layerIdx].Width;
        public void SetLayerWidth(int layerIdx, double width) => _layers[layerIdx] = (width, _layers[layerIdx].Material);
        public ElementId GetMaterialId(int layerIdx) => _layers[layerIdx].Material;
        public void SetMaterialId(int layerIdx, ElementId materialId) => _layers[layerIdx] = (_layers[layerIdx].Width, materialId);
    }

    public partial class FloorType : ElementType
    {
        private CompoundStructure _structure;

        public FloorType(CompoundStructure structure = null)
        {
            Category = new Category(BuiltInCategory.OST_Floors);
            _structure = structure;
        }

        /// <summary>A copy of the type's layers; a type without layers throws.</summary>
        public CompoundStructure GetCompoundStructure() =>
            _structure?.Copy() ?? throw new Exceptions.InvalidOperationException("The type has no compound structure.");

        public void SetCompoundStructure(CompoundStructure structure)
        {
            var old = _structure;
            Document?.Modify(() => _structure = old);
            _structure = structure.Copy();
        }

        public ElementType Duplicate(string name)
        {
            Document.Modify(() => { });
            var copy = Document.AddElement(new FloorType(_structure?.Copy()) { Name = name, FamilyName = FamilyName });
            var document = Document;
            document.UndoLog[document.UndoLog.Count - 1] = () => document.Remove(copy);
            return copy;
        }
    }

    public partial class Floor : Element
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

    public enum FailureProcessingResult
    {
        Continue,
        ProceedWithCommit,
        ProceedWithRollBack,
        WaitForUserInput
    }

    public enum FailureSeverity
    {
        None,
        Warning,
        Error,
        DocumentCorruption
    }

    public partial class FailureMessageAccessor
    {
        internal FailureMessageAccessor(FailureSeverity severity, string description)
        {
            Severity = severity;
            Description = description;
        }

        private FailureSeverity Severity { get; }
        private string Description { get; }

        public FailureSeverity GetSeverity() => Severity;
        public string GetDescriptionText() => Description;
    }

    /// <summary>The failures that a transaction's changes posted, before it commits.</summary>
    public partial class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;

        internal FailuresAccessor(List<FailureMessageAccessor> messages) => _messages = messages;

        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();
        public void DeleteWarning(FailureMessageAccessor failure) => _messages.Remove(failure);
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

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public string VersionName { get; set; } = "Autodesk Revit 2024";
        public string VersionBuild { get; set; } = "24.0.0.0";
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room
    {
        internal BoundingBoxXYZ Box() => _min == null ? null : new BoundingBoxXYZ { Min = _min, Max = _max };
        public GeometryElement ClosedShell => new GeometryElement(Box());
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space
    {
        internal BoundingBoxXYZ Box() => _min == null ? null : new BoundingBoxXYZ { Min = _min, Max = _max };
        public GeometryElement ClosedShell => new GeometryElement(Box());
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
