// Stand-in for WPF's PresentationFramework, which Mono lacks: only the collection view source that
// the classification data model builds, with a view that really filters. It is copied into the test
// output only; everything compiles against the real assembly, which wins from the GAC on Windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace System.Windows.Data
{
    public delegate void FilterEventHandler(object sender, FilterEventArgs e);

    public partial class FilterEventArgs : EventArgs
    {
        public FilterEventArgs(object item) => Item = item;
        public object Item { get; }
        public bool Accepted { get; set; } = true;
    }

    public partial class CollectionViewSource
    {
        private FilterEventHandler _filter;

        public object Source
        {
            get => View?.SourceCollection;
            set => View = new CollectionView((IEnumerable)value);
        }

        public ICollectionView View { get; private set; }

        /// <summary>
        /// As in WPF, the handlers become the view's filter.
        /// </summary>
        public event FilterEventHandler Filter
        {
            add
            {
                _filter += value;
                View.Filter = item =>
                {
                    var args = new FilterEventArgs(item);
                    _filter?.Invoke(this, args);
                    return args.Accepted;
                };
            }
            remove => _filter -= value;
        }
    }

    /// <summary>
    /// Keeps the items of its source that pass the filter. As in WPF, items that come or go are taken
    /// in or dropped at once, while the items already there are filtered again only on Refresh or a
    /// new filter.
    /// </summary>
    public partial class CollectionView : ICollectionView
    {
        private readonly IEnumerable _source;
        private Predicate<object> _filter;
        private List<object> _items;

        public CollectionView(IEnumerable source)
        {
            _source = source;
            Refresh();
            if (source is INotifyCollectionChanged changing)
            {
                changing.CollectionChanged += (sender, e) =>
                {
                    var added = e.NewItems?.Cast<object>().Where(Passes).ToList() ?? new List<object>();
                    _items = Sorted(e.Action == NotifyCollectionChangedAction.Reset
                        ? _source.Cast<object>().Where(Passes)
                        : _source.Cast<object>().Where(x => _items.Contains(x) || added.Contains(x)));
                };
            }
        }

        public Predicate<object> Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                Refresh();
            }
        }

        public IEnumerable SourceCollection => _source;

        public void Refresh() => _items = Sorted(_source.Cast<object>().Where(Passes));

        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        public bool Contains(object item) => _items.Contains(item);

        public bool IsEmpty => _items.Count == 0;

        private bool Passes(object item) => _filter == null || _filter(item);

        // Not called by the suite's code that runs here.
        public bool CanFilter => true;
        public bool CanGroup => false;
        public bool CanSort => false;
        public CultureInfo Culture { get; set; }
        public object CurrentItem => throw new NotSupportedException();
        public int CurrentPosition => throw new NotSupportedException();
        public ObservableCollection<GroupDescription> GroupDescriptions => throw new NotSupportedException();
        public ReadOnlyObservableCollection<object> Groups => throw new NotSupportedException();
        public bool IsCurrentAfterLast => throw new NotSupportedException();
        public bool IsCurrentBeforeFirst => throw new NotSupportedException();
        public event EventHandler CurrentChanged { add { } remove { } }
        public event CurrentChangingEventHandler CurrentChanging { add { } remove { } }
        public event NotifyCollectionChangedEventHandler CollectionChanged { add { } remove { } }
        public IDisposable DeferRefresh() => throw new NotSupportedException();
        public bool MoveCurrentTo(object item) => throw new NotSupportedException();
        public bool MoveCurrentToFirst() => throw new NotSupportedException();
        public bool MoveCurrentToLast() => throw new NotSupportedException();
        public bool MoveCurrentToNext() => throw new NotSupportedException();
        public bool MoveCurrentToPosition(int position) => throw new NotSupportedException();
        public bool MoveCurrentToPrevious() => throw new NotSupportedException();
    }
}
