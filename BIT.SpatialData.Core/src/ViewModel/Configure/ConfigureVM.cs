/*
 * Runs a five-page setup wizard that builds a SpatialDataConfig from scratch, from a config file
 * picked on the start page, or from a config passed in by the caller. Each page has its own view
 * model, and CurrentPage picks which one is shown. Next copies the shown page's input into
 * CurrentConfig before moving on, while Back only changes the page. Loading a config fills every
 * page through ShowConfig, and the Parameters step keeps the other-parameter settings in step with
 * the selected parameters. CanProceed and CanGoBack gate the commands, and the dialog closes with
 * true from Finish or false from Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.Common.Core.ViewModel;
using JALRANIX.BIT.SpatialData.API.DataModel;
using JALRANIX.BIT.SpatialData.API.Services;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.SpatialData.API.Localization;

namespace JALRANIX.BIT.SpatialData.Core.ViewModel.Configure
{
    /// <summary>
    /// Dialog view model for the wizard; the config it builds is exposed as CurrentConfig.
    /// </summary>
    public class ConfigureVM : DialogCloser
    {
        /// <summary>
        /// Repository used on the start page to read a chosen config file; the export repository
        /// given to the constructor goes only to FinishVM.
        /// </summary>
        private readonly IConfigurationRepository _configurationRepository;
        private readonly IRecentFileService _recentFileService;
        private readonly IDisplayUnitService _displayUnitService;

        /// <summary>
        /// One view model per page, made once in the constructor and kept for the dialog's life, so
        /// input on a page survives going Back and then Next again.
        /// </summary>
        private readonly StartVM _startVM;
        private readonly SelectSharedParameterFileVM _sharedParametersVM;
        private readonly SelectParametersVM _parametersVM;
        private readonly OtherParametersVM _otherParametersVM;
        private readonly FinishVM _finishVM;

        /// <summary>
        /// Path of the last config file read into CurrentConfig; null until a file or stored config
        /// is loaded. Next compares against it so the same file is not read again, since a reread
        /// would overwrite edits made on later pages.
        /// </summary>
        private string _lastLoadedPath;
        private Pages _currentPage;
        /// <summary>
        /// Setting the page raises the change for CurrentPageVM, because the view is notified
        /// through that property and not through this private one.
        /// </summary>
        private Pages CurrentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                OnPropertyChanged(nameof(CurrentPageVM));
            }
        }
        /// <summary>
        /// Maps the current page to its view model; a value outside the five pages throws.
        /// </summary>
        public NotifyBase CurrentPageVM
        {
            get
            {
                switch (CurrentPage)
                {
                    case Pages.Start:
                        return _startVM;
                    case Pages.SharedParameters:
                        return _sharedParametersVM;
                    case Pages.Parameters:
                        return _parametersVM;
                    case Pages.OtherParameters:
                        return _otherParametersVM;
                    case Pages.Finish:
                        return _finishVM;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Starts as the stored config or a new one, and is replaced when a file is loaded on the
        /// start page; Next writes page input into it step by step.
        /// </summary>
        public SpatialDataConfig CurrentConfig { get; private set; }

        public ICommand CmdClose { get; }
        public ICommand CmdNext { get; }
        public ICommand CmdBack { get; }
        /// <summary>
        /// Finish is enabled only on the finish page, Next never there, and Back everywhere but the
        /// start page.
        /// </summary>
        public ICommand CmdFinish { get; }

        public string DialogTitle { get { return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_SD_Short); } }

        /// <summary>
        /// Throws ArgumentNullException for most of the services before building anything.
        /// storedConfig is optional and, when given, is shown as the current model's config instead
        /// of a file.
        /// </summary>
        public ConfigureVM(IConfigurationService configurationServicePublic, IConfigurationService configurationServiceLocal, IRecentFileService recentFileService, SettingsSpatialData settings,
            ISharedParameterService
                sharedParameterService, IConfigurationRepository configurationRepositoryFileLoad, IConfigurationRepository configurationRepositoryExport,
            IRevitParameterGroupService revitParameterGroupService, IConfigInfoService infoService, IDisplayUnitService displayUnitService, IManagerService managerService,
            SpatialDataConfig storedConfig = null)
        {
            if (configurationServicePublic == null) throw new ArgumentNullException(nameof(configurationServicePublic));
            if (configurationServiceLocal == null) throw new ArgumentNullException(nameof(configurationServiceLocal));
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            if (sharedParameterService == null) throw new ArgumentNullException(nameof(sharedParameterService));
            if (infoService == null) throw new ArgumentNullException(nameof(infoService));
            if (managerService == null) throw new ArgumentNullException(nameof(managerService));
            _recentFileService = recentFileService ?? throw new ArgumentNullException(nameof(recentFileService));
            _configurationRepository = configurationRepositoryFileLoad ?? throw new ArgumentNullException(nameof(configurationRepositoryFileLoad));
            _displayUnitService = displayUnitService ?? throw new ArgumentNullException(nameof(displayUnitService));

            CurrentConfig = storedConfig ?? new SpatialDataConfig();

            CmdClose = new RelayCommand(parameter => Close());
            CmdNext = new RelayCommand(parameter => Next(), parameter => CanProceed());
            CmdBack = new RelayCommand(parameter => Back(), parameter => CanGoBack());
            CmdFinish = new RelayCommand(parameter => Finish(), parameter => CurrentPage == Pages.Finish);

            _startVM = new StartVM(SoftwareTitles.SpatialData, configurationServicePublic, configurationServiceLocal, _recentFileService, settings, infoService, CommonResources.Label_Setup, null, false);
            _sharedParametersVM = new SelectSharedParameterFileVM(sharedParameterService, CommonResources.Label_Setup);
            _parametersVM = new SelectParametersVM();
            _otherParametersVM = new OtherParametersVM(revitParameterGroupService, managerService);
            _finishVM = new FinishVM(_sharedParametersVM, _parametersVM, _otherParametersVM, configurationRepositoryExport);

            // Set through the property so the view gets the start page's view model.
            CurrentPage = Pages.Start;

            // Without a stored config the wizard opens on the start page with nothing loaded and
            // _lastLoadedPath null, so the first Next with a file selected always reads it.
            if (storedConfig == null)
                return;

            _startVM.SelectedBrowse = new Configuration() //Configuration is the file metadata, title, description etc. This Represents either an existing file or an internal stored config
            {
                ApplicationCode = "SD",
                FilePath = string.Empty,
                Description = SpatialDataResources.Default_CurrentModelConfig,
                Title = SpatialDataResources.Default_InternalConfig,
                Date = DateTime.Now,
                Author = CommonResources.DefaultText_Unknown
            };
            _startVM.StartFromScratch = false;
            // The stored config is the one loaded: Next goes on with it and reads no file.
            _lastLoadedPath = string.Empty;
            // Passes no relative path root, since a stored config comes from no file folder.
            ShowConfig(null);
        }

        /// <summary>
        /// Fills the pages from CurrentConfig, as loaded from a file or stored in the model.
        /// </summary>
        void ShowConfig(string relativePathRoot)
        {
            _sharedParametersVM.SharedParameterFile = CurrentConfig.SharedParameterFile;
            _sharedParametersVM.RelativePathRoot = relativePathRoot;

            // Lists are cleared first so loading a second file replaces the earlier selection
            // instead of adding to it.
            _parametersVM.SelectedParameters.Clear();
            foreach (var parameter in CurrentConfig.SyncedParameters)
            {
                _parametersVM.SelectedParameters.Add(parameter);
            }

            _parametersVM.ApplyAreas = CurrentConfig.ApplyToAreas;
            _parametersVM.ApplyRooms = CurrentConfig.ApplyToRooms;
            
            _otherParametersVM.Parameters.Clear();
            foreach (var parameterSetting in CurrentConfig.OtherParameters)
            {
                // Only Number parameters get unit choices; the saved DisplayUnit is swapped for
                // the matching option by EnumValue, so it refers to an item in UnitOptions.
                if (parameterSetting.Parameter.ParameterType == ParameterTypes.Number)
                {
                    parameterSetting.UnitOptions.AddRange(_displayUnitService.GetValidDisplayUnits(parameterSetting.Parameter.UnitTypeEnumValue));
                    // If the saved unit is null or not among the valid units, the first option is
                    // taken; with no valid units, DisplayUnit ends up null.
                    parameterSetting.DisplayUnit = parameterSetting.UnitOptions.FirstOrDefault(x => x.EnumValue == parameterSetting.DisplayUnit?.EnumValue) ?? parameterSetting.UnitOptions
                        .FirstOrDefault();
                }

                _otherParametersVM.Parameters.Add(parameterSetting);
            }
        }

        /// <summary>
        /// Closes with false, the cancel result.
        /// </summary>
        void Close()
        {
            SendDialogClose(false);
        }

        /// <summary>
        /// Any exception from a step, including a failed file load, is caught and shown in a
        /// message box. The page stays as it was, because CurrentPage is set only at the end of
        /// each case.
        /// </summary>
        void Next()
        {
            try
            {
                switch (CurrentPage)
                {
                    case Pages.Start:
                        if (!_startVM.StartFromScratch)
                        {
                            if (_startVM.SelectedConfig == null)
                                throw new InvalidOperationException("Selected config was null when system was set to load existing");

                            // Reads the file only on the first load or when a different file is
                            // picked; picking the same file again keeps CurrentConfig with its
                            // edits.
                            if (_lastLoadedPath == null || _startVM.SelectedConfig.FilePath != _lastLoadedPath)
                            {
                                // The throw happens before assignment, so a failed load leaves
                                // CurrentConfig, _lastLoadedPath and the recent list unchanged,
                                // and the next try reads the file again.
                                CurrentConfig = _configurationRepository.GetConfig(_startVM.SelectedConfig.FilePath) ??
                                                throw new InvalidOperationException(SpatialDataResources.Error_ConfigLoadFailed);
                                _recentFileService.AddRecent(_startVM.SelectedConfig);

                                _lastLoadedPath = _startVM.SelectedConfig.FilePath;
                                // The file's folder becomes the relative path root for the shared
                                // parameter page.
                                ShowConfig(Path.GetDirectoryName(_startVM.SelectedConfig.FilePath));
                            }
                        }

                        CurrentPage = Pages.SharedParameters;
                        break;
                    case Pages.SharedParameters:
                        // CanProceed checks only the file path, so a path whose file did not load
                        // gets here and is reported through the catch.
                        if (_sharedParametersVM.SharedParameterFile == null)
                            throw new InvalidOperationException("Shared parameter file was null");

                        // Groups are rebuilt from the chosen file each time, so switching files
                        // drops the old groups.
                        _parametersVM.Groups.Clear();
                        foreach (var group in _sharedParametersVM.SharedParameterFile.Groups)
                        {
                            _parametersVM.Groups.Add(group);
                        }

                        CurrentConfig.SharedParameterFile = _sharedParametersVM.SharedParameterFile;

                        CurrentPage = Pages.Parameters;
                        break;
                    case Pages.Parameters:
                        // Copies the selection into the config in place, replacing what was there.
                        CurrentConfig.SyncedParameters.Clear();
                        CurrentConfig.SyncedParameters.AddRange(_parametersVM.SelectedParameters);
                        foreach (var parameter in _parametersVM.SelectedParameters)
                        {
                            // A setting is made only for newly selected parameters, and existing
                            // settings keep what the user set. Example: with A and B selected and
                            // settings for B and C, a new setting is added for A, B is kept, and C
                            // is removed below.
                            if (!_otherParametersVM.Parameters.Any(x => x.Parameter.Id == parameter.Id))
                            {
                                // New settings default to instance parameters and, for numbers, to
                                // the first valid display unit.
                                var newSetting = new ParameterSetting(parameter){Instance = true};

                                if (parameter.ParameterType == ParameterTypes.Number)
                                {
                                    newSetting.UnitOptions.AddRange(_displayUnitService.GetValidDisplayUnits(parameter.UnitTypeEnumValue));
                                    newSetting.DisplayUnit = newSetting.UnitOptions.FirstOrDefault();
                                }
                                
                                _otherParametersVM.Parameters.Add(newSetting);
                            }

                            
                        }
                        var selectedIds = _parametersVM.SelectedParameters.Select(x => x.Id).ToList();

                        // Collected into a list first, since removing items while enumerating the
                        // live collection would throw.
                        var otherParametersToRemove = _otherParametersVM.Parameters.Where(x => !selectedIds.Contains(x.Parameter.Id)).ToList();
                        if (otherParametersToRemove.Any())
                        {
                            otherParametersToRemove.ForEach(x => _otherParametersVM.Parameters.Remove(x));
                        }

                        CurrentConfig.ApplyToAreas = _parametersVM.ApplyAreas;
                        CurrentConfig.ApplyToRooms = _parametersVM.ApplyRooms;

                        CurrentPage = Pages.OtherParameters;
                        break;
                    case Pages.OtherParameters:
                        // CurrentConfig.OtherParameters is refilled from the page, then the same
                        // config object is handed to FinishVM.
                        CurrentConfig.OtherParameters.Clear();
                        CurrentConfig.OtherParameters.AddRange(_otherParametersVM.Parameters);
                        
                        _finishVM.CurrentConfig = CurrentConfig;

                        CurrentPage = Pages.Finish;
                        break;
                    case Pages.Finish:
                        // Not reachable through the command, since CanProceed is false on the
                        // finish page; if called, the catch shows it as an error.
                        throw new ArgumentException(string.Format(CommonResources.Error_MoveToNextPageFailed, nameof(Pages.Finish)));
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // Shows the exception message under the short application title.
                AutodeskMessagebox.Show(CommonResources.Application_Title_SD_Short, CommonResources.Error_MoveToNextPageFailed_Title, ex.Message, AutodeskMessagebox.AutodeskMessageboxImages.Error);
            }
        }

        /// <summary>
        /// Only moves the page and writes no page input to CurrentConfig, so changes made on a page
        /// are copied only when Next leaves it.
        /// </summary>
        void Back()
        {
            switch (CurrentPage)
            {
                case Pages.Start:
                    // Not caught here, unlike in Next; the command is disabled on the start page
                    // by CanGoBack.
                    throw new ArgumentException(string.Format(CommonResources.Error_MoveToPreviousPageFailed, nameof(Pages.Start)));
                case Pages.SharedParameters:
                    CurrentPage = Pages.Start;
                    break;
                case Pages.Parameters:
                    CurrentPage = Pages.SharedParameters;
                    break;
                case Pages.OtherParameters:
                    CurrentPage = Pages.Parameters;
                    break;
                case Pages.Finish:
                    CurrentPage = Pages.OtherParameters;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        /// <summary>
        /// Closes with true, the accept result; CurrentConfig already holds every page's input from
        /// the Next steps.
        /// </summary>
        void Finish()
        {
            SendDialogClose(true);
        }

        bool CanGoBack()
        {
            return CurrentPage != Pages.Start;
        }

        bool CanProceed()
        {
            switch (CurrentPage)
            {
                case Pages.Start:
                    // Needs either a fresh start or a config chosen to load.
                    return _startVM.StartFromScratch || _startVM.SelectedConfig != null;
                case Pages.SharedParameters:
                    // Checks the path text only, not whether the file was read.
                    return !string.IsNullOrEmpty(_sharedParametersVM.FilePath);
                case Pages.Parameters:
                    // Needs at least one of areas or rooms, and at least one parameter.
                    return (_parametersVM.ApplyAreas || _parametersVM.ApplyRooms) && _parametersVM.SelectedParameters.Any();
                case Pages.OtherParameters:
                    // Every setting needs a parameter group unless it is a placeholder; an empty
                    // list passes.
                    return _otherParametersVM.Parameters.All(x => x.IsPlaceholder || x.RevitParameterGroup != null);
                case Pages.Finish:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Wizard pages in display order; Next and Back map each page to its neighbor explicitly.
        /// </summary>
        private enum Pages
        {
            Start,
            SharedParameters,
            Parameters,
            OtherParameters,
            Finish
        }
    }
}
