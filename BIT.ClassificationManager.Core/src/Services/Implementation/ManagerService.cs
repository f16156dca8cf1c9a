/*
 * Builds a ManagerVM for an Excel classification database path, or returns null after telling the
 * user why it could not. LoadManager resolves the database record, maps it to a local cache path,
 * checks that this file exists, then constructs the manager and asks it to load the workbook. Each
 * failing stage reports through the notify service and stops there. Callers receive a manager only
 * when its load reported success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.ClassificationManager.Core.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using static JALRANIX.BIT.Common.Core.AutodeskMessagebox;
using JetBrains.Annotations;


namespace JALRANIX.BIT.ClassificationManager.Core.Services.Implementation {
	/// <summary>
	/// Handles loading of manager.
	/// </summary>
	public class ManagerService : IManagerService {
		#region Fields

		/// <summary>
		/// All five collaborators are injected and null-checked in the constructor, and none is
		/// ever reassigned, so LoadManager uses them without further checks.
		/// </summary>
		[NotNull]
		private readonly INotifyService _notifyService;
		[NotNull]
		private readonly IClassificationDatabaseService _classificationDatabaseService;
		[NotNull]
		private readonly ILocalCacheService _localCacheService;
		[NotNull]
		private readonly ISystemGroupExtractor _systemGroupExtractor;

		private readonly IExcelFileService _excelFileService;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="notifyService">Used to show error messages.</param>
		/// <param name="classificationDatabaseService">Used to validate database paths.</param>
		/// <param name="localCacheService">Used to work out local cache location.</param>
		/// <param name="systemGroupExtractor">Used when creating data model.</param>
		/// <param name="excelFileService">Used to read Excel data.</param>
		public ManagerService( [NotNull] INotifyService notifyService, [NotNull] IClassificationDatabaseService classificationDatabaseService, [NotNull] ILocalCacheService localCacheService, [NotNull] ISystemGroupExtractor systemGroupExtractor, [NotNull] IExcelFileService excelFileService ) {
			// A null dependency throws ArgumentNullException before any field is used, so a
			// half-built service can't exist.
			_notifyService = notifyService ?? throw new ArgumentNullException( nameof( notifyService ) );
			_classificationDatabaseService = classificationDatabaseService ?? throw new ArgumentNullException( nameof( classificationDatabaseService ) );
			_localCacheService = localCacheService ?? throw new ArgumentNullException( nameof( localCacheService ) );
			_systemGroupExtractor = systemGroupExtractor ?? throw new ArgumentNullException( nameof( systemGroupExtractor ) );
			_excelFileService = excelFileService ?? throw new ArgumentNullException( nameof( excelFileService ) );
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Loads manager in respect to setup data.
		/// </summary>
		/// <param name="excelPath">Path to Excel Database.</param>
		/// <param name="showCobie">Option to show/hide COBie section in UI. From Revit.ini.</param>
		/// <returns>A manager, or null if load fails.</returns>
		public ManagerVM LoadManager( string excelPath, bool showCobie ) {
			// GetDb sits outside the try block, so any exception it raises reaches the caller
			// instead of becoming a warning box.
			ClassificationDatabase currentDatabase = _classificationDatabaseService.GetDb( excelPath );

			string excelFilePath;
			// A failure to resolve the cache location becomes a warning that shows the exception
			// message, and the load ends with null.
			try {
				excelFilePath = _localCacheService.GetLocalPathLocation( currentDatabase );
			}
			catch ( Exception ex ) {
				_notifyService.ShowMessageWithDescription( CommonResources.Application_Title_CM_Short, CommonResources.Warning_FailedTitle, string.Format( CMResources.Warning_SetupFailedText, ex.Message ), AutodeskMessageboxImages.Warning );
				return null;
			}

			// The check uses the resolved local path, but the message shows
			// currentDatabase.FilePath rather than that local path.
			if ( File.Exists( excelFilePath ) == false ) {
				_notifyService.ShowMessageWithDescription( CommonResources.Application_Title_CM_Short, CMResources.Warning_MissingFileMainText, string.Format( CMResources.Warning_FileMissing, currentDatabase.FilePath ) );
				return null;
			}


			// The manager gets the COBie flag and the extractor, cache and Excel services; the
			// notify and database services stay with this class.
			ManagerVM manager = new ManagerVM( showCobie, _systemGroupExtractor, _localCacheService, _excelFileService );
			// LoadExcelFile signals failure by returning false and fills errors. When the first
			// error wraps an IOException, Warning_LoadExcelError is shown; otherwise
			// Warning_LoadExcelPartialError is shown. Both cases return null.
			if ( manager.LoadExcelFile( currentDatabase, out List<Exception> errors ) == false ) {
				_notifyService.ShowErrors( ( errors[0].InnerException is IOException ) ? CMResources.Warning_LoadExcelError : CMResources.Warning_LoadExcelPartialError, errors );
				return null;
			}

			return manager;
		}

		#endregion
	}
}
