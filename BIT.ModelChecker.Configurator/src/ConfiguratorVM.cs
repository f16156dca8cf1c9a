/*
 * Holds the state behind the check-set configurator window: one active check set plus three ways
 * of adding checks to it, a free-form custom check, a built-in check chosen from a fixed list, and
 * a step-by-step wizard. New and Open replace the active set and rebuild the two editor checks,
 * while Save and SaveAs write the set out through the check-set service and add it to the recent
 * list. The IsEditing and IsEditingPrebuilt flags decide whether an editor check is still a draft
 * or already belongs to the set. Every newly added check, whichever way it is made, goes to the
 * set's unused area, and subscriptions to the active set and the wizard are kept on the current
 * instances only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using JALRANIX.BIT.ModelChecker.API.Services;
using JALRANIX.BIT.ModelChecker.Core;
using JALRANIX.BIT.ModelChecker.Core.UI;
using JALRANIX.BIT.ModelChecker.Core.Wizard;
using JetBrains.Annotations;
using Microsoft.Win32;
using static JALRANIX.BIT.ModelChecker.API.Enums;

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    /// <summary>
    /// View model bound by the configurator window; each property raises PropertyChanged so the
    /// bound controls follow the state, and the constructor leaves ActiveCheckSet unassigned until
    /// New or Open sets it.
    /// </summary>
    public class ConfiguratorVM : NotifyBase
    {
        ////Storage variables
        private CheckSet _preview;
        /// <summary>
        /// The set being edited; the ActiveCheckSet setter keeps exactly one AllowRequired listener
        /// on whichever set is held here.
        /// </summary>
        private CheckSet _activeCheckSet;
        /// <summary>
        /// Check shown in the custom-check editor; until it is added it belongs to a detached
        /// CheckSet of its own, not to the active set.
        /// </summary>
        private Check _advancedCheck;
        private WizardVM _wizardCheck;
        /// <summary>
        /// False while AdvancedCheck is a draft not yet in the set, true once it was added or was
        /// opened for editing from the set.
        /// </summary>
        private bool _isEditing;
        private int _selectedTab;
        private bool _showPrebuiltEdit;
        private Check _prebuiltCheck;
        /// <summary>
        /// Same meaning as _isEditing, but for PrebuiltCheck.
        /// </summary>
        private bool _isEditingPrebuilt;

        ////Storage variables [references]
        [ NotNull ]
        private readonly ICheckSetService _checkSetService;
        [ NotNull ]
        private readonly IConfigurationService _configurationService;
        [ NotNull ]
        private readonly SettingsModelChecker _settings;

        ////Properties
        public CheckSet ActiveCheckSet
        {
            get => _activeCheckSet;
            set
            {
                // Returning on the same instance avoids detaching and re-attaching the handler for
                // no change.
                if (_activeCheckSet == value) return;
                // Detaching from the outgoing set first means edits to an old set no longer reach
                // ActiveCheckSet_PropertyChanged.
                if (_activeCheckSet != null) _activeCheckSet.PropertyChanged -= ActiveCheckSet_PropertyChanged;
                _activeCheckSet = value;
                _activeCheckSet.PropertyChanged += ActiveCheckSet_PropertyChanged;
                OnPropertyChanged(nameof(ActiveCheckSet));
            }
        }

        public Check AdvancedCheck
        {
            get => _advancedCheck;
            set
            {
                if (_advancedCheck == value) return;
                _advancedCheck = value;
                OnPropertyChanged(nameof(AdvancedCheck));
            }
        }

        public WizardVM Wizard
        {
            get => _wizardCheck;
            set
            {
                if (_wizardCheck == value) return;
                _wizardCheck = value;
                OnPropertyChanged(nameof(Wizard));
            }
        }

        /// <summary>
        /// Read-only; RegeneratePreview replaces the backing field and raises the notification
        /// itself.
        /// </summary>
        public CheckSet Preview => _preview;

        ////[Auto properties]
        public ObservableCollection<PrebuiltCheck> PrebuiltCheckOptions { get; set; }

        public int SelectedTab
        {
            get => _selectedTab;
            set
            {
                if (_selectedTab == value) return;
                _selectedTab = value;
                OnPropertyChanged(nameof(SelectedTab));
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            private set
            {
                if (_isEditing == value) return;
                _isEditing = value;
                OnPropertyChanged(nameof(IsEditing));
                // IsNew is computed from the same flag, so bindings to it are told to refresh as
                // well.
                OnPropertyChanged(nameof(IsNew));
            }
        }

        public bool IsNew => !_isEditing;

        public bool IsEditingPrebuilt
        {
            get => _isEditingPrebuilt;
            set
            {
                if (_isEditingPrebuilt == value) return;
                _isEditingPrebuilt = value;
                OnPropertyChanged(nameof(IsEditingPrebuilt));
                // IsNewPrebuilt is derived from this flag and needs its own notification.
                OnPropertyChanged(nameof(IsNewPrebuilt));
            }
        }

        public bool IsNewPrebuilt => !IsEditingPrebuilt;

        public bool ShowPrebuiltEdit
        {
            get => _showPrebuiltEdit;
            set
            {
                if (_showPrebuiltEdit == value) return;
                _showPrebuiltEdit = value;
                OnPropertyChanged(nameof(ShowPrebuiltEdit));
            }
        }

        public Check PrebuiltCheck
        {
            get => _prebuiltCheck;
            set
            {
                // Unlike the other setters there is no equality test, so assigning the same check
                // still raises PropertyChanged.
                _prebuiltCheck = value;
                OnPropertyChanged(nameof(PrebuiltCheck));
            }
        }

        /// <summary>
        /// Window caption built by placing the short configurator name into the shared title format
        /// string.
        /// </summary>
        public string DialogTitle => string.Format(JALRANIX.BIT.Common.API.Localization.CommonResources.Label_DialogTitleFormat, JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_Configurator_Short);

        public ConfiguratorVM( [ NotNull ] ICheckSetService    checkSetService, [ NotNull ] IConfigurationService configurationService
                             , [ NotNull ] SettingsModelChecker settings)
        {
            // Each dependency is required; a null argument stops construction with
            // ArgumentNullException.
            _checkSetService = checkSetService ?? throw new ArgumentNullException(nameof(checkSetService));
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));

            // Enum.GetValues lists every member, and names sharing one value show up more than
            // once, so Distinct keeps one per value; NotSet and every value from Custom upward are
            // dropped, leaving only the built-in types below Custom.
            PrebuiltCheckOptions = new ObservableCollection<PrebuiltCheck>(((CheckTypes[])Enum.GetValues(typeof(CheckTypes)))
                                                                           .Where(x => x != CheckTypes.NotSet && x < CheckTypes.Custom).Distinct()
                                                                           .Select(x => new PrebuiltCheck(x))
                                                                           .OrderBy(x => x.CheckTitle));

            // Starts the custom editor with a blank check on a throwaway set so the editor has
            // something to bind to before any set is opened.
            AdvancedCheck = new Check(new CheckSet(), null);
            // Creates the first wizard and hooks its events.
            UpdateWizard();
        }

        ////PUBLIC METHODS

        //Document functions
        public void RegeneratePreview()
        {
            // The preview is a clone, so later edits to ActiveCheckSet do not show in it until
            // this is called again.
            _preview = _checkSetService.CloneCheckSet(ActiveCheckSet);
            OnPropertyChanged(nameof(Preview));
        }

        public void Save()
        {
            // A set that has never been saved, or that lives in the template folder, goes through
            // the file dialog instead, so saving does not write over a template.
            if (string.IsNullOrEmpty(ActiveCheckSet.FilePath) || API.Utility.IsPathInTemplateFolder(ActiveCheckSet.FilePath))
            {
                SaveAs();
                return;
            }

            try
            {
                // Passes null as the path, whereas SaveAs passes the chosen file name.
                _checkSetService.SaveCheckSet(ActiveCheckSet, null);
                // Only reached when the save did not throw, so a failed save is not added to the
                // recent list.
                Core.UIUtility.RecentManager.AddRecent(Core.UIUtility.GetConfigFromDb(ActiveCheckSet));
            }
            catch (Exception e)
            {
                // The failure is written to the shared log with the full exception text, and the
                // user sees only its message.
                SharedData.Log.AddLine(string.Format(JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Error_SaveFailed, e), true, "Save");
                AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_MC_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_SaveError, e.Message, AutodeskMessagebox.AutodeskMessageboxImages.Error);
            }
        }

        public void SaveAs()
        {
            // The suggested file name is the set's title; AddExtension with DefaultExt appends
            // .xml when the user types a name without it.
            SaveFileDialog sd = new SaveFileDialog
                                {
                                    AddExtension = true,
                                    CheckPathExists = true,
                                    DefaultExt = ".xml",
                                    Filter = JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_DialogFilter_XmlFiles,
                                    OverwritePrompt = true,
                                    Title = JALRANIX.BIT.Common.API.Localization.CommonResources.Title_SaveLocation,
                                    FileName = ActiveCheckSet.Title
                                };

            // ShowDialog returns a nullable bool, and anything other than true (Cancel or closing
            // the window) ends without saving.
            if (sd.ShowDialog() != true) return;

            if( !Directory.Exists(Path.GetDirectoryName(sd.FileName)))
            {
                // Path.GetDirectoryName gives null for a root path; that case becomes an
                // InvalidOperationException naming the path.
                Directory.CreateDirectory(Path.GetDirectoryName(sd.FileName) ?? throw new InvalidOperationException("The path " + sd.FileName + " resulted in a null folder"));
            }

            if (File.Exists(sd.FileName))
            {
                // The old file is removed before writing; OverwritePrompt has already made the
                // user confirm replacing it.
                File.Delete(sd.FileName);
            }

            try
            {
                _checkSetService.SaveCheckSet(ActiveCheckSet, sd.FileName);
                Core.UIUtility.RecentManager.AddRecent(Core.UIUtility.GetConfigFromDb(ActiveCheckSet));
            }
            catch( Exception e )
            {
                AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_MC_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_SaveError, e.Message, AutodeskMessagebox.AutodeskMessageboxImages.Error);
            }
        }

        public void Open()
        {
            // Only a set with unsaved changes asks first; CheckConfigDirty returning false cancels
            // the open, and isProceedWithSave tells whether to save before going on.
            if (ActiveCheckSet.Dirty)
            {
                if( !ConfiguratorShared.CheckConfigDirty(ActiveCheckSet, out bool isProceedWithSave)) return;
                if( isProceedWithSave ) Save();
            }

            // The open window gets the same services and settings; the set picked there is read
            // from its OpenVM data context.
            Wnd_Open_Configurator wnd = new Wnd_Open_Configurator(_checkSetService, _configurationService, _settings);

            if( wnd.ShowDialog() != true ) return;
            OpenVM vm = (OpenVM)wnd.DataContext;
            CheckSet cs = vm.SelectedDb;

            // A set the open window has not loaded yet is read here, from a local file if one
            // exists at FilePath, otherwise by treating FilePath as an address to download.
            if( !cs.HasRead )
            {
                string xml;
                // Stays at DateTime.MinValue for downloaded sets, because only a local file has a
                // last-write time to read.
                DateTime lastWrite = DateTime.MinValue;
                if (File.Exists(vm.SelectedDb.FilePath))
                {
                    xml = File.ReadAllText(vm.SelectedDb.FilePath);
                    lastWrite = new FileInfo(vm.SelectedDb.FilePath).LastWriteTime;
                }
                else
                {
                    try
                    {
                        using (WebClient wc = new WebClient())
                        {
                            // The download goes to a temp file named from the title plus the
                            // current time in file-time ticks, which keeps repeated downloads of
                            // the same title apart; it is read back and deleted at once.
                            var tmp = Path.Combine(Path.GetTempPath(),
                                                    cs.Title + DateTime.Now.ToFileTime());
                            wc.DownloadFile(cs.FilePath, tmp);
                            xml = File.ReadAllText(tmp);
                            File.Delete(tmp);
                        }
                    }
                    catch (Exception e)
                    {
                        AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_MC_Short, JALRANIX.BIT.Common.API.Localization.CommonResources.Warning_FailedTitle, string.Format(JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Warning_DownloadPublicFailed, e.Message), AutodeskMessagebox.AutodeskMessageboxImages.Error);
                        // A failed download shows its message and leaves the current set
                        // untouched.
                        return;
                    }
                }

                XmlDocument doc = new XmlDocument();

                try
                {
                    doc.LoadXml(xml);
                    // The parsed set replaces the one from the open window, so the file path is
                    // copied across to keep Save pointing at the same location.
                    cs = _checkSetService.GetCheckSet(doc);
                    cs.FilePath = vm.SelectedDb.FilePath;
                }
                catch (Exception e)
                {
                    AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_MC_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Warning_ConfigNotLoaded, "\r\n\r\n" + string.Format(JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_ErrorFormat, e.Message), AutodeskMessagebox.AutodeskMessageboxImages.Error);
                    // Malformed XML or a parse failure shows the error and keeps the previous set
                    // active.
                    return;
                }

                if (cs.IsDefaultDate)
                {
                    // A set whose stored date is the default takes the file's last-write time
                    // instead, which for a download is DateTime.MinValue.
                    cs.LastUpdate = lastWrite;
                }
            }
            // Checked again after parsing, because the parsed set, or one the open window returned
            // already marked, can still report that it was not read.
            if (!cs.HasRead)
            {
                AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_MC_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Warning_ConfigNotLoaded, string.Empty, AutodeskMessagebox.AutodeskMessageboxImages.Error);
                return;
            }

            ActiveCheckSet = cs;
            // The custom editor gets a fresh blank check whose throwaway set copies AllowRequired
            // from the opened set, then is marked clean so it does not count as unsaved work.
            AdvancedCheck = new Check(new CheckSet { AllowRequired = cs.AllowRequired }, null);
            AdvancedCheck.Clean();

            // An open built-in editor is rebuilt as a fresh check of the same type bound to the
            // new set, so it no longer points at the previous set.
            if( PrebuiltCheck != null)
            {
                // First throws InvalidOperationException if the current type has no entry among
                // the options, which holds only for types below Custom other than NotSet.
                PrebuiltCheck prebuilt = PrebuiltCheckOptions.First(x => x.CheckType == PrebuiltCheck.CheckType);
                Check tmp = new Check(ActiveCheckSet, null)
                            {
                                Name = prebuilt.CheckTitle,
                                CheckType = prebuilt.CheckType,
                                Description = Enums.GetPrebuiltDescription(prebuilt.CheckType)

                            };

                // Two types need more than a name and description; for example Prebuilt_FileName
                // also gets the default mismatch failure message and an OptionsFileName object,
                // while types not listed here keep whatever options the Check constructor gives.
                switch (prebuilt.CheckType)
                {
                    case CheckTypes.Prebuilt_DesignOptions:
                        tmp.PrebuiltOptions = new OptionsDesignOptions();
                        break;
                    case CheckTypes.Prebuilt_Warnings:
                        tmp.PrebuiltOptions = new OptionsWarnings();
                        break;
                    case CheckTypes.Prebuilt_FileName:
                        tmp.FailureMessage = JALRANIX.BIT.ModelChecker.API.Localization.MCResources.DefaultText_FailureMessage_FileNameMismatch;
                        tmp.PrebuiltOptions = new OptionsFileName();
                        break;
                    case CheckTypes.Prebuilt_Worksets:
                        tmp.PrebuiltOptions = new OptionsWorksets();
                        break;
                }

                PrebuiltCheck = tmp;
                PrebuiltCheck.Clean();
            }

            // Clears the dirty state left by loading so the freshly opened set does not at once
            // ask to be saved.
            cs.CleanAll();
            IsEditing = false;
            IsEditingPrebuilt = false;
            // The opened set goes to the recent list even if it was not saved in this session.
            Core.UIUtility.RecentManager.AddRecent(Core.UIUtility.GetConfigFromDb(cs));
        }

        public void New()
        {
            // Unlike Open, the unsaved-changes prompt is reached without first testing Dirty; a
            // false result cancels New and keeps the current set.
            if (!ConfiguratorShared.CheckConfigDirty(ActiveCheckSet, out bool isProceedWithSave)) return;
            if (isProceedWithSave) Save();

            // HasRead is set so the empty set counts as loaded, the same state Open requires
            // before it accepts a set.
            CheckSet newCheckSet = new CheckSet
            {
                HasRead = true,
            };
            newCheckSet.CleanAll();

            ActiveCheckSet = newCheckSet;
            ActiveCheckSet = newCheckSet;
            // The editor check follows the same reset as in Open, taking AllowRequired from the
            // new set.
            AdvancedCheck = new Check(new CheckSet { AllowRequired = newCheckSet.AllowRequired }, null);
            AdvancedCheck.Clean();
            IsEditing = false;
            IsEditingPrebuilt = false;

            // Rebuilt just as in Open and ResetPrebuilt, so the built-in editor shows a blank
            // check of the same type bound to the new set.
            if (PrebuiltCheck != null)
            {
                PrebuiltCheck prebuilt = PrebuiltCheckOptions.First(x => x.CheckType == PrebuiltCheck.CheckType);
                Check tmp = new Check(ActiveCheckSet, null)
                {
                    Name = prebuilt.CheckTitle,
                    CheckType = prebuilt.CheckType,
                    Description = Enums.GetPrebuiltDescription(prebuilt.CheckType)

                };

                switch (prebuilt.CheckType)
                {
                    case CheckTypes.Prebuilt_DesignOptions:
                        tmp.PrebuiltOptions = new OptionsDesignOptions();
                        break;
                    case CheckTypes.Prebuilt_Warnings:
                        tmp.PrebuiltOptions = new OptionsWarnings();
                        break;
                    case CheckTypes.Prebuilt_FileName:
                        tmp.FailureMessage = JALRANIX.BIT.ModelChecker.API.Localization.MCResources.DefaultText_FailureMessage_FileNameMismatch;
                        tmp.PrebuiltOptions = new OptionsFileName();
                        break;
                    case CheckTypes.Prebuilt_Worksets:
                        tmp.PrebuiltOptions = new OptionsWorksets();
                        break;
                }

                PrebuiltCheck = tmp;
                PrebuiltCheck.Clean();
            }
        }

        /// <summary>
        /// Returns false when the user must correct or cancel, and true when the check was added or
        /// was already part of the set.
        /// </summary>
        public bool AddAdvanced()
        {
            // An empty name is refused before anything else, for new checks and edited ones alike.
            if (string.IsNullOrEmpty(AdvancedCheck.Name))
            {
                AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_MC_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Validation_NameRequiredTitle, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Validation_NameRequiredText, AutodeskMessagebox.AutodeskMessageboxImages.Exclamation);
                return false;
            }

            // The duplicate-name prompt and the insertion run only for a draft; when editing,
            // AdvancedCheck is the very object EditCheck took from the set, so bound edits already
            // sit on it.
            if (!IsEditing)
            {
                // Matches by exact name through every heading and nested section; answering Yes
                // keeps going and adds a second check with the same name.
                Check nameMatch = GetCheckByName(AdvancedCheck.Name);
                if (nameMatch != null)
                {
                    if (AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_MC_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_DuplicateNameTitle,  string.Format(JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_DuplicateNameText, AdvancedCheck.Name), AutodeskMessagebox.AutodeskMessageboxImages.Warning, new List<AutodeskMessagebox.AutodeskMessageboxResults> { AutodeskMessagebox.AutodeskMessageboxResults.Yes, AutodeskMessagebox.AutodeskMessageboxResults.No }) == AutodeskMessagebox.AutodeskMessageboxResults.No)
                    {
                        return false;
                    }
                }


                // Moves the check off its throwaway set and onto the active set before it is
                // stored there.
                AdvancedCheck.SetNewCheckSet(ActiveCheckSet);
                // Typed as a custom check, which the runner and the model tell by this type.
                AdvancedCheck.CheckType = CheckTypes.Custom;
                ActiveCheckSet.AddCheckToUnused(AdvancedCheck);
                AdvancedCheck.Clean();
                // From now on the editor is editing the stored check, so a second call does not
                // add it again.
                IsEditing = true;
            }

            return true;
        }

        public void SaveAdvanced()
        {
        }



        public void SavePrebuilt()
        {
        }


        /// <summary>
        /// Discards the editor's check for a blank one, asking first only when it has unsaved
        /// changes; answering No keeps it.
        /// </summary>
        public void ResetAdvanced()
        {
            if (AdvancedCheck.IsDirty)
            {
                if (AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_Configurator_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_ResetCheckTitle, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_ResetCheckText, AutodeskMessagebox.AutodeskMessageboxImages.Exclamation, new List<AutodeskMessagebox.AutodeskMessageboxResults> {AutodeskMessagebox.AutodeskMessageboxResults.Yes, AutodeskMessagebox.AutodeskMessageboxResults.No}) == AutodeskMessagebox.AutodeskMessageboxResults.No) return;
            }

            // A check already in the set stays there; only the editor's reference is replaced.
            AdvancedCheck = new Check(new CheckSet { AllowRequired = ActiveCheckSet.AllowRequired }, null);
            AdvancedCheck.Clean();
            // The blank check is a draft again, so the next AddAdvanced will insert it.
            IsEditing = false;
        }

        public void ResetPrebuilt()
        {
            // Reads PrebuiltCheck without a null test, so it expects a built-in check to be loaded
            // in the editor.
            if (PrebuiltCheck.IsDirty)
            {
                if( AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_Configurator_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_ResetCheckTitle, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_ResetCheckText, AutodeskMessagebox.AutodeskMessageboxImages.Exclamation, new List<AutodeskMessagebox.AutodeskMessageboxResults> { AutodeskMessagebox.AutodeskMessageboxResults.Yes, AutodeskMessagebox.AutodeskMessageboxResults.No }) == AutodeskMessagebox.AutodeskMessageboxResults.No) return;
            }

            // Looked up by the current check's type, so the fresh check keeps the type and gets
            // that type's default title, description and options.
            PrebuiltCheck prebuilt = PrebuiltCheckOptions.First(x => x.CheckType == PrebuiltCheck.CheckType);
            Check tmp = new Check(ActiveCheckSet, null)
            {
                Name = prebuilt.CheckTitle,
                CheckType = prebuilt.CheckType,
                Description = Enums.GetPrebuiltDescription(prebuilt.CheckType)

            };

            switch (prebuilt.CheckType)
            {
                case CheckTypes.Prebuilt_DesignOptions:
                    tmp.PrebuiltOptions = new OptionsDesignOptions();
                    break;
                case CheckTypes.Prebuilt_Warnings:
                    tmp.PrebuiltOptions = new OptionsWarnings();
                    break;
                case CheckTypes.Prebuilt_FileName:
                    tmp.FailureMessage = JALRANIX.BIT.ModelChecker.API.Localization.MCResources.DefaultText_FailureMessage_FileNameMismatch;
                    tmp.PrebuiltOptions = new OptionsFileName();
                    break;
                case CheckTypes.Prebuilt_Worksets:
                    tmp.PrebuiltOptions = new OptionsWorksets();
                    break;
            }

            PrebuiltCheck = tmp;
            PrebuiltCheck.Clean();
            // The rebuilt check is a draft, not the one already in the set, so AddPrebuilt would
            // add it as new.
            IsEditingPrebuilt = false;
        }

        /// <summary>
        /// Same reset as ResetAdvanced, but with the prompt worded for starting a new check.
        /// </summary>
        public void NewAdvanced()
        {
            if (AdvancedCheck.IsDirty)
            {
                if (AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_Configurator_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_CreateCheckAndResetTitle, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_CreateCheckAndResetText, AutodeskMessagebox.AutodeskMessageboxImages.Exclamation, new List<AutodeskMessagebox.AutodeskMessageboxResults> { AutodeskMessagebox.AutodeskMessageboxResults.Yes, AutodeskMessagebox.AutodeskMessageboxResults.No }) == AutodeskMessagebox.AutodeskMessageboxResults.No) return;
            }

            AdvancedCheck = new Check(new CheckSet { AllowRequired = ActiveCheckSet.AllowRequired }, null);
            AdvancedCheck.Clean();
            IsEditing = false;
        }

        /// <summary>
        /// Moves every check under the section, including those in nested subsections, to the
        /// unused area.
        /// </summary>
        public void MoveSectionChecksToUnused([ NotNull ] Section section)
        {
            if (section == null) throw new ArgumentNullException(nameof(section));

            // The loop runs over a separate list built from the section, not over the section's
            // own collections, while each check is moved.
            foreach (Check check in GetAllChecksForSection(section))
            {
                ActiveCheckSet.AddCheckToUnused(check);
            }
        }

        public void MoveHeadingChecksToUnused([ NotNull ] Heading heading)
        {
            if (heading == null) throw new ArgumentNullException(nameof(heading));

            // Checks are gathered from every section of the heading and their subsections before
            // any is moved.
            foreach (Check check in GetAllChecksForHeading(heading))
            {
                ActiveCheckSet.AddCheckToUnused(check);
            }
        }

        public void EditCheck([ NotNull ] Check check)
        {
            if (check == null) throw new ArgumentNullException(nameof(check));

            // A custom check (CheckType Custom, or NotSet before it was added) is edited on tab 1;
            // any other check is built-in and is edited on tab 3.
            if( check.CheckType == CheckTypes.NotSet || check.CheckType == CheckTypes.Custom )
            {
                // The editor takes the stored check itself, not a copy, so edits are made on the
                // check in the set.
                AdvancedCheck = check;
                IsEditing = true;
                SelectedTab = 1;
            }
            else
            {
                // The built-in editor is shown and flagged as editing, so AddPrebuilt skips the
                // duplicate test and does not add the check again.
                SelectedTab = 3;
                PrebuiltCheck = check;
                ShowPrebuiltEdit = true;
                IsEditingPrebuilt = true;
            }
        }

        #region Prebuilt

        /// <summary>
        /// Prepares a draft built-in check of the chosen type in the editor; nothing goes into the
        /// set until AddPrebuilt.
        /// </summary>
        public void NewPrebuilt([NotNull] PrebuiltCheck option)
        {
            if (option == null) throw new ArgumentNullException(nameof(option));

            // A set should normally hold one check of each built-in type; finding one already asks
            // the user, and No stops before the editor changes.
            if( GetCheckByType(option.CheckType) != null)
            {
                if( AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_Configurator_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Warning_DuplicateCheckTitle, string.Format(JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Warning_DuplicateCheck_Text, option.CheckTitle), AutodeskMessagebox.AutodeskMessageboxImages.Warning, new List<AutodeskMessagebox.AutodeskMessageboxResults> { AutodeskMessagebox.AutodeskMessageboxResults.Yes, AutodeskMessagebox.AutodeskMessageboxResults.No }) == AutodeskMessagebox.AutodeskMessageboxResults.No) return;
            }

            Check tmp = new Check(ActiveCheckSet, null)
                        {
                            Name = option.CheckTitle,
                            CheckType = option.CheckType,
                            Description = Enums.GetPrebuiltDescription(option.CheckType)

                        };

            // Fills the same type-specific defaults as ResetPrebuilt, such as the failure message
            // and OptionsFileName for Prebuilt_FileName.
            switch (option.CheckType)
            {
                case CheckTypes.Prebuilt_DesignOptions:
                    tmp.PrebuiltOptions = new OptionsDesignOptions();
                    break;
                case CheckTypes.Prebuilt_Warnings:
                    tmp.PrebuiltOptions = new OptionsWarnings();
                    break;
                case CheckTypes.Prebuilt_FileName:
                    tmp.FailureMessage = JALRANIX.BIT.ModelChecker.API.Localization.MCResources.DefaultText_FailureMessage_FileNameMismatch;
                    tmp.PrebuiltOptions = new OptionsFileName();
                    break;
                case CheckTypes.Prebuilt_Worksets:
                    tmp.PrebuiltOptions = new OptionsWorksets();
                    break;
            }

            PrebuiltCheck = tmp;
            ShowPrebuiltEdit = true;
            // Marks the check as a draft, so AddPrebuilt will insert it.
            IsEditingPrebuilt = false;
        }

        /// <summary>
        /// Returns false on a missing name, invalid options or a declined duplicate name, and true
        /// once added or when editing a stored check.
        /// </summary>
        public bool AddPrebuilt()
        {
            if (string.IsNullOrEmpty(PrebuiltCheck.Name))
            {
                AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_MC_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Validation_NameRequiredTitle, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Validation_NameRequiredText, AutodeskMessagebox.AutodeskMessageboxImages.Exclamation);
                return false;
            }

            // Checks with no options object skip validation; at present only file-name options are
            // tested.
            if( PrebuiltCheck.PrebuiltOptions != null)
                if( !ValidatePrebuilt(PrebuiltCheck.PrebuiltOptions) ) return false;
            
            if (!IsEditingPrebuilt)
            {
                // Name clashes are checked against all checks of every type, not only built-in
                // ones.
                Check nameMatch = GetCheckByName(PrebuiltCheck.Name);
                if (nameMatch != null)
                {
                    if (AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_MC_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_DuplicateNameTitle, string.Format(JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Label_DuplicateNameText, PrebuiltCheck.Name), AutodeskMessagebox.AutodeskMessageboxImages.Warning, new List<AutodeskMessagebox.AutodeskMessageboxResults> { AutodeskMessagebox.AutodeskMessageboxResults.Yes, AutodeskMessagebox.AutodeskMessageboxResults.No }) == AutodeskMessagebox.AutodeskMessageboxResults.No)
                    {
                        return false;
                    }
                }

                // The check was made on ActiveCheckSet already, and it is attached again here
                // before being stored, since the active set may have changed since it was made.
                PrebuiltCheck.SetNewCheckSet(ActiveCheckSet);
                ActiveCheckSet.AddCheckToUnused(PrebuiltCheck);
                PrebuiltCheck.Clean();
                // Later calls treat it as the stored check and do not add it again.
                IsEditingPrebuilt = true;
            }

            return true;
        }

        #endregion

        #region Wizard

        /// <summary>
        /// The finished check goes to the unused area of the active set and the same wizard
        /// restarts for the next check.
        /// </summary>
        private void Wizard_WizardComplete( WizardVM sender, Check constructedCheck )
        {
            ActiveCheckSet.AddCheckToUnused( constructedCheck );
            sender.StartOver();
        }

        /// <summary>
        /// A cancelled wizard is dropped and a fresh one built, which clears any half-entered
        /// steps.
        /// </summary>
        private void Wizard_Cancel( WizardVM sender )
        {
            UpdateWizard();
        }

        /// <summary>
        /// Replaces Wizard with a new instance and moves both event subscriptions from the old one
        /// to it.
        /// </summary>
        private void UpdateWizard()
        {
            if (Wizard != null)
            {
                // Unhooking first means a discarded wizard can no longer add checks or trigger
                // another rebuild.
                Wizard.Cancel -= Wizard_Cancel;
                Wizard.WizardComplete -= Wizard_WizardComplete;
            }

            Wizard = new WizardVM();

            Wizard.Cancel += Wizard_Cancel;
            Wizard.WizardComplete += Wizard_WizardComplete;
        }

        #endregion

        ////PRIVATE METHODS
        [CanBeNull]
        private Check GetCheckByName(string name)
        {
            // Depth-first search in heading, section and subsection order; the first check whose
            // name matches exactly is returned, and checks outside the headings are not searched.
            foreach (Heading heading in ActiveCheckSet.Headings)
            {
                foreach (Section section in heading.Sections)
                {
                    Check result = GetCheckFromSection(section, name);
                    if (result != null) return result;
                }
            }

            return null;
        }

        [CanBeNull]
        private Check GetCheckFromSection([ NotNull ] Section section, string name)
        {
            if (section == null) throw new ArgumentNullException(nameof(section));

            // A section's own checks are tried before its subsections, so a match nearer the top
            // wins.
            Check ret = section.Checks.FirstOrDefault(x => x.Name == name);
            if (ret != null) return ret;

            foreach (Section subSection in section.SubSections)
            {
                ret = GetCheckFromSection(subSection, name);
                if (ret != null) return ret;
            }

            return null;
        }

        [CanBeNull]
        private Check GetCheckByType(CheckTypes checkType)
        {
            // Same walk as GetCheckByName, matching on CheckType instead of name.
            foreach (Heading heading in ActiveCheckSet.Headings)
            {
                foreach (Section section in heading.Sections)
                {
                    Check result = GetCheckFromSectionByType(section, checkType);
                    if (result != null) return result;
                }
            }

            return null;
        }

        [CanBeNull]
        private Check GetCheckFromSectionByType([ NotNull ] Section section, CheckTypes checkType)
        {
            if (section == null) throw new ArgumentNullException(nameof(section));

            // Returns the first check of that type in document order, or null when none exists.
            Check ret = section.Checks.FirstOrDefault(x => x.CheckType == checkType);
            if (ret != null) return ret;

            foreach (Section subSection in section.SubSections)
            {
                ret = GetCheckFromSectionByType(subSection, checkType);
                if (ret != null) return ret;
            }

            return null;
        }

        [ NotNull ]
        [ ItemNotNull ]
        private List<Check> GetAllChecksForHeading( [ NotNull ] Heading heading )
        {
            // Result order follows the sections in turn; for example sections A and B, where A
            // holds a1 and a2 and A's subsection holds a3, give a1, a2, a3 and then B's checks.
            if (heading == null) throw new ArgumentNullException( nameof( heading));

            List<Check> ret = new List<Check>();
            foreach( Section section in heading.Sections )
            {
                List<Check> tmp = GetAllChecksForSection(section);
                if(tmp.Any())
                {
                    ret.AddRange( tmp );
                }
            }

            return ret;
        }

        [ NotNull ]
        [ ItemNotNull ]
        private List<Check> GetAllChecksForSection([ NotNull ] Section section)
        {
            if (section == null) throw new ArgumentNullException(nameof(section));

            // Copying the section's checks into a new list keeps later changes to the section out
            // of the result and the result out of the section.
            List<Check> ret = new List<Check>(section.Checks);
            foreach (Section subSection in section.SubSections)
            {
                List<Check> tmp = GetAllChecksForSection(subSection);
                // Subsection results are appended after the parent's own checks, one full
                // subsection at a time.
                if (tmp.Any())
                {
                    ret.AddRange(tmp);
                }
            }

            return ret;
        }

        private bool ValidatePrebuilt([NotNull] IPrebuiltOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));

            // Pattern matching on the options' runtime type; only OptionsFileName has rules, and
            // every other type passes.
            switch (options)
            {
                //FileName
                case OptionsFileName fileName:
                    // Empty or whitespace-only patterns are refused before compiling, so a pattern
                    // of spaces gives the "required" message, not the "invalid" one.
                    if (string.IsNullOrWhiteSpace(fileName.FileNamePattern))
                    {
                        AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_Configurator_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Validation_FileNamePatternTitle, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Validation_FileNamePatternText, AutodeskMessagebox.AutodeskMessageboxImages.Exclamation);
                        return false;
                    }

                    try
                    {
                        // Matching against an empty string only makes Regex parse the trimmed
                        // pattern; a malformed one such as an unclosed bracket throws, and the
                        // result is discarded.
                        _ = System.Text.RegularExpressions.Regex.Match(string.Empty, fileName.FileNamePattern.Trim());
                    }
                    catch (Exception catchEx)
                    {
                        // The invalid-pattern message ends with the exception text so the user can
                        // see where the pattern went wrong.
                        AutodeskMessagebox.Show(JALRANIX.BIT.Common.API.Localization.CommonResources.Application_Title_Configurator_Short, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Validation_FileNamePatternInvalidTitle, JALRANIX.BIT.ModelChecker.API.Localization.MCResources.Validation_FileNamePatternInvalidText + catchEx.Message, AutodeskMessagebox.AutodeskMessageboxImages.Exclamation);
                        return false;
                    }
                    return true;
            }

            return true;
        }

        /// <summary>
        /// Keeps the editor's throwaway set in step with the active set's AllowRequired setting;
        /// other property changes are ignored.
        /// </summary>
        private void ActiveCheckSet_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if( e.PropertyName == nameof(CheckSet.AllowRequired) )
            {
                // Nothing is copied when there is no editor check or it has no set.
                if (AdvancedCheck?.CheckSet == null) return;

                AdvancedCheck.CheckSet.AllowRequired = ActiveCheckSet.AllowRequired;
            }
        }
    }
}
