// Stand-in for Revit's open documents and model files (RevitAPI.dll): the application lists the
// documents open in the session, opens a model or family file and makes a new project; a document is
// saved to a file and read back.
//
// A model or family file (.rvt, .rfa) is, to the stand-in, a JSON file of this plain form:
// {
//   "Family": true,                      // a family document (false: a project)
//   "Parameters": [                      // family documents: the family parameters
//     { "Name": "Code", "Guid": "…", "DataType": "TEXT", "Instance": false } ],   // no Guid: not shared
//   "Types": [                           // family documents: the types and their values by parameter name
//     { "Name": "Pump 1", "Values": { "Code": "21" } } ],
//   "CurrentType": "Pump 1",
//   "Bindings": [                        // projects: the bound parameters, read before the elements
//     { "Name": "Code", "Guid": "…", "DataType": "TEXT", "Instance": true, "Categories": [ -2000160 ] } ],
//   "Elements": [                        // every element, the project information and owner family too
//     { "Class": "Autodesk.Revit.DB.ProjectInfo", "Id": 1000, "Name": "", "Category": -2003101,
//       "Parameters": [ { "Name": "Code", "Guid": "…", "DataType": "TEXT", "Value": "21" } ],
//       "Entities": [ { "Schema": "…", "Name": "SchemaName", "Fields": { "ConfigPath": "C:\\a.xml" } } ] },
//     { "Class": "Autodesk.Revit.DB.Architecture.Room", "Id": 1002, …,   // rooms, spaces and areas also:
//       "Number": "101", "Level": 1001, "Area": 120.5,                    // the level's element id
//       "Box": [ 0, 0, 0, 10, 12, 3 ] },                                  // rooms and spaces: min and max corner
//     { "Class": "Autodesk.Revit.DB.FamilySymbol", …, "Family": 1003 },  // the family's element id
//     { "Class": "Autodesk.Revit.DB.FamilyInstance", …, "Symbol": 1004,  // the symbol's element id
//       "Host": 1006, "Point": [ 5, 6, 0 ] },                             // the host's id and the location point, if any
//     { "Class": "Autodesk.Revit.DB.RevitLinkType", …, "Path": "C:\\Linked.rvt" },  // opened as a linked model
//     { "Class": "Autodesk.Revit.DB.RevitLinkInstance", …, "TypeId": 1005 } ]        // every element: its type's id
// }
// DataType is the shared parameter file's name of the spec (TEXT, INTEGER, YESNO, LENGTH…) or its
// ForgeTypeId; a value is a string, an integer, a number, or an element id as an integer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        private readonly DocumentSet _documents = new DocumentSet();

        /// <summary>The documents open in the session.</summary>
        public DocumentSet Documents => _documents;

        internal void Opened(Document document) => _documents.Insert(document);
        internal void Closed(Document document) => _documents.Erase(document);

        public Document OpenDocumentFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new Exceptions.FileNotFoundException($"The file {fileName} does not exist.");
            }

            // A document open already is handed back, as Revit does.
            return _documents.Cast<Document>().FirstOrDefault(x => x.PathName == fileName) ?? Document.Read(this, fileName);
        }

        public Document NewProjectDocument(UnitSystem unitSystem) => new Document(false, this);
    }
}

namespace Autodesk.Revit.Exceptions
{
    public partial class FileNotFoundException : ApplicationException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.DB
{
    public enum UnitSystem
    {
        Imperial,
        Metric
    }

    public partial class DocumentSet : IEnumerable
    {
        private readonly List<Document> _items = new List<Document>();

        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public bool Contains(Document document) => _items.Contains(document);

        public bool Insert(Document document)
        {
            if (document == null || Contains(document)) return false;
            _items.Add(document);
            return true;
        }

