// Stand-in for WPF's PresentationFramework, which Mono lacks: what the Model Checker's check results
// and report exporters reach at run time. A view sorts its items by its sort descriptions, as WPF's
// does; the value converters' interface and attribute, and a designer that is never in design mode.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace System.Windows.Data
{
    public partial class CollectionViewSource
    {
        public ComponentModel.SortDescriptionCollection SortDescriptions => ((CollectionView)View).SortDescriptions;
    }

    public partial class CollectionView
    {
        public ComponentModel.SortDescriptionCollection SortDescriptions { get; } = new ComponentModel.SortDescriptionCollection();

        private IEnumerable<object> Sorted(IEnumerable<object> items)
        {
            IOrderedEnumerable<object> ordered = null;
            foreach (var sort in SortDescriptions)
            {
                Func<object, object> key = x => x?.GetType().GetProperty(sort.PropertyName)?.GetValue(x);
                var descending = sort.Direction == ComponentModel.ListSortDirection.Descending;
                ordered = ordered == null
                    ? (descending ? items.OrderByDescending(key, Comparer<object>.Default) : items.OrderBy(key, Comparer<object>.Default))
                    : (descending ? ordered.ThenByDescending(key, Comparer<object>.Default) : ordered.ThenBy(key, Comparer<object>.Default));
            }

            return ordered ?? items;
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class ValueConversionAttribute : Attribute
    {
        public ValueConversionAttribute(Type sourceType, Type targetType)
        {
            SourceType = sourceType;
            TargetType = targetType;
        }

        public Type SourceType { get; }
        public Type TargetType { get; }
    }
}

namespace System.ComponentModel
{
    public static partial class DesignerProperties
    {
        public static bool GetIsInDesignMode(Windows.DependencyObject element) => false;
    }
}
