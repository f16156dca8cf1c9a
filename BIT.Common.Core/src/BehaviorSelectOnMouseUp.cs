using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALRANIX.BIT.Common.Core
{
    /// <summary>
    /// Lets a list select the item under the mouse when the button is released, also where a button
    /// inside the item took the press.
    /// </summary>
    public static class BehaviorSelectOnMouseUp
    {
        public static readonly DependencyProperty ShouldSelectItemOnMouseUpProperty = DependencyProperty.RegisterAttached(
            "ShouldSelectItemOnMouseUp", typeof(bool), typeof(BehaviorSelectOnMouseUp), new PropertyMetadata(false, OnShouldSelectItemOnMouseUpChanged));

        public static void SetShouldSelectItemOnMouseUp(DependencyObject element, bool value)
        {
            // The views switch it back on from a timer thread, so the value is set on the element's
            // own thread.
            element.Dispatcher.Invoke(() => element.SetValue(ShouldSelectItemOnMouseUpProperty, value));
        }

        private static void OnShouldSelectItemOnMouseUpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ItemsControl list))
            {
                return;
            }

            list.PreviewMouseLeftButtonUp -= SelectItemUnderMouse;
            if ((bool)e.NewValue)
            {
                list.PreviewMouseLeftButtonUp += SelectItemUnderMouse;
            }
        }

        private static void SelectItemUnderMouse(object sender, MouseButtonEventArgs e)
        {
            if (ItemsControl.ContainerFromElement((ItemsControl)sender, e.OriginalSource as DependencyObject) is ListBoxItem item)
            {
                item.IsSelected = true;
            }
        }
    }
}
