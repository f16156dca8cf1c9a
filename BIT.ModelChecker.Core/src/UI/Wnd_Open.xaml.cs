/*
 * Hosts the OpenVM dialog. The constructor binds the view model and subscribes to its close and
 * select-on-mouse-up events. The list box handlers forward wheel scrolling, and turn a
 * double-click into a selection followed by the OK command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.Common.Core;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
	public partial class Wnd_Open
	{
		/// <summary>Initializes a new instance of the <see cref="Wnd_Open" /> class.</summary>
		public Wnd_Open([NotNull] OpenVM vm)
		{
			if (vm == null)
			{
				throw new ArgumentNullException(nameof(vm));
			}

			InitializeComponent();
			// Assigning DialogResult closes a modally shown window, so the view model's true or
			// false becomes the result of ShowDialog.
			vm.CloseDialog += result => DialogResult = result;
            // Dispatcher.Invoke runs the update on the window's thread, so the view model may
            // raise this event from another thread.
            vm.SetSelectOnMouseUp += (sender, select) => Dispatcher.Invoke(() => SetSelectOnMouseUpBehavior(select));
            DataContext = vm;
		}

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
            if (sender is ListBox listBox)
            {
                Common.Core.UIUtility.PassScrollingEventToParent(listBox, ListBox.MouseWheelEvent, e);
            }
        }

		private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
            if (this.DataContext is OpenVM openVM 
                && sender is ListBoxItem listBoxItem 
                && listBoxItem.DataContext is CheckSet checkSet)
			{
                // The collections are checked in this order, and only the first one holding the
                // check set gets its selection changed.
                if (openVM.PublicChecksets.Contains(checkSet))
                {
                    openVM.SelectedPublic = checkSet;
				}
                else if (openVM.LocalChecksets.Contains(checkSet))
				{
                    openVM.SelectedCompany = checkSet;
                }
                else if (openVM.RecentChecksets.Contains(checkSet))
				{
                    openVM.SelectedRecent = checkSet;
                }

                // OK runs only when OpenVM's SelectedDb now equals the clicked check set.
                if (openVM.SelectedDb == checkSet)
                {
                    openVM.CmdOk.Execute(null);
                }
            }
        }

        private void SetSelectOnMouseUpBehavior(bool selectValue)
		{
            BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbRecent, selectValue);
            BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbPublic, selectValue);
            BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbLocal, selectValue);
        }
    }
}
