/*
 * Backs a dialog for picking classification values. It loads the list of local folders and the set
 * of visible built-in databases from the settings service, and writes them back through the same
 * settings object whenever they change. The dialog's tabs are one options tab followed by the
 * database view models in DBs, merged into a single view. Applying either closes the dialog
 * (single-apply mode) or raises ApplyValue with the value selected in the current tab's group and
 * system. When a database asks to switch its pick list, the new view model takes the old one's
 * place and becomes the selected tab.
 */
using JetBrains.Annotations;
using System.Collections.ObjectModel;
using System;
using JALRANIX.BIT.Common.API;
using System.Linq;
using System.Windows.Input;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using SystemGroup = JALRANIX.BIT.StandardizedData.Core.DataModel.SystemGroup;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using System.Collections.Generic;
using System.ComponentModel;
using JALRANIX.BIT.StandardizedData.Core.DataModel;
using System.Windows.Data;
using JALRANIX.BIT.Common.API.Localization;
using System.Windows.Forms;

namespace JALRANIX.BIT.StandardizedData.Core.ViewModel;

public class ManagerVM : NotifyBase
{
  private bool _applyAll = true;
  private bool _blankOnly = true;
  private bool _isProject = true;

  /// <summary>
  /// Holds a single options tab, which the merged tab view lists ahead of every entry in DBs.
  /// </summary>
  [NotNull]
  [ItemNotNull]
  private readonly ObservableCollection<GenericTab> _genericTabs = new()
    { new GenericTabOptions() };

  private bool _setCobie;

  private bool _showCOBie;
  private MainTab? _selectedTab;

  private readonly CollectionViewSource _mainTabsSource;

  [NotNull] private readonly ISettingsService _settingService;

  [NotNull] private readonly BITSettings _settings;

  /// <summary>
  /// The settings are read once here; SaveSettings later changes and saves this same instance, so
  /// PickListPaths and ClassificationOptions must be built from it first.
  /// </summary>
  public ManagerVM([NotNull] ISettingsService settingService)
  {
    _settingService = settingService ?? throw new ArgumentNullException(nameof(settingService));
    _settings = _settingService.GetSettings();
    PickListPaths = new ObservableCollection<string>(_settings.StandardizedData.LocalDbFolders);
    // Each built-in type except NotApplicable becomes a checkbox; NotApplicable marks local pick
    // lists, which UpdateVisibility shows in every case.
    ClassificationOptions = Enum.GetValues(typeof(BuiltInDatabases)).Cast<BuiltInDatabases>()
      .Where(x => x != BuiltInDatabases.NotApplicable)
      .Select(x => new Checkable<BuiltInDatabases>(x))
      .ToList();
    ClassificationOptions.ForEach(o =>
    {
      // The initial state is set before the handler is attached, so loading the settings does not
      // trigger a save.
      o.IsChecked = _settings.StandardizedData.VisibleDatabases.Contains(o.Value);
      o.PropertyChanged += (sender, args) =>
      {
        if (args.PropertyName != nameof(Checkable<BuiltInDatabases>.IsChecked))
          return;
        SaveSettings();
        // UpdateVisibility reads VisibleDatabases from the settings, so SaveSettings must run
        // first to copy the checked options into them.
        UpdateVisibility();
      };
    });

    DBs = new ObservableCollection<ClassificationDatabaseVM>();
    DBs.CollectionChanged += (sender, args) =>
    {
      // Removals and resets carry no new items, so they skip both the handler wiring and the
      // visibility refresh.
      if (args.NewItems is null)
        return;
      foreach (var db in args.NewItems.OfType<ClassificationDatabaseVM>())
        db.RequestPickListChange += (o, newPickList) =>
        {
          // Adding the new pick list re-enters this CollectionChanged handler, which wires its own
          // swap handler and sets its visibility; SaveSettings then records its file path as the
          // current pick list.
          DBs.Remove(db);
          DBs.Add(newPickList);
          SelectedMainTab = newPickList;
          SaveSettings();
        };
      UpdateVisibility();
    };

    CompositeCollection tabSources =
    [
      new CollectionContainer { Collection = _genericTabs },
      new CollectionContainer { Collection = DBs },
    ];
    // Because the CompositeCollection wraps live collections, items added to or removed from DBs
    // show up in MainTabsView.
    _mainTabsSource = new CollectionViewSource { Source = tabSources };

    // Apply is enabled only when a value is selected, and that requires a ClassificationDatabaseVM
    // tab with a selected group and system.
    CmdApply = new RelayCommand(_ => ApplyCurrent(),
      _ => SelectedGroup?.SelectedSystem?.SelectedValue != null);
    CmdBrowse = new RelayCommand(_ => Browse());
    CmdDelete = new RelayCommand(parameter =>
    {
      if (parameter is not string path)
        throw new ArgumentException("Expected string argument");
      Delete(path);
    });
    CmdDownload = new RelayCommand(parameter =>
    {
      if (parameter is not BuiltInDatabases type)
        throw new ArgumentException("Expected an object of type BuiltInDatabases");
      Download(type);
    });
    // DBs is still empty here, so this call has no effect until databases are added.
    UpdateVisibility();
  }

