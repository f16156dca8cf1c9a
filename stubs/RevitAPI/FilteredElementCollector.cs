// Stand-in for Revit's element collector (RevitAPI.dll): filters the document's element list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document)
        {
            // The collector starts with every element and can be read with no filter applied,
            // whereas Revit throws an InvalidOperationException until at least one filter is set.
            _elements = document.Elements.ToList();
        }

        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            _elements = _elements.Where(x => x.Category?.BuiltInCategory == category);
            return this;
        }

        public FilteredElementCollector OfCategoryId(ElementId categoryId)
        {
            _elements = _elements.Where(x => x.Category?.Id == categoryId);
            return this;
        }

        public FilteredElementCollector WhereElementIsElementType()
        {
            _elements = _elements.Where(x => x is ElementType);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            _elements = _elements.Where(x => !(x is ElementType));
            return this;
        }

        public IList<Element> ToElements() => _elements.ToList();
        public ICollection<ElementId> ToElementIds() => _elements.Select(x => x.Id).ToList();
        public Element FirstElement() => _elements.FirstOrDefault();
        public int GetElementCount() => _elements.Count();

        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
