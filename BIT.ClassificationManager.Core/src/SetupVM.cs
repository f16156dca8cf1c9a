/*
 * Holds the state of a dialog for choosing a classification database from four sources: company
 * files in a local folder, public configurations fetched for application code "CM", recently used
 * files, and a file picked or created through file dialogs. Each source has its own selected
 * field. Setting recent, public or company clears the other two of those, while setting browse
 * clears all three. SelectedDb resolves the fields in the fixed order company, public, recent,
 * browse. The constructor loads the lists and then tries to reselect a saved path; Browse and New
 * set the browse selection, CanFinish checks the effective choice, and UpdateRecentFiles records
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.Common.API;
using Microsoft.Win32;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    public class SetupVM : NotifyBase
    {
        /// <summary>
        /// Backing fields, one per source. The setters write these directly, so clearing a field
        /// raises no notification of its own; SelectionChanged raises them all.
        /// </summary>
        private ClassificationDatabase _selectedRecent;
        private ClassificationDatabase _selectedBrowse;
        private ClassificationDatabase _selectedPublic;
        private ClassificationDatabase _selectedCompany;

        /// <summary>
        /// Set only when the constructor's saved path starts with "http" and matched no company or
        /// public entry. GetPublic reads it after its fetch completes, to reselect the matching
        /// public entry.
        /// </summary>
        private readonly string _savedPath;
        
        [NotNull] private readonly INotifyService _notifyService;
        [NotNull] private readonly IClassificationDatabaseService _classificationDatabaseService;
        [NotNull] private readonly ILocalCacheService _localCacheService;
        [NotNull] private readonly ISettings _settings;
        [NotNull] private readonly IRecentFileService _recentManager;
        [NotNull] private readonly IConfigurationService _configurationService;

        /// <summary>
        /// Effective selection, resolved by priority. Example: after choosing a file through Browse
        /// and then a recent entry, both fields are set, but this returns the recent one because
        /// browse is checked last.
        /// </summary>
        public ClassificationDatabase SelectedDb
        {
            get
            {
                if (SelectedCompany != null) return SelectedCompany;
                if (SelectedPublic != null) return SelectedPublic;
                if (SelectedRecent != null) return SelectedRecent;
                return SelectedBrowse;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ClassificationDatabase> RecentDbs { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<ClassificationDatabase> PublicDbs { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<ClassificationDatabase> CompanyDbs { get; set; }

        /// <summary>
        /// Clears company and public but keeps any browse selection, which stays hidden behind this
        /// one in SelectedDb.
        /// </summary>
        public ClassificationDatabase SelectedRecent
        {
            get => _selectedRecent;
            set
            {
                if (_selectedRecent == value) return;
                _selectedRecent = value;
                _selectedCompany = null;
                _selectedPublic = null;
                SelectionChanged();
            }
        }

        /// <summary>
        /// Clears the other three so that the browsed file becomes the effective selection.
        /// </summary>
        public ClassificationDatabase SelectedBrowse
        {
            get => _selectedBrowse;
            set
            {
                if (_selectedBrowse == value) return;
                _selectedBrowse = value;
                _selectedRecent = null;
                _selectedCompany = null;
                _selectedPublic = null;
                SelectionChanged();
            }
        }

        public ClassificationDatabase SelectedPublic
        {
            get => _selectedPublic;
            set
            {
                if (_selectedPublic == value) return;
                _selectedPublic = value;
                _selectedRecent = null;
                _selectedCompany = null;
                SelectionChanged();
            }
        }

        public ClassificationDatabase SelectedCompany
        {
            get => _selectedCompany;
            set
            {
                if (_selectedCompany == value) return;
                _selectedCompany = value;
                _selectedRecent = null;
                _selectedPublic = null;
                SelectionChanged();
            }
        }

        /// <summary>
        /// Recomputed on each read; the CollectionChanged handlers in the constructor raise its
        /// notification when the list changes.
        /// </summary>
        public bool HasCompany => CompanyDbs != null && CompanyDbs.Any();
        /// <summary>
        /// Also false whenever public databases are turned off in settings, even if the list has
        /// entries.
        /// </summary>
        public bool HasPublic => _settings.ShowPublicDbs && PublicDbs != null && PublicDbs.Any();
        public string DialogTitle { get => string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CM_Short); }
        /// <summary>
        /// Loads the three lists, then matches savedPath by exact path against company files first
        /// and public entries second. If neither matches, the path is opened as a browse selection.
        /// A path starting with "http" in any casing is also stored, so GetPublic can still select
        /// it once public entries arrive. A null or empty path leaves nothing selected.
        /// </summary>
        public SetupVM(string savedPath,
            [NotNull] INotifyService notifyService,
            [NotNull] IClassificationDatabaseService classificationDatabaseService,
            [NotNull] ILocalCacheService localCacheService,
            [NotNull] ISettings settings,
            [NotNull] IRecentFileService recentFileService,
            [NotNull] IConfigurationService configurationService)
        {
            _notifyService = notifyService ?? throw new ArgumentNullException(nameof(notifyService));
            _classificationDatabaseService = classificationDatabaseService ?? throw new ArgumentNullException(nameof(classificationDatabaseService));
            _localCacheService = localCacheService ?? throw new ArgumentNullException(nameof(localCacheService));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _recentManager = recentFileService ?? throw new ArgumentNullException(nameof(recentFileService));
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
            
            RecentDbs = new System.Collections.ObjectModel.ObservableCollection<ClassificationDatabase>();
            PublicDbs = new System.Collections.ObjectModel.ObservableCollection<ClassificationDatabase>();
            CompanyDbs = new System.Collections.ObjectModel.ObservableCollection<ClassificationDatabase>();
            // Handlers are attached before any list is filled, so entries added later by the
            // asynchronous GetPublic still update HasPublic.
            PublicDbs.CollectionChanged += (sender, args) => OnPropertyChanged(nameof(HasPublic));
            CompanyDbs.CollectionChanged += (sender, args) => OnPropertyChanged(nameof(HasCompany));
            
            // Public entries are only requested when enabled. GetPublic may fill the list after
            // the constructor has returned, so the public match below can find nothing yet.
            if (_settings.ShowPublicDbs)
            {
                GetPublic();
            }

            GetRecent();
            GetLocal();
            if (string.IsNullOrEmpty(savedPath)) return;

            ClassificationDatabase foundCompany = CompanyDbs.FirstOrDefault(x => x.FilePath == savedPath);
            if (foundCompany != null)
            {
                SelectedCompany = foundCompany;
                return;
            }
            
            ClassificationDatabase foundPublic = PublicDbs.FirstOrDefault(x => x.FilePath == savedPath);
            if (foundPublic != null)
            {
                SelectedPublic = foundPublic;
                return;
            }

            if (savedPath.ToLower().StartsWith("http"))
            {
                _savedPath = savedPath;
            }

            SelectedBrowse = _classificationDatabaseService.GetDb(savedPath);
        }

        /// <summary>
        /// Lets the user pick one existing .xlsx file; cancelling leaves the current selection
        /// unchanged. The chosen path is loaded through the database service and becomes the browse
        /// selection.
        /// </summary>
        public void Browse()
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = ".xlsx",
                Filter = "Microsoft Excel Files (*.xlsx)|*.xlsx",
                Multiselect = false,
                Title = CMResources.Naming_OpenDialogTitle
            };

            bool? dialogResult = ofd.ShowDialog();
            if (dialogResult != true) return;
            SelectedBrowse = _classificationDatabaseService.GetDb(ofd.FileName);
        }

        /// <summary>
        /// Creates a new database from source. The cache service provides a local copy path, the
        /// user picks a target, and the local file is copied there and deleted. Source then points
        /// at the new file, which is opened and selected. A failure to get the local path or to
        /// copy shows a warning and leaves the selection as it was.
        /// </summary>
        public void New([NotNull] ClassificationDatabase source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            string localPath;
            try
            {
                localPath = _localCacheService.GetLocalPathLocation(source);
            }
            catch (Exception exception)
            {
                // The exception text is placed into the warning so the user sees why setup failed.
                _notifyService.ShowMessageWithDescription(CommonResources.Application_Title_CM_Short,
                    CommonResources.Warning_FailedTitle,
                    string.Format(CMResources.Warning_SetupFailedText, exception.Message),
                    AutodeskMessagebox.AutodeskMessageboxImages.Exclamation);
                return;
            }

            SaveFileDialog sfd = new SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                DefaultExt = ".xlsx",
                DereferenceLinks = true,
                Filter = "Excel Files (*.xlsx)|*.xlsx",
                OverwritePrompt = true,
                Title = CMResources.Naming_SaveDialogTitle
            };

            bool? dialogResult = sfd.ShowDialog();
            // On cancel the cached copy is discarded through the cache service instead of being
            // left behind.
            if (dialogResult != true)
            {
                _localCacheService.RemoveLocalCache(source);
                return;
            }

            try
            {
                string directory = Path.GetDirectoryName(sfd.FileName);
                // Without a directory part the folder cannot be checked or created; throwing here
                // routes into the same warning as a failed copy.
                if (string.IsNullOrEmpty(directory)) throw new InvalidOperationException(string.Format(CommonResources.Error_GetDirectoryFailed, sfd.FileName));

                if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
                // The save dialog has already confirmed the overwrite, so the copy replaces any
                // existing file.
                File.Copy(localPath, sfd.FileName, true);
                File.Delete(localPath);
                // The caller's object is changed in place to point at the saved file.
                source.FilePath = sfd.FileName;
            }
            catch
            {
                _notifyService.ShowMessageWithDescription(CommonResources.Application_Title_CM_Short,
                    CommonResources.Warning_FailedTitle,
                    CMResources.Warning_TemplateCopyFailed,
                    AutodeskMessagebox.AutodeskMessageboxImages.Exclamation);
                return;
            }

            SelectedBrowse = _classificationDatabaseService.GetDb(sfd.FileName);
        }

        /// <summary>
        /// True when something is selected and its path either begins with lowercase "http", which
        /// is accepted without a disk check, or names an existing file.
        /// </summary>
        public bool CanFinish()
        {
            return SelectedDb != null && (SelectedDb.FilePath.StartsWith("http") || File.Exists(SelectedDb.FilePath));
        }

        /// <summary>
        /// Records the effective selection with the recent-file service, converted to a
        /// configuration tagged "CM". Does nothing when nothing is selected.
        /// </summary>
        public void UpdateRecentFiles()
        {
            if (SelectedDb == null) return;
            _recentManager.AddRecent(GetConfigFromDb(SelectedDb));
        }

        /// <summary>
        /// Raises all five selection properties because each setter clears other fields without
        /// going through their setters.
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
        /// Fetches public configurations for application code "CM" and appends each one as a
        /// database; on an error result the list stays as it is. If _savedPath is set by the time
        /// the fetch completes, the matching entry becomes the public selection, which outranks
        /// browse in SelectedDb.
        /// </summary>
        private async void GetPublic()
        {
            RetrievalResult fetchResult = await _configurationService.GetConfigs("CM");
            if (fetchResult.HasError) return;
            foreach (Configuration config in fetchResult.ResultContent) PublicDbs.Add(GetDbFromConfig(config));
            if (string.IsNullOrEmpty(_savedPath)) return;
            ClassificationDatabase publicData = PublicDbs.FirstOrDefault(x => x.FilePath == _savedPath);
            if (publicData != null) SelectedPublic = publicData;
        }

        private void GetRecent()
        {
            // Each recent configuration becomes a database entry, in the order the service returns
            // them.
            IEnumerable<Configuration> recentFiles = _recentManager.GetRecentFiles();
            foreach (Configuration file in recentFiles) RecentDbs.Add(GetDbFromConfig(file));
        }

        private void GetLocal()
        {
            // Nothing is listed when no folder is configured.
            if (string.IsNullOrEmpty(_settings.LocalDbFolder) || !Directory.Exists(_settings.LocalDbFolder)) return;
            // Subfolders are not searched. A missing folder lists nothing.
            string[] files = Directory.GetFiles(_settings.LocalDbFolder, "*.xlsx");
            foreach (string file in files)
            {
                FileInfo info = new FileInfo(file);
                // The title is the file name without its extension and the date is the file's last
                // write time; author and description are default resource texts.
                CompanyDbs.Add(new ClassificationDatabase(Path.GetFileNameWithoutExtension(file),
                    CommonResources.DefaultText_Unknown,
                    info.LastWriteTime,
                    file,
                    CMResources.DefaultText_CustomDbDescription));
            }
        }

        /// <summary>
        /// Inverse of GetConfigFromDb. ImagePath is set separately because the constructor does not
        /// take it.
        /// </summary>
        private ClassificationDatabase GetDbFromConfig(Configuration config)
        {
            return new ClassificationDatabase(config.Title, config.Author, config.Date, config.FilePath, config.Description)
            {
                ImagePath = config.ImagePath
            };
        }

        /// <summary>
        /// Every field is copied back, and ApplicationCode "CM" matches the code GetPublic queries.
        /// </summary>
        private Configuration GetConfigFromDb(ClassificationDatabase db)
        {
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
    }
}
