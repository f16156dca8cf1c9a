/*
 * Holds the state of the setup step where the user picks one classification database from four
 * sources: recently used files, public databases listed by the configuration service, Excel files
 * found in configured local folders, and a file chosen by browsing or newly created. Each source
 * has its own selection, and setting one clears some of the others. SelectedDb resolves them in a
 * fixed priority, returning null when none is set. The constructor fills the lists and then tries
 * to restore a previously saved path. Callers check CanFinish before accepting, and
 * UpdateRecentFiles hands the chosen database to the recent-file service.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.StandardizedData.API.Services;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JetBrains.Annotations;
using Microsoft.Win32;

namespace JALRANIX.BIT.StandardizedData.Core.ViewModel
{
    public class SetupVM : Common.API.NotifyBase
    {
        #region Members

        /// <summary>
        /// Priority is company, then public, then recent, then browse. The public and recent
        /// setters leave _selectedBrowse alone. So browsing A and then choosing public B yields B,
        /// and setting SelectedPublic back to null yields A again.
        /// </summary>
        public ClassificationDatabase SelectedDb
        {
            get
            {
                if (SelectedCompany != null)
                {
                    return SelectedCompany;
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

        /// <summary>
        /// Filled once from the recent-file service in the constructor. Nothing here clears or
        /// refreshes it.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public ObservableCollection<ClassificationDatabase> RecentDbs { get; }

        /// <summary>
        /// Filled asynchronously by GetPublic, so it may still be empty when the constructor
        /// returns.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public ObservableCollection<ClassificationDatabase> PublicDbs { get; }

        /// <summary>
        /// Rebuilt from the local folders by GetLocal, both on construction and on each
        /// RefreshLocalFiles.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public ObservableCollection<ClassificationDatabase> CompanyDbs { get; }

        private ClassificationDatabase _selectedRecent;

        [CanBeNull]
        public ClassificationDatabase SelectedRecent
        {
            get => _selectedRecent;

            set
            {
                // Reassigning the same instance returns early, so no notifications fire. A
                // different instance that is equal by value still counts as a change.
                if (ReferenceEquals(_selectedRecent, value))
                {
                    return;
                }

                _selectedRecent = value;
                // The other fields are cleared directly rather than through their setters, so no
                // nested notifications fire. SelectionChanged announces them all at once.
                // _selectedBrowse is kept as the fallback for SelectedDb.
                _selectedCompany = null;
                _selectedPublic = null;

                SelectionChanged();
            }
        }

        private ClassificationDatabase _selectedBrowse;

        [CanBeNull]
        public ClassificationDatabase SelectedBrowse
        {
            get => _selectedBrowse;

            set
            {
                if (ReferenceEquals(_selectedBrowse, value))
                {
                    return;
                }

                // This is the only setter that clears all three other selections, so a browsed or
                // newly created database replaces any list choice.
                _selectedBrowse = value;
                _selectedRecent = null;
                _selectedCompany = null;
                _selectedPublic = null;

                SelectionChanged();
            }
        }

        private ClassificationDatabase _selectedPublic;

        [CanBeNull]
        public ClassificationDatabase SelectedPublic
        {
            get => _selectedPublic;

            set
            {
                if (ReferenceEquals(_selectedPublic, value))
                {
                    return;
                }

                // Clears recent and company but not browse, so the browse entry stays underneath
                // as the SelectedDb fallback.
                _selectedPublic = value;
                _selectedRecent = null;
                _selectedCompany = null;

                SelectionChanged();
            }
        }

        private ClassificationDatabase _selectedCompany;

        [CanBeNull]
        public ClassificationDatabase SelectedCompany
        {
            get => _selectedCompany;

            set
            {
                if (ReferenceEquals(_selectedCompany, value))
                {
                    return;
                }

                // As with the public setter, the browse selection survives and becomes SelectedDb
                // again if this is later set to null.
                _selectedCompany = value;
                _selectedRecent = null;
                _selectedPublic = null;

                SelectionChanged();
            }
        }

        /// <summary>
        /// Re-announced whenever CompanyDbs changes. It is false if private databases were
        /// disallowed or no .xlsx files were found.
        /// </summary>
        public bool ShowLocal => _allowPrivate && CompanyDbs.Any();

        /// <summary>
        /// Needs the constructor flag, the ShowPublicDbs setting and at least one loaded entry, and
        /// is re-announced when PublicDbs changes. The setting is read on each get, while GetPublic
        /// only runs if the setting was true at construction.
        /// </summary>
        public bool ShowPublic => _allowPublic && _settings.ShowPublicDbs && PublicDbs.Any();

        /// <summary>
        /// Set only when the saved path starts with http in any letter case. GetPublic uses it to
        /// select a matching public entry once its list has loaded.
        /// </summary>
        private readonly string _savedPath;

        /// <summary>
        /// Both allow flags only hide lists through ShowPublic and ShowLocal. The lists themselves
        /// are filled regardless.
        /// </summary>
        private readonly bool _allowPublic;

        private readonly bool _allowPrivate;

        [NotNull]
        public string DialogTitle => string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_StD_Short);

        [NotNull]
        private readonly INotifyService _notifyService;

        [NotNull]
        private readonly IClassificationDatabaseService _classificationDatabaseService;

        [NotNull]
        private readonly BitToolSettingsBase _settings;

        [NotNull]
        private readonly IRecentFileService _recentManager;

        [NotNull]
        private readonly IConfigurationService _configurationService;

        [NotNull]
        private readonly IDownloadService _downloadService;

        #endregion

        /// <summary>
        /// savedPath may be null or empty, in which case nothing is preselected. All service
        /// arguments are checked before any list is loaded.
        /// </summary>
        public SetupVM(string savedPath, [NotNull] INotifyService notifyService, [NotNull] IClassificationDatabaseService classificationDatabaseService, [NotNull] BitToolSettingsBase settings, [NotNull] IRecentFileService recentFileService, [NotNull] IConfigurationService configurationService, [NotNull] IDownloadService downloadService, bool allowPublic = true, bool allowPrivate = true)
        {
            _notifyService = notifyService ?? throw new ArgumentNullException(nameof(notifyService));
            _classificationDatabaseService = classificationDatabaseService ?? throw new ArgumentNullException(nameof(classificationDatabaseService));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _recentManager = recentFileService ?? throw new ArgumentNullException(nameof(recentFileService));
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
            _downloadService = downloadService ?? throw new ArgumentNullException(nameof(downloadService));
            _allowPrivate = allowPrivate;
            _allowPublic = allowPublic;

            RecentDbs = new ObservableCollection<ClassificationDatabase>();
            PublicDbs = new ObservableCollection<ClassificationDatabase>();
            CompanyDbs = new ObservableCollection<ClassificationDatabase>();

            // The Show flags depend on list contents, so any add, remove or clear re-announces
            // them.
            PublicDbs.CollectionChanged += (sender, args) => { OnPropertyChanged(nameof(ShowPublic)); };
            CompanyDbs.CollectionChanged += (sender, args) => { OnPropertyChanged(nameof(ShowLocal)); };

            if (_settings.ShowPublicDbs)
            {
                // Not awaited. The constructor continues as soon as GetPublic reaches an await
                // that has not completed, so the public lookup below may find nothing yet.
                GetPublic();
            }

            GetRecent();
            GetLocal();

            if (string.IsNullOrEmpty(savedPath))
            {
                return;
            }

            // Restore order is a local-folder match first, then an already loaded public entry,
            // otherwise the path is loaded directly as a browse selection. Matching is exact,
            // case-sensitive string equality on FilePath.
            var company = CompanyDbs.FirstOrDefault(x => x.FilePath == savedPath);
            if (company != null)
            {
                SelectedCompany = company;
                return;
            }

            var pub = PublicDbs.FirstOrDefault(x => x.FilePath == savedPath);
            if (pub != null)
            {
                SelectedPublic = pub;
                return;
            }

            // ToLower lets HTTP and https both match. The path still falls through to
            // SelectedBrowse below. If GetPublic later finds it, SelectedPublic takes priority in
            // SelectedDb without clearing the browse entry.
            if (savedPath.ToLower().StartsWith("http"))
            {
                _savedPath = savedPath;
            }

            SelectedBrowse = _classificationDatabaseService.GetDb(savedPath);
        }

        /// <summary>
        /// Cancelling leaves the current selection. A chosen file becomes the browse selection and
        /// clears the list choices.
        /// </summary>
        public void Browse()
        {
            var openDialog = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = ".xlsx",
                Filter = "Microsoft Excel Files (*.xlsx)|*.xlsx",
                Multiselect = false,
                Title = CMResources.Naming_OpenDialogTitle
            };

            var result = openDialog.ShowDialog();
            if (result == true)
            {
                SelectedBrowse = _classificationDatabaseService.GetDb(openDialog.FileName);
            }
        }

        /// <summary>
        /// Asks the download service for a local database based on source. A null or blank path
        /// back leaves the selection as it is. Any exception from creating or loading the file is
        /// shown as a warning instead of propagating.
        /// </summary>
        public void New([NotNull] ClassificationDatabase source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            try
            {
                var result = _downloadService.NewLocalDb(source);
                if (string.IsNullOrWhiteSpace(result))
                {
                    return;
                }

                SelectedBrowse = _classificationDatabaseService.GetDb(result);
            }
            catch (Exception o)
            {
                _notifyService.ShowMessageWithDescription(CommonResources.Application_Title_StD_Short, CommonResources.Warning_FailedTitle, o.Message, AutodeskMessagebox.AutodeskMessageboxImages.Warning);
            }
        }

        /// <summary>
        /// A path beginning with lowercase http is accepted without a check. Any other path must
        /// exist on disk at call time. For example, if C:\db\a.xlsx was deleted after being
        /// selected, this returns false.
        /// </summary>
        public bool CanFinish() => SelectedDb != null && (SelectedDb.FilePath.StartsWith("http") || File.Exists(SelectedDb.FilePath));

        /// <summary>
        /// Does nothing without a selection. Otherwise it converts the SelectedDb resolved by
        /// priority into a configuration and passes it to the recent-file service.
        /// </summary>
        public void UpdateRecentFiles()
        {
            if (SelectedDb == null)
            {
                return;
            }

            _recentManager.AddRecent(GetConfigFromDb(SelectedDb));
        }

        /// <summary>
        /// Rebuilds CompanyDbs, which raises ShowLocal. The current company selection object is
        /// kept even if its file no longer appears in the list.
        /// </summary>
        public void RefreshLocalFiles() => GetLocal();

        #region Private Methods

        /// <summary>
        /// Every setter clears other fields without notifying, so all four selections plus the
        /// derived SelectedDb are announced on any change.
        /// </summary>
        private void SelectionChanged()
        {
            OnPropertyChanged(nameof(SelectedBrowse));
            OnPropertyChanged(nameof(SelectedCompany));
            OnPropertyChanged(nameof(SelectedRecent));
            OnPropertyChanged(nameof(SelectedPublic));
            OnPropertyChanged(nameof(SelectedDb));
        }

        /// <summary>
        /// Runs as fire-and-forget from the constructor, with no caller awaiting it. An error
        /// result returns early and leaves PublicDbs empty. Each added entry raises ShowPublic.
        /// </summary>
        private async void GetPublic()
        {
            var result = await _configurationService.GetConfigs("SDT");
            if (result.HasError)
            {
                return;
            }

            foreach (var config in result.ResultContent)
            {
                PublicDbs.Add(GetDbFromConfig(config));
            }

            if (string.IsNullOrEmpty(_savedPath))
            {
                return;
            }

            // Gives a saved web address a second chance to match, since it may not have been in
            // the list when the constructor looked. Selecting it clears the recent and company
            // choices.
            var publicDb = PublicDbs.FirstOrDefault(x => x.FilePath == _savedPath);
            if (publicDb != null)
            {
                SelectedPublic = publicDb;
            }
        }

        private void GetRecent()
        {
            var recent = _recentManager.GetRecentFiles();
            // Each recent configuration becomes a ClassificationDatabase, appended in the order
            // the service returns them.
            foreach (var config in recent)
            {
                RecentDbs.Add(GetDbFromConfig(config));
            }
        }

        private void GetLocal()
        {
            // The list is cleared first, so a refresh after the last folder was removed lists
            // nothing.
            CompanyDbs.Clear();
            // All returns true for an empty folder list too. So no configured folders and only
            // blank entries both end here with CompanyDbs empty.
            if (_settings.LocalDbFolders.All(string.IsNullOrWhiteSpace))
            {
                return;
            }

            foreach (var localPath in _settings.LocalDbFolders.Where(x => !string.IsNullOrWhiteSpace(x)))
            {
                // Only the top level of each folder is searched. A missing or unreachable folder
                // is skipped.
                if (!Directory.Exists(localPath)) continue;

                // Each file gets its name without extension as title, an unknown author, its last
                // write time as date, its full path and a fixed description. A folder entered
                // twice lists its files twice.
                foreach (var file in Directory.GetFiles(localPath, "*.xlsx"))
                {
                    var info = new FileInfo(file);
#pragma warning disable CA1305
                    CompanyDbs.Add(new ClassificationDatabase(Path.GetFileNameWithoutExtension(file),
                                                              CommonResources.DefaultText_Unknown,
                                                              info.LastWriteTime,
                                                              file,
                                                              CMResources.DefaultText_CustomDbDescription));
#pragma warning restore CA1305
                }
            }
        }

        /// <summary>
        /// Extracts the relevant data from <see cref="Configuration"/> to create an instance of <see cref="ClassificationDatabase"/>
        /// </summary>
        /// <param name="config">The configuration to extract data from</param>
        /// <returns>A created <see cref="ClassificationDatabase"/>-Object</returns>
        [NotNull]
        private ClassificationDatabase GetDbFromConfig([NotNull] Configuration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            // ImagePath is copied separately because the constructor does not take it.
            return new ClassificationDatabase(config.Title, config.Author, config.Date, config.FilePath, config.Description) { ImagePath = config.ImagePath };
        }

        /// <summary>
        /// Extracts the relevant data from <see cref="ClassificationDatabase"/> to create an instance of <see cref="Configuration"/>.
        /// </summary>
        /// <param name="db">The database to extract data from</param>
        /// <returns><see cref="Configuration"/>-Object</returns>
        [NotNull]
        private Configuration GetConfigFromDb([NotNull] ClassificationDatabase db)
        {
            if (db == null)
            {
                throw new ArgumentNullException(nameof(db));
            }

            // ApplicationCode is fixed to CM for every configuration built here, including those
            // UpdateRecentFiles passes to the recent-file service.
            return new Configuration
            {
                Title = db.Title,
                Author = db.Author,
                Date = db.Date,
                Description = db.Description,
                FilePath = db.FilePath,
                ImagePath = db.ImagePath,
                ApplicationCode = "CM"
            };
        }

        #endregion
    }
}
