// Stand-in for Telerik's grouped grid rows (Telerik.Windows.Data.IGroup), as Equipment Data's grid of
// parameters uses them: Telerik hands a group header its IGroup; a plain WPF grid groups through
// a CollectionViewSource and hands its header a CollectionViewGroup, which GroupWrapperConverter
// turns into an IGroup (the stand-in's own classes, for the views' XAML).
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Data
{
    /// <summary>A WPF group of rows seen as a Telerik group.</summary>
    public class GroupWrapper : IGroup
    {
        public GroupWrapper(CollectionViewGroup group)
        {
            Group = group ?? throw new ArgumentNullException(nameof(group));
        }

        public CollectionViewGroup Group { get; }
        public object Key => Group.Name;
        public IEnumerable Items => Group.Items;
    }

    public class GroupWrapperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is CollectionViewGroup group ? new GroupWrapper(group) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is GroupWrapper wrapper ? wrapper.Group : value;
    }
}
