/*
 * Wires four routed commands to the main configurator window's Cancel, Save, Save As and Finish
 * buttons, each one always enabled. The save actions work on the ConfiguratorVM held in
 * DataContext. Save and Save As do nothing while it has no ActiveCheckSet. On closing,
 * ConfiguratorShared.CheckConfigDirty decides whether the close goes ahead and whether to save
 * first. Selecting the preview tab makes the view model regenerate its preview.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using JALRANIX.BIT.Common.Core;
using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.Configurator
{
	public partial class Wnd_Main
	{
		/// <summary>
		/// Of the four commands, only _cmdSave gets a keyboard shortcut (Ctrl+S), which is added in
		/// the constructor.
		/// </summary>
		private readonly RoutedCommand _cmdCancel = new RoutedCommand();
		private readonly RoutedCommand _cmdSave = new RoutedCommand();
		private readonly RoutedCommand _cmdSaveAs = new RoutedCommand();
		private readonly RoutedCommand _cmdSaveClose = new RoutedCommand();

		public Wnd_Main([NotNull] ConfiguratorVM vm)
		{
			InitializeComponent();
			DataContext = vm;

			_cmdSave.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));

			CommandBinding cb_Cancel = new CommandBinding(_cmdCancel, exec_Cancel, avail_Always);
			CommandBinding cb_Save = new CommandBinding(_cmdSave, exec_Save, avail_Always);
			CommandBinding cb_SaveAs = new CommandBinding(_cmdSaveAs, exec_SaveAs, avail_Always);
			CommandBinding cb_SaveClose = new CommandBinding(_cmdSaveClose, exec_SaveClose, avail_Always);
			CommandBindings.Add(cb_Cancel);
			CommandBindings.Add(cb_Save);
			CommandBindings.Add(cb_SaveAs);
			CommandBindings.Add(cb_SaveClose);

			BtnCancel.Command = _cmdCancel;
			BtnSave.Command = _cmdSave;
			BtnSaveAs.Command = _cmdSaveAs;
			BtnFinish.Command = _cmdSaveClose;
		}

		private void exec_Cancel(object sender, ExecutedRoutedEventArgs e)
		{
			Close();
		}

		private void exec_Save(object sender, ExecutedRoutedEventArgs e)
		{
			if (!(DataContext is ConfiguratorVM vm) || vm.ActiveCheckSet == null) return;
			vm.Save();
		}

		private void exec_SaveAs(object sender, ExecutedRoutedEventArgs e)
		{
			if (!(DataContext is ConfiguratorVM vm) || vm.ActiveCheckSet == null) return;
			vm.SaveAs();
		}

		private void exec_SaveClose(object sender, ExecutedRoutedEventArgs e)
		{
			// Unlike exec_Save, this does not check ActiveCheckSet before calling Save, and it
			// closes the window after Save returns.
			if (!(DataContext is ConfiguratorVM vm)) return;
			vm.Save();
			Close();
		}

		private void avail_Always(object sender, CanExecuteRoutedEventArgs e)
		{
			// Marking the query handled stops it routing further, so these commands stay enabled
			// whatever else is in the tree.
			e.CanExecute = true;
			e.Handled = true;
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (!(DataContext is ConfiguratorVM vm) || vm.ActiveCheckSet == null) return;

			// A false return cancels the close. toSave is read separately, so a save can run
			// whether or not the window then closes. exec_Save is called with nulls because it
			// reads neither argument.
			if (!ConfiguratorShared.CheckConfigDirty(vm.ActiveCheckSet, out bool toSave))
			{ e.Cancel = true; }

			if (toSave) exec_Save(null, null);
		}

		private void AutodeskTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!(sender is AutodeskTabControl tabControl)) return;
			if (!(tabControl.SelectedItem is AutodeskTabItem selectedTabItem)) return;
			// The preview tab is found by comparing the header text with the localized label, so
			// renaming that header or label stops the regeneration.
			if (!(DataContext is ConfiguratorVM vm) || vm.ActiveCheckSet == null) return;

			//Skip if do not have enough information to construct the preview
			//Calculate the preview whenever user selectes preview tab
			if (selectedTabItem.Header.ToString() == MCResources.Label_ConfiguratorTab_Preview)
			{ vm.RegeneratePreview(); }
		}
	}
}
