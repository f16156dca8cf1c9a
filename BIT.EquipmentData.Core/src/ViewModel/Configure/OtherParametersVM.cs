/*
 * Manages parameter settings that are attached to classification grouping keys. Commands bound
 * from the view let the user add parameters chosen from the loaded shared parameter file, remove
 * rows, pick a classification value through the manager window, set how that value is used, or
 * clear it. Removing the last row of a grouping key inserts a placeholder row with an empty Id,
 * and adding real parameters under that key removes the placeholder again. Each row added to
 * Parameters gets a change handler. That handler copies a group, instance or default-value edit on
 * one selected row to the other rows in SelectedParameters. Failures while adding or picking are
 * shown in a message box instead of propagating.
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
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.EquipmentData.Core.UI.Configure;
using JALRANIX.BIT.EquipmentData.API.Localization;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using JALRANIX.BIT.StandardizedData.Core.UI;
using Telerik.Windows.Data;

namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure
{
    /// <summary>
    /// View Model for selecting strings to Grouping Keys
    /// </summary>
    public class OtherParametersVM : NotifyBase
    {
        /// <summary>
        /// Set to ":" by the constructor. It is passed to ParameterSetting whenever a
        /// classification value or use type is applied, so changing it affects later applications
        /// only.
        /// </summary>
        private string _separator;
        private readonly IDisplayUnitService _displayUnitService;
        /// <summary>
        /// Holds the row being edited between opening the manager window and reading its result
        /// after the window closes.
        /// </summary>
        private ParameterSetting _cmSetting;
        private readonly IManagerService _managerService;

        /// <summary>
        /// String that splits multiple classifications
        /// </summary>
        public string Separator
        {
            get => _separator;
            set
            {
                if (_separator == value) return;
                _separator = value;
                OnPropertyChanged(nameof(Separator));
            }
        }

        /// <summary>
        /// Collection of all user-defined parameters
        /// </summary>
        public ObservableCollection<ParameterSetting> Parameters { get; }

        /// <summary>
        /// Set of possible selections for the Revit parameter groups
        /// </summary>
        public ObservableCollection<RevitParameterGroupData> GroupOptions { get; }

        /// <summary>
        /// Collection of selected parameters
        /// </summary>
        public ObservableCollection<ParameterSetting> SelectedParameters { get; }
        
        /// <summary>
        /// Command - Select a classification value from the standardized data
        /// </summary>
        public ICommand CmdSelectFromStD { get; }

        /// <summary>
        /// Command - Set the StD Use Type to number
        /// </summary>
        public ICommand CmdSetStDUseTypeNumber { get; }

        /// <summary>
        /// Command - Set the StD Use Type to description
        /// </summary>
        public ICommand CmdSetStDUseTypeDescription { get; }

        /// <summary>
        /// Command - Set the StD Use Type to both
        /// </summary>
        public ICommand CmdSetStDUseTypeBoth { get; }

        /// <summary>
        /// Command - Clear the StD value
        /// </summary>
        public ICommand CmdClearStDValue { get; }

        /// <summary>
        /// Command - Add new parameter
        /// </summary>
        public ICommand CmdAddParameter { get; }

        /// <summary>
        /// Command - Remove parameter
        /// </summary>
        public ICommand CmdRemoveParameter { get; }

        /// <summary>
        /// Loaded Shared Parameter File
        /// </summary>
        public SharedParameterFileData SharedParameterFile { get; set; }

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="revitParameterGroupService">Service that returns parameter groups for Revit</param>
        public OtherParametersVM(IRevitParameterGroupService revitParameterGroupService, IDisplayUnitService displayUnitService, IManagerService managerService)
        {
            if (revitParameterGroupService == null)
            {
                throw new ArgumentNullException(nameof(revitParameterGroupService));
            }
            _displayUnitService = displayUnitService ?? throw new ArgumentNullException(nameof(displayUnitService));
            _managerService = managerService ?? throw new ArgumentNullException(nameof(managerService));

            // The group list is read from the service once, at construction.
            GroupOptions = new ObservableCollection<RevitParameterGroupData>(revitParameterGroupService.GetGroups());
            _separator = ":";
            Parameters = new ObservableCollection<ParameterSetting>();
            SelectedParameters = new ObservableCollection<ParameterSetting>();

            // Hooks every row that is added later, so that multi-selection edits can propagate.
            // Changes without NewItems, such as removals, return early.
            Parameters.CollectionChanged += (sender, args) =>
            {
                // Add notifications to any new added parameters
                if (args.NewItems == null || args.NewItems.Count <= 0)
                {
                    return;
                }

                foreach (var p in args.NewItems.OfType<ParameterSetting>())
                {
                    p.PropertyChanged += OnParameterOnPropertyChanged;
                }
            };

            // This command and the others that act on a single row require a ParameterSetting as
            // CommandParameter; any other value throws ArgumentException.
            CmdSelectFromStD = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException($"Command parameter should be of type {nameof(ParameterSetting)}");
                }
                SelectFromStandardizedData(setting);
            });

            CmdSetStDUseTypeNumber = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException($"Command parameter should be of type {nameof(ParameterSetting)}");
                }
                SetCmUseType(ClassificationValueUseTypes.Number, setting);
            });

            CmdSetStDUseTypeDescription = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException($"Command parameter should be of type {nameof(ParameterSetting)}");
                }
                SetCmUseType(ClassificationValueUseTypes.Description, setting);

            });
            CmdSetStDUseTypeBoth = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException($"Command parameter should be of type {nameof(ParameterSetting)}");
                }
                SetCmUseType(ClassificationValueUseTypes.NumberAndDescription, setting);
            });

            CmdClearStDValue = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException($"Command parameter should be of type {nameof(ParameterSetting)}");
                }
                ClearCmValues(setting);
            });

            // Here the CommandParameter is a Telerik grid group. Its first item supplies the
            // grouping key and display shared by the group. First() throws on an empty group, and
            // a non-group parameter leaves setting null and throws InvalidOperationException.
            CmdAddParameter = new RelayCommand(parameter =>
            {
                ParameterSetting setting = null;
                if (parameter is IGroup group)
                {
                    setting = group.Items.Cast<ParameterSetting>().First();
                }

                if (setting == null)
                {
                    throw new InvalidOperationException("Command parameter was not type IGroup or ParameterSetting was not found");
                }

                AddParameter(setting.GroupingKey, setting.GroupingDisplay);
            });

            CmdRemoveParameter = new RelayCommand(parameter =>
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException($"Command parameter should be of type {nameof(ParameterSetting)}");
                }
                RemoveParameter(setting);
            });
        }

        private void AddParameter(string groupKey, string groupDisplay)
        {
            // Any exception in this block ends in the error message box, including those thrown
            // deliberately for a missing file or an empty selection. A cancelled dialog returns
            // without a message.
            try
            {
                if (SharedParameterFile == null)
                {
                    throw new InvalidOperationException(EquipmentDataResources.Error_SharedParameterFileNullOnAdd);
                }

                var vm = new AddParameterVM();

                // The dialog offers every parameter from every group of the file, flattened into
                // one list.
                foreach (var param in SharedParameterFile.Groups.SelectMany(x => x.Parameters))
                {
                    vm.Parameters.Add(param);
                }

                var dlg = new Dlg_AddParameter(vm);
                var result = dlg.ShowDialog();
                // ShowDialog returns bool?, so both false and null are treated as a cancel.
                if (result != true)
                {
                    return;
                }

                if (!vm.SelectedParameters.Any())
                {
                    throw new InvalidOperationException(EquipmentDataResources.Error_NoParametersSelected);
                }

                // This prevents duplicates only within the same grouping key; the same parameter
                // can still appear under other keys. For example, if key K already has Id a and
                // the user selects a and b, only b is added.
                var existingParameterIds = Parameters
                    .Where(x => x.GroupingKey == groupKey)
                    .Select(x => x.Parameter.Id).ToList();

                foreach (var parameter in vm.SelectedParameters.Where(x => !existingParameterIds.Contains(x.Id)))
                {
                    var setting = new ParameterSetting(parameter)
                    {
                        GroupingKey = groupKey,
                        GroupingDisplay = groupDisplay
                    };

                    // Only number parameters get unit options. The display unit defaults to the
                    // first valid unit, or null when there is none.
                    if (parameter.ParameterType == ParameterTypes.Number)
                    {
                        setting.UnitOptions.AddRange(_displayUnitService.GetValidDisplayUnits(parameter.UnitTypeEnumValue));
                        setting.DisplayUnit = setting.UnitOptions.FirstOrDefault();
                    }

                    Parameters.Add(setting);
                }

                // Once a real parameter exists for the key, its Guid.Empty placeholder row is
                // dropped so it is no longer shown or counted.
                var placeholder = Parameters.FirstOrDefault(x =>
                    x.Parameter.Id == Guid.Empty && x.GroupingKey == groupKey);
                if (placeholder != null)
                {
                    Parameters.Remove(placeholder);
                }
            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(
                    CommonResources.Label_Error,
                    EquipmentDataResources.Error_ParameterAddFailed,
                    e.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Error,
                    null,
                    AutodeskMessagebox.AutodeskMessageboxResults.OK,
                    AutodeskMessagebox.AutodeskMessageboxResults.OK);
            }
        }

        private void RemoveParameter(ParameterSetting parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            var groupValue = parameter.GroupingKey;
            Parameters.Remove(parameter);

            // If this was the key's last row, a placeholder row keeps the grouping key present in
            // Parameters. The placeholder receives only GroupingKey, not GroupingDisplay.
            if (Parameters.All(x => x.GroupingKey != groupValue))
            {
                Parameters.Add(new ParameterSetting(SharedParameterData.GetPlaceholderParameterData()) { GroupingKey = groupValue });
            }
        }

        private void SelectFromStandardizedData(ParameterSetting setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            try
            {
                // The manager view model is reconfigured on each call: tab selection is updated,
                // tab enablement is set and single-apply mode is turned on before the window
                // opens.
                var vm = _managerService.GetManager();
                _managerService.UpdateTabSelection(vm, null);
                vm.SetTabEnable(false, true, false, false, false, false);
                vm.SingleApplyMode = true;
                var wnd = new Wnd_Manager(vm);
                // Stored before the modal dialog opens, so the result can be applied to this row
                // once the dialog returns.
                _cmSetting = setting;
                var result = wnd.ShowDialog();
                // Set back once the dialog closed, whether or not the pick then fails.
                vm.SingleApplyMode = false;
                // Anything other than an explicit false counts as acceptance, including a null
                // dialog result.
                if (result != false)
                {
                    if (_cmSetting == null)
                    {
                        throw new InvalidOperationException(CommonResources.Error_NullSetting);
                    }

                    var value = vm.SelectedSystem?.SelectedValue;
                    // A missing selected system or value throws, and the failure is reported
                    // through the message box below.
                    if (value == null) throw new Exception("No value was selected");
                    // Uses the current Separator, so the same pick can produce different stored
                    // text if the separator has changed.
                    _cmSetting.SetNewClassificationValue(value.Key, value.Description, Separator);
                }
            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(
                    CommonResources.Label_Error,
                    CommonResources.Error_SelectFromCMFailed,
                    e.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Error,
                    null,
                    AutodeskMessagebox.AutodeskMessageboxResults.OK,
                    AutodeskMessagebox.AutodeskMessageboxResults.OK);
            }
        }

        private void SetCmUseType(ClassificationValueUseTypes useType, ParameterSetting parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // The separator is passed along because the use type decides whether number and
            // description are combined.
            parameter.SetNewUseType(useType, Separator);
        }

        private void ClearCmValues(ParameterSetting setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            // An empty separator is passed as well, so the cleared value contains no leftover
            // separator text.
            setting.SetNewClassificationValue(string.Empty, string.Empty, string.Empty);
        }

        private void OnParameterOnPropertyChanged(object p, PropertyChangedEventArgs eventArgs)
        {
            // The cast holds because this handler is only attached to ParameterSetting rows in the
            // collection-changed hook.
            var parameter = (ParameterSetting)p;

            // Only edits to a row that is part of the current multi-selection are mirrored. Edits
            // to other rows stay local.
            if (!SelectedParameters.Contains(parameter))
            {
                return;
            }

            foreach (var target in SelectedParameters.Where(x => x != parameter))
            {
                // Only these three properties are copied to the other selected rows; changes to
                // any other property are ignored.
                switch (eventArgs.PropertyName)
                {
                    case nameof(parameter.RevitParameterGroup):
                        target.RevitParameterGroup = parameter.RevitParameterGroup;
                        break;


                    case nameof(parameter.Instance):
                        target.Instance = parameter.Instance;
                        break;

                    case nameof(parameter.DefaultValue):
                        target.DefaultValue = parameter.DefaultValue;
                        break;
                }
            }
        }
    }
}