        public bool Erase(Document document) => _items.Remove(document);

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public partial class Document
    {
        /// <summary>
        /// Writes the document to the file in the stand-in's plain form; the document takes the file's
        /// path and name.
        /// </summary>
        public void SaveAs(string fileName)
        {
            var json = new JObject { ["Family"] = IsFamilyDocument };
            if (IsFamilyDocument)
            {
                FamilyManager.Write(json);
            }

            json["Bindings"] = ParameterBindings.Write();
            json["Elements"] = new JArray(_elements.Select(x => x.Write()));
            File.WriteAllText(fileName, json.ToString());
            PathName = fileName;
            Title = Path.GetFileNameWithoutExtension(fileName);
        }

        internal static Document Read(ApplicationServices.Application application, string fileName)
        {
            var json = JObject.Parse(File.ReadAllText(fileName));
            var document = new Document((bool?)json["Family"] ?? false, application)
            {
                PathName = fileName,
                Title = Path.GetFileNameWithoutExtension(fileName)
            };
            document.ParameterBindings.Read(json);
            var read = new List<(Element, JObject)>();
            foreach (JObject item in json["Elements"] ?? new JArray())
            {
                var id = new ElementId((int)item["Id"]);
                var element = document.GetElement(id);
                if (element == null)
                {
                    var type = typeof(Element).Assembly.GetType((string)item["Class"] ?? string.Empty) ?? typeof(Element).Assembly.GetType("Autodesk.Revit.DB." + item["Class"]) ?? typeof(Element);
                    element = document.AddElement((Element)Activator.CreateInstance(type, true));
                    element.Id = id;
                }

                element.Read(item);
                read.Add((element, item));
            }

            // The members that name other elements are read once every element is there.
            foreach (var (element, item) in read)
            {
                element.ReadMembers(item);
            }

            document._nextId = Math.Max(document._nextId, document._elements.Select(x => x.Id.IntegerValue + 1).DefaultIfEmpty(0).Max());
            document.FamilyManager?.Read(json);

            // The linked models are opened as linked documents, as creating the link does.
            foreach (var link in document._elements.OfType<RevitLinkType>().Where(x => File.Exists(x.PathName)))
            {
                application.OpenDocumentFile(link.PathName).IsLinked = true;
            }

            return document;
        }

        internal static JObject WriteDefinition(Definition definition)
        {
            var json = new JObject { ["Name"] = definition.Name, ["DataType"] = SpecTypeId.ToFileName(definition.GetDataType()) };
            if (definition is ExternalDefinition external)
            {
                json["Guid"] = external.GUID.ToString();
            }
            else if (definition is InternalDefinition { BuiltInParameter: not BuiltInParameter.INVALID } builtIn)
            {
                json["BuiltIn"] = builtIn.BuiltInParameter.ToString();
            }

            return json;
        }

        internal static Definition ReadDefinition(JObject json)
        {
            var dataType = SpecTypeId.FromFileName((string)json["DataType"]);
            if (json["Guid"] != null)
            {
                return new ExternalDefinition(new ExternalDefinitionCreationOptions((string)json["Name"], dataType) { GUID = Guid.Parse((string)json["Guid"]) }, null);
            }

            Enum.TryParse((string)json["BuiltIn"], out BuiltInParameter builtIn);
            return new InternalDefinition((string)json["Name"], dataType, json["BuiltIn"] == null ? BuiltInParameter.INVALID : builtIn);
        }

        internal static JToken WriteValue(object value) => value is ElementId id ? new JValue(id.IntegerValue) : new JValue(value);

        internal static object ReadValue(JToken json, StorageType type)
        {
            if (json == null || json.Type == JTokenType.Null) return null;
            switch (type)
            {
                case StorageType.Integer: return (int)json;
                case StorageType.Double: return (double)json;
                case StorageType.ElementId: return new ElementId((int)json);
                default: return (string)json;
            }
        }
    }

    public partial class Element
    {
        internal JObject Write() => WithMembers(new JObject
        {
            ["Class"] = GetType().FullName,
            ["UniqueId"] = UniqueId,
            ["Id"] = Id.IntegerValue,
            ["Name"] = _name,
            ["Category"] = Category == null ? null : (int?)Category.Id.IntegerValue,
            ["TypeId"] = _typeId.IntegerValue,
            ["Parameters"] = new JArray(_parameters.Select(x =>
            {
                var json = Document.WriteDefinition(x.Definition);
                json["Value"] = Document.WriteValue(x.Value);
                return json;
            })),
            ["Entities"] = new JArray(_entities.Values.Select(x => x.Write()))
        });

