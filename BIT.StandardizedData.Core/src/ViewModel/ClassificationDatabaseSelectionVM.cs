/*
 * Lets the user create a new default classification database as an Excel file and then makes it
 * the setup's chosen database. The command asks for a save location and has the database service
 * write the default contents there. A creation failure is reported in a message box. The file is
 * then loaded into the shared SetupVM through SelectedBrowse, which clears the other selections
 * there.
 */
using System;
using System.Windows.Input;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.StandardizedData.API.Services;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JetBrains.Annotations;
using Microsoft.Win32;

namespace JALRANIX.BIT.StandardizedData.Core.ViewModel
{
    public class ClassificationDatabaseSelectionVM : Common.API.NotifyBase
    {
        public SetupVM SetupVM { get; }

        [NotNull]
        private readonly IClassificationDatabaseService _classificationDatabaseService;

        public string CommandTitle { get; }

        [NotNull]
        public ICommand CmdStartFromScratch { get; }

        /// <summary>
        /// All three arguments are required. A null one throws ArgumentNullException before the
        /// command is built.
        /// </summary>
        public ClassificationDatabaseSelectionVM([NotNull] SetupVM setupVM, [NotNull] IClassificationDatabaseService classificationDatabaseService, [NotNull] string commandTitle)
        {
            SetupVM = setupVM ?? throw new ArgumentNullException(nameof(setupVM));
            _classificationDatabaseService = classificationDatabaseService ?? throw new ArgumentNullException(nameof(classificationDatabaseService));
            CommandTitle = commandTitle ?? throw new ArgumentNullException(nameof(commandTitle));

            CmdStartFromScratch = new RelayCommand(parameter => { CreateScratch(); }, null);
        }

        private void CreateScratch()
        {
            var saveDialog = new SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                DefaultExt = ".xlsx",
                Filter = "Excel Files (*.xlsx)|*.xlsx",
                Title = CommonResources.Title_SaveLocation
            };

            var result = saveDialog.ShowDialog();
            // ShowDialog returns a nullable bool, so both false (cancelled) and null end here
            // without touching the selection.
            if (result != true)
            {
                return;
            }

            try
            {
                _classificationDatabaseService.CreateDefaultDB(saveDialog.FileName);
            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_StD_Short, CMResources.Warning_DefaultFailed_Main, string.Format(CMResources.Warning_DefaultFailed_Detail, e.Message), AutodeskMessagebox.AutodeskMessageboxImages.Info, null, AutodeskMessagebox.AutodeskMessageboxResults.OK, AutodeskMessagebox.AutodeskMessageboxResults.OK);
            }

            // Reached whether or not CreateDefaultDB threw. The chosen file name is loaded and set
            // as the browse selection, which clears SetupVM's recent, company and public choices.
            SetupVM.SelectedBrowse = _classificationDatabaseService.GetDb(saveDialog.FileName);
        }
    }
}
