/*
 * Code-behind for the help content. Hyperlinks are opened through Utility.TryNavigateToLink, and a
 * left click on an element that has a context menu opens that menu anchored to the element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace JALRANIX.BIT.Common.Core.UI
{
    public partial class UC_HelpDialogCore : UserControl
    {
        public UC_HelpDialogCore()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Utility.TryNavigateToLink(e.Uri.AbsoluteUri);
        }
        
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Elements without a context menu ignore the click.
            if (sender is FrameworkElement fe && fe.ContextMenu != null)
            {
                fe.ContextMenu.PlacementTarget = fe;
                fe.ContextMenu.IsOpen = true;
            }
        }
    }
}
