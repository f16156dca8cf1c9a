// Stand-in for Revit's extensible storage (RevitAPI.dll): schemas are registered for the session,
// entities are kept per element in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public,
        Vendor,
        Application
    }

    public partial class Field
    {
        internal Field(Schema schema, string name, Type valueType, string documentation)
        {
            Schema = schema;
            FieldName = name;
            ValueType = valueType;
            Documentation = documentation;
        }

        public Schema Schema { get; }
        public string FieldName { get; }
        public Type ValueType { get; }
        public string Documentation { get; }
    }

    public partial class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registered = new Dictionary<Guid, Schema>();
        private readonly List<Field> _fields = new List<Field>();

        internal Schema(SchemaBuilder builder)
        {
            GUID = builder.Guid;
            SchemaName = builder.Name;
            Documentation = builder.Documentation;
            VendorId = builder.VendorId;
            // The read and write access levels are stored but never checked by Get or Set here.
            // Revit refuses entity access to a Vendor or Application level schema from another
            // vendor or application.
            ReadAccessLevel = builder.ReadAccess;
            WriteAccessLevel = builder.WriteAccess;
            _fields.AddRange(builder.Fields.Select(x => new Field(this, x.Name, x.ValueType, x.Documentation)));
        }

        public Guid GUID { get; }
        public string SchemaName { get; }
        public string Documentation { get; }
        public string VendorId { get; }
        public AccessLevel ReadAccessLevel { get; }
        public AccessLevel WriteAccessLevel { get; }

        public Field GetField(string name) => _fields.FirstOrDefault(x => x.FieldName == name);
        public IList<Field> ListFields() => _fields.ToList();

        public static Schema Lookup(Guid guid) => Registered.TryGetValue(guid, out var schema) ? schema : null;
        public static IList<Schema> ListSchemas() => Registered.Values.ToList();

        internal static Schema Register(SchemaBuilder builder)
        {
            if (Registered.ContainsKey(builder.Guid))
            {
                throw new Exceptions.InvalidOperationException("A schema with this GUID exists already.");
            }

            var schema = new Schema(builder);
            Registered.Add(schema.GUID, schema);
            return schema;
        }
    }

    public partial class FieldBuilder
    {
        internal FieldBuilder(string name, Type valueType)
        {
            Name = name;
            ValueType = valueType;
        }

        internal string Name { get; }
        internal Type ValueType { get; }
        internal string Documentation { get; private set; }

        public FieldBuilder SetDocumentation(string documentation)
        {
            Documentation = documentation;
            return this;
        }
    }

    public partial class SchemaBuilder
    {
        public SchemaBuilder(Guid guid)
        {
            Guid = guid;
        }

        internal Guid Guid { get; }
        internal string Name { get; private set; }
        internal string Documentation { get; private set; }
        internal string VendorId { get; private set; }
        internal AccessLevel ReadAccess { get; private set; }
        internal AccessLevel WriteAccess { get; private set; }
        internal List<FieldBuilder> Fields { get; } = new List<FieldBuilder>();

        public SchemaBuilder SetSchemaName(string name) { Name = name; return this; }
        public SchemaBuilder SetDocumentation(string documentation) { Documentation = documentation; return this; }
        public SchemaBuilder SetVendorId(string vendorId) { VendorId = vendorId; return this; }
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) { ReadAccess = level; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) { WriteAccess = level; return this; }

        /// <summary>
        /// A second field with the same name is added without complaint here, while Revit throws an
        /// ArgumentException for a field name already in use.
        /// </summary>
        public FieldBuilder AddSimpleField(string name, Type valueType)
        {
            var field = new FieldBuilder(name, valueType);
            Fields.Add(field);
            return field;
        }

        public Schema Finish()
        {
            if (string.IsNullOrEmpty(Name))
            {
                throw new Exceptions.InvalidOperationException("The schema has no name.");
            }

            return Schema.Register(this);
        }
    }

    public partial class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// An invalid entity, as an element without data of the schema gives it.
        /// </summary>
        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema ?? throw new ArgumentNullException(nameof(schema));
        }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public T Get<T>(Field field) => Get<T>(Check(field).FieldName);

        public T Get<T>(string fieldName)
        {
            if (!IsValid()) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            // A field name the schema lacks falls through to the default value here, while Revit
            // throws an ArgumentException for it.
            if (_values.TryGetValue(fieldName, out var value)) return (T)value;
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default;
        }

        public void Set<T>(Field field, T value) => Set(Check(field).FieldName, value);

        public void Set<T>(string fieldName, T value)
        {
            if (!IsValid() || Schema.GetField(fieldName) == null) throw new Exceptions.ArgumentException($"The schema has no field {fieldName}.");
            // The value's type is not compared with the field's value type, which Revit checks
            // when setting.
            _values[fieldName] = value;
        }

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (var pair in _values) copy._values.Add(pair.Key, pair.Value);
            return copy;
        }

        private Field Check(Field field)
        {
            if (field == null) throw new Exceptions.ArgumentNullException(nameof(field));
            return field;
        }
    }
}
