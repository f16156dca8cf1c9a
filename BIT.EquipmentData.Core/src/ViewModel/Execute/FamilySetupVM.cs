/*
 * Drives a four-page wizard (Start, Families, ParameterValue, OtherParameters) that owns one
 * instance of each page view model and exposes the current one through CurrentPageVM. Next loads
 * and checks the chosen configuration on leaving Start, fills each selected family's types on
 * leaving Families, and builds per-family, per-type parameter rows on leaving ParameterValue.
 * CurrentConfig is the state those later steps share and is set only after a configuration passes
 * its check. CanProceed, CanGoBack and CanFinish gate the commands from page and selection state.
 * Finish closes the dialog with a true result, or raises StartConfigure when the user starts from
 * scratch; Close closes with false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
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
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.Services;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Services;
using IExcelFileService = JALRANIX.BIT.StandardizedData.API.Services.IExcelFileService;
using Trace = JALRANIX.BIT.EquipmentData.Core.TraceManager.Trace;

namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Execute
{
    public class FamilySetupVM : DialogCloser
    {
        /// <summary>
        /// StartConfigure is raised by Configure, from CmdConfigure or from Finish when the user
        /// starts from scratch on the Start page.
        /// </summary>
        public delegate void StartConfigureDelegate();
        public event StartConfigureDelegate StartConfigure;

        private readonly IFamilyTypesService _familyTypesService;
        private readonly IConfigurationRepository _configurationRepository;
        private readonly ILocalCacheService _localCacheService;
        private readonly IExcelFileService _excelFileService;
        private readonly ISystemExtractor _systemGroupExtractor;
        private readonly IRecentFileService _recentFileService;
        private readonly IDownloadService _downloadService;

        private readonly StartVM _startVM;
        private readonly FamilySelectVM _familiesVM;
        private readonly ValueSelectVM _valueVM;
        private readonly OtherParameterSetupVM _otherParameterVM;

        /// <summary>
        /// Before the constructor assigns it, this holds the enum default, Start.
        /// </summary>
        private Pages _currentPage;

        private Pages CurrentPage
        {
            get => _currentPage;

            // The setter raises the change for CurrentPageVM rather than CurrentPage, so bindings
            // on the shown page re-read it; it raises even when the value is unchanged.
            set
            {
                _currentPage = value;
                OnPropertyChanged(nameof(CurrentPageVM));
            }
        }

        /// <summary>
        /// Each page maps to a single view model created in the constructor, so a page keeps its
        /// state when the user goes back and forward.
        /// </summary>
        public NotifyBase CurrentPageVM
        {
            get
            {
                switch (CurrentPage)
                {
                    case Pages.Start:
                        return _startVM;
                    case Pages.Families:
                        return _familiesVM;
                    case Pages.ParameterValue:
                        return _valueVM;
                    case Pages.OtherParameters:
                        return _otherParameterVM;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public FamilySelectVM FamilySelection => _familiesVM;
        public ValueSelectVM ValueSelection => _valueVM;
        public OtherParameterSetupVM OtherParametersSettings => _otherParameterVM;

        /// <summary>
        /// Null until ValidateConfiguration succeeds; a failed check leaves the previous value in
        /// place.
        /// </summary>
        public EquipmentDataConfig CurrentConfig { get; private set; }

        public ICommand CmdClose { get; }
        public ICommand CmdConfigure { get; }
        public ICommand CmdNext { get; }
        public ICommand CmdBack { get; }
        public ICommand CmdFinish { get; }

        public string DialogTitle
        {
            get
            {
                return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_ED_Short);
            }
        }

        /// <summary>
        /// infoService is only checked and handed to StartVM; the two configuration services,
        /// settings, managerService and storedPath go to the child view models without a null check
        /// here.
        /// </summary>
        public FamilySetupVM(IFamilyTypesService familyTypesService, IConfigurationService configurationServicePublic, IConfigurationService configurationServiceLocal, IRecentFileService recentFileService, SettingsEquipmentData settings, IConfigurationRepository configurationRepository, ILocalCacheService localCacheService, IExcelFileService excelFileService, ISystemExtractor systemGroupExtractor, IConfigInfoService infoService, IDownloadService downloadService, IManagerService managerService, string storedPath = null)
        {
            if (infoService == null) { throw new ArgumentNullException(nameof(infoService)); }
            _familyTypesService = familyTypesService ?? throw new ArgumentNullException(nameof(familyTypesService));
            _recentFileService = recentFileService ?? throw new ArgumentNullException(nameof(recentFileService));
            _configurationRepository = configurationRepository ?? throw new ArgumentNullException(nameof(configurationRepository));
            _localCacheService = localCacheService ?? throw new ArgumentNullException(nameof(localCacheService));
            _excelFileService = excelFileService ?? throw new ArgumentNullException(nameof(excelFileService));
            _systemGroupExtractor = systemGroupExtractor ?? throw new ArgumentNullException(nameof(systemGroupExtractor));
            _downloadService = downloadService ?? throw new ArgumentNullException(nameof(downloadService));
            
            CmdClose = new RelayCommand(delegate { Close(); });
            CmdConfigure = new RelayCommand(delegate { Configure(); });
            // The second delegate of each RelayCommand decides whether the command can run, so
            // Next, Back and Finish follow CanProceed, CanGoBack and CanFinish.
            CmdNext = new RelayCommand(delegate { Next(); }, delegate { return CanProceed(); });
            CmdBack = new RelayCommand(delegate { Back(); }, delegate { return CanGoBack(); });
            CmdFinish = new RelayCommand(delegate { Finish(); }, delegate { return CanFinish(); });

            _startVM = new StartVM(SoftwareTitles.FamilyData, configurationServicePublic, configurationServiceLocal, _recentFileService, settings, infoService, EquipmentDataResources.Title_FamilySetup, storedPath);
            _familiesVM = new FamilySelectVM();
            _valueVM = new ValueSelectVM();
            _otherParameterVM = new OtherParameterSetupVM(managerService);
            
            // Setting the property, not the field, raises the change for CurrentPageVM.
            CurrentPage = Pages.Start;
        }

        private void Close()
        {
            SendDialogClose(false);
        }

        private void Configure()
        {
            StartConfigure?.Invoke();
        }

        /// <summary>
        /// Being async void, Next would let an unhandled exception escape, so everything is wrapped
        /// in the outer try; ConfigureAwait(true) resumes on the captured context, where the page
        /// change and message boxes run.
        /// </summary>
        private async void Next()
        {
            try
            {
                switch (CurrentPage)
                {
                    case Pages.Start:
                        try
                        {
                            if (_startVM.SelectedConfig == null) { throw new InvalidOperationException("Can not move next when no config has been selected."); }
                            // The configuration is loaded again only when none is loaded or the
                            // selected path differs; going back to Start and forward with the same
                            // file skips both the reload and the recent-file entry.
                            if (CurrentConfig == null || CurrentConfig.FilePath != _startVM.SelectedConfig.FilePath)
                            {
                                await ValidateConfiguration(_startVM.SelectedConfig.FilePath).ConfigureAwait(true);
                                // Reached only after validation succeeds, because a thrown check
                                // skips this line.
                                _recentFileService.AddRecent(_startVM.SelectedConfig);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed load shows the reason and returns, so the wizard stays on
                            // Start.
                            AutodeskMessagebox.Show(CommonResources.Application_Title_ED_Short, EquipmentDataResources.Error_ReadConfigurationFailed_Title, string.Format(EquipmentDataResources.Error_ReadConfigurationFailed_Description, ex.Message), AutodeskMessagebox.AutodeskMessageboxImages.Error);
                            return;
                        }

                        CurrentPage = Pages.Families;
                        break;
                    case Pages.Families:
                        // Above ten families the user is warned and may cancel: eleven families
                        // shows the warning with the count 11, while ten goes straight on.
                        if (_familiesVM.Families.Count > 10)
                        {
                            AutodeskMessagebox.AutodeskMessageboxResults result = AutodeskMessagebox.Show(CommonResources.Application_Title_ED_Short, EquipmentDataResources.Warning_GetTypesTiming_Title, string.Format(EquipmentDataResources.Warning_GetTypesTiming_Description, _familiesVM.Families.Count), AutodeskMessagebox.AutodeskMessageboxImages.Warning, new List<AutodeskMessagebox.AutodeskMessageboxResults> {AutodeskMessagebox.AutodeskMessageboxResults.Continue, AutodeskMessagebox.AutodeskMessageboxResults.Cancel});
                            if (result == AutodeskMessagebox.AutodeskMessageboxResults.Cancel){ return; }
                        }
                        Dlg_Progress progressDialog = new Dlg_Progress(string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_ED_Short));
                        _familyTypesService.ProgressChanged += delegate(double percent, string description) { progressDialog.UpdateProgress(percent, description); };
                        progressDialog.Show();
                        // PopulateTypes runs before the progress dialog is closed and reports
                        // failures through the out list instead of throwing them.
                        _familyTypesService.PopulateTypes(_familiesVM.Families, out List<Exception> exceptions);
                        progressDialog.Close();

                        // Any collected failure lists each message on its own line and keeps the
                        // wizard on Families.
                        if (exceptions.Any())
                        {
                            AutodeskMessagebox.Show(CommonResources.Application_Title_ED_Short, EquipmentDataResources.Error_GetTypesFailed_Title, string.Format(EquipmentDataResources.Error_GetTypesFailed_Description, string.Join("\n", exceptions.Select(x => x.Message))), AutodeskMessagebox.AutodeskMessageboxImages.Error);
                            return;
                        }
                        ClassificationSystem system = CurrentConfig?.SelectedSystem;
                        if (system == null) { throw new InvalidOperationException("Configuration did not have a selected system"); }
                        // A new ClassificationSystemVM replaces the previous one on each pass from
                        // Families to ParameterValue.
                        _valueVM.System = new ClassificationSystemVM(system);
                        CurrentPage = Pages.ParameterValue;
                        break;
                    case Pages.ParameterValue:
                        if (CurrentConfig == null) { throw new InvalidOperationException("Could not get parameter values when configuration is null"); }
                        // The settings are built afresh, so going back and then forward again
                        // lists each row once, for the value chosen now.
                        _otherParameterVM.ParameterSettings.Clear();
                        foreach (FamilyData family in _familiesVM.Families)
                        {
                            // One row is made for every family, every type of that family and
                            // every OtherParameters setting whose GroupingKey equals the selected
                            // value's Key: two families with three types each and two matching
                            // settings give twelve rows.
                            foreach (FamilyParameterSetting familyParameterSetting in family.Types.SelectMany((TypeData familyType) => CurrentConfig.OtherParameters.Where((ParameterSetting x) => x.GroupingKey == _valueVM.System?.SelectedValue?.Key).Select((ParameterSetting parameterSetting) => FamilyParameterSetting.GetFamilyParameterSetting(family.Name, familyType.Name, parameterSetting))))
                            {
                                // Each row starts at the setting's default value.
                                familyParameterSetting.ParameterSetting.Value = familyParameterSetting.ParameterSetting.DefaultValue;
                                _otherParameterVM.ParameterSettings.Add(familyParameterSetting);
                            }
                        }

                        CurrentPage = Pages.OtherParameters;
                        break;
                    case Pages.OtherParameters:
                        // CanProceed returns false on this last page; if Next runs anyway, the
                        // outer catch shows this message.
                        throw new ArgumentException(string.Format(CommonResources.Error_MoveToNextPageFailed, "OtherParameters"));
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // Every failure in Next, including the missing-selection checks, ends here with
                // the page left unchanged.
                AutodeskMessagebox.Show(CommonResources.Label_Error, CommonResources.Error_MoveToNextPageFailed_Title, ex.Message, AutodeskMessagebox.AutodeskMessageboxImages.Error);
            }
        }

        /// <summary>
        /// Back is not wrapped in a try, so the Start case throws to the caller; CanGoBack keeps
        /// the command disabled there.
        /// </summary>
        private void Back()
        {
            switch (CurrentPage)
            {
                case Pages.Start:
                    throw new ArgumentException(string.Format(CommonResources.Error_MoveToPreviousPageFailed, "Families"));
                case Pages.Families:
                    CurrentPage = Pages.Start;
                    break;
                case Pages.ParameterValue:
                    CurrentPage = Pages.Families;
                    break;
                case Pages.OtherParameters:
                    CurrentPage = Pages.ParameterValue;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Finish()
        {
            // Starting from scratch on Start hands over to configuration instead of closing the
            // dialog.
            if (CurrentPage == Pages.Start && _startVM.StartFromScratch == true)
            {
                Configure();
                return;
            }

            SendDialogClose(true);
        }

        private bool CanGoBack()
        {
            return CurrentPage != Pages.Start;
        }

        private bool CanProceed()
        {
            switch (CurrentPage)
            {
                case Pages.Start:
                    return _startVM.SelectedConfig != null;
                case Pages.Families:
                    return _familiesVM.Families.Any();
                case Pages.ParameterValue:
                    return _valueVM.System?.SelectedValue != null;
                case Pages.OtherParameters:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Finish needs a configuration, at least one family and a chosen value; because _valueVM
        /// keeps its System after Back, Finish stays enabled on earlier pages once a value has been
        /// chosen.
        /// </summary>
        private bool CanFinish()
        {
            // A null or false StartFromScratch falls through to the ordinary checks.
            if (CurrentPage == Pages.Start && _startVM.StartFromScratch == true) { return true; }
            if (_startVM.SelectedConfig != null && _familiesVM.Families.Any())
            {
                return _valueVM.System?.SelectedValue != null;
            }
            return false;
        }

        /// <summary>
        /// The member order matches the order Next and Back move through; Start is the default
        /// value 0.
        /// </summary>
        private enum Pages
        {
            Start,
            Families,
            ParameterValue,
            OtherParameters
        }

        /// <summary>
        /// Loads the configuration at filePath, opens its classification database from the path
        /// returned by the local cache service, and loads its system groups while the progress
        /// dialog tracks each step. Any load exception becomes an InvalidDataException, which
        /// Next's inner catch shows as a failed read.
        /// </summary>
        private async Task ValidateConfiguration(string filePath)
        {
            Dlg_Progress progressDialog = new Dlg_Progress(string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_ED_Short));
            progressDialog.Show();
            progressDialog.UpdateProgress(0, EquipmentDataResources.Progress_LoadingConfig);

            // CurrentConfig is set only after the database check, so a failed check is made again
            // on the next attempt with the same path.
            EquipmentDataConfig config = _configurationRepository.GetConfig(filePath);
            string localDatabase = _localCacheService.GetLocalPathLocation(config.ClassificationDatabase);
            // The database is named after the local file without its extension and stamped with
            // the current time; the other constructor arguments are fresh services or the ones
            // held by this view model.
            var parameterLoaderCS = new ClassificationDatabaseVM(new ClassificationDatabase(Path.GetFileNameWithoutExtension(localDatabase), string.Empty, DateTime.Now, localDatabase, Trace.Source), _systemGroupExtractor, new SystemGrouper(), _localCacheService, _excelFileService, new NotifyService(), _downloadService, null);
            parameterLoaderCS.LoadProgressChanged += delegate(string step, double progress) { progressDialog.UpdateProgress(progress, step); };

            IList<Exception> exceptions = await parameterLoaderCS.LoadSystemGroups().ConfigureAwait(true);

            if (exceptions.Any())
            {
                // The progress dialog is closed before throwing, so a failed check does not leave
                // it open.
                progressDialog.Close();
                throw new InvalidDataException(EquipmentDataResources.Error_GetSystemGroupsFailed);
            }
            
            // Only a configuration whose system groups loaded without error becomes CurrentConfig.
            CurrentConfig = config;
            progressDialog.UpdateProgress(100, CommonResources.ProgressSteps_Complete);
            progressDialog.Close();
        }
    }
}