  public delegate void ApplyValueDelegate([NotNull] ManagerVM sender, [NotNull] ValueEntry applyValue);

  public event ApplyValueDelegate? ApplyValue;

  public delegate void CloseDialogDelegate(bool dialogResult);

  public event CloseDialogDelegate? CloseDialog;

  public bool SingleApplyMode { get; set; }

  public bool ApplyAll
  {
    get => _applyAll;
    set
    {
      if (_applyAll == value) return;
      _applyAll = value;
      OnPropertyChanged();
    }
  }

  public bool BlankOnly
  {
    get => _blankOnly;
    set
    {
      if (_blankOnly == value) return;
      _blankOnly = value;
      OnPropertyChanged();
    }
  }

  public bool IsProjectDocument
  {
    get => _isProject;
    set
    {
      if (_isProject == value) return;
      _isProject = value;
      OnPropertyChanged();
    }
  }

  [NotNull]
  [ItemNotNull]
  public ObservableCollection<ClassificationDatabaseVM> DBs { get; }

  [NotNull]
  public ICollectionView MainTabsView => _mainTabsSource.View;

  public bool ShowCOBieOptions
  {
    get => _showCOBie;
    set
    {
      if (_showCOBie == value) return;
      _showCOBie = value;
      OnPropertyChanged();
    }
  }

  public bool SetCOBieParameters
  {
    get => _setCobie;
    set
    {
      if (_setCobie == value) return;
      _setCobie = value;
      OnPropertyChanged();
    }
  }

  [CanBeNull]
  public SystemGroup? SelectedGroup =>
    SelectedMainTab is ClassificationDatabaseVM db && db.SelectedGroup is not null
      ? db.SelectedGroup
      : null;

  [CanBeNull]
  public MainTab? SelectedMainTab
  {
    get => _selectedTab;
    set
    {
      // SelectedGroup and SelectedSystem are computed from this tab, so their change notifications
      // are raised with it.
      if (_selectedTab == value)
        return;
      _selectedTab = value;
      OnPropertyChanged();
      OnPropertyChanged(nameof(SelectedGroup));
      OnPropertyChanged(nameof(SelectedSystem));
    }
  }

  public ClassificationSystemVM? SelectedSystem => SelectedGroup?.SelectedSystem;

  [NotNull]
  public ICommand CmdApply { get; }

  [NotNull]
  public ICommand CmdBrowse { get; }

  [NotNull]
  public ICommand CmdDelete { get; }

  [NotNull]
  public ICommand CmdDownload { get; }

