// Stand-in for the Revit members that the COBie services (BIT.COBie.Revit.API) and views (BIT.COBie.Core) call
// (RevitAPI.dll): family symbols and instances with their rooms and spaces, MEP systems and their members, spaces,
// phases, groups, levels' elevations, element ids (unique id, level, group, type), views and schedules copied
// between documents, category filters, the document's units, linked documents and erasing a schema. Each does its
// plain work on the in-memory model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        private string _uniqueId;

        internal Dictionary<Guid, Entity> Entities => _entities;

        /// <summary>Revit's form: a GUID and the element id in eight hex digits; kept in the model file, new for a copy.</summary>
        public string UniqueId => _uniqueId ??= Guid.NewGuid() + "-" + Id.IntegerValue.ToString("x8");

        internal void ForgetUniqueId() => _uniqueId = null;

        /// <summary>The level of a level-based element; a room's or area's is its level.</summary>
        public ElementId LevelId
        {
            get => (this as SpatialElement)?.Level?.Id ?? _levelId;
            set => _levelId = value ?? ElementId.InvalidElementId;
        }

        private ElementId _levelId = ElementId.InvalidElementId;

        /// <summary>The group the element is a member of.</summary>
        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;

        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The view that owns a view-specific element (InvalidElementId: it is view-independent).</summary>
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class FamilySymbol
    {
    }

    /// <summary>
    /// A family instance finds its room or space by its calculation point, or else its location point.
    /// A door or window records the rooms on its two sides.
    /// </summary>
    public partial class FamilyInstance
    {
        public XYZ SpatialElementCalculationPoint { get; set; }
        public bool HasSpatialElementCalculationPoint => SpatialElementCalculationPoint != null;
        public XYZ GetSpatialElementCalculationPoint() => SpatialElementCalculationPoint;

        public Room Room => Find<Room>(x => x.IsPointInRoom);
        public Space Space => Find<Space>(x => x.IsPointInSpace);
        public Room FromRoom { get; set; }
        public Room ToRoom { get; set; }

        // The stand-in's rooms and spaces belong to every phase.
        public Room get_Room(Phase phase) => Room;
        public Space get_Space(Phase phase) => Space;
        public Room get_FromRoom(Phase phase) => FromRoom;
        public Room get_ToRoom(Phase phase) => ToRoom;

        private T Find<T>(Func<T, Func<XYZ, bool>> contains) where T : SpatialElement
        {
            var point = SpatialElementCalculationPoint ?? (Location as LocationPoint)?.Point;
            if (point == null || Document == null) return null;
            return Document.Elements.OfType<T>().FirstOrDefault(x => contains(x)(point));
        }
    }

    public partial class FamilyManager
    {
        public FamilyParameter get_Parameter(BuiltInParameter parameter) =>
            _parameters.FirstOrDefault(x => x.Definition is InternalDefinition d && d.BuiltInParameter == parameter);
    }

    public partial class Phase : Element
    {
    }

    /// <summary>A system knows its type and its member elements.</summary>
    public partial class MEPSystem
    {
        public MEPSystemType SystemType { get; set; }
        public ElementSet Elements { get; } = new ElementSet();
    }

    public partial class ProjectInfo
    {
        /// <summary>The project information is of the Project Information category, so parameters bound to it reach it.</summary>
        public ProjectInfo()
        {
            Category = new Category(BuiltInCategory.OST_ProjectInformation);
        }

        public string BuildingName { get; set; } = string.Empty;
    }

    public partial class Level
    {
        public double Elevation { get; set; }
    }

    public partial class SpatialElement
    {
        public double Area { get; set; }
    }

    public partial class Family
    {
        /// <summary>The category of the family's elements.</summary>
        public Category FamilyCategory
        {
            get => Category;
            set => Category = value;
        }

        public ElementId FamilyCategoryId => FamilyCategory?.Id ?? ElementId.InvalidElementId;
    }

    public partial class Category
    {
        /// <summary>The parent of a subcategory; null for a category.</summary>
        public Category Parent { get; internal set; }
    }

    public partial class WallType : HostObjAttributes
    {
    }

    public partial class PanelType : ElementType
    {
    }

    /// <summary>A group's members are the elements that carry its id as their GroupId.</summary>
    public partial class Group : Element
    {
        public ICollection<ElementId> UngroupMembers()
        {
            var members = Document.Elements.Where(x => x.GroupId == Id).ToList();
            Document.Modify(() => members.ForEach(x => x.GroupId = Id));
            members.ForEach(x => x.GroupId = ElementId.InvalidElementId);
            Document.Delete(Id);
            return members.Select(x => x.Id).ToList();
        }
    }

    public partial class View : Element
    {
    }

    /// <summary>A schedule, view-independent, copied between documents by name.</summary>
    public partial class ViewSchedule : View
    {
    }

    public partial class Document
    {
        private Units _units;

        /// <summary>A linked model, which is read only.</summary>
        public bool IsLinked { get; set; }

        /// <summary>The display units of a new project: Revit's imperial defaults.</summary>
        public Units GetUnits() => _units ??= new Units(UnitSystem.Imperial);

        internal void Remove(Element element) => _elements.Remove(element);

        public ICollection<ElementId> Delete(ElementId id)
        {
            var element = GetElement(id);
            if (element == null) return new List<ElementId>();
            int index = _elements.IndexOf(element);
            Modify(() => _elements.Insert(index, element));
            _elements.Remove(element);
            return new List<ElementId> { id };
        }

        /// <summary>Removes the schema's entities from every element and the schema from the session.</summary>
        public void EraseSchemaAndAllEntities(Schema schema)
        {
            foreach (var element in _elements.Where(x => x.Entities.ContainsKey(schema.GUID)).ToList())
            {
                var entity = element.Entities[schema.GUID];
                Modify(() => element.Entities[schema.GUID] = entity);
                element.Entities.Remove(schema.GUID);
            }

            Schema.Erase(schema);
        }
    }

    public partial class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> _options = new Dictionary<ForgeTypeId, FormatOptions>();

        public Units(UnitSystem unitSystem)
        {
            bool metric = unitSystem == UnitSystem.Metric;
            _options[SpecTypeId.Length] = new FormatOptions(metric ? UnitTypeId.Millimeters : UnitTypeId.Feet);
            _options[SpecTypeId.Area] = new FormatOptions(metric ? UnitTypeId.SquareMeters : UnitTypeId.SquareFeet);
            _options[SpecTypeId.Volume] = new FormatOptions(metric ? UnitTypeId.CubicMeters : UnitTypeId.CubicFeet);
            _options[SpecTypeId.Angle] = new FormatOptions(UnitTypeId.Degrees);
            _options[SpecTypeId.Number] = new FormatOptions(UnitTypeId.General);
        }

        /// <summary>A spec with no unit (currency, text) has no format options.</summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) =>
            _options.TryGetValue(specTypeId, out var options) ? options : throw new Exceptions.ArgumentException($"{specTypeId?.TypeId} has no units.");
    }

    public partial class FormatOptions
    {
        private readonly ForgeTypeId _unit;

        public FormatOptions(ForgeTypeId unitTypeId)
        {
            _unit = unitTypeId;
        }

        public ForgeTypeId GetUnitTypeId() => _unit;
    }

    public partial class ForgeTypeId
    {
        public ForgeTypeId() : this(string.Empty)
        {
        }
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId Currency { get; } = new ForgeTypeId("autodesk.spec.aec:currency-1.0.0");
    }

    public abstract partial class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public partial class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<BuiltInCategory> _categories;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
        {
            _categories = new HashSet<BuiltInCategory>(categories);
        }

        internal override bool Passes(Element element) => (element.Category != null && _categories.Contains(element.Category.BuiltInCategory)) != Inverted;
    }

    public partial class FilteredElementCollector : IDisposable
    {
        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            _elements = _elements.Where(filter.Passes);
            return this;
        }

        public FilteredElementCollector WhereElementIsViewIndependent()
        {
            _elements = _elements.Where(x => x.OwnerViewId == ElementId.InvalidElementId);
            return this;
        }

        public void Dispose()
        {
        }
    }

    public partial class Transform
    {
        public static Transform Identity { get; } = new Transform();
    }

    public enum DuplicateTypeAction
    {
        Abort,
        UseDestinationTypes
    }

    public partial class DuplicateTypeNamesHandlerArgs
    {
    }

    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }

    public partial class CopyPasteOptions
    {
        internal IDuplicateTypeNamesHandler Handler { get; private set; }

        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler) => Handler = handler;
    }

    public static partial class ElementTransformUtils
    {
        /// <summary>
        /// Copies elements, with their names, categories, parameters and entities, into another
        /// document; a type whose name the target has already is taken from the target when the
        /// handler says so.
        /// </summary>
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options)
        {
            var copied = new List<ElementId>();
            foreach (var source in elementsToCopy.Select(sourceDocument.GetElement).Where(x => x != null))
            {
                if (source is ElementType)
                {
                    var existing = destinationDocument.Elements.FirstOrDefault(x => x.GetType() == source.GetType() && x.Name == source.Name);
                    if (existing != null)
                    {
                        if ((options?.Handler?.OnDuplicateTypeNamesFound(new DuplicateTypeNamesHandlerArgs()) ?? DuplicateTypeAction.Abort) == DuplicateTypeAction.Abort)
                        {
                            throw new Exceptions.InvalidOperationException("The copy was aborted: the target has types of the same names.");
                        }

                        copied.Add(existing.Id);
                        continue;
                    }
                }

                var json = source.Write();
                var copy = (Element)Activator.CreateInstance(source.GetType(), true);
                destinationDocument.AddElement(copy);
                destinationDocument.Modify(() => destinationDocument.Remove(copy));
                copy.Read(json);
                copy.ForgetUniqueId();
                copied.Add(copy.Id);
            }

            return copied;
        }
    }

    /// <summary>What a model file says of itself without opening it (see Equipment.cs for the file's form).</summary>
    public partial class BasicFileInfo
    {
        public const string CurrentVersion = "2024";

        public string Format { get; private set; }
        public bool IsSavedInCurrentVersion => Format == CurrentVersion;

        public static BasicFileInfo Extract(string file)
        {
            if (!File.Exists(file))
            {
                throw new Exceptions.FileNotFoundException($"The file {file} does not exist.");
            }

            var json = JObject.Parse(File.ReadAllText(file));
            return new BasicFileInfo { Format = (string)json["Version"] ?? CurrentVersion };
        }
    }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public partial class Schema
    {
        internal static void Erase(Schema schema) => Registered.Remove(schema.GUID);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    /// <summary>A space covers the box between two corners, as the stand-in's rooms do.</summary>
    public partial class Space : SpatialElement
    {
        private XYZ _min;
        private XYZ _max;

        public Space(XYZ min = null, XYZ max = null)
        {
            Category = new Category(BuiltInCategory.OST_MEPSpaces);
            _min = min;
            _max = max;
        }

        public bool IsPointInSpace(XYZ point) =>
            _min != null && _max != null &&
            point.X >= _min.X && point.X <= _max.X && point.Y >= _min.Y && point.Y <= _max.Y && point.Z >= _min.Z && point.Z <= _max.Z;
    }

    /// <summary>A duct system's network is its members.</summary>
    public partial class MechanicalSystem : MEPSystem
    {
        public ElementSet DuctNetwork => Elements;
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    /// <summary>A piping system's network is its members.</summary>
    public partial class PipingSystem : MEPSystem
    {
        public ElementSet PipingNetwork => Elements;
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class ElectricalSystem : MEPSystem
    {
    }
}
