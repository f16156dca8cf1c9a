// Stand-in for Revit's elements (RevitAPI.dll): an element holds its parameters and its
// extensible-storage entities in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public partial class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInCategory category) : this((int)category)
        {
        }

        public int IntegerValue { get; }

        public bool Equals(ElementId other) => other is object && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
        public int CompareTo(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public partial class Element
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();
        private readonly Dictionary<Guid, Entity> _entities = new Dictionary<Guid, Entity>();
        private string _name = string.Empty;

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        /// <summary>
        /// Category can be set here by any caller and changes without a transaction, unlike Revit,
        /// where Element.Category is read-only.
        /// </summary>
        public Category Category { get; set; }
        public bool IsValidObject => Document == null || Document.IsValidObject;

        public virtual string Name
        {
            get => _name;
            set => _name = value ?? string.Empty;
        }

        /// <summary>
        /// Gives the element a parameter; tests and documents build elements this way.
        /// </summary>
        public Parameter AddParameter(Definition definition, object value = null)
        {
            var parameter = new Parameter(this, definition);
            parameter.Store(value);
            _parameters.Add(parameter);
            return parameter;
        }

        public ParameterSet Parameters
        {
            get
            {
                BindParameters();
                var set = new ParameterSet();
                _parameters.ForEach(x => set.Insert(x));
                return set;
            }
        }

        public Parameter LookupParameter(string name)
        {
            BindParameters();
            return _parameters.FirstOrDefault(x => x.Definition.Name == name);
        }

        public IList<Parameter> GetParameters(string name)
        {
            BindParameters();
            return _parameters.Where(x => x.Definition.Name == name).ToList();
        }

        public Parameter get_Parameter(Guid guid)
        {
            BindParameters();
            return _parameters.FirstOrDefault(x => x.IsShared && x.GUID == guid);
        }

        public Parameter get_Parameter(BuiltInParameter parameter)
        {
            return _parameters.FirstOrDefault(x => x.Definition is InternalDefinition d && d.BuiltInParameter == parameter);
        }

        public Entity GetEntity(Schema schema)
        {
            return _entities.TryGetValue(schema.GUID, out var entity) ? entity.Copy() : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            var guid = entity.Schema.GUID;
            _entities.TryGetValue(guid, out var old);
            Document?.Modify(() =>
            {
                if (old == null) _entities.Remove(guid);
                else _entities[guid] = old;
            });
            _entities[guid] = entity.Copy();
        }

        /// <summary>
        /// A shared parameter bound to the element's category appears on the element, as Revit
        /// does it: instance bindings on instances, type bindings on types.
        /// </summary>
        private void BindParameters()
        {
            if (Document == null || Category == null)
            {
                return;
            }

            foreach (var binding in Document.ParameterBindings.Bindings)
            {
                bool kindMatches = binding.Value is InstanceBinding ? !(this is ElementType) : this is ElementType;
                if (kindMatches && binding.Value.Categories.Contains(Category) && _parameters.All(x => !Definition.Same(x.Definition, binding.Key)))
                {
                    _parameters.Add(new Parameter(this, binding.Key));
                }
            }
        }
    }

    public partial class ElementType : Element
    {
        /// <summary>
        /// FamilyName can be set here, unlike Revit, where ElementType.FamilyName is read-only.
        /// </summary>
        public string FamilyName { get; set; } = string.Empty;
    }

    public partial class ProjectInfo : Element
    {
    }

    public partial class Family : Element
    {
    }

    public partial class SpatialElement : Element
    {
        private string _number = string.Empty;

        /// <summary>Changing the number of a placed room or area is a change of the model.</summary>
        public string Number
        {
            get => _number;
            set
            {
                var old = _number;
                Document?.Modify(() => _number = old);
                _number = value ?? string.Empty;
            }
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class ElementSet : System.Collections.IEnumerable
    {
        private readonly System.Collections.Generic.List<Element> _items = new System.Collections.Generic.List<Element>();

        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public bool Insert(Element element)
        {
            if (_items.Contains(element)) return false;
            _items.Add(element);
            return true;
        }

        public System.Collections.IEnumerator GetEnumerator() => _items.GetEnumerator();
    }
}
