// Stand-in for Revit's family manager (RevitAPI.dll): the parameters of a family document and their
// values per family type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyParameter
    {
        internal FamilyParameter(Definition definition, bool isInstance, int id)
        {
            Definition = definition;
            IsInstance = isInstance;
            Id = new ElementId(id);
        }

        public Definition Definition { get; }
        public bool IsInstance { get; }
        public ElementId Id { get; }
        public StorageType StorageType => Definition.StorageType;
        public bool IsShared => Definition is ExternalDefinition;
        /// <summary>
        /// This throws System.InvalidOperationException, while Revit throws its own
        /// Autodesk.Revit.Exceptions.InvalidOperationException for a parameter that is not shared.
        /// </summary>
        public Guid GUID => Definition is ExternalDefinition external ? external.GUID : throw new InvalidOperationException("The parameter is not shared.");
    }

    public partial class FamilyType
    {
        internal readonly Dictionary<FamilyParameter, object> Values = new Dictionary<FamilyParameter, object>();

        internal FamilyType(string name)
        {
            Name = name;
        }

        public string Name { get; internal set; }
        public bool HasValue(FamilyParameter parameter) => Values.ContainsKey(parameter);
        public string AsString(FamilyParameter parameter) => Values.TryGetValue(parameter, out var v) ? v as string : null;
        public int? AsInteger(FamilyParameter parameter) => Values.TryGetValue(parameter, out var v) ? v as int? : null;
        public double? AsDouble(FamilyParameter parameter) => Values.TryGetValue(parameter, out var v) ? v as double? : null;
        public ElementId AsElementId(FamilyParameter parameter) => Values.TryGetValue(parameter, out var v) ? v as ElementId : null;
    }

    public partial class FamilyParameterSet : IEnumerable
    {
        private readonly List<FamilyParameter> _items;

        internal FamilyParameterSet(IEnumerable<FamilyParameter> items)
        {
            _items = items.ToList();
        }

        public int Size => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public partial class FamilyTypeSet : IEnumerable
    {
        private readonly List<FamilyType> _items;

        internal FamilyTypeSet(IEnumerable<FamilyType> items)
        {
            _items = items.ToList();
        }

        public int Size => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public partial class FamilyManager
    {
        private readonly Document _document;
        private readonly List<FamilyParameter> _parameters = new List<FamilyParameter>();
        private readonly List<FamilyType> _types = new List<FamilyType>();
        private int _nextId = 1;

        internal FamilyManager(Document document)
        {
            _document = document;
            // Every family document here starts with one current type named after the document
            // title. In Revit a family can have no types, and CurrentType is then null.
            _types.Add(new FamilyType(document.Title));
            CurrentType = _types[0];
        }

        public FamilyType CurrentType { get; set; }
        public FamilyParameterSet Parameters => new FamilyParameterSet(_parameters);
        public FamilyTypeSet Types => new FamilyTypeSet(_types);

        public FamilyParameter get_Parameter(Guid guid) => _parameters.FirstOrDefault(x => x.IsShared && x.GUID == guid);
        public FamilyParameter get_Parameter(string name) => _parameters.FirstOrDefault(x => x.Definition.Name == name);
        public FamilyParameter get_Parameter(Definition definition) => _parameters.FirstOrDefault(x => Definition.Same(x.Definition, definition));

        /// <summary>
        /// The group argument is ignored here, while Revit files the new parameter under that
        /// group.
        /// </summary>
        public FamilyParameter AddParameter(ExternalDefinition definition, BuiltInParameterGroup group, bool isInstance)
        {
            if (get_Parameter(definition.GUID) != null || get_Parameter(definition.Name) != null)
            {
                throw new Exceptions.InvalidOperationException($"The family has a parameter {definition.Name} already.");
            }

            var parameter = new FamilyParameter(definition, isInstance, _nextId++);
            _document.Modify(() => _parameters.Remove(parameter));
            _parameters.Add(parameter);
            return parameter;
        }

        public FamilyType NewType(string name)
        {
            // A name that another type already has is accepted here, while Revit throws an
            // ArgumentException when the name is taken.
            var type = new FamilyType(name);
            _document.Modify(() => _types.Remove(type));
            _types.Add(type);
            CurrentType = type;
            return type;
        }

        public void Set(FamilyParameter parameter, string value) => SetValue(parameter, StorageType.String, value);
        public void Set(FamilyParameter parameter, int value) => SetValue(parameter, StorageType.Integer, value);
        public void Set(FamilyParameter parameter, double value) => SetValue(parameter, StorageType.Double, value);
        public void Set(FamilyParameter parameter, ElementId value) => SetValue(parameter, StorageType.ElementId, value);

        private void SetValue(FamilyParameter parameter, StorageType type, object value)
        {
            if (parameter.StorageType != type)
            {
                throw new Exceptions.ArgumentException($"The parameter {parameter.Definition.Name} does not hold this kind of value.");
            }

            var current = CurrentType;
            bool had = current.Values.TryGetValue(parameter, out var old);
            _document.Modify(() =>
            {
                if (had) current.Values[parameter] = old;
                else current.Values.Remove(parameter);
            });
            current.Values[parameter] = value;
        }
    }
}
