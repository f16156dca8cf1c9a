/*
 * Code-behind for the start control, which wires itself to a StartVM through DataContextChanged.
 * When the view model starts a browse, it sets ShouldSelectItemOnMouseUp to false on the recent,
 * public and private lists, and it sets it back to true half a second after the browse completes.
 * Double-clicking a list item selects that item's configuration on the view model. Wheel events
 * over a list are handed on to its parent.
 */
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.Core.ViewModel;
using TMR = System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALRANIX.BIT.Common.Core.UI
{
    /// <summary>
    /// Interaction logic for UC_ConfigureStart.xaml
    /// </summary>
    public partial class UC_ConfigureStart : UserControl
    {
        public UC_ConfigureStart()
        {
            InitializeComponent();

            DataContextChanged += UC_ConfigureStart_DataContextChanged;
        }

        /// <summary>
        /// Runs on every DataContext change. A context that is not a StartVM is ignored, and each
        /// StartVM seen here gets a new pair of handlers.
        /// </summary>
        private void UC_ConfigureStart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is StartVM vm))
            {
                return;
            }

            vm.BrowseStarted += (x, y) =>
            {
                API.ServiceContainer.CommonLogger.AddLine($"Setting behavior values", true);
                BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbRecent, false);
                BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbPublic, false);
                BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbPrivate, false);
                API.ServiceContainer.CommonLogger.AddLine($"Finished setting behavior values", true);
            };

            vm.BrowseComplete += (x, y) =>
            {
                // Elapsed fires on a thread-pool thread. The timer is stopped and disposed on its
                // first tick so it fires only once, and the list updates are marshalled back to
                // the UI thread through the Dispatcher, 500 ms after BrowseComplete.
                var tmr = new TMR.Timer(500);
                tmr.Elapsed += (timer, args) =>
                {
                    tmr.Stop();
                    tmr.Dispose();
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbRecent, true);
                        BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbPublic, true);
                        BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbPrivate, true);
                    }));
                };
                tmr.Start();
            };
        }

        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ListBoxItem item))
            {
                return;
            }

            if (!(item.DataContext is Configuration config))
            {
                return;
            }

            if (!(DataContext is StartVM vm))
            {
                return;
            }

            // Lists are checked in the order public, private, recent. A configuration present in
            // several lists is therefore selected as public, and an item found in none of them
            // changes nothing.
            if (vm.PublicConfigs.Contains(config))
            {
                vm.SelectedPublic = config;
                return;
            }

            if (vm.PrivateConfigs.Contains(config))
            {
                vm.SelectedPrivate = config;
                return;
            }

            if (vm.RecentConfigs.Contains(config))
            {
                vm.SelectedRecent = config;
            }
        }

        private void Listbox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(sender is ListBox listbox))
            {
                return;
            }

            // Hands the wheel event on to the list box's parent through UIUtility.
            UIUtility.PassScrollingEventToParent(listbox, MouseWheelEvent, e);
        }
    }
}
