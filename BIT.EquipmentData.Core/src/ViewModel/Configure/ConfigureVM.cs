/*
 * Runs a seven-page wizard that builds or edits an equipment data configuration, keeping one child
 * view model per page and exposing the one for the current page. Choosing a start option on the
 * first page either resets every page to defaults or loads a stored configuration and pushes its
 * values into the pages. Each Next or Finish first copies the current page's input into
 * CurrentConfig and into the pages that depend on it, then moves on. A failure leaves the wizard
 * on the same page and shows a message. Choosing the classification database fills the worksheet
 * list with component systems, and leaving the worksheet page rebuilds the parameter rows from
 * that system's lowest-level values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.Common.Core.ViewModel;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.Localization;
using JALRANIX.BIT.EquipmentData.API.Services;
using JALRANIX.BIT.StandardizedData.API;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.Services;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using ClassificationValueUseTypes = JALRANIX.BIT.Common.API.Enums.ClassificationValueUseTypes;
using Configuration = JALRANIX.BIT.Common.API.DataModel.Configuration;
using SystemFunctions = JALRANIX.BIT.ClassificationManager.API.Enums.SystemFunctions;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Services;
using IExcelFileService = JALRANIX.BIT.StandardizedData.API.Services.IExcelFileService;
using Utility = JALRANIX.BIT.ClassificationManager.API.Utility;
using SharedParameterData = JALRANIX.BIT.Common.API.DataModel.SharedParameterData;

namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure
{
    /// <summary>
    /// Dialog view model for the wizard. The view binds to CurrentPageVM, and the four commands
    /// drive page changes, guarded by the page validation methods below.
    /// </summary>
    public class ConfigureVM : DialogCloser
    {
        private readonly ILocalCacheService _localCacheService;
        private readonly IExcelFileService _excelFileService;
        private readonly ISystemExtractor _systemGroupExtractor;
        private readonly IConfigurationRepository _configurationRepository;
        private readonly IRecentFileService _recentFileService;
        private readonly IDisplayUnitService _displayUnitService;
        private readonly IDownloadService _downloadService;
        /// <summary>
        /// Page view models are created once in the constructor and kept for the dialog's lifetime,
        /// so values entered on a page survive moving Back and Next.
        /// </summary>
        private readonly StartVM _startVM;
        private readonly SelectSharedParameterFileVM _sharedParametersVM;
        private readonly SubcategoryParameterSelectionVM _subcategoryVM;
        private readonly ClassificationDatabaseSelectionVM _classificationVM;
        private readonly WorksheetSelectionVM _worksheetVM;
        private readonly OtherParametersVM _otherParametersVM;
        private readonly FinishVM _finishVM;

        /// <summary>
        /// Backing field for the page pointer. Setting the property, not the field, is what makes
        /// the view switch pages.
        /// </summary>
        private Pages _currentPage;
        private Pages CurrentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                // CurrentPageVM is computed from CurrentPage and has no setter of its own, so its
                // change must be raised here or the view would keep showing the old page.
                OnPropertyChanged(nameof(CurrentPageVM));
            }
        }
        /// <summary>
        /// Maps each page to its view model. Any value outside the enum throws instead of returning
        /// null.
        /// </summary>
        public NotifyBase CurrentPageVM => CurrentPage switch
        {
            Pages.Start => _startVM,
            Pages.SharedParameters => _sharedParametersVM,
            Pages.Subcategory => _subcategoryVM,
            Pages.Classification => _classificationVM,
            Pages.Worksheet => _worksheetVM,
            Pages.OtherParameters => _otherParametersVM,
            Pages.Finish => _finishVM,
            _ => throw new ArgumentOutOfRangeException()
        };

        /// <summary>
        /// Either replaced whole when a start option is chosen, or filled field by field as each
        /// page is saved on Next or Finish.
        /// </summary>
        public EquipmentDataConfig CurrentConfig { get; private set; }

        public ICommand CmdClose { get; }
        public ICommand CmdNext { get; }
        public ICommand CmdBack { get; }
        public ICommand CmdFinish { get; }


        public string DialogTitle => string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_ED_Short);


        /// <summary>
        /// Throws ArgumentNullException for every dependency that is checked. Several services are
        /// not stored but only handed to page view models. storedPath is passed through to the
        /// start page unchanged.
        /// </summary>
        public ConfigureVM(IConfigurationService configurationServicePublic, IConfigurationService configurationServiceLocal, IRecentFileService recentFileService, SettingsEquipmentData settings, ISharedParameterService sharedParameterService, ClassificationDatabaseSelectionVM classificationDatabaseVM, ILocalCacheService localCacheService, IExcelFileService excelFileService, ISystemExtractor systemGroupExtractor, IConfigurationRepository configurationRepository, IRevitParameterGroupService revitParameterGroupService, IConfigInfoService infoService, IDisplayUnitService displayUnitService, IDownloadService downloadService, IManagerService managerService, string storedPath = null)
        {
            if (configurationServiceLocal == null) throw new ArgumentNullException(nameof(configurationServiceLocal));
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            if (sharedParameterService == null) throw new ArgumentNullException(nameof(sharedParameterService));
            if (revitParameterGroupService == null) throw new ArgumentNullException(nameof(revitParameterGroupService));

            _recentFileService = recentFileService ?? throw new ArgumentNullException(nameof(recentFileService));
            _localCacheService = localCacheService ?? throw new ArgumentNullException(nameof(localCacheService));
            _excelFileService = excelFileService ?? throw new ArgumentNullException(nameof(excelFileService));
            _systemGroupExtractor = systemGroupExtractor ?? throw new ArgumentNullException(nameof(systemGroupExtractor));
            _configurationRepository = configurationRepository ?? throw new ArgumentNullException(nameof(configurationRepository));
            if (infoService == null) throw new ArgumentNullException(nameof(infoService));
            if (managerService == null) throw new ArgumentNullException(nameof(managerService));
            _displayUnitService = displayUnitService ?? throw new ArgumentNullException(nameof(displayUnitService));
            _downloadService = downloadService ?? throw new ArgumentNullException(nameof(downloadService));


            // Starts with an empty config so that the start-page handler can compare FilePath
            // before anything has been loaded.
            CurrentConfig = new EquipmentDataConfig();

            CmdClose = new RelayCommand(parameter => Close());
            // The second delegate is the command's can-execute check, so Next, Back and Finish are
            // disabled whenever the matching validation returns false.
            CmdNext = new RelayCommand(parameter => Next(), parameter => CanProceed());
            CmdBack = new RelayCommand(parameter => Back(), parameter => CanGoBack());
            CmdFinish = new RelayCommand(parameter => Finish(), parameter => CanFinish());

            _startVM = new StartVM(SoftwareTitles.EquipmentData, configurationServicePublic, configurationServiceLocal, _recentFileService, settings, infoService, EquipmentDataResources.Label_CreateConfiguration, storedPath);
            _sharedParametersVM = new SelectSharedParameterFileVM(sharedParameterService, EquipmentDataResources.Label_CreateConfiguration);
            _subcategoryVM = new SubcategoryParameterSelectionVM(revitParameterGroupService);
            _classificationVM = classificationDatabaseVM ?? throw new ArgumentNullException(nameof(classificationDatabaseVM));
            _worksheetVM = new WorksheetSelectionVM();
            _otherParametersVM = new OtherParametersVM(revitParameterGroupService, _displayUnitService, managerService);
            // The finish page receives the same instances of three pages, so it sees their current
            // state rather than copies.
            _finishVM = new FinishVM(_sharedParametersVM, _subcategoryVM, _otherParametersVM);

            // Reacts only to a change of the start mode or of the chosen configuration, and
            // ignores every other property.
            _startVM.PropertyChanged += async (sender, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(_startVM.StartFromScratch):
                    case nameof(_startVM.SelectedConfig):
                    {
                        // Starting from scratch resets everything to defaults, whatever
                        // configuration is still selected.
                        if (_startVM.StartFromScratch)
                        {
                            await UpdateConfig(null).ConfigureAwait(false);
                            return;
                        }

                        if (_startVM.SelectedConfig == null )
                            return;

                        // Selecting the configuration that is already loaded does not reload it,
                        // which keeps any edits the user has made on later pages.
                        if (CurrentConfig.FilePath == _startVM.SelectedConfig.FilePath)
                            return;

                        // Load errors are shown in a message box. An exception escaping this async
                        // void handler would not reach any caller.
                        try
                        {
                            await UpdateConfig(_startVM.SelectedConfig).ConfigureAwait(false);
                        }
                        catch (Exception exception)
                        {
                            AutodeskMessagebox.Show(CommonResources.Application_Title_ED_Short,
                                string.Format(EquipmentDataResources.Error_ConfigLoadFailed, exception.Message), null, AutodeskMessagebox.AutodeskMessageboxImages.None);
                        }

                        return;
                    }
                }
            };

            // Sets the first page through the property so that the view is told which page view
            // model to show.
            CurrentPage = Pages.Start;
        }

        /// <summary>
        /// Update the current configuration based on the config with the specified path
        /// </summary>
        private async Task UpdateConfig(Configuration config)
        {
            // A null config resets every page. For example, the subcategory page goes back to
            // key-plus-name use with ":" as separator, and the worksheet and parameter lists are
            // emptied.
            if (config is null)
            {
                CurrentConfig = new EquipmentDataConfig();
                _sharedParametersVM.SharedParameterFile = null;
                _subcategoryVM.SelectedParameter = null;
                _subcategoryVM.ApplyAsInstance = null;
                _subcategoryVM.UseType = ClassificationValueUseTypes.KeyName;
                _subcategoryVM.ConcatenationValue = ":";
                _subcategoryVM.RevitParameterGroup = null;
                _classificationVM.SetupVM.SelectedBrowse = null;
                _worksheetVM.AllSystems.Clear();
                _worksheetVM.SelectedSystem = null;
                _otherParametersVM.Parameters.Clear();
            }
            else
            {
                // Reads the full configuration from the repository by file path and replaces
                // CurrentConfig with it.
                CurrentConfig = _configurationRepository.GetConfig(config.FilePath);

                _sharedParametersVM.SharedParameterFile = CurrentConfig.SharedParameterFile;

                _subcategoryVM.SharedParameterFile = CurrentConfig.SharedParameterFile;
                // Finds the stored subcategory parameter by Id among the parameters of all groups.
                // The result is null when there is no shared parameter file or no Id matches.
                _subcategoryVM.SelectedParameter =
                    CurrentConfig.SharedParameterFile?.Groups.SelectMany(x => x.Parameters).FirstOrDefault(x =>
                        x.Id == CurrentConfig.SubcategoryParameter?.Id);
                _subcategoryVM.UseType = CurrentConfig.SubcategoryUseType;
                _subcategoryVM.ConcatenationValue = CurrentConfig.ConcatenationString;
                _subcategoryVM.RevitParameterGroup = CurrentConfig.SubcategoryGroup;
                _subcategoryVM.ApplyAsInstance = CurrentConfig.SubCategoryParameterIsInstance;

                _classificationVM.SetupVM.SelectedBrowse = CurrentConfig.ClassificationDatabase;
                // Worksheets must be loaded before SetCurrentWorksheet runs, because that method
                // searches only the systems already present in AllSystems.
                if (CurrentConfig.ClassificationDatabase != null)
                    await PopulateWorksheets(CurrentConfig.ClassificationDatabase).ConfigureAwait(true);
                if (CurrentConfig.SelectedSystem is not null)
                    SetCurrentWorksheet(CurrentConfig.SelectedSystem.Title);

                _otherParametersVM.Parameters.Clear();
                // Rebuilds the parameter rows from the stored settings in their saved order.
                foreach (var parameterSetting in CurrentConfig.OtherParameters)
                {
                    if (parameterSetting.Parameter.ParameterType == ParameterTypes.Number)
                    {
                        // Number parameters get the display units that are valid for their unit
                        // type appended to their options.
                        parameterSetting.UnitOptions.AddRange(_displayUnitService.GetValidDisplayUnits(parameterSetting.Parameter.UnitTypeEnumValue));
                        // Keeps the stored display unit if an option has the same EnumValue.
                        // Otherwise it falls back to the first option, or null when there are no
                        // options.
                        parameterSetting.DisplayUnit = parameterSetting.UnitOptions.FirstOrDefault(x => x.EnumValue == parameterSetting.DisplayUnit?.EnumValue) ?? parameterSetting.UnitOptions.FirstOrDefault();
                    }
                    _otherParametersVM.Parameters.Add(parameterSetting);
                }
            }
        }

        /// <summary>
        /// Closes with a false result, so nothing entered is kept as a finished configuration.
        /// </summary>
        private void Close()
        {
            SendDialogClose(false);
        }

        /// <summary>
        /// Saves the current page before moving. If saving throws, for example because no shared
        /// parameter file is chosen, the page does not change and the message is shown.
        /// </summary>
        private async void Next()
        {
            try
            {
                await SaveCurrentPageData().ConfigureAwait(true);

                switch (CurrentPage)
                {
                    case Pages.Start:
                        CurrentPage = Pages.SharedParameters;
                        break;
                    case Pages.SharedParameters:
                        CurrentPage = Pages.Subcategory;
                        break;
                    case Pages.Subcategory:
                        CurrentPage = Pages.Classification;
                        break;
                    case Pages.Classification:
                        CurrentPage = Pages.Worksheet;
                        break;
                    case Pages.Worksheet:
                        CurrentPage = Pages.OtherParameters;
                        break;
                    case Pages.OtherParameters:
                        CurrentPage = Pages.Finish;
                        break;
                    case Pages.Finish:
                        // Finish has no following page. CanProceed already disables Next there.
                        throw new ArgumentException(string.Format(CommonResources.Error_MoveToNextPageFailed, nameof(Pages.Finish)));
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_ED_Short, CommonResources.Error_MoveToNextPageFailed_Title, e.Message);
            }
        }

        /// <summary>
        /// Loads the systems of a classification database from its local cached copy and replaces
        /// the worksheet list with only the component systems.
        /// </summary>
        private async Task PopulateWorksheets(ClassificationDatabase db)
        {
            if (db == null)
                throw new ArgumentNullException(nameof(db));

            string localPath = _localCacheService.GetLocalPathLocation(db);
            // Builds a database record named after the source file name without extension,
            // pointing at the local cached path, so the systems are read from the local copy.
            var fileVm = new ClassificationDatabaseVM(
                new ClassificationDatabase(
                    Path.GetFileNameWithoutExtension(db.FilePath), string.Empty, DateTime.Now, localPath, ""),
                 _systemGroupExtractor,
                new SystemGrouper(),
                _localCacheService,
                _excelFileService,
                new NotifyService(),
                _downloadService);
            
            // Returns the load errors. An empty list means the system groups were read.
            var errorList = await fileVm.LoadSystemGroups().ConfigureAwait(true);

            // On any error the errors are listed one per line in a message, and the existing
            // worksheet list is left as it was.
            if (errorList.Any())
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_ED_Short, CommonResources.Error_ReadDBFailed_Title,
                    string.Format(CommonResources.Error_ReadDBFailed_Description, string.Join("\n", errorList.Select(x => x.Message))));
                return;
            }

            _worksheetVM.AllSystems.Clear();
            // Flattens all systems of all groups and keeps those whose function is Component.
            foreach (var systemVm in fileVm.SystemGroups.SelectMany(x => x.ClassificationSystems)
                         .Where(x => x.System.Function == SystemFunctions.Component))
            {
                _worksheetVM.AllSystems.Add(systemVm.System);
            }
        }

        /// <summary>
        /// Selects the worksheet whose title matches exactly. When none matches, the previous
        /// selection stays.
        /// </summary>
        private void SetCurrentWorksheet(string systemTitle)
        {
            if (systemTitle is null)
                throw new ArgumentNullException(nameof(systemTitle));

            var selectedworksheet = _worksheetVM.AllSystems.FirstOrDefault(x => x.Title == systemTitle);
            if (selectedworksheet != null)
            {
                _worksheetVM.SelectedSystem = selectedworksheet;
            }
        }

        /// <summary>
        /// Steps back one page without saving the current page. Each case mirrors the matching step
        /// in Next.
        /// </summary>
        private void Back()
        {
            switch (CurrentPage)
            {
                case Pages.Start:
                    throw new ArgumentException(string.Format(CommonResources.Error_MoveToPreviousPageFailed, nameof(Pages.Start)));
                case Pages.SharedParameters:
                    CurrentPage = Pages.Start;
                    break;
                case Pages.Subcategory:
                    CurrentPage = Pages.SharedParameters;
                    break;
                case Pages.Classification:
                    CurrentPage = Pages.Subcategory;
                    break;
                case Pages.Worksheet:
                    CurrentPage = Pages.Classification;
                    break;
                case Pages.OtherParameters:
                    CurrentPage = Pages.Worksheet;
                    break;
                case Pages.Finish:
                    CurrentPage = Pages.OtherParameters;
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Saves the page currently shown and then closes the dialog with a true result.
        /// </summary>
        private async void Finish()
        {
            try
            {
                await SaveCurrentPageData().ConfigureAwait(true);
            }
            catch (Exception exception)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_ED_Short, EquipmentDataResources.Error_SaveFinishFailed, exception.Message);
            }


            // Reached whether or not the save above succeeded.
            SendDialogClose(true);
        }

        private bool CanGoBack()
        {
            return CurrentPage != Pages.Start;
        }

        /// <summary>
        /// Next needs the current page to be complete and not to be the last one.
        /// </summary>
        private bool CanProceed()
        {
            return CurrentPage != Pages.Finish && ValidatePageComplete(CurrentPage);
        }

        /// <summary>
        /// From any earlier page, Finish needs every page from SharedParameters to OtherParameters
        /// to be complete. The Start page is not checked.
        /// </summary>
        private bool CanFinish()
        {
            if (CurrentPage == Pages.Finish)
                return true;

            return ValidatePageComplete(Pages.SharedParameters)
                    && ValidatePageComplete(Pages.Subcategory)
                    && ValidatePageComplete(Pages.Classification)
                    && ValidatePageComplete(Pages.Worksheet)
                    && ValidatePageComplete(Pages.OtherParameters);
        }

        /// <summary>
        /// Save the data from the current VM to the model. This occurs when the user clicks next or finish.
        /// </summary>
        private async Task SaveCurrentPageData()
        {
            // Each case copies one page into CurrentConfig and passes data on to later pages. The
            // cases that throw stop the page change in Next.
            switch (CurrentPage)
            {
                case Pages.Start:
                    // A chosen existing configuration is added to the recent files. Its folder
                    // becomes the relative path root of the shared parameter page.
                    if (!_startVM.StartFromScratch && _startVM.SelectedConfig != null)
                    {
                        _recentFileService.AddRecent(_startVM.SelectedConfig);
                        _sharedParametersVM.RelativePathRoot = Path.GetDirectoryName(_startVM.SelectedConfig.FilePath);
                    }
                    break;
                case Pages.SharedParameters:
                    // Validation checks only the page's FilePath, so a path without a loaded file
                    // still reaches this check.
                    if (_sharedParametersVM.SharedParameterFile is null)
                        throw new InvalidOperationException(EquipmentDataResources.Error_SharedParametersNullOnNext);

                    // The subcategory page needs the chosen file to list its parameters. A
                    // parameter that is already selected is marked selected again in that list.
                    _subcategoryVM.SharedParameterFile = _sharedParametersVM.SharedParameterFile;
                    if (_subcategoryVM.SelectedParameter != null)
                        _subcategoryVM.SelectedParameter.IsSelected = true;
                    
                    CurrentConfig.SharedParameterFile = _sharedParametersVM.SharedParameterFile;
                    break;
                case Pages.Subcategory:
                    CurrentConfig.SubcategoryParameter = _subcategoryVM.SelectedParameter;
                    // A null instance choice is stored as false.
                    CurrentConfig.SubCategoryParameterIsInstance = _subcategoryVM.ApplyAsInstance == true;
                    CurrentConfig.SubcategoryUseType = _subcategoryVM.UseType;
                    CurrentConfig.ConcatenationString = _subcategoryVM.ConcatenationValue;
                    CurrentConfig.SubcategoryGroup = _subcategoryVM.RevitParameterGroup;
                    break;
                case Pages.Classification:
                    // Systems are reloaded only when none are loaded or when the chosen database
                    // path differs from the one in the config. Moving through the page again
                    // therefore does not re-read the same database.
                    if (_worksheetVM.AllSystems.Any() == false || CurrentConfig.ClassificationDatabase?.FilePath != _classificationVM.SetupVM.SelectedDb.FilePath)
                    {
                        // Reload systems
                        await PopulateWorksheets(_classificationVM.SetupVM.SelectedDb).ConfigureAwait(true);
                    }
                    // Recorded after the comparison above, which needs the previous database.
                    CurrentConfig.ClassificationDatabase = _classificationVM.SetupVM.SelectedDb;
                    // Restores the earlier worksheet choice if the newly loaded list has a system
                    // with the same title.
                    if (CurrentConfig.SelectedSystem is not null)
                        SetCurrentWorksheet(CurrentConfig.SelectedSystem.Title);
                    break;
                case Pages.Worksheet:
                    // Leaving the worksheet page without a system selected throws and keeps the
                    // user on this page.
                    if (_worksheetVM.SelectedSystem is null)
                        throw new InvalidOperationException(EquipmentDataResources.Error_SelectedSystemNullOnNext);

                    // The parameter rows are rebuilt from scratch each time this page is left.
                    _otherParametersVM.Parameters.Clear();
                    var values = Utility.GetLowestLevelValues(_worksheetVM.SelectedSystem.TopLevelEntries);
                    var spPlaceholder = SharedParameterData.GetPlaceholderParameterData();
                    values.ForEach(x =>
                    {
                        // Builds the label of a classification value. For example, with KeyName,
                        // key "23.40", separator ":" and description "Pumps", the label is
                        // "23.40:Pumps".
                        string category = CurrentConfig.SubcategoryUseType switch
                        {
                            ClassificationValueUseTypes.OnlyKey => x.Key,
                            ClassificationValueUseTypes.OnlyName => x.Description,
                            ClassificationValueUseTypes.KeyName => x.Key + CurrentConfig.ConcatenationString + x.Description,
                            _ => throw new ArgumentOutOfRangeException()
                        };

                        // Existing settings belong to a value when their GroupingKey equals the
                        // value's key. A key can have several settings.
                        var parameters = CurrentConfig.OtherParameters.Where(p => p.GroupingKey == x.Key).ToList();

                        if (parameters.Any())
                        {
                            foreach (var parameterSetting in parameters)
                            {
                                parameterSetting.GroupingDisplay = category;
                                _otherParametersVM.Parameters.Add(parameterSetting);
                            }

                            // Leaves only this lambda call, so the loop moves on to the next value
                            // without adding a placeholder.
                            return;
                        }

                        // Values with no setting get one placeholder row built from shared
                        // placeholder parameter data, so every value appears once or more.
                        _otherParametersVM.Parameters.Add(new ParameterSetting(spPlaceholder)
                        {
                            GroupingKey = x.Key,
                            GroupingDisplay = category
                        });
                    });
                    // Hands the shared parameter file to the other-parameters page together with
                    // the rows built above.
                    _otherParametersVM.SharedParameterFile = _sharedParametersVM.SharedParameterFile;
                    CurrentConfig.SelectedSystem = _worksheetVM.SelectedSystem;
                    break;
                case Pages.OtherParameters:
                    // The finish page receives the chosen system before the rows are copied into
                    // the config.
                    _finishVM.ClassificationSystem = _worksheetVM.SelectedSystem;
                    
                    // Takes a snapshot of the rows as a new list, so later edits to the collection
                    // do not change the saved list.
                    CurrentConfig.OtherParameters = _otherParametersVM.Parameters.ToList();
                    break;
                case Pages.Finish:
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Decides whether a page holds enough input to leave it. Next and Finish use it for their
        /// can-execute checks.
        /// </summary>
        private bool ValidatePageComplete(Pages page)
        {
            switch (page)
            {
                case Pages.Start:
                    // Complete once either start mode is chosen.
                    return _startVM.StartFromScratch || _startVM.SelectedConfig != null;
                case Pages.SharedParameters:
                    // Checks only the file path text, not whether a file was loaded.
                    return !string.IsNullOrEmpty(_sharedParametersVM.FilePath);
                case Pages.Subcategory:
                    // All three choices are needed, because ApplyAsInstance is nullable and null
                    // means undecided.
                    return _subcategoryVM.SelectedParameter != null
                           && _subcategoryVM.ApplyAsInstance != null
                           && _subcategoryVM.RevitParameterGroup != null;
                case Pages.Classification:
                    return _classificationVM.SetupVM.SelectedDb != null;
                case Pages.Worksheet:
                    return _worksheetVM.SelectedSystem != null;
                case Pages.OtherParameters:
                    // Placeholder rows need no group. Every other row needs one. An empty list
                    // counts as complete.
                    return _otherParametersVM.Parameters.All(x => x.IsPlaceholder || x.RevitParameterGroup != null);
                case Pages.Finish:
                    return true;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The declared order matches the order that Next and Back step through.
        /// </summary>
        private enum Pages
        {
            Start,
            SharedParameters,
            Subcategory,
            Classification,
            Worksheet,
            OtherParameters,
            Finish
        }
    }
}
