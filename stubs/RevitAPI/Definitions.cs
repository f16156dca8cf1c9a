// Stand-in for Revit's parameter definitions and shared parameter files (RevitAPI.dll). A shared
// parameter file is read from its text and written back when groups or definitions are created.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class Definition
    {
        protected Definition(string name, ForgeTypeId dataType)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            DataType = dataType ?? SpecTypeId.String.Text;
        }

        public string Name { get; }
        internal ForgeTypeId DataType { get; }
        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.INVALID;

        public ForgeTypeId GetDataType() => DataType;

        internal StorageType StorageType => SpecTypeId.GetStorageType(DataType);

        /// <summary>
        /// Shared definitions are the same definition when their GUIDs are, whichever file object
        /// they were read from.
        /// </summary>
        internal static bool Same(Definition a, Definition b) =>
            ReferenceEquals(a, b) || (a is ExternalDefinition x && b is ExternalDefinition y && x.GUID == y.GUID);
    }

    public partial class InternalDefinition : Definition
    {
        public InternalDefinition(string name, ForgeTypeId dataType, BuiltInParameter builtInParameter = BuiltInParameter.INVALID)
            : base(name, dataType)
        {
            BuiltInParameter = builtInParameter;
        }

        public BuiltInParameter BuiltInParameter { get; }
    }

    public partial class ExternalDefinition : Definition
    {
        internal ExternalDefinition(ExternalDefinitionCreationOptions options, DefinitionGroup group)
            : base(options.Name, options.Type)
        {
            GUID = options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID;
            Description = options.Description ?? string.Empty;
            Visible = options.Visible;
            UserModifiable = options.UserModifiable;
            HideWhenNoValue = options.HideWhenNoValue;
            OwnerGroup = group;
        }

        public Guid GUID { get; }
        public string Description { get; }
        public bool Visible { get; }
        public bool UserModifiable { get; }
        public bool HideWhenNoValue { get; }
        public DefinitionGroup OwnerGroup { get; }
    }

    public partial class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            Type = dataType;
        }

        public string Name { get; set; }
        public ForgeTypeId Type { get; set; }
        public Guid GUID { get; set; }
        public string Description { get; set; }
        public bool Visible { get; set; } = true;
        public bool UserModifiable { get; set; } = true;
        public bool HideWhenNoValue { get; set; }
    }

    public partial class Definitions : IEnumerable<Definition>
    {
        private readonly List<Definition> _items = new List<Definition>();
        private readonly DefinitionGroup _group;

        internal Definitions(DefinitionGroup group)
        {
            _group = group;
        }

        public int Size => _items.Count;
        public Definition get_Item(string name) => _items.FirstOrDefault(x => x.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Indexer")]
        public Definition this[string name] => get_Item(name);

        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            if (get_Item(options.Name) != null || (options.GUID != Guid.Empty && _group.File.Groups.SelectMany(x => x.Definitions).OfType<ExternalDefinition>().Any(x => x.GUID == options.GUID)))
            {
                throw new Exceptions.ArgumentException("A definition with this name or GUID exists already.");
            }

            var definition = new ExternalDefinition(options, _group);
            _items.Add(definition);
            _group.File.Write();
            return definition;
        }

        internal void Add(ExternalDefinition definition) => _items.Add(definition);

        public IEnumerator<Definition> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, int id, string name)
        {
            File = file;
            Id = id;
            Name = name;
            Definitions = new Definitions(this);
        }

        internal DefinitionFile File { get; }
        internal int Id { get; }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly List<DefinitionGroup> _items = new List<DefinitionGroup>();
        private readonly DefinitionFile _file;

        internal DefinitionGroups(DefinitionFile file)
        {
            _file = file;
        }

        public int Size => _items.Count;
        public DefinitionGroup get_Item(string name) => _items.FirstOrDefault(x => x.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Indexer")]
        public DefinitionGroup this[string name] => get_Item(name);

        public DefinitionGroup Create(string name)
        {
            if (get_Item(name) != null) throw new Exceptions.ArgumentException("A group with this name exists already.");
            var group = Add(_items.Count == 0 ? 1 : _items.Max(x => x.Id) + 1, name);
            _file.Write();
            return group;
        }

        internal DefinitionGroup Add(int id, string name)
        {
            var group = new DefinitionGroup(_file, id, name);
            _items.Add(group);
            return group;
        }

        public IEnumerator<DefinitionGroup> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A shared parameter file: tab-separated META, GROUP and PARAM rows, each kind after a header
    /// row starting with '*' that names its columns.
    /// </summary>
    public partial class DefinitionFile
    {
        private DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
        }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        /// <summary>
        /// Reads the file; null when it is missing or is no shared parameter file.
        /// </summary>
        internal static DefinitionFile Read(string filename)
        {
            if (string.IsNullOrEmpty(filename) || !System.IO.File.Exists(filename))
            {
                return null;
            }

            var file = new DefinitionFile(filename);
            var headers = new Dictionary<string, string[]>();
            var lines = System.IO.File.ReadAllLines(filename).Where(x => x.Trim().Length > 0 && !x.StartsWith("#")).ToList();
            foreach (var line in lines)
            {
                var cells = line.Split('\t');
                if (cells[0].StartsWith("*"))
                {
                    headers[cells[0].Substring(1)] = cells;
                    continue;
                }

                if (!headers.TryGetValue(cells[0], out var header))
                {
                    return null;
                }

                string Cell(string column)
                {
                    int index = Array.IndexOf(header, column);
                    return index > 0 && index < cells.Length ? cells[index] : string.Empty;
                }

                if (cells[0] == "GROUP" && int.TryParse(Cell("ID"), out int groupId))
                {
                    file.Groups.Add(groupId, Cell("NAME"));
                }
                else if (cells[0] == "PARAM")
                {
                    if (!Guid.TryParse(Cell("GUID"), out var guid) || !int.TryParse(Cell("GROUP"), out int group))
                    {
                        return null;
                    }

                    var owner = file.Groups.FirstOrDefault(x => x.Id == group);
                    if (owner == null)
                    {
                        return null;
                    }

                    owner.Definitions.Add(new ExternalDefinition(new ExternalDefinitionCreationOptions(Cell("NAME"), SpecTypeId.FromFileName(Cell("DATATYPE")))
                    {
                        GUID = guid,
                        Description = Cell("DESCRIPTION"),
                        Visible = Cell("VISIBLE") != "0",
                        UserModifiable = Cell("USERMODIFIABLE") != "0",
                        HideWhenNoValue = Cell("HIDEWHENNOVALUE") == "1"
                    }, owner));
                }
            }

            return file;
        }

        internal void Write()
        {
            var lines = new List<string>
            {
                "# This is a Revit shared parameter file.",
                "# Do not edit manually.",
                "*META\tVERSION\tMINVERSION",
                "META\t2\t1",
                "*GROUP\tID\tNAME"
            };
            lines.AddRange(Groups.Select(x => $"GROUP\t{x.Id}\t{x.Name}"));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE");
            lines.AddRange(Groups.SelectMany(g => g.Definitions.Cast<ExternalDefinition>().Select(d =>
                $"PARAM\t{d.GUID}\t{d.Name}\t{SpecTypeId.ToFileName(d.GetDataType())}\t\t{g.Id}\t{(d.Visible ? 1 : 0)}\t{d.Description}\t{(d.UserModifiable ? 1 : 0)}\t{(d.HideWhenNoValue ? 1 : 0)}")));
            System.IO.File.WriteAllLines(Filename, lines);
        }
    }
}
