/*
 * Code-behind for a modal contact editor. It binds the window to a ContactDialogVM and wires the
 * New, Save, Save-and-close and Cancel routed commands to the buttons and keyboard shortcuts.
 * Contact validation runs whenever the view model raises ValidateContacts or the list selection
 * changes. The dialog ends by setting DialogResult, and closing with unsaved changes asks Yes/No
 * first. Two converters of the same class, differing only in Invert, split AllFields into required
 * and optional field lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using JetBrains.Annotations;
using JALRANIX.BIT.COBie.API.Services;
using JALRANIX.BIT.COBie.API.Services.Implementation;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.Core.Converters;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.COBie.API.Localization;

namespace JALRANIX.BIT.COBie.Core.Contacts
{
	/// <summary>
	/// Interaction logic for Wnd_Contacts.xaml
	/// </summary>
	public partial class Wnd_Contacts : Window
	{
		#region Members
		[NotNull] private readonly ContactDialogVM _vm;
		/// <summary>
		/// Invert false: used for the required-fields list.
		/// </summary>
		[NotNull] private readonly JALRANIX.BIT.COBie.Core.Converters.ConvRequiredFields _requiredConverter;
		/// <summary>
		/// Invert true: the same requirement check turned around, used for the optional-fields
		/// list.
		/// </summary>
		[NotNull] private readonly JALRANIX.BIT.COBie.Core.Converters.ConvRequiredFields _optionalConverter;
		[NotNull] private readonly IContactValidator _contactValidator;

		private readonly RoutedCommand _cmdNew = new RoutedCommand();
		private readonly RoutedCommand _cmdSave = new RoutedCommand();
		private readonly RoutedCommand _cmdSaveClose = new RoutedCommand();
		private readonly RoutedCommand _cmdCancel = new RoutedCommand();
		#endregion Members

		public Wnd_Contacts([NotNull] ContactDialogVM vm, [NotNull] SettingManager settings)
		{
			if (vm == null)
				throw new ArgumentNullException("vm");

			// The converters are built before InitializeComponent because the Initialized handlers
			// hand them to bindings, so they must exist before any such control is created.
			_requiredConverter = new JALRANIX.BIT.COBie.Core.Converters.ConvRequiredFields { Invert = false, FieldRequirementService = new FieldRequirementService(settings) };
			_optionalConverter = new JALRANIX.BIT.COBie.Core.Converters.ConvRequiredFields { Invert = true, FieldRequirementService = new FieldRequirementService(settings) };

			InitializeComponent();

			_vm = vm;
			DataContext = _vm;

			_contactValidator = new ContactValidator(new FieldRequirementService(settings));
			// The view model can ask for validation through this event without knowing about the
			// validator.
			_vm.ValidateContacts += () =>
			{
				_contactValidator.DoContactValidation(_vm.Contacts);
			};

			_cmdNew.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
			_cmdSave.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));
			// Escape runs the same path as the Cancel button, so closing with unsaved changes
			// still asks first.
			_cmdCancel.InputGestures.Add(new KeyGesture(Key.Escape));

			var exB_New = new CommandBinding(_cmdNew, exec_New, Avail_Always);
			// Only Save depends on state. Save-and-close stays enabled and leaves the window open
			// when saving fails.
			var exB_Save = new CommandBinding(_cmdSave, exec_Save, Avail_IsEditing);
			var exB_SaveClose = new CommandBinding(_cmdSaveClose, exec_SaveClose, Avail_Always);
			var exB_Cancel = new CommandBinding(_cmdCancel, exec_Cancel, Avail_Always);
			CommandBindings.Add(exB_New);
			CommandBindings.Add(exB_Save);
			CommandBindings.Add(exB_SaveClose);
			CommandBindings.Add(exB_Cancel);

			BtnNew.Command = _cmdNew;
			BtnSave.Command = _cmdSave;
			BtnSaveClose.Command = _cmdSaveClose;
			BtnCancel.Command = _cmdCancel;



			// Contacts[0] must exist before it is selected. An empty list gets one new contact
			// first.
			if (!_vm.Contacts.Any()) { _vm.CreateNewContact(); }
			_vm.EditingContact = _vm.Contacts[0];
			// Clean runs last, after the setup steps above.
			_vm.Clean();
		}

		#region Events
		//Commmand Bindings
		private void exec_New(object sender, ExecutedRoutedEventArgs e)
		{
			_vm.CreateNewContact();
		}

		private void exec_Save(object sender, ExecutedRoutedEventArgs e)
		{
			_vm.SaveCurrent();
		}

		private void exec_SaveClose(object sender, ExecutedRoutedEventArgs e)
		{
			// A false result from SaveCurrent returns early, so the window stays open with the
			// edits intact.
			if (!_vm.SaveCurrent())
				return;

			// Setting DialogResult closes the dialog. Window_Closing then sees true and skips the
			// unsaved-changes prompt.
			DialogResult = true;
		}

		private void exec_Cancel(object sender, ExecutedRoutedEventArgs e)
		{
			// DialogResult false also closes the window, but Window_Closing still prompts if
			// IsDirty is set.
			DialogResult = false;
		}

		private void Avail_Always(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
			// Marking the event handled stops the CanExecute query from routing further.
			e.Handled = true;
		}

		private void Avail_IsEditing(object sender, CanExecuteRoutedEventArgs e)
		{
			// Save is disabled unless edit mode is on and a contact is selected. For example,
			// EditMode true with EditingContact null gives false.
			e.CanExecute = _vm.EditMode && _vm.EditingContact != null;
			e.Handled = true;
		}

		private void btn_CMSelect_Click(object sender, RoutedEventArgs e)
		{
			// With no contact selected the classification picker is not opened.
			if (_vm.EditingContact == null)
				return;
			
			_vm.GetClassification(_vm.EditingContact);
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// An accepted dialog, or one with no changes, closes without asking.
			if (DialogResult == true || !_vm.IsDirty)
				return;
			
			// Only an explicit No cancels the close. Yes or the dismiss result (Cancel) lets the
			// window close and discards the changes.
			if (AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short, CobieResources.Warning_ContactsLoseChangesTitle, CobieResources.Warning_ContactsLoseChanges, AutodeskMessagebox.AutodeskMessageboxImages.Warning, new List<AutodeskMessagebox.AutodeskMessageboxResults> { AutodeskMessagebox.AutodeskMessageboxResults.Yes, AutodeskMessagebox.AutodeskMessageboxResults.No }, AutodeskMessagebox.AutodeskMessageboxResults.Cancel, AutodeskMessagebox.AutodeskMessageboxResults.Cancel) == AutodeskMessagebox.AutodeskMessageboxResults.No)
				e.Cancel = true;
		}


		private void BtnRemove_Click(object sender, RoutedEventArgs e)
		{
			var btn = sender as Button;
			if (btn == null)
				return;

			// The remove button sits inside a templated row whose DataContext is the contact to
			// delete. Any other sender is ignored.
			var contact = btn.DataContext as Contact;
			if (contact == null)
				return;

			_vm.RemoveContact(contact);
		}

		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Selecting another contact re-validates the whole Contacts collection, not just the
			// new selection.
			_contactValidator.DoContactValidation(_vm.Contacts);
		}
		#endregion Events

		private void RequiredItemsControl_OnInitialized(object sender, EventArgs e)
		{
			var itemsControl = sender as ItemsControl;
			if (itemsControl == null)
				return;

			SetItemsBinding(itemsControl, _requiredConverter);
		}

		private void OptionalItemsControl_OnInitialized(object sender, EventArgs e)
		{
			var itemsControl = sender as ItemsControl;
			if (itemsControl == null)
				return;

			SetItemsBinding(itemsControl, _optionalConverter);
		}

		private void SetItemsBinding(ItemsControl ic, IValueConverter converter)
		{
			// Binds ItemsSource to AllFields on the inherited DataContext, so the converter
			// decides which fields each list shows.
			var binding = new Binding("AllFields") { Converter = converter };
			ic.SetBinding(ItemsControl.ItemsSourceProperty, binding);
		}
	}
}
