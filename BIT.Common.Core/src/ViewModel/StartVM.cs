/*
 * Backs a start screen where the user picks a configuration from recent, public or private lists,
 * browses for an XML file, or starts from scratch. The constructor fills the recent list
 * synchronously, the public list only when public databases are enabled, and the private list,
 * from services whose awaited results can arrive after the constructor returns. The four selection
 * setters share one rule: each clears other selections and calls SelectionChanged, which notifies
 * all of them and clears StartFromScratch, while SelectedConfig reads them in a fixed priority.
 * BrowseStarted and BrowseComplete bracket the file dialog so the view can adjust its lists.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JetBrains.Annotations;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;

// ReSharper disable ExplicitCallerInfoArgument

namespace JALRANIX.BIT.Common.Core.ViewModel
{
    public class StartVM : NotifyBase
    {
        private bool _startFromScratch;
        private readonly string _storedPath;
        private Configuration _selectedRecent;
        private Configuration _selectedPrivate;
        private Configuration _selectedPublic;
        private Configuration _selectedBrowse;

        [NotNull]
        private readonly IConfigurationService _configurationServicePublic;
        
        [NotNull]
        private readonly IConfigurationService _configurationServiceLocal;

        [NotNull]
        private readonly IRecentFileService _recentFileService;

        [NotNull]
        private readonly BitToolSettingsBase _settings;

        [NotNull]
        private readonly IConfigInfoService _infoService;

        /// <summary>
        /// Returns the first non-null selection in the order private, public, recent, browse. The
        /// list setters never clear _selectedBrowse, so a browsed file stays as a fallback: with
        /// SelectedBrowse = A and then SelectedPublic = B this returns B, and setting
        /// SelectedPublic back to null returns A again.
        /// </summary>
        [CanBeNull]
        public Configuration SelectedConfig
        {
            get
            {
                if (SelectedPrivate != null)
                {
                    return SelectedPrivate;
                }

                if (SelectedPublic != null)
                {
                    return SelectedPublic;
                }

                if (SelectedRecent != null)
                {
                    return SelectedRecent;
                }

                return SelectedBrowse;
            }
        }

        [CanBeNull]
        public Configuration SelectedRecent
        {
            get => _selectedRecent;
            // The equality guard skips notifications when the same value is written back. Choosing
            // a recent item drops any public or private choice, so only one list shows a
            // selection.
            set
            {
                if (_selectedRecent == value)
                {
                    return;
                }

                _selectedRecent = value;
                _selectedPublic = null;
                _selectedPrivate = null;
                SelectionChanged();
            }
        }

        [CanBeNull]
        public Configuration SelectedPrivate
        {
            get => _selectedPrivate;
            set
            {
                if (_selectedPrivate == value)
                {
                    return;
                }

                _selectedPrivate = value;
                _selectedPublic = null;
                _selectedRecent = null;

                SelectionChanged();
            }
        }

        [CanBeNull]
        public Configuration SelectedPublic
        {
            get => _selectedPublic;
            set
            {
                if (_selectedPublic == value)
                {
                    return;
                }

                _selectedPublic = value;
                _selectedPrivate = null;
                _selectedRecent = null;

                SelectionChanged();
            }
        }

        [CanBeNull]
        public Configuration SelectedBrowse
        {
            get => _selectedBrowse;
            // Unlike the list setters, this clears all three list selections, so a browsed file or
            // a stored-path match becomes the only active choice.
            set
            {
                if (_selectedBrowse == value)
                {
                    return;
                }

                _selectedBrowse = value;
                _selectedPublic = null;
                _selectedPrivate = null;
                _selectedRecent = null;

                SelectionChanged();
            }
        }

        public bool StartFromScratch
        {
            get => _startFromScratch;
            set
            {
                if (_startFromScratch == value)
                {
                    return;
                }

                _startFromScratch = value;
                OnPropertyChanged();
            }
        }

        public bool ShowSetupText { get; }

        public string CommandTitle { get; }

        [NotNull]
        [ItemNotNull]
        public ObservableCollection<Configuration> RecentConfigs { get; }

        [NotNull]
        [ItemNotNull]
        public ObservableCollection<Configuration> PublicConfigs { get; }

        [NotNull]
        [ItemNotNull]
        public ObservableCollection<Configuration> PrivateConfigs { get; }

        /// <summary>
        /// HasPublic is false whenever ShowPublicDbs is off, even if the list has items. Both flags
        /// are re-raised on every collection change through handlers attached in the constructor.
        /// </summary>
        public bool HasPublic => _settings.ShowPublicDbs && PublicConfigs.Any();
        public bool HasPrivate => PrivateConfigs.Any();

        public SoftwareTitles Software { get; }
        public string BrowseTooltip   
        {
            get
            {
                // Only these two software titles have a localized tooltip, and any other title
                // gets a fixed English placeholder.
                switch (Software)
                {
                    case SoftwareTitles.EquipmentData:
                        return CommonResources.Tooltip_ED_Start;
                    case SoftwareTitles.SpatialData:
                        return CommonResources.Tooltip_SD_Start;
                    default:
                        return "*Error* - Tooltip not implemented for this software";
                }
            }
        }

        [NotNull]
        public ICommand CmdBrowse { get; }

        [SuppressMessage("ReSharper", "SpecifyACultureInStringConversionExplicitly")]
        [SuppressMessage("Globalization", "CA1307:Specify StringComparison for clarity", Justification = "Not having a CultureInfo behaves well with PLM Validation.")]
        public StartVM(SoftwareTitles software, [NotNull] IConfigurationService configurationServicePublic, [NotNull] IConfigurationService configurationServiceLocal, [NotNull] IRecentFileService recentFileService, [NotNull] BitToolSettingsBase settings, [NotNull] IConfigInfoService infoService, [NotNull] string commandTitle, [CanBeNull] string storedPath = null, bool showSetupText = false)
        {
            Software = software;
            // Each required dependency and the command title are checked up front, so a missing
            // one fails at construction rather than on first use.
            _configurationServicePublic = configurationServicePublic ?? throw new ArgumentNullException(nameof(configurationServicePublic));
            _configurationServiceLocal = configurationServiceLocal ?? throw new ArgumentNullException(nameof(configurationServiceLocal));
            _recentFileService = recentFileService ?? throw new ArgumentNullException(nameof(recentFileService));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _infoService = infoService ?? throw new ArgumentNullException(nameof(infoService));
            CommandTitle = commandTitle ?? throw new ArgumentNullException(nameof(commandTitle));

            _storedPath = storedPath;
            ShowSetupText = showSetupText;
            // Scratch mode starts on only when no stored path was given. Any selection change
            // turns it off, including a stored-path match found while the lists load.
            StartFromScratch = string.IsNullOrEmpty(_storedPath);
            CmdBrowse = new RelayCommand(_ => Browse());
            RecentConfigs = new ObservableCollection<Configuration>();
            PublicConfigs = new ObservableCollection<Configuration>();
            PrivateConfigs = new ObservableCollection<Configuration>();

            // These handlers are attached before the lists are filled below, so the very first
            // additions already notify the view about HasPublic and HasPrivate.
            PublicConfigs.CollectionChanged += (sender, e) => OnPropertyChanged(nameof(HasPublic));
            PrivateConfigs.CollectionChanged += (sender, e) => OnPropertyChanged(nameof(HasPrivate));

            // GetRecent completes here. GetPublic and GetLocal are async void, so they may return
            // at their first await and add items after the constructor has finished.
            GetRecent();

            if (_settings.ShowPublicDbs)
            {
                GetPublic();
            }

            GetLocal();
        }


        public event EventHandler BrowseStarted;
        public event EventHandler BrowseComplete;

        // Irrelevant for ViewModels.
        // ReSharper disable once AssignNullToNotNullAttribute
        private void Browse()
        {
            // BrowseStarted is raised before the dialog is built so subscribers act while it is
            // open. BrowseComplete at the end is raised whether the user picked a file, cancelled,
            // or the read failed.
            ServiceContainer.CommonLogger.AddLine($"Started browse command", true);
            BrowseStarted?.Invoke(this, new EventArgs());

            ServiceContainer.CommonLogger.AddLine($"Finished browse invoke", true);

            // Limits the choice to one existing .xml file. AddExtension with DefaultExt appends
            // .xml when the typed name has none.
            var openFileDialog = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = ".xml",
                Filter = "XML Configuration Files (*.xml)|*.xml",
                Multiselect = false,
                Title = CommonResources.Title_SelectConfiguration
            };

            ServiceContainer.CommonLogger.AddLine($"Open dialog constructed, showing", true);
            var dialogResult = openFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit true means a file was
            // chosen, so false and null both skip the read.
            if (dialogResult == true)
            {
                try
                {
                    // If reading fails, SelectedBrowse and StartFromScratch keep their previous
                    // values. Any software other than EquipmentData gets the SD title in the
                    // error box.
                    SelectedBrowse = _infoService.GetConfigurationFromFile(openFileDialog.FileName);
                    StartFromScratch = false;
                }
                catch (Exception ex)
                {
                    ServiceContainer.CommonLogger.AddLine($"Exception setting values from browse: {ex}", true);
                    AutodeskMessagebox.Show(Software == SoftwareTitles.EquipmentData ? CommonResources.Application_Title_ED_Short : CommonResources.Application_Title_SD_Short, string.Format(CommonResources.Error_ConfigReadFailed, ex.Message));
                }
            }

            BrowseComplete?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Asks the public service for the configurations of the settings' application code, and an
        /// error response leaves the list empty without notice. An entry whose FilePath equals the
        /// stored path under string ==, an ordinal case-sensitive comparison, becomes
        /// SelectedBrowse, which also turns StartFromScratch off.
        /// </summary>
        private async void GetPublic()
        {
            var response = await _configurationServicePublic.GetConfigs(_settings.ApplicationCode);

            if (response.HasError)
            {
                return;
            }

            foreach (var config in response.ResultContent)
            {
                if (config.FilePath == _storedPath)
                {
                    SelectedBrowse = config;
                }

                PublicConfigs.Add(config);
            }
        }

        /// <summary>
        /// Uses the same stored-path matching as GetPublic but runs synchronously, so a recent
        /// match is selected before the constructor returns. A later, different match in the public
        /// or private results replaces it.
        /// </summary>
        private void GetRecent()
        {
            foreach (var config in _recentFileService.GetRecentFiles())
            {
                if (config.FilePath == _storedPath)
                {
                    SelectedBrowse = config;
                }

                RecentConfigs.Add(config);
            }
        }

        /// <summary>
        /// Mirrors GetPublic for the local service and fills PrivateConfigs, and it runs regardless
        /// of ShowPublicDbs.
        /// </summary>
        private async void GetLocal()
        {
            var response = await _configurationServiceLocal.GetConfigs(_settings.ApplicationCode);

            if (response.HasError)
            {
                return;
            }

            foreach (var config in response.ResultContent)
            {
                if (config.FilePath == _storedPath)
                {
                    SelectedBrowse = config;
                }

                PrivateConfigs.Add(config);
            }
        }
        
        /// <summary>
        /// The setters assign the other backing fields directly and bypass their setters, so all
        /// five selection properties are notified here together, including the derived
        /// SelectedConfig. Clearing StartFromScratch last means that any selection change, even
        /// setting a list back to null, leaves scratch mode.
        /// </summary>
        private void SelectionChanged()
        {
            OnPropertyChanged(nameof(SelectedBrowse));
            OnPropertyChanged(nameof(SelectedPrivate));
            OnPropertyChanged(nameof(SelectedRecent));
            OnPropertyChanged(nameof(SelectedPublic));
            OnPropertyChanged(nameof(SelectedConfig));

            StartFromScratch = false;
        }
    }
}