        private JObject WithMembers(JObject json)
        {
            WriteMembers(json);
            return json;
        }

        /// <summary>Writes what an element of this class holds beside its name, category, parameters and storage.</summary>
        internal virtual void WriteMembers(JObject json)
        {
        }

        /// <summary>Reads what WriteMembers wrote; the other elements of the file are there already.</summary>
        internal virtual void ReadMembers(JObject json)
        {
        }

        internal static JArray WritePoints(params XYZ[] points) => new JArray(points.SelectMany(x => new[] { x.X, x.Y, x.Z }));

        internal static XYZ ReadPoint(JToken json, int index) =>
            json is JArray values ? new XYZ((double)values[index * 3], (double)values[index * 3 + 1], (double)values[index * 3 + 2]) : null;

        internal T ReadElement<T>(JToken json) where T : Element =>
            json is JValue { Type: JTokenType.Integer } id ? Document.GetElement(new ElementId((int)id)) as T : null;

        internal void Read(JObject json)
        {
            _name = (string)json["Name"] ?? string.Empty;
            _uniqueId = (string)json["UniqueId"] ?? _uniqueId;
            _typeId = new ElementId((int?)json["TypeId"] ?? -1);
            if (json["Category"] is JValue { Type: JTokenType.Integer } category)
            {
                Category = Document.Settings.Categories.get_Item((BuiltInCategory)(int)category);
            }

            foreach (JObject item in json["Parameters"] ?? new JArray())
            {
                // A bound parameter keeps its binding's definition, so that binding does not add it again.
                var definition = Document.ReadDefinition(item);
                definition = Document.ParameterBindings.Bindings.Select(x => x.Key).FirstOrDefault(x => Definition.Same(x, definition)) ?? definition;
                AddParameter(definition, Document.ReadValue(item["Value"], definition.StorageType));
            }

            foreach (JObject item in json["Entities"] ?? new JArray())
            {
                var entity = Entity.Read(item);
                _entities[entity.Schema.GUID] = entity;
            }
        }
    }

    public partial class SpatialElement
    {
        internal override void WriteMembers(JObject json)
        {
            json["Number"] = _number;
            json["Level"] = Level?.Id.IntegerValue;
            json["Area"] = Area;
            if (Box is (XYZ min, XYZ max))
            {
                json["Box"] = WritePoints(min, max);
            }
        }

        internal override void ReadMembers(JObject json)
        {
            _number = (string)json["Number"] ?? string.Empty;
            Level = ReadElement<Level>(json["Level"]);
            Area = (double?)json["Area"] ?? 0;
            SetBox(ReadPoint(json["Box"], 0), ReadPoint(json["Box"], 1));
        }

        /// <summary>Rooms and spaces cover the box between two corners.</summary>
        internal virtual void SetBox(XYZ min, XYZ max)
        {
        }
    }

    public partial class FamilySymbol
    {
        private FamilySymbol()
        {
        }

        internal override void WriteMembers(JObject json) => json["Family"] = Family?.Id.IntegerValue;

        internal override void ReadMembers(JObject json) => Family = ReadElement<Family>(json["Family"]);
    }

    public partial class FamilyInstance
    {
        private FamilyInstance()
        {
        }

        internal override void WriteMembers(JObject json)
        {
            json["Symbol"] = Symbol?.Id.IntegerValue;
            json["Host"] = Host?.Id.IntegerValue;
            if (Location is LocationPoint location)
            {
                json["Point"] = WritePoints(location.Point);
            }
        }

        internal override void ReadMembers(JObject json)
        {
            Symbol = ReadElement<FamilySymbol>(json["Symbol"]);
            Host = ReadElement<Element>(json["Host"]);
            if (ReadPoint(json["Point"], 0) is XYZ point)
            {
                Location = new LocationPoint(point);
            }
        }
    }

    public partial class Parameter
    {
        internal object Value => _value;
    }