  public string DialogTitle =>
    string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_StD_Short);

  public List<Checkable<BuiltInDatabases>> ClassificationOptions { get; }

  [NotNull]
  [ItemNotNull]
  public ObservableCollection<string> PickListPaths { get; }

  /// <summary>
  /// In single-apply mode the command only closes the dialog with true and never raises ApplyValue.
  /// </summary>
  private void ApplyCurrent()
  {
    if (SingleApplyMode)
    {
      CloseDialog?.Invoke(true);
      return;
    }

    if (SelectedMainTab is not ClassificationDatabaseVM) return;

    var value = SelectedGroup?.SelectedSystem?.SelectedValue;
    if (value is not null)
      ApplyValue?.Invoke(this, value);
  }

  /// <summary>
  /// A cancelled dialog leaves everything unchanged. Otherwise the folder is added even if it is
  /// already listed, the settings are saved, and the first local pick-list database rescans its
  /// files.
  /// </summary>
  private void Browse()
  {
    var dialog = new FolderBrowserDialog
    {
      Description = CMResources.Title_PickListFolderDialog, ShowNewFolderButton = true
    };
    if (dialog.ShowDialog() != DialogResult.OK)
      return;

    PickListPaths.Add(dialog.SelectedPath);
    SaveSettings();
    DBs.FirstOrDefault(x => x.DB.BuiltInType == BuiltInDatabases.NotApplicable)?.Setup?.RefreshLocalFiles();
  }

  private void Delete(string path)
  {
    // Paths not in the list are ignored; Remove deletes only the first matching entry.
    if (!PickListPaths.Contains(path)) return;

    PickListPaths.Remove(path);
    SaveSettings();
    DBs.FirstOrDefault(x => x.DB.BuiltInType == BuiltInDatabases.NotApplicable)?.Setup?
      .RefreshLocalFiles();
  }

  /// <summary>
  /// Both lists in the settings are cleared and rebuilt from the current UI state, so they mirror
  /// the checkboxes and folder list exactly.
  /// </summary>
  private void SaveSettings()
  {
    _settings.StandardizedData.VisibleDatabases.Clear();
    _settings.StandardizedData.VisibleDatabases
      .AddRange(ClassificationOptions.Where(x => x.IsChecked).Select(x => x.Value));

    _settings.StandardizedData.LocalDbFolders.Clear();
    _settings.StandardizedData.LocalDbFolders.AddRange(PickListPaths);

    string? pickListPath = DBs.FirstOrDefault(x => x.DB.BuiltInType == BuiltInDatabases.NotApplicable)?.DB.FilePath;

    // If no local pick-list database exists or its path is blank, the previously stored current
    // path is kept.
    if (!string.IsNullOrWhiteSpace(pickListPath))
      _settings.StandardizedData.CurrentPickListPath = pickListPath;

    _settingService.SaveSettings(_settings);
  }

  /// <summary>
  /// Local pick lists stay visible. A built-in database is visible only if it is listed in the
  /// settings, so with just one type checked, every other built-in tab is hidden.
  /// </summary>
  private void UpdateVisibility()
  {
    foreach (var mainTabVm in DBs)
      mainTabVm.IsVisible =
        mainTabVm.DB.BuiltInType == BuiltInDatabases.NotApplicable ||
        _settings.StandardizedData.VisibleDatabases.Contains(mainTabVm.DB.BuiltInType);
  }

  /// <summary>
  /// Forwards the document context to each database, which decides its own tab state.
  /// </summary>
  public void SetTabEnable(bool hasSpaces, bool hasProducts, bool hasCoBie, bool isFamily, bool isContacts,
    bool isSelectionChange)
  {
    foreach (var mainTabVm in DBs)
      mainTabVm.SetTabEnable(hasSpaces, hasProducts, hasCoBie, isFamily, isContacts, isSelectionChange);
  }

  public void SetCategoryFilters(List<string> selectedCategoryNames)
  {
    foreach (var mainTabVm in DBs)
    {
      mainTabVm.SetCategoryFilter(selectedCategoryNames);
    }
  }

  public void ClearSearches()
  {
    // Covers every system in every group of every database, including hidden ones.
    foreach (var system in DBs.SelectMany(x => x.SystemGroups).SelectMany(x => x.ClassificationSystems))
      system.SearchTerm = string.Empty;
  }

  /// <summary>
  /// Uses the first database of the given type; if none matches, nothing happens. Otherwise it
  /// executes that database's download command directly, without checking whether the command can
  /// execute.
  /// </summary>
  private void Download(BuiltInDatabases dbType)
  {
    var dbVm = DBs.FirstOrDefault(x => x.DB.BuiltInType == dbType);
    if (dbVm is null)
      return;

    dbVm.CmdDownload.Execute(null);
  }
}
