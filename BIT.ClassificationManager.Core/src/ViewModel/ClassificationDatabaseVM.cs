/*
 * View model for a database setup control. It exposes a title and one command. The command asks
 * for a save location and creates a default Excel database there through the database service. It
 * then puts the database for that path into the parent SetupVM's SelectedBrowse. Nothing is
 * created or selected if the save dialog is cancelled.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using static JALRANIX.BIT.Common.Core.AutodeskMessagebox;
using JetBrains.Annotations;
using Microsoft.Win32;

namespace JALRANIX.BIT.ClassificationManager.Core.ViewModel {
	public class ClassificationDatabaseVM : NotifyBase {
		/// <summary>
		/// Parent viewmodel. Setting SelectedBrowse will update GUI.
		/// </summary>
		[NotNull]
		public SetupVM SetupVM { get; }

		/// <summary>
		/// Title in UI.
		/// </summary>
		[NotNull]
		public string CommandTitle { get; }

		#region Command properties

		/// <summary>
		/// Command to create a new Excel Database.
		/// </summary>
		[NotNull]
		public ICommand CmdStartFromScratch { get; private set; }

		#endregion

		#region Fields

		[NotNull]
		private readonly IClassificationDatabaseService _classificationDatabaseService;

		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="setupVM"><see cref="SetupVM"/></param>
		/// <param name="classificationDatabaseService">Database service.</param>
		/// <param name="commandTitle"><see cref="CommandTitle"/></param>
		[SuppressMessage( "ReSharper", "ExceptionNotThrown" )]
		public ClassificationDatabaseVM( [NotNull] SetupVM setupVM, [NotNull] IClassificationDatabaseService classificationDatabaseService, [NotNull] string commandTitle ) {
			SetupVM = setupVM ?? throw new ArgumentNullException( nameof( setupVM ) );
			_classificationDatabaseService = classificationDatabaseService ?? throw new ArgumentNullException( nameof( classificationDatabaseService ) );
			CommandTitle = commandTitle ?? throw new ArgumentNullException( nameof( commandTitle ) );
			// The command parameter is discarded; every invocation runs CreateScratch.
			CmdStartFromScratch = new RelayCommand( _ => CreateScratch() );
		}

		/// <summary>
		/// Create a new file for an Excel Database. Lets user choose location.
		/// </summary>
		private void CreateScratch() {
			// The dialog filters to .xlsx and appends the extension when it is omitted.
			// CheckPathExists makes the dialog refuse a folder that does not exist.
			SaveFileDialog saveFileDialog = new SaveFileDialog {
				AddExtension = true,
				CheckPathExists = true,
				DefaultExt = ".xlsx",
				Filter = "Excel Files (*.xlsx)|*.xlsx",
				Title = CommonResources.Title_SaveLocation
			};
			bool? dialogResult = saveFileDialog.ShowDialog();
			// ShowDialog returns a nullable bool, so both false and null end the command here.
			if ( dialogResult != true ) {
				return;
			}

			// A failed create is shown to the user but not rethrown, so execution continues to the
			// selection step below.
			try {
				_classificationDatabaseService.CreateDefaultDB( saveFileDialog.FileName );
			}
			catch ( Exception ex ) {
				AutodeskMessagebox.Show( CommonResources.Application_Title_CM_Short, CMResources.Warning_DefaultFailed_Main, string.Format( CMResources.Warning_DefaultFailed_Detail, ex.Message ) );
			}

			// This runs even when creation threw, setting SelectedBrowse from whatever GetDb
			// returns for the chosen path.
			SetupVM.SelectedBrowse = _classificationDatabaseService.GetDb( saveFileDialog.FileName );
		}
	}
}
