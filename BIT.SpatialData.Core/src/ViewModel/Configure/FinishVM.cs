/*
 * View model for the configuration wizard's summary step. It reads the other step view models it
 * is given, builds summary texts from them, and exports CurrentConfig to an XML file. Change
 * events from the parameter list and the room/area flags are relayed as PropertyChanged for the
 * matching summary texts. CurrentConfig must be set before exporting.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.Common.Core.ViewModel;
using JALRANIX.BIT.SpatialData.API.DataModel;
using JALRANIX.BIT.SpatialData.API.Localization;
using JALRANIX.BIT.SpatialData.API.Services;
using Microsoft.Win32;
using AutodeskMessagebox = JALRANIX.BIT.Common.Core.AutodeskMessagebox;

namespace JALRANIX.BIT.SpatialData.Core.ViewModel.Configure
{
    public class FinishVM : NotifyBase
    {
        private readonly OtherParametersVM _otherParametersSettings;
        private readonly IConfigurationRepository _configurationRepository;

        public SelectSharedParameterFileVM SharedParameterSettings { get; }
        public SelectParametersVM SelectParametersSettings { get; }
        public SpatialDataConfig CurrentConfig { get; set; }

        /// <summary>
        /// Lists the targets chosen in SelectParametersSettings, rooms first and then areas.
        /// </summary>
        public string AppliedToDisplay
        {
            get
            {
                var components = new System.Collections.Generic.List<string>();
                if (SelectParametersSettings.ApplyRooms)
                    components.Add(CommonResources.Label_Rooms);
                if (SelectParametersSettings.ApplyAreas)
                    components.Add(CommonResources.Label_Areas);
                // With both flags set, the result is the rooms label, a space, the lowercase "and"
                // label, a space, and the areas label; with neither set it is an empty string.
                return string.Join(" " + CommonResources.Label_And.ToLower() + " ", components);
            }
        }

        public string OtherParametersDisplay => string.Format(SpatialDataResources.Label_TotalParameters, _otherParametersSettings.Parameters.Count);

        /// <summary>
        /// Counts only parameters whose DefaultValue is neither null nor empty.
        /// </summary>
        public string DefaultValuesDisplay => string.Format(SpatialDataResources.Label_TotalDefaultValues,
            _otherParametersSettings.Parameters.AsEnumerable().Count(x => !string.IsNullOrEmpty(x.DefaultValue)));

        public ICommand CmdExport { get; }

        public FinishVM(SelectSharedParameterFileVM sharedParameterSettings,
            SelectParametersVM selectParametersSettings,
            OtherParametersVM otherParametersSettings,
            IConfigurationRepository configurationRepository)
        {
            SharedParameterSettings = sharedParameterSettings ?? throw new ArgumentNullException(nameof(sharedParameterSettings));
            SelectParametersSettings = selectParametersSettings ?? throw new ArgumentNullException(nameof(selectParametersSettings));
            _otherParametersSettings = otherParametersSettings ?? throw new ArgumentNullException(nameof(otherParametersSettings));
            _configurationRepository = configurationRepository ?? throw new ArgumentNullException(nameof(configurationRepository));

            CmdExport = new RelayCommand(delegate { Export(); });

            // Both counts are refreshed whenever items are added to, removed from or replaced in
            // the parameter list.
            _otherParametersSettings.Parameters.CollectionChanged += delegate (object _, NotifyCollectionChangedEventArgs _)
            {
                OnPropertyChanged(nameof(OtherParametersDisplay));
                OnPropertyChanged(nameof(DefaultValuesDisplay));
            };
            SelectParametersSettings.PropertyChanged += delegate (object _, PropertyChangedEventArgs e)
            {
                // Only the two flags shown in AppliedToDisplay trigger a refresh; other property
                // changes are ignored.
                if (!(e.PropertyName == nameof(SelectParametersSettings.ApplyAreas)
                      || e.PropertyName == nameof(SelectParametersSettings.ApplyRooms)))
                    return;
                OnPropertyChanged(nameof(AppliedToDisplay));
            };
        }

        private void Export()
        {
            var sfd = new SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                DefaultExt = ".xml",
                DereferenceLinks = true,
                Filter = "Spatial Data Configuration Files (*.xml)|*.xml",
                OverwritePrompt = true,
                Title = CommonResources.Title_ConfigSaveLocation
            };
            var result = sfd.ShowDialog();
            // A cancelled or closed dialog (false or null) leaves the config unsaved.
            if (result != true) return;

            try
            {
                var directory = Path.GetDirectoryName(sfd.FileName);
                // A file name without a directory, or a config without a shared parameter file,
                // stops the export before anything is written.
                if (string.IsNullOrWhiteSpace(directory) || CurrentConfig.SharedParameterFile == null)
                    throw new InvalidOperationException(CommonResources.Error_InvalidDirectoryOrSharedParameterFile);

                // The shared parameter file's display root is set to the chosen folder before the
                // config is saved to the chosen file.
                CurrentConfig.SharedParameterFile.SetDisplayRootPath(directory);
                _configurationRepository.SaveConfig(CurrentConfig, sfd.FileName);
            }
            catch (Exception e)
            {
                // Any failure in the check, the root change or the save is shown to the user
                // rather than rethrown.
                AutodeskMessagebox.Show(CommonResources.Application_Title_SD_Short,
                    SpatialDataResources.Error_ConfigSaveFailed, e.Message,
                    AutodeskMessagebox.AutodeskMessageboxImages.Error);
            }
        }
    }
}
