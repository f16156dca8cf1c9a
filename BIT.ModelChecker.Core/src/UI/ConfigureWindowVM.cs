/*
 * Holds the state of the check set configuration window and runs its commands. When a set is
 * already loaded, Open first asks CheckDirty whether it may go on. It then shows the open dialog
 * and uses the chosen set if that set is already read. Otherwise it reads the set's XML from a
 * local file or a downloaded temporary copy and builds the set through the check set service.
 * Saving, field validation, closing and run-state updates go to the view through events. Save,
 * Finish and CheckDirty learn whether a save failed from the CancelWindowClose flag that
 * SaveCheckSet handlers set.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Input;
using System.Xml;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    public class ConfigureWindowVM : NotifyBase
    {
        /// <summary>
        /// Backing field of CheckSet. The methods below read it directly, so their null checks
        /// raise no change notifications.
        /// </summary>
        [JetBrains.Annotations.CanBeNull]
        private CheckSet _checkSet;

        [JetBrains.Annotations.NotNull]
        private readonly ICheckSetService _checkSetService;

        [JetBrains.Annotations.NotNull]
        private readonly IConfigurationService _configurationService;

        [JetBrains.Annotations.NotNull]
        private readonly SettingsModelChecker _settings;

        [JetBrains.Annotations.CanBeNull]
        public CheckSet CheckSet
        {
            get
            {
                return _checkSet;
            }
            set
            {
                // This is a reference comparison, so assigning the same set again raises no
                // notification.
                if (_checkSet == value)
                {
                    return;
                }
                _checkSet = value;
                OnPropertyChanged("CheckSet");
            }
        }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdOpen { get; }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdSave { get; }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdFinish { get; }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdCancel { get; }

        public string DialogTitle
        {
            get
            {
                return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_MC_Short);
            }
        }

        /// <summary>
        /// SaveCheckSet handlers do the actual save. SetRunState is raised only after a loaded set
        /// reports HasRead.
        /// </summary>
        public event SaveDelegate SaveCheckSet;
        public event SetRunStateDelegate SetRunState;
        internal event ValidateUiInputDelegate ValidateUI;
        internal event CloseWindowDelegate CloseWindow;

        public ConfigureWindowVM([JetBrains.Annotations.CanBeNull] CheckSet cfg, [JetBrains.Annotations.NotNull] ICheckSetService checkSetService, [JetBrains.Annotations.NotNull] IConfigurationService configurationService, [JetBrains.Annotations.NotNull] SettingsModelChecker settings)
        {
            _checkSetService = checkSetService ?? throw new ArgumentNullException("checkSetService");
            _configurationService = configurationService ?? throw new ArgumentNullException("configurationService");
            _checkSet = cfg;
            _settings = settings ?? throw new ArgumentNullException("settings");
            // Open has no can-execute test, so it is always enabled. It protects unsaved work by
            // calling CheckDirty instead.
            CmdOpen = new RelayCommand(delegate (object args)
            {
                this.Open();
            });
            // Save and Finish are enabled only once a set has been read. Both lambdas test the
            // same condition, one with an explicit null check and one with null-conditional
            // access.
            CmdSave = new RelayCommand(delegate (object args)
            {
                this.Save();
            }, (object args) => CheckSet != null && CheckSet.HasRead);
            CmdFinish = new RelayCommand(delegate (object args)
            {
                this.Finish();
            }, (object args) => CheckSet?.HasRead ?? false);
            // Cancel raises CloseWindow directly, without calling CheckDirty or Save.
            CmdCancel = new RelayCommand(delegate (object args)
            {
                CloseWindow?.Invoke();
            }, null);
        }

        public void Open()
        {
            // With no set loaded there is nothing to lose. Otherwise a false result from
            // CheckDirty stops the open: invalid fields, cancel or a failed save.
            if (_checkSet != null)
            {
                if (!this.CheckDirty())
                {
                    return;
                }
            }

            var openVm = new OpenVM(_checkSetService, _configurationService, CommonResources.Application_Title_MC_Short, _settings);
            var win = new Wnd_Open(openVm);
            try
            {

                var dr = win.ShowDialog();
                // Any dialog result other than true, including null, abandons the open.
                if (dr != true)
                {
                    return;
                }
            }
            catch (Exception)
            {

            }
            var openedDb = openVm.SelectedDb;
            // A set the open dialog has already read is used as it is. Any other set must be
            // loaded from its FilePath and parsed here.
            if (openedDb.HasRead)
            {
                CheckSet = openedDb;
            }
            else
            {
                string data_XML;
                // This stays at DateTime.MinValue for downloads, because only a local file has a
                // write time to read.
                var fileLastModified = DateTime.MinValue;
                // A FilePath that is not an existing local file is passed to WebClient and
                // downloaded.
                if (File.Exists(openVm.SelectedDb.FilePath))
                {
                    data_XML = File.ReadAllText(openVm.SelectedDb.FilePath);
                    fileLastModified = new FileInfo(openVm.SelectedDb.FilePath).LastWriteTime;
                }
                else
                {
                    try
                    {
                        using (WebClient webClient = new WebClient())
                        {
                            // The temporary name is the title followed by the current time as a
                            // file time, so repeated downloads of the same set get different
                            // names. The file is deleted once its text has been read.
                            var localTempStorage = Path.Combine(Path.GetTempPath(), openedDb.Title + DateTime.Now.ToFileTime().ToString());
                            webClient.DownloadFile(openedDb.FilePath, localTempStorage);
                            data_XML = File.ReadAllText(localTempStorage);
                            File.Delete(localTempStorage);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed download returns here and leaves the current CheckSet
                        // unchanged.
                        AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, CommonResources.Warning_FailedTitle, string.Format(MCResources.Warning_DownloadPublicFailed, e.Message));

                        return;
                    }

                }

                var doc = new XmlDocument();
                try
                {
                    // Parsing and building share one try block. If either throws, the message
                    // below is shown and CheckSet becomes null, which also drops any set loaded
                    // before.
                    doc.LoadXml(data_XML);
                    CheckSet = _checkSetService.GetCheckSet(doc);
                    CheckSet.FilePath = openVm.SelectedDb.FilePath;
                    // When the set reports IsDefaultDate, LastUpdate takes the local file's write
                    // time, or DateTime.MinValue after a download.
                    if (CheckSet.IsDefaultDate)
                    {
                        CheckSet.LastUpdate = fileLastModified;
                    }
                }
                catch (Exception e)
                {
                    AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_ConfigNotLoaded, "\r\n\r\n" + CommonResources.Label_Error + ": " + e.Message);
                    CheckSet = null;
                    return;
                }

            }

            // A set that reports HasRead is passed to SetRunState and watched for long-running
            // checks. Any other set is reported to the user and cleared.
            if (CheckSet.HasRead)
            {
                SetRunState?.Invoke(CheckSet);
                CheckSet.LongRunningCheckActivated += new CheckSet.LongRunningCheckActivatedDelegate(this.CheckSet_LongRunningCheckActivated);
            }
            else
            {
                _ = AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_ConfigNotLoaded, string.Empty);
                CheckSet = null;
            }
        }

        /// <summary>
        /// Raises SaveCheckSet and returns false when a handler set CancelWindowClose, for example
        /// after a failed save. The Save command ignores the result; Finish and CheckDirty act on
        /// it.
        /// </summary>
        private bool Save()
        {
            // With nothing loaded there is nothing to save, so this counts as success.
            if (_checkSet == null)
            {
                return true;
            }

            var args = new SaveCheckSetArguments()
            {
                CancelWindowClose = false,
                CheckSet = _checkSet
            };

            // If no handler is attached, CancelWindowClose stays false and the save counts as
            // successful.
            SaveCheckSet?.Invoke(args);
            return !args.CancelWindowClose;
        }

        private void Finish()
        {
            if (_checkSet == null)
            {
                return;
            }

            // A failed save keeps the window open.
            if (Save())
            {
                CloseWindow?.Invoke();
            }
        }

        /// <summary>
        /// Returns true when the caller may go on, meaning nothing is loaded, nothing changed, or
        /// the user saved or discarded. Returns false on invalid fields, cancel or a failed save.
        /// </summary>
        public bool CheckDirty()
        {
            if (_checkSet == null)
            {
                return true;
            }

            var args = new UIValidationArgs()
            {
                HasInvalidFields = false
            };

            // Validation runs before the dirty test, so invalid fields block leaving even when
            // nothing has changed.
            ValidateUI?.Invoke(args);
            if (args.HasInvalidFields)
            {
                return false;
            }

            if (!_checkSet.AreAnyDirty())
            {
                return true;
            }

            // Button1 saves and passes on the save's result, Button2 discards the changes and lets
            // the caller go on, and Cancel or any other result stops the caller.
            var result = AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, CommonResources.Label_SaveChangesTitle, MCResources.Warning_UnsavedChanges, AutodeskMessagebox.AutodeskMessageboxImages.Question, new List<AutodeskMessagebox.AutodeskMessageboxResults>() { AutodeskMessagebox.AutodeskMessageboxResults.Button1, AutodeskMessagebox.AutodeskMessageboxResults.Button2, AutodeskMessagebox.AutodeskMessageboxResults.Cancel });
            switch (result)
            {
                case AutodeskMessagebox.AutodeskMessageboxResults.Button1:
                    // A failed save keeps the current check set.
                    return Save();

                case AutodeskMessagebox.AutodeskMessageboxResults.Button2:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The loaded set raises this when a long-running check is turned on. The message lists
        /// every title in SharedData.LongRunningChecks, one per line, not only the activated check.
        /// Choosing Cancel turns that check back off.
        /// </summary>
        private void CheckSet_LongRunningCheckActivated(Check activatedCheck)
        {
            var result = AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Info_LongRunningCheckTitle,
                MCResources.Info_LongRunningCheck + string.Join("\r\n", SharedData.LongRunningChecks.Select(Enums.GetPrebuiltTitle))
                + "\r\n" + MCResources.LongRunningChecks_DuplicateElements, AutodeskMessagebox.AutodeskMessageboxImages.Alert,
                new List<AutodeskMessagebox.AutodeskMessageboxResults>() { AutodeskMessagebox.AutodeskMessageboxResults.OK, AutodeskMessagebox.AutodeskMessageboxResults.Cancel });
            if (result == AutodeskMessagebox.AutodeskMessageboxResults.Cancel)
            {
                activatedCheck.IsChecked = false;
            }
        }

        /// <summary>
        /// Handlers set HasInvalidFields to true to make CheckDirty return false.
        /// </summary>
        internal delegate void ValidateUiInputDelegate([JetBrains.Annotations.NotNull] UIValidationArgs args);

        /// <summary>
        /// Handlers perform the save and set CancelWindowClose to true to report a failure.
        /// </summary>
        public delegate void SaveDelegate([JetBrains.Annotations.NotNull] SaveCheckSetArguments args);

        public delegate void SetRunStateDelegate([JetBrains.Annotations.NotNull] CheckSet checkSet);

        internal delegate void CloseWindowDelegate();

    }
}
