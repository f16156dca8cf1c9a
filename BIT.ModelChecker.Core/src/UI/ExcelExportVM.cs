/*
 * Backs the Excel export dialog. It holds an ExportOptions object, proposes a default export path
 * next to the run's check set, lets the user pick a path with a save dialog, and closes with true
 * only when a location is set. Closing goes through DialogCloser, whose CloseDialog event the
 * hosting window turns into its DialogResult.
 */
using System;
using System.Windows.Input;
using JetBrains.Annotations;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    public class ExcelExportVM : DialogCloser
    {
        #region Props

        [NotNull]
        public ExportOptions Options { get; }

        #region UI Commands

        [NotNull]
        public ICommand CmdBrowse { get; }

        [NotNull]
        public ICommand CmdOk { get; }

        [NotNull]
        public ICommand CmdCancel { get; }

        #endregion

        #region Labels

        /// <summary>
        /// Computed from resources on every read.
        /// </summary>
        public string DialogTitle => string.Format(CommonResources.Label_DialogTitleFormat,
            CommonResources.Application_Title_MC_Short);

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// The ReportRun is checked but not stored, because it is read only to build the default
        /// path.
        /// </summary>
        public ExcelExportVM([NotNull] ReportRun vm)
        {
            if (vm == null) throw new ArgumentNullException(nameof(vm));

            Options = new ExportOptions();

            CmdBrowse = new RelayCommand(args =>
            {
                Browse();
            });
            CmdOk = new RelayCommand(args =>
            {
                Ok();
            });
            CmdCancel = new RelayCommand(args =>
            {
                SendDialogClose(false);
            });

            //propose a default location next to the check set
            if (string.IsNullOrEmpty(vm.CheckSet.FilePath)) return;

            // When the check set has no file path, the constructor has already returned and
            // ExportLocation keeps whatever ExportOptions starts with. Otherwise the check set's
            // folder is used, or the user's Documents folder if that folder no longer exists.
            string folder = System.IO.Path.GetDirectoryName(vm.CheckSet.FilePath);
            if (!System.IO.Directory.Exists(folder))
                folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // For a check set named Walls.xml the proposed name is "Walls Results ", then the run
            // date as yyyy_MM_dd, then ".xlsx", placed in the folder chosen above.
            Options.ExportLocation = System.IO.Path.Combine(folder,
                System.IO.Path.GetFileNameWithoutExtension(vm.CheckSet.FilePath) + " Results " +
                vm.RunDate.ToString("yyyy_MM_dd") + ".xlsx");
        }

        #endregion

        #region Private Methods

        private void Browse()
        {
            Microsoft.Win32.SaveFileDialog fd = new Microsoft.Win32.SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                DefaultExt = ".xlsx",
                Filter = MCResources.Label_DialogFilter_ExcelFiles,
                OverwritePrompt = true,
                Title = MCResources.Label_SaveExcelTitle,
            };

            // Seeds the dialog from the current location: its folder becomes the initial directory
            // and its name without extension becomes the file name, and DefaultExt with
            // AddExtension puts .xlsx back.
            if (!string.IsNullOrEmpty(Options.ExportLocation))
            {
                // The path methods can throw on malformed strings, and the dialog then opens with
                // its defaults.
                try
                {
                    string folder = System.IO.Path.GetDirectoryName(Options.ExportLocation);
                    if (!string.IsNullOrEmpty(folder))
                        fd.InitialDirectory = folder;

                    fd.FileName = System.IO.Path.GetFileNameWithoutExtension(Options.ExportLocation);
                }
                catch
                {
                    //ignore invalid paths
                }
            }

            // A cancel leaves the previous location unchanged.
            if (fd.ShowDialog() != true) return;

            Options.ExportLocation = fd.FileName;
        }

        private void Ok()
        {
            // An empty location shows a warning and keeps the dialog open. The path is not
            // otherwise checked here.
            if (string.IsNullOrEmpty(Options.ExportLocation))
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
                    MCResources.Warning_ExportLocationRequiredTitle,
                    MCResources.Warning_ExportLocationRequiredText,
                    AutodeskMessagebox.AutodeskMessageboxImages.Warning,
                    null,
                    AutodeskMessagebox.AutodeskMessageboxResults.Ok,
                    AutodeskMessagebox.AutodeskMessageboxResults.Ok);
                return;
            }

            SendDialogClose(true);
        }

        #endregion
    }
}
