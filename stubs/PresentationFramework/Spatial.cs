// Stand-in for WPF's PresentationFramework, which Mono lacks: the sort descriptions of a collection view
// source, which the Spatial Data view models set. The view keeps its items in that order.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace System.Windows.Data
{
    public partial class CollectionViewSource
    {
        public SortDescriptionCollection SortDescriptions => ((CollectionView)View).SortDescriptions;
    }

    public partial class CollectionView
    {
        private SortDescriptionCollection _sortDescriptions;

        public SortDescriptionCollection SortDescriptions
        {
            get
            {
                if (_sortDescriptions == null)
                {
                    _sortDescriptions = new SortDescriptionCollection();
                    ((INotifyCollectionChanged)_sortDescriptions).CollectionChanged += (sender, e) => Refresh();
                }

                return _sortDescriptions;
            }
        }

        /// <summary>
        /// The items ordered by the sort descriptions, the first one first; equal items keep their order.
        /// </summary>
        private List<object> Sorted(IEnumerable<object> items)
        {
            var list = items.ToList();
            if (_sortDescriptions == null || _sortDescriptions.Count == 0)
            {
                return list;
            }

            IOrderedEnumerable<object> sorted = null;
            foreach (var description in _sortDescriptions)
            {
                Func<object, object> key = item => item?.GetType().GetProperty(description.PropertyName)?.GetValue(item);
                bool descending = description.Direction == ListSortDirection.Descending;
                sorted = sorted == null
                    ? (descending ? list.OrderByDescending(key, Comparer<object>.Default) : list.OrderBy(key, Comparer<object>.Default))
                    : (descending ? sorted.ThenByDescending(key, Comparer<object>.Default) : sorted.ThenBy(key, Comparer<object>.Default));
            }

            return sorted.ToList();
        }
    }
}
