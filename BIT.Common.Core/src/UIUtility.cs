using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core.UI;

namespace JALRANIX.BIT.Common.Core
{
    public static class UIUtility
    {
        /// <summary>
        /// Shows the help dialog of the suite.
        /// </summary>
        public static void ShowHelp()
        {
            new Dlg_Help(new HelpVM()).ShowDialog();
        }

        /// <summary>
        /// Shows the about dialog of the suite.
        /// </summary>
        public static void ShowAbout()
        {
            new Dlg_About(new AboutVM()).ShowDialog();
        }

        /// <summary>
        /// Opens the link in the browser; when it can't be opened, a message box with the given
        /// title says so.
        /// </summary>
        public static void AttemptStartLink([Localizable(false)] string link, string title)
        {
            if (!Utility.TryNavigateToLink(link))
            {
                AutodeskMessagebox.Show(title, CommonResources.Warning_LinkError, link, AutodeskMessagebox.AutodeskMessageboxImages.Exclamation);
            }
        }

        /// <summary>
        /// Hands a wheel event that the element would use itself to its parent instead, so the view
        /// around it scrolls.
        /// </summary>
        public static void PassScrollingEventToParent(UIElement sender, RoutedEvent routedEvent, MouseWheelEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            e.Handled = true;
            var parent = VisualTreeHelper.GetParent(sender) as UIElement;
            parent?.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = routedEvent, Source = sender });
        }

        /// <summary>
        /// All elements of type <typeparamref name="T"/> below <paramref name="parent"/> in the visual
        /// tree, depth first.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var grandChild in FindVisualChildren<T>(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// The first element of type <typeparamref name="T"/> below <paramref name="parent"/> in the
        /// visual tree, or null.
        /// </summary>
        public static T GetFirstVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            return FindVisualChildren<T>(parent).FirstOrDefault();
        }
    }
}
