// Stand-in for the parts of Revit (RevitAPI.dll) that the Model Checker's checks read: element filters
// and their collector, element types and the type of an element, views and sheets, worksets, links and
// imports, warnings and failure processing, area and volume settings, base points, phases, design
// options, graphics styles and subcategories, walls, floors, roofs, materials and compound structures,
// curves and room boundaries, editing a family, saving to a model path and data storage elements.
// Each keeps its data in the in-memory document and does its plain work on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    // ----- Elements: type, level, group, view, phases, design option, workset -----

    public partial class Element
    {
        internal ElementId _typeId = ElementId.InvalidElementId;

        /// <summary>
        /// Any id is accepted here, including one that names no type or a type that does not fit
        /// the element, whereas Revit throws an ArgumentException for a type that is not valid for
        /// the element.
        /// </summary>
        public ElementId ChangeTypeId(ElementId typeId)
        {
            var old = _typeId;
            Document?.Modify(() => _typeId = old);
            _typeId = typeId ?? ElementId.InvalidElementId;
            return Id;
        }

        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        public bool Pinned { get; set; }
        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;
        public DesignOption DesignOption { get; set; }
        public WorksetId WorksetId { get; set; } = WorksetId.InvalidWorksetId;

        public bool IsHidden(View view) => view != null && view.HiddenElementIds.Contains(Id);

        /// <summary>The materials the element's parameters name; paint is not kept.</summary>
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials)
        {
            if (returnPaintMaterials || Document == null) return new List<ElementId>();
            return _parameters.Where(x => x.StorageType == StorageType.ElementId)
                .Select(x => x.AsElementId()).Where(x => Document.GetElement(x) is Material).Distinct().ToList();
        }

        public ExternalResourceReference GetExternalResourceReference(ExternalResourceType resourceType) =>
            this is RevitLinkType link && resourceType == ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink
                ? new ExternalResourceReference(link.PathName)
                : null;
    }

    public partial class Document
    {
        private readonly List<FailureMessage> _warnings = new List<FailureMessage>();
        private readonly List<Workset> _worksets = new List<Workset>();
        private AreaVolumeSettings _areaVolumeSettings;

        public bool IsWorkshared { get; private set; }
        public Guid WorksharingCentralGUID { get; private set; } = Guid.Empty;

        internal List<Workset> Worksets => _worksets;
        internal AreaVolumeSettings AreaVolumeSettings => _areaVolumeSettings ??= new AreaVolumeSettings();

        /// <summary>Makes the model workshared with a workset for levels and grids and one for the rest.</summary>
        public void EnableWorksharing(string worksetNameGridLevel, string worksetName)
        {
            if (IsWorkshared) throw new Exceptions.InvalidOperationException("The document is workshared already.");
            IsWorkshared = true;
            WorksharingCentralGUID = Guid.NewGuid();
            // Only these two user worksets are created here. Revit also keeps worksets of the
            // standard, family and view kinds, so an unfiltered FilteredWorksetCollector lists
            // more there than here.
            Workset.Create(this, worksetNameGridLevel);
            Workset.Create(this, worksetName);
        }

        public IList<FailureMessage> GetWarnings() => _warnings.ToList();

        /// <summary>A posted warning stays with the model.</summary>
        public FailureMessageKey PostFailure(FailureMessage message)
        {
            Modify(() => _warnings.Remove(message));
            _warnings.Add(message);
            return new FailureMessageKey();
        }

        /// <summary>Only models stored in the cloud have a cloud URN (see ModelCheckerStart.cs).</summary>
        public string GetCloudModelUrn() => CloudModelUrn;

        /// <summary>Opens a loadable family of the project as a family document of its own.</summary>
        public Document EditFamily(Family loadedFamily)
        {
            if (loadedFamily == null || !loadedFamily.IsEditable)
            {
                throw new Exceptions.ArgumentException("The family is not editable.");
            }

            if (IsModifiable)
            {
                throw new Exceptions.InvalidOperationException("The document is in a transaction.");
            }

            // The new document takes only the loaded family's name, so it holds none of that
            // family's own parameters, types or geometry, which Revit's EditFamily opens.
            var family = new Document(true, Application) { Title = loadedFamily.Name };
            family.OwnerFamily.Name = loadedFamily.Name;
            return family;
        }

        public void SaveAs(ModelPath path, SaveAsOptions options)
        {
            var fileName = ModelPathUtils.ConvertModelPathToUserVisiblePath(path);
            if (File.Exists(fileName) && !(options?.OverwriteExistingFile ?? false))
            {
                throw new Exceptions.InvalidOperationException("The file exists already.");
            }

            SaveAs(fileName);
        }
    }

    public partial class ElementType
    {
    }

    // ----- Filters -----

    /// <summary>A filter passes the elements it matches, or, inverted, the others.</summary>
    public abstract partial class ElementFilter
    {
        public bool Inverted { get; protected set; }

        public bool PassesFilter(Element element) => Passes(element);
    }

    public partial class ElementMulticategoryFilter
    {
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) : this(categories)
        {
            Inverted = inverted;
        }
    }

    public partial class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId _categoryId;

        public ElementCategoryFilter(BuiltInCategory category, bool inverted = false) : this(new ElementId(category), inverted)
        {
        }

        public ElementCategoryFilter(ElementId categoryId, bool inverted = false)
        {
            Inverted = inverted;
            _categoryId = categoryId;
        }

        internal override bool Passes(Element element) => (element.Category?.Id == _categoryId) != Inverted;
    }

    public partial class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;

        public ElementClassFilter(Type type, bool inverted = false)
        {
            Inverted = inverted;
            _type = type;
        }

        internal override bool Passes(Element element) => (_type.IsInstanceOfType(element)) != Inverted;
    }

    public partial class ElementMulticlassFilter : ElementFilter
    {
        private readonly List<Type> _types;

        public ElementMulticlassFilter(IList<Type> types, bool inverted = false)
        {
            Inverted = inverted;
            _types = types.ToList();
        }

        internal override bool Passes(Element element) => (_types.Any(x => x.IsInstanceOfType(element))) != Inverted;
    }

    public partial class ElementIsElementTypeFilter : ElementFilter
    {
        public ElementIsElementTypeFilter(bool inverted = false)
        {
            Inverted = inverted;
        }

        internal override bool Passes(Element element) => (element is ElementType) != Inverted;
    }

    public partial class ElementIsCurveDrivenFilter : ElementFilter
    {
        public ElementIsCurveDrivenFilter(bool inverted = false)
        {
            Inverted = inverted;
        }

        internal override bool Passes(Element element) => (element.Location is LocationCurve) != Inverted;
    }

    public partial class ElementLevelFilter : ElementFilter
    {
        private readonly ElementId _levelId;

        public ElementLevelFilter(ElementId levelId, bool inverted = false)
        {
            Inverted = inverted;
            _levelId = levelId;
        }

        internal override bool Passes(Element element) => (element.LevelId == _levelId) != Inverted;
    }

    public partial class ElementOwnerViewFilter : ElementFilter
    {
        private readonly ElementId _viewId;

        public ElementOwnerViewFilter(ElementId viewId, bool inverted = false)
        {
            Inverted = inverted;
            _viewId = viewId;
        }

        internal override bool Passes(Element element) => (element.OwnerViewId == _viewId) != Inverted;
    }

    public partial class ElementDesignOptionFilter : ElementFilter
    {
        private readonly ElementId _designOptionId;

        public ElementDesignOptionFilter(ElementId designOptionId, bool inverted = false)
        {
            Inverted = inverted;
            _designOptionId = designOptionId;
        }

        internal override bool Passes(Element element) => (element.DesignOption?.Id == _designOptionId) != Inverted;
    }

    public partial class ElementWorksetFilter : ElementFilter
    {
        private readonly WorksetId _worksetId;

        public ElementWorksetFilter(WorksetId worksetId, bool inverted = false)
        {
            Inverted = inverted;
            _worksetId = worksetId;
        }

        internal override bool Passes(Element element) => (element.WorksetId == _worksetId) != Inverted;
    }

    public enum ElementOnPhaseStatus
    {
        None,
        Past,
        Existing,
        Demolished,
        New,
        Future,
        Temporary
    }

    /// <summary>
    /// The status of an element in a phase follows from the phases it was created and demolished in,
    /// in the order of the phases in the document.
    /// </summary>
    public partial class ElementPhaseStatusFilter : ElementFilter
    {
        private readonly ElementId _phaseId;
        private readonly List<ElementOnPhaseStatus> _statuses;

        public ElementPhaseStatusFilter(ElementId phaseId, ElementOnPhaseStatus phaseStatus, bool inverted = false)
            : this(phaseId, new List<ElementOnPhaseStatus> { phaseStatus }, inverted)
        {
        }

        public ElementPhaseStatusFilter(ElementId phaseId, ICollection<ElementOnPhaseStatus> phaseStatuses, bool inverted = false)
        {
            Inverted = inverted;
            _phaseId = phaseId;
            _statuses = phaseStatuses.ToList();
        }

        internal override bool Passes(Element element) => (_statuses.Contains(element.GetPhaseStatus(_phaseId))) != Inverted;
    }

    public partial class Element
    {
        public ElementOnPhaseStatus GetPhaseStatus(ElementId phaseId)
        {
            var phases = Document == null ? new List<ElementId>() : new FilteredElementCollector(Document).OfClass(typeof(Phase)).Select(x => x.Id).ToList();
            int phase = phases.IndexOf(phaseId);
            int created = phases.IndexOf(CreatedPhaseId);
            int demolished = phases.IndexOf(DemolishedPhaseId);
            if (phase < 0 || created < 0) return ElementOnPhaseStatus.None;
            if (phase < created) return ElementOnPhaseStatus.Future;
            if (demolished >= 0 && phase > demolished) return ElementOnPhaseStatus.Past;
            if (created == demolished) return ElementOnPhaseStatus.Temporary;
            if (phase == demolished) return ElementOnPhaseStatus.Demolished;
            return phase == created ? ElementOnPhaseStatus.New : ElementOnPhaseStatus.Existing;
        }
    }

    public partial class FamilySymbolFilter : ElementFilter
    {
        private readonly ElementId _familyId;

        public FamilySymbolFilter(ElementId familyId)
        {
            _familyId = familyId;
        }

        internal override bool Passes(Element element) => (element is FamilySymbol symbol && symbol.Family?.Id == _familyId) != Inverted;
    }

    public partial class FamilyInstanceFilter : ElementFilter
    {
        private readonly ElementId _symbolId;

        public FamilyInstanceFilter(Document document, ElementId familySymbolId)
        {
            _symbolId = familySymbolId;
        }

        internal override bool Passes(Element element) => (element is FamilyInstance instance && instance.GetTypeId() == _symbolId) != Inverted;
    }

    public partial class ElementStructuralTypeFilter : ElementFilter
    {
        private readonly StructuralType _structuralType;

        public ElementStructuralTypeFilter(StructuralType structuralType, bool inverted = false)
        {
            Inverted = inverted;
            _structuralType = structuralType;
        }

        internal override bool Passes(Element element) => (element is FamilyInstance instance && instance.StructuralType == _structuralType) != Inverted;
    }

    public partial class LogicalAndFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;

        public LogicalAndFilter(IList<ElementFilter> filters, bool inverted = false)
        {
            Inverted = inverted;
            _filters = filters.ToList();
        }

        internal override bool Passes(Element element) => (_filters.All(x => x.PassesFilter(element))) != Inverted;
    }

    public partial class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;

        public LogicalOrFilter(IList<ElementFilter> filters, bool inverted = false)
        {
            Inverted = inverted;
            _filters = filters.ToList();
        }

        internal override bool Passes(Element element) => (_filters.Any(x => x.PassesFilter(element))) != Inverted;
    }

    public partial class FilteredElementCollector
    {
        public FilteredElementCollector WhereElementIsCurveDriven()
        {
            _elements = _elements.Where(x => x.Location is LocationCurve);
            return this;
        }
    }

    // ----- Families -----

    public partial class Family
    {
        public bool IsInPlace { get; set; }

        /// <summary>In-place families are edited in the project, not opened as a family.</summary>
        public bool IsEditable => !IsInPlace;

        public bool IsUserCreated { get; set; } = true;

        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(
            Document == null ? Enumerable.Empty<ElementId>() : Document.Elements.OfType<FamilySymbol>().Where(x => x.Family == this).Select(x => x.Id));
    }

    public partial class FamilyInstance
    {
        /// <summary>An instance of a family type hosted by another element.</summary>
        public FamilyInstance(FamilySymbol symbol, Element host) : this(symbol)
        {
            Host = host;
        }

        public Element Host { get; private set; }
        public StructuralType StructuralType { get; set; }
        public bool Mirrored { get; set; }
        public bool CanFlipFacing { get; set; }
        public bool FacingFlipped { get; set; }
        public bool CanFlipHand { get; set; }
        public bool HandFlipped { get; set; }
        public bool CanFlipWorkPlane { get; set; }
        public bool IsWorkPlaneFlipped { get; set; }
    }

    // ----- Views -----

    public enum ViewType
    {
        Undefined = 0,
        FloorPlan = 1,
        CeilingPlan = 2,
        Elevation = 3,
        ThreeD = 4,
        Schedule = 5,
        DrawingSheet = 6,
        DraftingView = 10,
        Legend = 11,
        AreaPlan = 116,
        Section = 117,
        Detail = 118
    }

    public enum ViewFamily
    {
        Invalid = 101,
        ThreeDimensional = 102,
        Walkthrough = 103,
        ImageView = 104,
        Schedule = 105,
        CostReport = 106,
        QuantityTakeoff = 107,
        Legend = 108,
        StructuralPlan = 109,
        AreaPlan = 110,
        FloorPlan = 111,
        CeilingPlan = 112,
        Section = 113,
        Detail = 114,
        Elevation = 115,
        Drafting = 116,
        Sheet = 117,
        GraphicalColumnSchedule = 118,
        PanelSchedule = 119
    }

    /// <summary>
    /// A view; the sheet it is placed on sets its sheet number. The constructors without parameters
    /// are those of a view read from a model file, which brings its parameters.
    /// </summary>
    public partial class View : Element
    {
        public View(ViewType viewType, bool isTemplate = false) : this(viewType)
        {
            IsTemplate = isTemplate;
            AddParameter(new InternalDefinition("Sheet Number", SpecTypeId.String.Text, BuiltInParameter.VIEWER_SHEET_NUMBER));
        }

        private protected View(ViewType viewType)
        {
            ViewType = viewType;
        }

        private View() : this(ViewType.Undefined)
        {
        }

        public ViewType ViewType { get; }
        public bool IsTemplate { get; }
        internal List<ElementId> HiddenElementIds { get; } = new List<ElementId>();

        public void HideElements(ICollection<ElementId> elementIds)
        {
            var added = elementIds.Where(x => !HiddenElementIds.Contains(x)).ToList();
            Document?.Modify(() => added.ForEach(x => HiddenElementIds.Remove(x)));
            HiddenElementIds.AddRange(added);
        }
    }

    public partial class ViewPlan : View
    {
        public ViewPlan(ViewType viewType = ViewType.FloorPlan) : base(viewType, false)
        {
        }

        private ViewPlan() : base(ViewType.FloorPlan)
        {
        }
    }

    public partial class ViewSection : View
    {
        public ViewSection(ViewType viewType = ViewType.Section) : base(viewType, false)
        {
        }

        private ViewSection() : base(ViewType.Section)
        {
        }
    }

    public partial class View3D : View
    {
        public View3D(bool isTemplate = false) : base(ViewType.ThreeD, isTemplate)
        {
        }

        private View3D() : base(ViewType.ThreeD)
        {
        }
    }

    public partial class ViewSchedule : View
    {
        public ViewSchedule(bool isTemplate = false) : base(ViewType.Schedule, isTemplate)
        {
        }

        private ViewSchedule() : base(ViewType.Schedule)
        {
        }
    }

    public partial class ViewSheet : View
    {
        public ViewSheet(string sheetNumber) : base(ViewType.DrawingSheet, false)
        {
            SheetNumber = sheetNumber;
        }

        private ViewSheet() : base(ViewType.DrawingSheet)
        {
        }

        /// <summary>
        /// The sheet number can only be given through the constructor here, while Revit's
        /// ViewSheet.SheetNumber can also be changed later.
        /// </summary>
        public string SheetNumber { get; }
    }

    /// <summary>Placing a view on a sheet gives the view the sheet's number.</summary>
    public partial class Viewport : Element
    {
        /// <summary>
        /// The point argument is ignored here, while Revit centres the new viewport on it. The kind
        /// of view is not checked either, while Revit refuses schedules, which are placed on sheets
        /// through ScheduleSheetInstance.
        /// </summary>
        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
        {
            var sheet = (ViewSheet)document.GetElement(viewSheetId);
            var view = (View)document.GetElement(viewId);
            if (!string.IsNullOrEmpty(view.get_Parameter(BuiltInParameter.VIEWER_SHEET_NUMBER).AsString()))
            {
                throw new Exceptions.ArgumentException("The view is on a sheet already.");
            }

            var number = view.get_Parameter(BuiltInParameter.VIEWER_SHEET_NUMBER);
            number.IsReadOnly = false;
            number.Set(sheet.SheetNumber);
            number.IsReadOnly = true;
            var viewport = document.AddElement(new Viewport { OwnerViewId = sheet.Id });
            document.Modify(() => document.Remove(viewport));
            return viewport;
        }
    }

    public partial class ViewFamilyType : ElementType
    {
        public ViewFamilyType(ViewFamily viewFamily)
        {
            ViewFamily = viewFamily;
        }

        private ViewFamilyType()
        {
        }

        public ViewFamily ViewFamily { get; }
    }

    public partial class BrowserOrganization : Element
    {
    }

    // ----- Worksets -----

    public enum WorksetKind
    {
        OtherWorkset,
        UserWorkset,
        FamilyWorkset,
        StandardWorkset,
        ViewWorkset
    }

    public partial class WorksetId : IEquatable<WorksetId>
    {
        public static readonly WorksetId InvalidWorksetId = new WorksetId(-1);

        public WorksetId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }
        public bool Equals(WorksetId other) => other is object && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as WorksetId);
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(WorksetId a, WorksetId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(WorksetId a, WorksetId b) => !(a == b);
    }

    public partial class Workset
    {
        private Workset(WorksetId id, string name, WorksetKind kind)
        {
            Id = id;
            Name = name;
            Kind = kind;
        }

        public WorksetId Id { get; }
        public string Name { get; }
        public WorksetKind Kind { get; }

        /// <summary>A new user workset of a workshared model.</summary>
        public static Workset Create(Document document, string name)
        {
            if (!document.IsWorkshared) throw new Exceptions.InvalidOperationException("The document is not workshared.");
            if (document.Worksets.Any(x => x.Name == name)) throw new Exceptions.ArgumentException("A workset with this name exists already.");
            var workset = new Workset(new WorksetId(document.Worksets.Count + 1), name, WorksetKind.UserWorkset);
            document.Worksets.Add(workset);
            return workset;
        }
    }

    public partial class FilteredWorksetCollector : IEnumerable<Workset>
    {
        private IEnumerable<Workset> _worksets;

        public FilteredWorksetCollector(Document document)
        {
            _worksets = document.Worksets.ToList();
        }

        public FilteredWorksetCollector OfKind(WorksetKind kind)
        {
            _worksets = _worksets.Where(x => x.Kind == kind);
            return this;
        }

        public IEnumerator<Workset> GetEnumerator() => _worksets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // ----- Links and imports -----

    public enum AttachmentType
    {
        Attachment,
        Overlay
    }

    public partial class ModelPath
    {
        internal ModelPath(string path)
        {
            Path = path;
        }

        internal string Path { get; }
    }

    public static partial class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string path) => new ModelPath(path);
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.Path;
    }

    public partial class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }

    public partial class RevitLinkOptions
    {
        /// <summary>
        /// The relative flag is ignored here, while Revit uses it to store the link's path as
        /// relative or absolute.
        /// </summary>
        public RevitLinkOptions(bool relative)
        {
        }
    }

    public partial class LinkLoadResult
    {
        internal LinkLoadResult(ElementId elementId)
        {
            ElementId = elementId;
        }

        public ElementId ElementId { get; }
    }

    /// <summary>A linked model: creating the link opens the model as a linked document.</summary>
    public partial class RevitLinkType : ElementType
    {
        internal string PathName { get; private set; }
        public AttachmentType AttachmentType { get; set; }

        public static LinkLoadResult Create(Document document, ModelPath path, RevitLinkOptions options)
        {
            var fileName = ModelPathUtils.ConvertModelPathToUserVisiblePath(path);
            var linked = document.Application.OpenDocumentFile(fileName);
            linked.IsLinked = true;
            var type = document.AddElement(new RevitLinkType { PathName = fileName, Name = Path.GetFileName(fileName) });
            document.Modify(() => document.Remove(type));
            return new LinkLoadResult(type.Id);
        }
    }

    public partial class RevitLinkInstance : Element
    {
        public static RevitLinkInstance Create(Document document, ElementId revitLinkTypeId)
        {
            var instance = document.AddElement(new RevitLinkInstance());
            instance._typeId = revitLinkTypeId;
            instance.Name = document.GetElement(revitLinkTypeId).Name;
            document.Modify(() => document.Remove(instance));
            return instance;
        }
    }

    public partial class CADLinkType : ElementType
    {
    }

    public partial class ImportInstance : Element
    {
        /// <summary>A CAD file linked or imported under its CAD link type.</summary>
        public ImportInstance(CADLinkType type, bool isLinked)
        {
            _typeId = type?.Id ?? ElementId.InvalidElementId;
            IsLinked = isLinked;
        }

        private ImportInstance()
        {
        }

        public bool IsLinked { get; }
    }

    public partial class ExternalResourceType
    {
        internal ExternalResourceType(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    public static partial class ExternalResourceTypes
    {
        public static partial class BuiltInExternalResourceTypes
        {
            public static ExternalResourceType RevitLink { get; } = new ExternalResourceType("RevitLink");
        }
    }

    public partial class ExternalResourceReference
    {
        private readonly string _path;

        internal ExternalResourceReference(string path)
        {
            _path = path ?? string.Empty;
        }

        public string GetResourceShortDisplayName() => Path.GetFileName(_path);
    }

    public static partial class ExternalResourceUtils
    {
        public static ISet<ElementId> GetAllExternalResourceReferences(Document document, ExternalResourceType resourceType) =>
            new HashSet<ElementId>(document.Elements.Where(x => x.GetExternalResourceReference(resourceType) != null).Select(x => x.Id));
    }

    // ----- Warnings and failures -----

    public enum FailureSeverity
    {
        None,
        Warning,
        Error,
        DocumentCorruption
    }

    public enum FailureProcessingResult
    {
        Continue,
        ProceedWithCommit,
        ProceedWithRollBack,
        WaitForUserInput
    }

    public partial class FailureMessageKey
    {
    }

    public partial class FailureMessage
    {
        private readonly string _description;

        /// <summary>
        /// The message is built from plain text here, while Revit builds a FailureMessage from a
        /// registered FailureDefinitionId, whose definition supplies the description and the
        /// severity.
        /// </summary>
        public FailureMessage(string description, FailureSeverity severity = FailureSeverity.Warning)
        {
            _description = description;
            Severity = severity;
        }

        internal FailureSeverity Severity { get; }
        public string GetDescriptionText() => _description;
        public FailureSeverity GetSeverity() => Severity;
    }

    public partial class FailureMessageAccessor
    {
        internal FailureMessageAccessor(FailureMessage message)
        {
            Message = message;
        }

        internal FailureMessage Message { get; }
        public FailureSeverity GetSeverity() => Message.Severity;
        public string GetDescriptionText() => Message.GetDescriptionText();
    }

    public partial class FailureHandlingOptions
    {
        private bool _clearAfterRollback;

        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback)
        {
            _clearAfterRollback = clearAfterRollback;
            return this;
        }

        public bool GetClearAfterRollback() => _clearAfterRollback;
    }

    /// <summary>The failures of one change, as a failures-processing handler sees them.</summary>
    public partial class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;
        private FailureHandlingOptions _options = new FailureHandlingOptions();

        internal FailuresAccessor(IEnumerable<FailureMessage> messages)
        {
            _messages = messages.Select(x => new FailureMessageAccessor(x)).ToList();
        }

        internal IEnumerable<FailureMessage> Remaining => _messages.Select(x => x.Message);

        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();

        public void DeleteWarning(FailureMessageAccessor message)
        {
            if (message.GetSeverity() != FailureSeverity.Warning) throw new Exceptions.ArgumentException("The failure is no warning.");
            _messages.Remove(message);
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => _options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _options = options;
    }

    // ----- Settings, points, phases, options, styles -----

    public partial class AreaVolumeSettings
    {
        public bool ComputeVolumes { get; set; }

        public static AreaVolumeSettings GetAreaVolumeSettings(Document document) => document.AreaVolumeSettings;
    }

    /// <summary>
    /// The project base point or the survey point, with its coordinates in parameters; only the
    /// project base point has an angle to true north.
    /// </summary>
    public partial class BasePoint : Element
    {
        private BasePoint()
        {
        }

        public BasePoint(bool isShared, double northSouth = 0, double eastWest = 0, double elevation = 0, double angle = 0)
        {
            AddParameter(new InternalDefinition("N/S", SpecTypeId.Length, BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM), northSouth);
            AddParameter(new InternalDefinition("E/W", SpecTypeId.Length, BuiltInParameter.BASEPOINT_EASTWEST_PARAM), eastWest);
            AddParameter(new InternalDefinition("Elev", SpecTypeId.Length, BuiltInParameter.BASEPOINT_ELEVATION_PARAM), elevation);
            if (!isShared)
            {
                AddParameter(new InternalDefinition("Angle to True North", SpecTypeId.Angle, BuiltInParameter.BASEPOINT_ANGLETON_PARAM), angle);
            }
        }

        public bool IsShared => get_Parameter(BuiltInParameter.BASEPOINT_ANGLETON_PARAM) == null;
    }

    public partial class Phase : Element
    {
    }

    public partial class DesignOption : Element
    {
    }

    public partial class GraphicsStyle : Element
    {
        public Category GraphicsStyleCategory { get; set; }
    }

    public partial class Category
    {
        private static int _nextSubcategoryId = 5000000;

        private Category(Category parent, string name)
        {
            Id = new ElementId(_nextSubcategoryId++);
            Name = name;
            BuiltInCategory = BuiltInCategory.INVALID;
            Parent = parent;
        }

        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();

        internal Category NewSubcategory(string name)
        {
            var sub = new Category(this, name);
            SubCategories.Insert(name, sub);
            return sub;
        }
    }

    public partial class Categories
    {
        public Category NewSubcategory(Category parentCategory, string name)
        {
            if (parentCategory.SubCategories.Contains(name)) throw new Exceptions.ArgumentException("The subcategory exists already.");
            return parentCategory.NewSubcategory(name);
        }
    }

    public partial class CategoryNameMap : IEnumerable
    {
        private readonly Dictionary<string, Category> _items = new Dictionary<string, Category>();

        public int Size => _items.Count;
        public bool Contains(string name) => _items.ContainsKey(name);
        public bool Insert(string name, Category category)
        {
            if (Contains(name)) return false;
            _items.Add(name, category);
            return true;
        }

        public IEnumerator GetEnumerator() => _items.Values.GetEnumerator();
    }

    // ----- Host objects, materials, annotation and other element kinds -----

    public partial class Material : Element
    {
    }

    public partial class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; }
        public MaterialFunctionAssignment Function { get; }
        public ElementId MaterialId { get; set; }
    }

    public enum MaterialFunctionAssignment
    {
        None,
        Structure,
        Substrate,
        Insulation,
        Finish1,
        Finish2,
        Membrane,
        StructuralDeck
    }

    public partial class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> _layers;

        private CompoundStructure(IList<CompoundStructureLayer> layers)
        {
            _layers = layers.ToList();
        }

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) => new CompoundStructure(layers);

        public IList<CompoundStructureLayer> GetLayers() => _layers.ToList();
    }

    public partial class HostObjAttributes : ElementType
    {
        /// <summary>
        /// A type that was never given a structure leaves this null, and GetCompoundStructure then
        /// throws. Revit instead returns null for a type without a compound structure.
        /// </summary>
        private protected CompoundStructure _structure;

        /// <summary>A copy of the type's layers; a type without layers throws.</summary>
        public CompoundStructure GetCompoundStructure() =>
            _structure?.Copy() ?? throw new Exceptions.InvalidOperationException("The type has no compound structure.");

        public void SetCompoundStructure(CompoundStructure structure)
        {
            var old = _structure;
            Document?.Modify(() => _structure = old);
            _structure = structure.Copy();
        }
    }

    public partial class HostObject : Element
    {
    }

    public enum WallKind
    {
        Unknown = -1,
        Basic,
        Curtain,
        Stacked
    }

    public partial class WallType
    {
        public WallType(WallKind kind = WallKind.Basic)
        {
            Kind = kind;
        }

        private WallType()
        {
        }

        public WallKind Kind { get; }
    }

    public partial class Wall : HostObject
    {
    }

    public partial class FloorType : HostObjAttributes
    {
    }

    public partial class Floor : HostObject
    {
    }

    public partial class CeilingType : HostObjAttributes
    {
    }

    public partial class Ceiling : HostObject
    {
    }

    public partial class RoofType : HostObjAttributes
    {
    }

    public partial class WallFoundationType : ElementType
    {
    }

    public partial class WallFoundation : Element
    {
    }

    public partial class FilledRegionType : ElementType
    {
    }

    public partial class FilledRegion : Element
    {
    }

    public partial class GroupType : ElementType
    {
    }

    public partial class Group : Element
    {
    }

    public partial class DimensionType : ElementType
    {
    }

    public partial class Dimension : Element
    {
    }

    public partial class TextNoteType : ElementType
    {
    }

    public partial class TextNote : Element
    {
    }

    public partial class CurveElement : Element
    {
    }

    public partial class ModelCurve : CurveElement
    {
    }

    public partial class ModelLine : ModelCurve
    {
    }

    public partial class ModelArc : ModelCurve
    {
    }

    public partial class ModelEllipse : ModelCurve
    {
    }

    public partial class ModelNurbSpline : ModelCurve
    {
    }

    public partial class DataStorage : Element
    {
        /// <summary>A new element that only holds extensible storage.</summary>
        public static DataStorage Create(Document document)
        {
            var storage = document.AddElement(new DataStorage());
            document.Modify(() => document.Remove(storage));
            return storage;
        }
    }

    // ----- Curves, locations and room boundaries -----

    public enum SetComparisonResult
    {
        Disjoint = 1,
        Overlap = 2,
        Subset = 4,
        Superset = 8,
        Equal = 16
    }

    public abstract partial class Curve
    {
        public abstract double Length { get; }
        public abstract SetComparisonResult Intersect(Curve curve);
    }

    /// <summary>A straight bound line.</summary>
    public partial class Line : Curve
    {
        private Line(XYZ start, XYZ end)
        {
            Start = start;
            End = end;
        }

        internal XYZ Start { get; }
        internal XYZ End { get; }

        /// <summary>
        /// Any two points are accepted here, even equal ones, while Revit throws for endpoints
        /// closer together than the application's short curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

        public override double Length => Start.DistanceTo(End);

        /// <summary>Lines that meet or share a piece overlap; the same line is equal.</summary>
        public override SetComparisonResult Intersect(Curve curve)
        {
            // Every curve that is not a Line counts as disjoint here, while Revit also intersects
            // arcs and other curve kinds.
            if (!(curve is Line other)) return SetComparisonResult.Disjoint;
            if ((Same(Start, other.Start) && Same(End, other.End)) || (Same(Start, other.End) && Same(End, other.Start)))
            {
                return SetComparisonResult.Equal;
            }

            return new[] { other.Start, other.End }.Any(OnLine) || new[] { Start, End }.Any(other.OnLine) || Crosses(other)
                ? SetComparisonResult.Overlap
                : SetComparisonResult.Disjoint;
        }

        private static bool Same(XYZ a, XYZ b) => a.DistanceTo(b) < 1e-9;

        private bool OnLine(XYZ p) => Math.Abs(Start.DistanceTo(p) + p.DistanceTo(End) - Length) < 1e-9;

        private bool Crosses(Line other)
        {
            double Cross(XYZ o, XYZ a, XYZ b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
            // Only X and Y enter the cross products, so lines at different heights that cross in
            // plan count as overlapping. Revit's intersection works in three dimensions and does
            // not report these.
            return Math.Sign(Cross(Start, End, other.Start)) * Math.Sign(Cross(Start, End, other.End)) < 0 &&
                   Math.Sign(Cross(other.Start, other.End, Start)) * Math.Sign(Cross(other.Start, other.End, End)) < 0;
        }
    }

    public partial class LocationCurve : Location
    {
        public LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; }
    }

    public partial class LocationPoint
    {
        public double Rotation { get; set; }
    }

    public partial class SpatialElementBoundaryOptions
    {
    }

    public partial class BoundarySegment
    {
        private readonly Curve _curve;

        internal BoundarySegment(Curve curve)
        {
            _curve = curve;
        }

        public Curve GetCurve() => _curve;
    }

    public partial class SpatialElement
    {
        /// <summary>The loops of the element's boundary; a room's box gives one loop of four sides.</summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) =>
            Box is (XYZ min, XYZ max)
                ? new List<IList<BoundarySegment>>
                {
                    new List<BoundarySegment>
                    {
                        // The four sides run round the box at its lower height, whatever elements
                        // actually surround the room, while Revit traces the room's real boundary.
                        new BoundarySegment(Line.CreateBound(new XYZ(min.X, min.Y, min.Z), new XYZ(max.X, min.Y, min.Z))),
                        new BoundarySegment(Line.CreateBound(new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z))),
                        new BoundarySegment(Line.CreateBound(new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z))),
                        new BoundarySegment(Line.CreateBound(new XYZ(min.X, max.Y, min.Z), new XYZ(min.X, min.Y, min.Z)))
                    }
                }
                : new List<IList<BoundarySegment>>();

        internal virtual (XYZ, XYZ)? Box => null;
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room
    {
        internal override (XYZ, XYZ)? Box => _min != null && _max != null ? (_min, _max) : null;
    }

    public partial class RailingType : ElementType
    {
    }

    public partial class Railing : Element
    {
    }

    public partial class StairsType : ElementType
    {
    }

    public partial class Stairs : Element
    {
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space
    {
        internal override (XYZ, XYZ)? Box => _min != null && _max != null ? (_min, _max) : null;
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class PipeType : ElementType
    {
    }

    public partial class Pipe : Element
    {
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class CableTrayType : ElementType
    {
    }

    public partial class CableTray : Element
    {
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0,
        Beam = 1,
        Brace = 2,
        Column = 3,
        Footing = 4,
        UnknownFraming = 5
    }

    public partial class RebarBarType : ElementType
    {
    }

    public partial class Rebar : Element
    {
    }

    public partial class AreaReinforcementType : ElementType
    {
    }

    public partial class AreaReinforcement : Element
    {
    }

    public partial class PathReinforcementType : ElementType
    {
    }

    public partial class PathReinforcement : Element
    {
    }

    public partial class FabricAreaType : ElementType
    {
    }

    public partial class FabricArea : Element
    {
    }
}

namespace Autodesk.Revit.DB.Events
{
    public partial class FailuresProcessingEventArgs : EventArgs
    {
        private readonly FailuresAccessor _accessor;

        internal FailuresProcessingEventArgs(FailuresAccessor accessor)
        {
            _accessor = accessor;
        }

        internal FailureProcessingResult Result { get; private set; } = FailureProcessingResult.Continue;

        public FailuresAccessor GetFailuresAccessor() => _accessor;
        public void SetProcessingResult(FailureProcessingResult result) => Result = result;
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public string VersionName => "Autodesk Revit " + VersionNumber;
        /// <summary>
        /// This is a fixed default with a setter here, while Revit's VersionBuild is read-only and
        /// reports the build of the running application.
        /// </summary>
        public string VersionBuild { get; set; } = "24.0.0.0";

        public event EventHandler<DB.Events.FailuresProcessingEventArgs> FailuresProcessing;
    }
}
