// Stand-in for Revit's categories and bindings (RevitAPI.dll): a document has one category per
// built-in category; a binding map ties shared parameter definitions to categories.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public partial class Category
    {
        internal Category(BuiltInCategory builtInCategory)
        {
            BuiltInCategory = builtInCategory;
            Id = new ElementId((int)builtInCategory);
            // Names come from the enum name with "OST_" cut and a space put before each inner
            // capital, so OST_MechanicalEquipment gives "Mechanical Equipment". Revit's names are
            // its own, localized, and need not follow the enum.
            Name = Regex.Replace(builtInCategory.ToString().Replace("OST_", string.Empty), "(?<=[a-z])(?=[A-Z])", " ");
        }

        public ElementId Id { get; }
        public string Name { get; }
        public BuiltInCategory BuiltInCategory { get; }
        /// <summary>
        /// This is always true in this stub, unlike Revit, where some categories do not allow bound
        /// parameters.
        /// </summary>
        public bool AllowsBoundParameters => true;

        public override bool Equals(object obj) => obj is Category other && other.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
    }

    public partial class Categories : IEnumerable<Category>
    {
        private readonly List<Category> _items;

        internal Categories(Document document)
        {
            _items = Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>()
                .Where(x => x != BuiltInCategory.INVALID).Select(x => new Category(x)).ToList();
        }

        public int Size => _items.Count;
        public Category get_Item(BuiltInCategory category) => _items.FirstOrDefault(x => x.BuiltInCategory == category);
        public Category get_Item(string name) => _items.FirstOrDefault(x => x.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Indexer")]
        public Category this[BuiltInCategory category] => get_Item(category);
        [System.Runtime.CompilerServices.IndexerName("Indexer")]
        public Category this[string name] => get_Item(name);

        public IEnumerator<Category> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class CategorySet : IEnumerable
    {
        private readonly List<Category> _items = new List<Category>();

        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public bool Contains(Category category) => _items.Contains(category);

        public bool Insert(Category category)
        {
            if (category == null || Contains(category)) return false;
            _items.Add(category);
            return true;
        }

        public bool Erase(Category category) => _items.Remove(category);

        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        internal CategorySet Copy()
        {
            var copy = new CategorySet();
            _items.ForEach(x => copy.Insert(x));
            return copy;
        }
    }

    public abstract partial class Binding
    {
    }

    public abstract partial class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories)
        {
            Categories = categories ?? new CategorySet();
        }

        public CategorySet Categories { get; set; }
    }

    public partial class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories)
        {
        }
    }

    public partial class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories)
        {
        }
    }

    /// <summary>
    /// The shared parameters bound in a project. The map keeps its own copy of each binding's
    /// categories, so a changed binding counts only once it is inserted again.
    /// </summary>
    public partial class BindingMap
    {
        private readonly Document _document;
        private readonly List<KeyValuePair<Definition, ElementBinding>> _items = new List<KeyValuePair<Definition, ElementBinding>>();

        internal BindingMap(Document document)
        {
            _document = document;
        }

        internal IEnumerable<KeyValuePair<Definition, ElementBinding>> Bindings => _items;

        public int Size => _items.Count;

        public Binding get_Item(Definition definition) => Copy(_items.FirstOrDefault(x => Definition.Same(x.Key, definition)).Value);
        [System.Runtime.CompilerServices.IndexerName("Indexer")]
        public Binding this[Definition definition] => get_Item(definition);
        public bool Contains(Definition definition) => get_Item(definition) != null;

        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup group)
        {
            if (Contains(definition) || !(binding is ElementBinding elementBinding))
            {
                return false;
            }

            definition.ParameterGroup = group;
            Set(definition, elementBinding);
            return true;
        }

        public bool Insert(Definition definition, Binding binding) => Insert(definition, binding, BuiltInParameterGroup.PG_DATA);

        public bool ReInsert(Definition definition, Binding binding)
        {
            if (!Contains(definition) || !(binding is ElementBinding elementBinding))
            {
                return false;
            }

            Set(definition, elementBinding);
            return true;
        }

        private void Set(Definition definition, ElementBinding binding)
        {
            var old = _items.ToList();
            _document.Modify(() =>
            {
                _items.Clear();
                _items.AddRange(old);
            });
            _items.RemoveAll(x => Definition.Same(x.Key, definition));
            _items.Add(new KeyValuePair<Definition, ElementBinding>(definition, Copy(binding)));
        }

        private static ElementBinding Copy(ElementBinding binding)
        {
            if (binding == null) return null;
            return binding is InstanceBinding ? new InstanceBinding(binding.Categories.Copy()) : (ElementBinding)new TypeBinding(binding.Categories.Copy());
        }
    }
}
