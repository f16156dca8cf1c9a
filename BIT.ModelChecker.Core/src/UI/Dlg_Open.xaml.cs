/*
 * Backs a dialog for choosing a check set from local XML files in configured folders, public
 * configurations fetched from the configuration service, the recent-files list, or a file picked
 * with a browse dialog. The constructor fills the three lists. Four selection properties (company,
 * public, recent, browse) overwrite each other's backing fields, and SelectedDb resolves which one
 * the OK command acts on. CmdOk checks a browsed file, records the choice as recent and closes the
 * dialog with true. SetSelectOnMouseUp tells the view when to suspend and restore its
 * select-on-mouse-up behaviour around the file dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    public class OpenVM : DialogCloser
    {
        #region Events

        /// <summary>
        /// Raised with false before the file dialog opens and with true after it closes: at once on
        /// cancel, or from a timer thread 500 ms after a file is picked.
        /// </summary>
        public event EventHandler<bool> SetSelectOnMouseUp;

        #endregion

        #region Props

        [NotNull] private readonly ICheckSetService _checkSetService;

        [NotNull] private readonly Common.API.Services.IConfigurationService _configurationService;

        [NotNull] private readonly SettingsModelChecker _settings;

        #region Selected
        /// <summary>
        /// Resolves by fixed priority: company, then public, then recent, then browse. The three
        /// list setters do not clear the browse pick, so a browsed file stays in SelectedBrowse but
        /// is hidden once any list item is chosen. For example, browsing to a file and then
        /// clicking a recent entry makes SelectedDb the recent entry. It is null only when all four
        /// are null, and CmdOk is disabled then.
        /// </summary>
        public CheckSet SelectedDb
        {
            get
            {
                if (SelectedCompany != null)
                    return SelectedCompany;
                if (SelectedPublic != null)
                    return SelectedPublic;
                if (SelectedRecent != null)
                    return SelectedRecent;

                return SelectedBrowse;
            }
        }


        private CheckSet _selectedRecent;
        public ObservableCollection<CheckSet> LocalChecksets { get; }

        public ObservableCollection<CheckSet> PublicChecksets { get; }

        public ObservableCollection<CheckSet> RecentChecksets { get; }

        public CheckSet SelectedRecent
        {
            get => _selectedRecent;
            set
            {
                // Reference comparison means that setting the same instance again raises no
                // notifications.
                if (ReferenceEquals(_selectedRecent, value)) return;

                // The other selections are cleared through their backing fields, bypassing their
                // setters, so SelectionChanged has to announce every property for bindings to see
                // the cleared values.
                _selectedRecent = value;
                _selectedCompany = null;
                _selectedPublic = null;
                SelectionChanged();
            }
        }

        private CheckSet _selectedBrowse;
        public CheckSet SelectedBrowse
        {
            get => _selectedBrowse;
            set
            {
                if (ReferenceEquals(_selectedBrowse, value)) return;

                // This is the only setter that clears all three list selections, so a browsed file
                // always becomes SelectedDb.
                _selectedBrowse = value;
                _selectedRecent = null;
                _selectedCompany = null;
                _selectedPublic = null;
                SelectionChanged();
            }
        }


        private CheckSet _selectedPublic;
        public CheckSet SelectedPublic
        {
            get => _selectedPublic;
            set
            {
                if (ReferenceEquals(_selectedPublic, value)) return;

                _selectedPublic = value;
                _selectedRecent = null;
                _selectedCompany = null;
                SelectionChanged();
            }
        }


        private CheckSet _selectedCompany;
        public CheckSet SelectedCompany
        {
            get => _selectedCompany;
            set
            {
                if (ReferenceEquals(_selectedCompany, value)) return;

                _selectedCompany = value;
                _selectedRecent = null;
                _selectedPublic = null;
                SelectionChanged();
            }
        }
        #endregion
        /// <summary>
        /// Has no setter, so the CollectionChanged handler raises its change notice whenever the
        /// local list changes.
        /// </summary>
        public bool HasLocal => LocalChecksets != null && LocalChecksets.Any();

        /// <summary>
        /// Also false whenever ShowPublicDbs is off, whatever the list holds.
        /// </summary>
        public bool HasPublic =>
            _settings.ShowPublicDbs && PublicChecksets != null && PublicChecksets.Any();

        #region Labels

        [NotNull]
        public string DialogTitle { get; }

        #endregion

        #region UI Commands

        [NotNull]
        public ICommand CmdOk { get; }

        [NotNull]
        public ICommand CmdCancel { get; }

        [NotNull]
        public ICommand CmdBrowse { get; }

        #endregion

        #endregion

        #region Constructor

        public OpenVM([NotNull] ICheckSetService checkSetService,
            [NotNull] Common.API.Services.IConfigurationService configurationService,
            [NotNull] string applicationTitle, [NotNull] SettingsModelChecker settings)
        {
            if (applicationTitle == null) throw new ArgumentNullException(nameof(applicationTitle));
            _checkSetService = checkSetService ?? throw new ArgumentNullException(nameof(checkSetService));
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));

            DialogTitle = string.Format(CommonResources.Label_DialogTitleFormat, applicationTitle);
            
            LocalChecksets = new ObservableCollection<CheckSet>();
            PublicChecksets = new ObservableCollection<CheckSet>();
            RecentChecksets = new ObservableCollection<CheckSet>();

            // The can-execute test reads SelectedDb each time it is queried, so OK is available
            // only while some selection exists.
            CmdOk = new RelayCommand(args =>
            {
                Ok();
            }, args => SelectedDb != null);
            CmdCancel = new RelayCommand(args =>
            {
                SendDialogClose(false);
            });
            CmdBrowse = new RelayCommand(args =>
            {
                Browse();
            });

            // The handlers are attached before the lists are filled, so each Add in GetLocal and
            // GetPublic refreshes HasLocal and HasPublic.
            LocalChecksets.CollectionChanged += LocalChecksets_CollectionChanged;
            PublicChecksets.CollectionChanged += PublicChecksets_CollectionChanged;
            
            // GetPublic is async void, so the constructor returns before the public list is filled
            // and its entries arrive later. When ShowPublicDbs is off, nothing is fetched and
            // PublicChecksets stays empty.
            if (_settings.ShowPublicDbs)
                GetPublic();

            GetLocal();
            GetRecent();
        }

        #endregion

        #region Event Handlers

        private void PublicChecksets_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(HasPublic));
        }

        private void LocalChecksets_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(HasLocal));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts SelectedDb to a configuration and adds it to the shared recent manager. Browse
        /// and Ok both call it, so a browsed file is recorded even if the dialog is cancelled
        /// afterwards.
        /// </summary>
        public void UpdateRecent()
        {
            UIUtility.RecentManager.AddRecent(UIUtility.GetConfigFromDb(SelectedDb));
        }

        #endregion

        #region Private Methods

        private void Ok()
        {
            CheckSet selection = SelectedDb;
            // Only a browsed pick is checked, and list entries pass straight through. The
            // extension is lowercased, so "Set.XML" passes, while a missing file or "set.txt"
            // shows the warning and leaves the dialog open.
            if (ReferenceEquals(selection, SelectedBrowse))
            {
                if (!System.IO.File.Exists(selection.FilePath) ||
                    (System.IO.Path.GetExtension(selection.FilePath)?.ToLower() != ".xml"))
                {
                    AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
                        CommonResources.Warning_InvalidFileTitle,
                        MCResources.Warning_InvalidFile,
                        AutodeskMessagebox.AutodeskMessageboxImages.Warning,
                        null,
                        AutodeskMessagebox.AutodeskMessageboxResults.Ok,
                        AutodeskMessagebox.AutodeskMessageboxResults.Ok);
                    return;
                }
            }

            UpdateRecent();
            
            SendDialogClose(true);
        }

        private void Browse()
        {
            // CheckFileExists makes the file dialog itself reject names of files that do not
            // exist. With Multiselect off, FileName holds a single path.
            Microsoft.Win32.OpenFileDialog fd = new Microsoft.Win32.OpenFileDialog
            {
                CheckFileExists = true,
                DefaultExt = ".xml",
                Filter = string.Format(MCResources.DefaultText_XmlFilter, "(*.xml)|*.xml"),
                Multiselect = false,
                Title = MCResources.Label_OpenConfigTitle,
            };

            // Select-on-mouse-up is suspended while the modal file dialog is up, and a cancel
            // restores it immediately.
            SetSelectOnMouseUp?.Invoke(this, false);
            if (fd.ShowDialog() != true)
            {
                SetSelectOnMouseUp?.Invoke(this, true);
                return;
            }

            // Assigning SelectedBrowse clears every other selection, so this file becomes
            // SelectedDb at once and is recorded as recent before OK is pressed.
            SelectedBrowse = _checkSetService.GetCheckSet(fd.FileName);
            UpdateRecent();

            //execute after timer
            Timer tmr = new Timer(500);
            // The true notice is sent 500 ms later instead of at once. Only this handler holds the
            // timer until it fires.
            tmr.Elapsed += Tmr_Elapsed;
            //start timer
            tmr.Start();
        }

        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread, so SetSelectOnMouseUp
        /// subscribers are called off the UI thread and the view hands the call to its Dispatcher.
        /// </summary>
        private void Tmr_Elapsed(object sender, ElapsedEventArgs e)
        {
            Timer tmr = sender as Timer;
            if (tmr == null) return;

            // Stopping and disposing makes the timer fire once, because with its default AutoReset
            // it would raise Elapsed every 500 ms.
            tmr.Stop();
            tmr.Dispose();

            SetSelectOnMouseUp?.Invoke(this, true);
        }

        /// <summary>
        /// All five are raised so that bindings on each selection and on SelectedDb catch values
        /// that were cleared through backing fields.
        /// </summary>
        private void SelectionChanged()
        {
            OnPropertyChanged(nameof(SelectedBrowse));
            OnPropertyChanged(nameof(SelectedCompany));
            OnPropertyChanged(nameof(SelectedRecent));
            OnPropertyChanged(nameof(SelectedPublic));
            OnPropertyChanged(nameof(SelectedDb));
        }

        private async void GetPublic()
        {
            // If the view model was built on the UI thread, the await resumes there, so the Adds
            // below run on the thread that owns the collection's bindings.
            RetrievalResult cfgResult = await _configurationService.GetConfigs(SharedData.PublicConfigCode);

            // A failed retrieval leaves the public list empty without any message, so HasPublic
            // stays false.
            if (cfgResult.HasError) return;

            if (cfgResult.ResultContent != null)
                foreach (Configuration item in cfgResult.ResultContent)
                {
                    PublicChecksets.Add(UIUtility.GetDbFromConfig(item));
                }
        }

        private void GetRecent()
        {
            // Recent entries are added in the order the recent manager returns them.
            foreach (Configuration config in UIUtility.RecentManager.GetRecentFiles())
            {
                RecentChecksets.Add(UIUtility.GetDbFromConfig(config));
            }
        }

        private void GetLocal()
        {
            // With no configured folders the local list stays empty.
            if (!_settings.LocalDbFolders.Any()) return;

            foreach (string folder in _settings.LocalDbFolders)
            {
                // Folders that do not exist are skipped without an error.
                if (!System.IO.Directory.Exists(folder)) continue;

                // Only the top level of each folder is searched, and every XML file found is
                // loaded through the check-set service with no check of its content here.
                foreach (string f in System.IO.Directory.GetFiles(folder, "*.xml"))
                {
                    CheckSet cs = _checkSetService.GetCheckSet(f);
                    LocalChecksets.Add(cs);
                }
            }
        }
        #endregion
    }
}
