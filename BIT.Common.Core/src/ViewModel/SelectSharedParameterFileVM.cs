/*
 * Holds the user's choice of shared parameter file for data binding. The browse command opens a
 * dialog for one .txt file and has the service read it. It then optionally re-roots the file's
 * display path and stores the result, which notifies bound views of the file and of both path
 * properties derived from it. If reading fails, an error box is shown and the earlier selection
 * stays.
 */
using System;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JetBrains.Annotations;
using Microsoft.Win32;

namespace JALRANIX.BIT.Common.Core.ViewModel
{
    public class SelectSharedParameterFileVM : NotifyBase
    {
        [NotNull]
        private readonly ISharedParameterService _sharedParameterService;
        [NotNull]
        public ICommand CmdBrowse { get; }

        [CanBeNull]
        private SharedParameterFileData _sharedParameterFile;

        [CanBeNull]
        public string FilePath => this.SharedParameterFile?.DisplayPath;

        /// <summary>
        /// Strips folder and extension from the display path, e.g. "C:\Params\Walls.txt" gives
        /// "Walls"; empty when no file is selected.
        /// </summary>
        public string FileName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.FilePath))
                {
                    return System.IO.Path.GetFileNameWithoutExtension(this.FilePath);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Read only while browsing, so changing it later leaves an already selected file's display
        /// path as it was.
        /// </summary>
        [CanBeNull]
        public string RelativePathRoot { get; set; }

        [CanBeNull]
        public SharedParameterFileData SharedParameterFile
        {
            get => this._sharedParameterFile;
            set
            {
                // Only the same instance is skipped; a distinct but equal instance still raises
                // notifications.
                if (ReferenceEquals(this._sharedParameterFile, value)) return;
                this._sharedParameterFile = value;

                this.OnPropertyChanged(nameof(this.SharedParameterFile));
                // FilePath and FileName are computed from this property, so without these calls
                // bound views would keep stale text.
                this.OnPropertyChanged(nameof(this.FilePath));
                this.OnPropertyChanged(nameof(this.FileName));
            }
        }

        public string CommandTitle { get; }

        public SelectSharedParameterFileVM([NotNull] ISharedParameterService sharedParameterService,
            [NotNull] string commandTitle)
        {
            _sharedParameterService = sharedParameterService ?? throw new ArgumentNullException(nameof(sharedParameterService));
            this.CommandTitle = commandTitle ?? throw new ArgumentNullException(nameof(commandTitle));
            this.CmdBrowse = new RelayCommand((parameter) =>
            {
                this.Browse();
            }, null);
        }

        private void Browse()
        {
            var ofd = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = ".txt",
                Filter = "Shared Parameter Files (*.txt)|*.txt",
                Multiselect = false,
                Title = CommonResources.Title_SelectSharedParameters
            };

            // A null or false result (cancelled) returns without touching the current selection.
            if (ofd.ShowDialog() != true)
            {
                return;
            }

            try
            {
                var sharedParameterData = this._sharedParameterService.GetSharedParameterData(ofd.FileName);

                if (!string.IsNullOrWhiteSpace(this.RelativePathRoot))
                {
                    sharedParameterData.SetDisplayRootPath(this.RelativePathRoot);
                }

                // Assigned only after reading and re-rooting succeed, so a failure never replaces
                // the current file.
                this.SharedParameterFile = sharedParameterData;
            }
            catch (Exception ex)
            {
                // The exception is shown with its message and not rethrown.
                AutodeskMessagebox.Show(
                    CommonResources.Application_Title_BIT,
                    CommonResources.Warning_ReadSharedParametersFailed_Main,
                    string.Format(CommonResources.Warning_ReadSharedParametersFailed_Detail, ex.Message),
                    AutodeskMessagebox.AutodeskMessageboxImages.Error,
                    null,
                    AutodeskMessagebox.AutodeskMessageboxResults.None,
                    AutodeskMessagebox.AutodeskMessageboxResults.None);
            }
        }
    }
}
