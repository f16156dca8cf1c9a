// Stand-in for Telerik's RadGridView: a plain WPF DataGrid with the members that the views use
// (SelectionChanged with Telerik's argument type, FilterDescriptors that filter the rows, Filtered).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class SelectionChangeEventArgs : EventArgs
    {
        public SelectionChangeEventArgs(IList addedItems, IList removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList AddedItems { get; }
        public IList RemovedItems { get; }
    }

    public class RadGridView : DataGrid
    {
        public RadGridView()
        {
            FilterDescriptors.CollectionChanged += (_, _) =>
            {
                // The filter is rebuilt only when descriptors are added or removed, so a later
                // change inside a descriptor does not refilter the rows here, unlike Telerik's
                // grid.
                Items.Filter = FilterDescriptors.Count == 0
                    ? null
                    : item => FilterDescriptors.All(descriptor => descriptor.SatisfiesFilter(item));
                Filtered?.Invoke(this, new GridViewFilteredEventArgs());
            };
        }

        public FilterDescriptorCollection FilterDescriptors { get; } = new();

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        public event EventHandler<GridViewFilteredEventArgs> Filtered;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.AddedItems, e.RemovedItems));
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewFilteredEventArgs : EventArgs
    {
    }
}

namespace Telerik.Windows.Data
{
    public interface IFilterDescriptor
    {
        bool SatisfiesFilter(object item);
    }

    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
        public void AddRange(IEnumerable<IFilterDescriptor> descriptors)
        {
            foreach (var descriptor in descriptors.ToList())
                Add(descriptor);
        }
    }

    /// <summary>A group of rows, as a grid's group header hands it on.</summary>
    public interface IGroup
    {
        object Key { get; }
        IEnumerable Items { get; }
    }
}
