// Stand-in for WPF's CompositeCollection and CollectionContainer, which Mono lacks: ManagerVM joins its
// tabs and its databases with them. Here the composite itself lists the items of its containers one
// after the other, as WPF's view of a composite does.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Data
{
    public partial class CompositeCollection : IEnumerable
    {
        private readonly List<object> _items = new List<object>();

        public int Add(object newItem)
        {
            _items.Add(newItem);
            return _items.Count - 1;
        }

        public IEnumerator GetEnumerator() =>
            _items.SelectMany(x => x is CollectionContainer c ? c.Collection.Cast<object>() : new[] { x }).GetEnumerator();
    }

    public partial class CollectionContainer
    {
        public IEnumerable Collection { get; set; }
    }
}
