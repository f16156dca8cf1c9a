/*
 * View model for a page of parameter rows whose values can be set from standardized data. Each
 * command takes a ParameterSetting as its parameter. One command opens the manager dialog so the
 * user can pick a classification value for that row. The others change the row's use type or clear
 * its value, using the current Separator. When rows are added to ParameterSettings, the view model
 * subscribes to their PropertyChanged. That way an edit to Value on one selected row is copied to
 * every other selected row.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.UI;
namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Execute
{
    public class OtherParameterSetupVM : NotifyBase
    {
        /// <summary>
        /// Defaults to ":" and is read each time a pick or use-type command runs. Clearing a value
        /// does not use it.
        /// </summary>
        private string _separator;
        /// <summary>
        /// Holds the row a pick is for while the modal manager dialog is open, so the chosen value
        /// goes to that row after the dialog returns.
        /// </summary>
        private ParameterSetting _cmSetting;
        private readonly IManagerService _managerService;

        public string Separator
        {
            get => _separator;
            set
            {
                if (_separator == value)
                    return;

                _separator = value;
                OnPropertyChanged(nameof(Separator));
            }
        }

        public ObservableCollection<FamilyParameterSetting> ParameterSettings { get; }
        public ObservableCollection<FamilyParameterSetting> SelectedParameters { get; }

        public ICommand CmdSelectFromStD { get; }
        public ICommand CmdSetStDUseTypeNumber { get; }
        public ICommand CmdSetStDUseTypeDescription { get; }
        public ICommand CmdSetStDUseTypeBoth { get; }
        public ICommand CmdClearStDValue { get; }

        public OtherParameterSetupVM(IManagerService managerService)
        {
            _managerService = managerService ?? throw new ArgumentNullException(nameof(managerService));

            _separator = ":";
            ParameterSettings = new ObservableCollection<FamilyParameterSetting>();
            SelectedParameters = new ObservableCollection<FamilyParameterSetting>();

            // Only additions are handled: on Remove or Reset, NewItems is null or empty and
            // nothing happens. A row added more than once is subscribed once per add.
            ParameterSettings.CollectionChanged += (sender, args) =>
            {
                if (args.NewItems == null || args.NewItems.Count <= 0)
                    return;

                foreach (var p in args.NewItems.OfType<FamilyParameterSetting>())
                {
                    p.ParameterSetting.PropertyChanged += OnParameterOnPropertyChanged;
                }
            };

            CmdSelectFromStD = new RelayCommand(parameter =>
            {
                // The pattern match rejects both null and other types, so a binding with the wrong
                // CommandParameter fails when the command runs, not when it is bound.
                if (!(parameter is ParameterSetting setting))
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");

                SelectFromStandardizedData(setting);
            });

            CmdSetStDUseTypeNumber = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");

                SetStDUseType(ClassificationValueUseTypes.Number, setting);
            });
            CmdSetStDUseTypeDescription = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");

                SetStDUseType(ClassificationValueUseTypes.Description, setting);
            });
            CmdSetStDUseTypeBoth = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");

                SetStDUseType(ClassificationValueUseTypes.Both, setting);
            });

            CmdClearStDValue = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");

                ClearStDValues(setting);
            });
        }

        private void SelectFromStandardizedData(ParameterSetting setting)
        {
            // This check sits outside the try, so a null setting propagates to the caller instead
            // of showing the error message box.
            if (setting == null)
                throw new ArgumentNullException(nameof(setting));

            try
            {
                // The manager is prepared before the dialog opens: its tab selection is updated,
                // only the second of the six tab flags is enabled, and single-apply mode is
                // switched on.
                var manager = _managerService.GetManager();
                _managerService.UpdateTabSelection(manager);
                manager.SetTabEnable(false, true, false, false, false, false);
                manager.SingleApplyMode = true;
                var wnd = new Wnd_Manager(manager);
                _cmSetting = setting;
                var result = wnd.ShowDialog();
                // SingleApplyMode is set back once the dialog closed, whether or not the pick
                // then fails.
                manager.SingleApplyMode = false;
                // ShowDialog returns a nullable bool, so both true and null count as accepted.
                // Only an explicit false skips the pick.
                if (result != false)
                {
                    if (_cmSetting == null)
                        throw new InvalidOperationException(CommonResources.Error_NullSetting);

                    // A missing SelectedSystem or SelectedValue both end up as this exception,
                    // which the catch below reports.
                    var value = manager.SelectedSystem?.SelectedValue;
                    if (value == null)
                        throw new Exception("No value was selected");

                    // On this page the rows' values are set, not their defaults.
                    _cmSetting.SetNewClassificationValue(value.Key, value.Description, Separator, false);
                }
            }
            catch (Exception e)
            {
                // Every failure inside the try lands here and is shown as a message box with the
                // exception text, not rethrown. This includes the null-setting and no-value cases
                // above.
                AutodeskMessagebox.Show(CommonResources.Label_Error, CommonResources.Error_SelectFromCMFailed, e.Message);
            }
        }

        private void SetStDUseType(ClassificationValueUseTypes useType, ParameterSetting parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            // The same false flag as a pick is passed, so use-type changes also act on the row's
            // value, not its default.
            parameter.SetNewUseType(useType, Separator, false);
        }

        private void ClearStDValues(ParameterSetting setting)
        {
            if (setting == null)
                throw new ArgumentNullException(nameof(setting));

            // Clearing passes empty strings for key, description and separator, so the current
            // Separator plays no part here.
            setting.SetNewClassificationValue(string.Empty, string.Empty, string.Empty, false);
        }

        private void OnParameterOnPropertyChanged(object p, PropertyChangedEventArgs eventArgs)
        {
            // The cast holds because this handler is subscribed only to ParameterSetting instances
            // from ParameterSettings.
            var parameter = (ParameterSetting) p;
            var selected = SelectedParameters.FirstOrDefault(x => x.ParameterSetting == parameter);
            // Changes on rows that are not currently selected are ignored, so only multi-selected
            // rows mirror each other.
            if (selected == null || !SelectedParameters.Contains(selected))
                return;

            // Update all other non-matching parameters
            foreach (var other in SelectedParameters.Where(x => x.ParameterSetting != parameter))
            {
                // Only Value changes are mirrored. For example, with rows A, B and C selected,
                // setting A.Value to 5 sets B.Value and C.Value to 5, and a change to any other
                // property copies nothing.
                if (eventArgs.PropertyName == nameof(ParameterSetting.Value))
                    other.ParameterSetting.Value = parameter.Value;
            }
        }
    }
}
