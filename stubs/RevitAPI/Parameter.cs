// Stand-in for Revit's parameters (RevitAPI.dll): a parameter keeps a value of its storage type.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId
    }

    public partial class Parameter
    {
        private object _value;

        internal Parameter(Element element, Definition definition)
        {
            Element = element;
            Definition = definition ?? throw new ArgumentNullException(nameof(definition));
            StorageType = definition.StorageType;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; set; }
        public bool HasValue => _value != null;
        public bool IsShared => Definition is ExternalDefinition;
        public Guid GUID => Definition is ExternalDefinition external ? external.GUID : throw new InvalidOperationException("The parameter is not shared.");

        public string AsString() => _value as string;
        public int AsInteger() => _value is int i ? i : 0;
        public double AsDouble() => _value is double d ? d : 0;
        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;

        /// <summary>
        /// For a Double, this stub gives the bare stored number in invariant culture, where Revit
        /// formats the value with units and the document's unit settings.
        /// </summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Integer:
                    return RevitUtilsText.YesNo(Definition, AsInteger());
                case StorageType.Double:
                    return HasValue ? AsDouble().ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
                case StorageType.ElementId:
                    return HasValue ? AsElementId().ToString() : null;
                default:
                    return AsString();
            }
        }

        public bool Set(string value) => Change(StorageType.String, value);
        public bool Set(int value) => Change(StorageType.Integer, value);
        public bool Set(double value) => Change(StorageType.Double, value);
        public bool Set(ElementId value) => Change(StorageType.ElementId, value);

        internal void Store(object value) => _value = value;

        private bool Change(StorageType type, object value)
        {
            // A read-only parameter gives false in this stub, where Revit throws an
            // InvalidOperationException.
            if (type != StorageType || IsReadOnly)
            {
                return false;
            }

            var old = _value;
            Element?.Document?.Modify(() => _value = old);
            _value = value;
            return true;
        }
    }

    internal static partial class RevitUtilsText
    {
        public static string YesNo(Definition definition, int value)
        {
            if (definition.GetDataType() == SpecTypeId.Boolean.YesNo)
            {
                return value == 0 ? "No" : "Yes";
            }

            return value.ToString();
        }
    }

    public partial class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> _items = new List<Parameter>();

        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public bool Insert(Parameter item)
        {
            _items.Add(item);
            return true;
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }
}
