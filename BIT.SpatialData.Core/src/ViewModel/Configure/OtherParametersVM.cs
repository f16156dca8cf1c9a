/*
 * View model for the wizard step that edits extra parameter settings. It offers Revit parameter
 * groups as choices and a separator that defaults to ":". Its commands assign, change or clear a
 * classification value on a single ParameterSetting, picked through the classification manager
 * window. When several parameters are selected together, a change to the group or default value of
 * one is copied to the others.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.SpatialData.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.UI;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using AutodeskMessagebox = JALRANIX.BIT.Common.Core.AutodeskMessagebox;
using ValueEntry = JALRANIX.BIT.ClassificationManager.API.DataModel.ValueEntry;

namespace JALRANIX.BIT.SpatialData.Core.ViewModel.Configure
{
    public class OtherParametersVM : NotifyBase
    {
        private string _separator;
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

        public ObservableCollection<ParameterSetting> Parameters { get; }
        public ObservableCollection<RevitParameterGroupData> GroupOptions { get; }

        public ObservableCollection<ParameterSetting> SelectedParameters { get; }

        public ICommand CmdSelectFromStD { get; }
        public ICommand CmdSetStDUseTypeNumber { get; }
        public ICommand CmdSetStDUseTypeDescription { get; }
        public ICommand CmdSetStDUseTypeBoth { get; }
        public ICommand CmdClearStDValue { get; }
        private readonly IManagerService _managerService;

        /// <summary>
        /// The group service is only used here to fill GroupOptions once, so later changes in the
        /// service are not reflected.
        /// </summary>
        public OtherParametersVM(IRevitParameterGroupService revitParameterGroupService, IManagerService managerService)
        {
            if (revitParameterGroupService==null)
            {
                throw new ArgumentNullException(nameof(revitParameterGroupService));
            }
            _managerService = managerService ?? throw new ArgumentNullException(nameof(managerService));
            GroupOptions =
                new ObservableCollection<RevitParameterGroupData>(revitParameterGroupService.GetGroups());
            SelectedParameters = new ObservableCollection<ParameterSetting>();
            _separator = ":";

            Parameters = new ObservableCollection<ParameterSetting>();
            // Each newly added parameter is subscribed to the change handler; events without new
            // items, such as Clear, change nothing here.
            Parameters.CollectionChanged += delegate (object _, NotifyCollectionChangedEventArgs args)
            {
                if (args.NewItems == null || args.NewItems.Count <= 0)
                    return;
                foreach (var newParameter in args.NewItems.OfType<ParameterSetting>())
                    newParameter.PropertyChanged += OnParameterOnPropertyChanged;
            };

            // Every command requires its command parameter to be a ParameterSetting and throws
            // ArgumentException otherwise, null included.
            CmdSelectFromStD = new RelayCommand(delegate(object parameter)
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");
                }
                SelectFromStandardizedData(setting);
            });
            CmdSetStDUseTypeNumber = new RelayCommand(delegate(object parameter)
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");
                }
                SetStDUseType(ClassificationValueUseTypes.Number, setting);
            });
            CmdSetStDUseTypeDescription = new RelayCommand(delegate(object parameter)
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");
                }
                SetStDUseType(ClassificationValueUseTypes.Description, setting);
            });
            CmdSetStDUseTypeBoth = new RelayCommand(delegate(object parameter)
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");
                }
                SetStDUseType(ClassificationValueUseTypes.Both, setting);
            });
            CmdClearStDValue = new RelayCommand(delegate(object parameter)
            {
                if (!(parameter is ParameterSetting setting))
                {
                    throw new ArgumentException("Command parameter should be of type ParameterSetting");
                }
                ClearStDValues(setting);
            });
        }

        /// <summary>
        /// Opens the manager window in single apply mode with only the first tab flag set, then
        /// writes the chosen key and description into the setting, joined by the current Separator.
        /// </summary>
        private void SelectFromStandardizedData(ParameterSetting setting)
        {
            try
            {
                var manager = _managerService.GetManager();
                _managerService.UpdateTabSelection(manager);
                manager.SetTabEnable(true, false, false, false, false, false);
                manager.SingleApplyMode = true;
                var wndSelect = new Wnd_Manager(manager);
                // The target setting is held in _cmSetting while the modal window is open, then
                // read back once it closes.
                _cmSetting = setting;
                var result = wndSelect.ShowDialog();
                // Resets the manager, whether or not the pick then fails, so its later uses run
                // outside single apply mode.
                manager.SingleApplyMode = false;
                // A dialog result of true or null both count as accepted; only an explicit false
                // skips the update.
                if (result != false)
                {
                    if (_cmSetting == null)
                    {
                        throw new InvalidOperationException(CommonResources.Error_NullSetting);
                    }

                    // Only a ValueEntry as the selected system's value is used; anything else,
                    // including no selected system, raises an error that the catch shows to the
                    // user.
                    if (manager.SelectedSystem?.SelectedValue is ValueEntry v)
                    {
                        _cmSetting.SetNewClassificationValue(v.Key, v.Description, Separator, true);
                    }
                    else
                    {
                        throw new Exception("No value was selected");
                    }
                }
            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_SD_Short,
                    CommonResources.Error_SelectFromCMFailed, e.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Error);
            }

        }
        /// <summary>
        /// Set by SelectFromStandardizedData just before its dialog opens and read after it closes.
        /// </summary>
        private ParameterSetting _cmSetting;
        private void SetStDUseType(ClassificationValueUseTypes useType, ParameterSetting parameter)
        {
            if (parameter is null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }
            // Switches between number, description or both, using the current Separator.
            parameter.SetNewUseType(useType, Separator, true);
        }
        private void ClearStDValues(ParameterSetting setting)
        {
            if (setting is null)
            {
                throw new ArgumentNullException(nameof(setting));
            }
            // Empty key, description and separator reset the classification value.
            setting.SetNewClassificationValue(string.Empty, string.Empty, string.Empty, true);
        }

        /// <summary>
        /// Syncs edits across a multi-selection: for example, if A, B and C are selected and A's
        /// DefaultValue becomes "x", B and C are set to "x". Parameters not in SelectedParameters
        /// are ignored, and only RevitParameterGroup and DefaultValue are copied.
        /// </summary>
        private void OnParameterOnPropertyChanged(object p, PropertyChangedEventArgs eventArgs)
        {
            var parameter = (ParameterSetting) p;
            if (!SelectedParameters.Contains(parameter)) return;
            foreach (var otherParameter in SelectedParameters
                .Where(x => x != parameter))
                switch (eventArgs.PropertyName)
                {
                    case nameof(ParameterSetting.RevitParameterGroup):
                        otherParameter.RevitParameterGroup = parameter.RevitParameterGroup;
                        break;
                    case nameof(ParameterSetting.DefaultValue):
                        otherParameter.DefaultValue = parameter.DefaultValue;
                        break;
                }
        }
    }
}
