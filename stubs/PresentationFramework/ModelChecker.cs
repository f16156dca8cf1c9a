// Stand-in for WPF's PresentationFramework, which Mono lacks: what the Model Checker's check results
// and report exporters reach at run time: the value converters' interface and attribute, and a designer
// that is never in design mode. (Views sort by their sort descriptions: see Spatial.cs.)
using System.Globalization;

namespace System.Windows.Data
{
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
