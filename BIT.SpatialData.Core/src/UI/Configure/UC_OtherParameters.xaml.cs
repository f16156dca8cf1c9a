/*
 * Code-behind for a WPF user control: a left click opens the clicked element's context menu, and
 * grid selection changes are copied into the SelectedParameters collection of the
 * OtherParametersVM data context.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.SpatialData.Core.ViewModel.Configure;
using Telerik.Windows.Controls;

namespace JALRANIX.BIT.SpatialData.Core.UI.Configure
{
    /// <summary>
    ///     Interaction logic for UC_OtherParameters.xaml
    /// </summary>
    public partial class UC_OtherParameters : UserControl
    {
        public UC_OtherParameters()
        {
            InitializeComponent();
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement btn = sender as FrameworkElement;
            if (btn == null || btn.ContextMenu == null)
            {
                return;
            }

            // The context menu lies outside the element's visual tree, so it is given the
            // element's data context and placement target before opening, letting its bindings and
            // position follow the clicked element.
            btn.ContextMenu.DataContext = btn.DataContext;
            btn.ContextMenu.PlacementTarget = btn;
            btn.ContextMenu.IsOpen = true;
        }

        private void DataControl_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            RadGridView grid = sender as RadGridView;
            if (grid == null || !(DataContext is OtherParametersVM parametersVm))
                return;
            // Clearing first rebuilds the list from the grid's whole current selection, skipping
            // items that are not ParameterSetting.
            parametersVm.SelectedParameters.Clear();
            foreach (ParameterSetting parameter in grid.SelectedItems.OfType<ParameterSetting>())
            {
                parametersVm.SelectedParameters.Add(parameter);
            }
        }
    }
}
