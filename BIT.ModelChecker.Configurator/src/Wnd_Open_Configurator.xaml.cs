/*
 * Dialog that picks a check set to open in the configurator, backed by an OpenVM built from the
 * injected services and settings. The user chooses from the recent, public and local list boxes,
 * or browses to an XML file. OK records the choice in the view model's recent list and closes with
 * DialogResult true, while Cancel returns false. During browsing, select-on-mouse-up is switched
 * off on all three list boxes. It is switched back on at once if the file dialog is cancelled, or
 * 500 ms after a file is chosen, through a one-shot timer marshalled to the UI thread.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using Microsoft.Win32;
using JetBrains.Annotations;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Services;
using JALRANIX.BIT.ModelChecker.Core.UI;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.Configurator
{
	public partial class Wnd_Open_Configurator
	{
		/// <summary>
		/// Passed to OpenVM and also used directly by exec_Browse to load the file the user picked.
		/// </summary>
		[NotNull]
		private readonly ICheckSetService _checkSetService;

		private readonly RoutedCommand _cmdBrowse = new RoutedCommand();
		private readonly RoutedCommand _cmdOk = new RoutedCommand();
		private readonly RoutedCommand _cmdCancel = new RoutedCommand();

		public Wnd_Open_Configurator([NotNull] ICheckSetService checkSetService, [NotNull] IConfigurationService configurationService, [NotNull] SettingsModelChecker settings)
		{
			// Contracts
			if (checkSetService == null) throw new ArgumentNullException("checkSetService");
			if (configurationService == null) throw new ArgumentNullException("configurationService");
			if (settings == null) throw new ArgumentNullException("settings");

			InitializeComponent();
			_checkSetService = checkSetService;
			DataContext = new OpenVM(_checkSetService, configurationService, CommonResources.Application_Title_Configurator_Short, settings);

			CommandBinding cb_Browse = new CommandBinding(_cmdBrowse, exec_Browse, avail_Always);
			// OK is the only command with a real availability check: it is enabled only while the
			// view model has a SelectedDb.
			CommandBinding cb_Ok = new CommandBinding(_cmdOk, exec_OK, avail_ValidData);
			CommandBinding cb_Cancel = new CommandBinding(_cmdCancel, exec_Cancel, avail_Always);
			CommandBindings.Add(cb_Browse);
			CommandBindings.Add(cb_Ok);
			CommandBindings.Add(cb_Cancel);

			BtnBrowse.Command = _cmdBrowse;
			BtnCancel.Command = _cmdCancel;
			BtnOk.Command = _cmdOk;
		}

		private void exec_Browse(object sender, ExecutedRoutedEventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog
			{
				CheckFileExists = true,
				DefaultExt = ".xml",
				Filter = MCResources.Label_DialogFilter_XmlFiles,
				Multiselect = false,
				Title = MCResources.Label_OpenConfigTitle
			};
			// Prevent the ListBoxes from changing their selected item while the dialog is open
			BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbRecent, false);
			BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbPublic, false);
			BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbLocal, false);
			// A cancelled dialog restores the selection behavior immediately; the success path
			// defers it to the timer below.
			if (dialog.ShowDialog() != true) { ResetListboxSelectionBehavior(); return; }

			if (DataContext is OpenVM vm)
			{
				// Change the current CheckSet in the ViewModel to the user selected CheckSet file
				vm.SelectedBrowse = _checkSetService.GetCheckSet(dialog.FileName);

				// Add the new CheckSet to the ViewModels MRU-list
				vm.UpdateRecent();
			}
			// Re-enable the selection behavior after a short delay
			var tmr = new System.Timers.Timer(500);
			// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
			tmr.Elapsed += Tmr_Elapsed;
			tmr.Start();
		}

		/// <summary>
		/// Reenable the checkset selection behavior
		/// </summary>
		private void ResetListboxSelectionBehavior()
		{
			BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbRecent, true);
			BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbPublic, true);
			BehaviorSelectOnMouseUp.SetShouldSelectItemOnMouseUp(LbLocal, true);
		}

		private void Tmr_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (!(sender is System.Timers.Timer tmr)) return;
			// The timer repeats by default, so stopping and disposing it on the first tick makes
			// it fire once.
			tmr.Stop(); tmr.Dispose();
			// The list-box properties belong to UI objects, so the reset is posted back to the
			// window's dispatcher.
			Dispatcher.BeginInvoke(new Action(ResetListboxSelectionBehavior));
		}

		private void exec_OK(object sender, ExecutedRoutedEventArgs e)
		{
			if (!(DataContext is OpenVM vm))
			{
				return;
			}

			// The file check applies only when the chosen set is the browsed one. Its file must
			// still exist and end in .xml, in any case. For example, "Sets.XML" passes, while a
			// file deleted since browsing shows the warning and keeps the dialog open.
			if (vm.SelectedDb == vm.SelectedBrowse && (!File.Exists(vm.SelectedDb.FilePath) || Path.GetExtension(vm.SelectedDb.FilePath).ToLower() != ".xml"))
			{
				AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, CommonResources.Warning_InvalidFileTitle, MCResources.Warning_InvalidFile, AutodeskMessagebox.AutodeskMessageboxImages.Warning);
				return;
			}

			// Add the selection to the ViewModels MRU-list
			vm.UpdateRecent();

			DialogResult = true;
			Close();
		}

		private void exec_Cancel(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void avail_Always(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
			e.Handled = true;
		}

		private void avail_ValidData(object sender, CanExecuteRoutedEventArgs e)
		{
			// A DataContext that is not an OpenVM also disables OK, through the null-conditional.
			e.CanExecute = (DataContext as OpenVM)?.SelectedDb != null;
			e.Handled = true;
		}

		#region Behavior

		private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (!(sender is ListBox elem))
			{
				return;
			}
			UIUtility.PassScrollingEventToParent(elem, ScrollViewer.MouseWheelEvent, e);
		}

		private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (!(DataContext is OpenVM vm))
			{ return; }
			if (!(sender is ListBoxItem item))
			{ return; }
			if (!(item.DataContext is CheckSet found))
			{ return; }

			// The lists are checked in the order public, local, recent, and the first one holding
			// the item wins. An item in both the public and recent lists therefore becomes
			// SelectedPublic.
			if (vm.PublicChecksets.Contains(found)) { vm.SelectedPublic = found; }
			else if (vm.LocalChecksets.Contains(found)) { vm.SelectedCompany = found; }
			else if (vm.RecentChecksets.Contains(found)) { vm.SelectedRecent = found; }

			// The dialog confirms only if that assignment made the item the view model's
			// SelectedDb. An item found in no list does nothing. Calling exec_OK directly bypasses
			// avail_ValidData, but SelectedDb is non-null here because it equals found.
			if (vm.SelectedDb != found) { return; }
			exec_OK(null, null);
		}

		#endregion
	}
}