    public partial class BindingMap
    {
        internal JArray Write() => new JArray(_items.Select(x =>
        {
            var json = Document.WriteDefinition(x.Key);
            json["Instance"] = x.Value is InstanceBinding;
            json["Categories"] = new JArray(x.Value.Categories.Cast<Category>().Select(c => c.Id.IntegerValue));
            return json;
        }));

        internal void Read(JObject json)
        {
            foreach (JObject item in json["Bindings"] ?? new JArray())
            {
                var categories = new CategorySet();
                foreach (var id in item["Categories"] ?? new JArray())
                {
                    categories.Insert(_document.Settings.Categories.get_Item((BuiltInCategory)(int)id));
                }

                var binding = (bool?)item["Instance"] ?? true ? new InstanceBinding(categories) : (ElementBinding)new TypeBinding(categories);
                _items.Add(new KeyValuePair<Definition, ElementBinding>(Document.ReadDefinition(item), binding));
            }
        }
    }

    public partial class RevitLinkType
    {
        internal override void WriteMembers(JObject json) => json["Path"] = PathName;

        internal override void ReadMembers(JObject json) => PathName = (string)json["Path"];
    }

    public partial class FamilyManager
    {
        internal void Write(JObject json)
        {
            json["Parameters"] = new JArray(_parameters.Select(x =>
            {
                var item = Document.WriteDefinition(x.Definition);
                item["Instance"] = x.IsInstance;
                return item;
            }));
            json["Types"] = new JArray(_types.Select(t => new JObject
            {
                ["Name"] = t.Name,
                ["Values"] = new JObject(t.Values.Select(v => new JProperty(v.Key.Definition.Name, Document.WriteValue(v.Value))))
            }));
            json["CurrentType"] = CurrentType?.Name;
        }

        internal void Read(JObject json)
        {
            foreach (JObject item in json["Parameters"] ?? new JArray())
            {
                _parameters.Add(new FamilyParameter(Document.ReadDefinition(item), (bool?)item["Instance"] ?? false, _nextId++));
            }

            if (json["Types"] is not JArray types)
            {
                return;
            }

            _types.Clear();
            foreach (JObject item in types)
            {
                var type = new FamilyType((string)item["Name"]);
                foreach (var value in (JObject)item["Values"] ?? new JObject())
                {
                    var parameter = get_Parameter(value.Key);
                    if (parameter != null)
                    {
                        type.Values[parameter] = Document.ReadValue(value.Value, parameter.StorageType);
                    }
                }

                _types.Add(type);
            }

            CurrentType = _types.FirstOrDefault(x => x.Name == (string)json["CurrentType"]) ?? _types.FirstOrDefault();
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room
    {
        private Room() : this(null, null)
        {
        }

        internal override void SetBox(XYZ min, XYZ max) => (_min, _max) = (min, max);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space
    {
        private Space() : this(null, null)
        {
        }

        internal override void SetBox(XYZ min, XYZ max) => (_min, _max) = (min, max);
    }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public partial class Entity
    {
        internal JObject Write() => new JObject
        {
            ["Schema"] = Schema.GUID.ToString(),
            ["Name"] = Schema.SchemaName,
            ["Fields"] = new JObject(_values.Select(x => new JProperty(x.Key, Document.WriteValue(x.Value))))
        };

        /// <summary>
        /// Reads an entity; a schema not yet registered in the session is registered from the fields
        /// that the file holds.
        /// </summary>
        internal static Entity Read(JObject json)
        {
            var guid = Guid.Parse((string)json["Schema"]);
            var fields = (JObject)json["Fields"] ?? new JObject();
            var schema = Schema.Lookup(guid);
            if (schema == null)
            {
                var builder = new SchemaBuilder(guid).SetSchemaName((string)json["Name"]);
                foreach (var field in fields)
                {
                    builder.AddSimpleField(field.Key, ((JValue)field.Value).Value?.GetType() ?? typeof(string));
                }

                schema = builder.Finish();
            }

            var entity = new Entity(schema);
            foreach (var field in fields)
            {
                var valueType = schema.GetField(field.Key)?.ValueType ?? typeof(string);
                entity._values[field.Key] = field.Value.ToObject(valueType);
            }

            return entity;
        }
    }
}
