/*
 * Code-behind for the database selection list control, which expects a SetupVM as its data context
 * and otherwise ignores input. A routed command on the browse button calls Browse with
 * select-on-mouse-up briefly turned off on the three lists. A new-button click calls New with the
 * row's database, and a double-click selects the row's database and raises SelectionChanged. Wheel
 * input at the top or bottom of a list is passed on to the list's outer container.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.Common.Core;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core
{
	public partial class UC_ClassificationDatabaseListSelection : UserControl
	{
		/// <summary>
		/// Private command bound in the constructor, so only this control's browse button runs
		/// Exec_Browse.
		/// </summary>
		private readonly RoutedCommand _cmdBrowse = new RoutedCommand();
		/// <summary>
		/// Raised only by a double-click that makes the clicked database the effective SelectedDb.
		/// </summary>
		public event EventHandler SelectionChanged;

		public UC_ClassificationDatabaseListSelection()
		{
			InitializeComponent();
			CommandBinding cmdBinding = new CommandBinding(_cmdBrowse, Exec_Browse);
			CommandBindings.Add(cmdBinding);
			BtnBrowse.Command = _cmdBrowse;
		}
		
		private void Exec_Browse(object sender, ExecutedRoutedEventArgs e)
		{
			if (!(DataContext is SetupVM dataContext)) return;
			// Turned off before the dialog opens and turned back on by the timer below.
			BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbRecent, false);
			BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbPublic, false);
			BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbLocal, false);
			dataContext.Browse();
			// System.Timers fires on a thread-pool thread, so the re-enable calls are marshalled to
			// the UI thread. The 500 ms delay lets stray mouse events pass first.
			Timer tmr = new Timer(500);
			tmr.Elapsed += (timer, args) =>
			{
				tmr.Stop();
				tmr.Dispose();
				Dispatcher.BeginInvoke(new Action(() =>
				{
					BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbRecent, true);
					BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbPublic, true);
					BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbLocal, true);
				}));
			};
			tmr.Start();
		}

		private void btn_New_Click(object sender, RoutedEventArgs e)
		{
			if (!(DataContext is SetupVM dataContext)) return;
			if (!(sender is Button btn)) return;
			if (!(btn.DataContext is ClassificationDatabase data)) return;
			dataContext.New(data);
		}

		private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (!(DataContext is SetupVM dataContext)) return;
			if (!(sender is ListBoxItem lbi)) return;
			if (!(lbi.DataContext is ClassificationDatabase selectedDb)) return;
			// Lists are checked in the order public, company, recent; an item found in none of
			// them changes no selection.
			if (dataContext.PublicDbs.Contains(selectedDb)) dataContext.SelectedPublic = selectedDb;
			else if (dataContext.CompanyDbs.Contains(selectedDb)) dataContext.SelectedCompany = selectedDb;
			else if (dataContext.RecentDbs.Contains(selectedDb)) dataContext.SelectedRecent = selectedDb;
			// Guards against an item that matched no list, so SelectionChanged fires only when the
			// double-clicked database is the one now selected.
			if (dataContext.SelectedDb != selectedDb) return;
			SelectionChanged?.Invoke(this, new EventArgs());
		}

		private void Listbox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (!(sender is ListBox lb)) return;
			if (e.Handled) return;
			
			ScrollViewer scrollViewer = lb.FindVisualChildren<ScrollViewer>().OfType<ScrollViewer>().FirstOrDefault();
			if (scrollViewer == null) return;

			// A positive Delta scrolls up. The event is taken over only at the top edge; otherwise
			// returning lets the list scroll itself.
			if (e.Delta > 0)
			{
				if (Math.Abs(scrollViewer.VerticalOffset) <= API.Constants.FloatingPointTolerance)
				{
					e.Handled = true;
				}
				else
				{
					return;
				}
			}
			else
			{
				// Bottom edge check. Example: extent 300 and viewport 100 give a limit of 200, so
				// an offset of 200 forwards the wheel.
				if (scrollViewer.VerticalOffset >= scrollViewer.ExtentHeight - scrollViewer.ViewportHeight)
				{
					e.Handled = true;
				}
				else
				{
					return;
				}
			}

			// A fresh bubbling MouseWheel event is raised on the scroll viewer's parent so an
			// enclosing scroller can move. The original was marked handled so the list does not
			// consume it.
			MouseWheelEventArgs newArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
			{
				RoutedEvent = MouseWheelEvent,
				Source = sender
			};
			(scrollViewer.Parent as UIElement)?.RaiseEvent(newArgs);
		}
	}
}
