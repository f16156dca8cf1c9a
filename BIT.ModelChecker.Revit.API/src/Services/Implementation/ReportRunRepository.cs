namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation;

using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;

using JetBrains.Annotations;

/// <summary>
/// <see cref="IReportRunRepository"/> backed by Extensible Storage.
/// </summary>
public class ReportRunRepository : IReportRunRepository
{
	[NotNull]
	private readonly XSManagerModelChecker _xsManager;

	[NotNull]
	private readonly IReportRunService _reportTranslator;

	/// <summary>
	/// Creates a new report run repository that is backed by Extensible Storage.
	/// </summary>
	/// <param name="doc">Document</param>
	/// <param name="checkSetService">Check set service. Needed to read the check set name from a report.
	/// Can be offline, only to be able to read the name
	/// of the stored check set.</param>
	/// <exception cref="ArgumentNullException">At least one of the arguments is null.</exception>
	/// <exception cref="Exception">Startup error in the repository. Likely a problem
	/// with Extensible Storage.</exception>
	public ReportRunRepository([NotNull] Document doc, [NotNull] ICheckSetService checkSetService)
	{
		if (doc is null)
			throw new ArgumentNullException(nameof(doc));
		if (checkSetService is null)
			throw new ArgumentNullException(nameof(checkSetService));

		// Creating the manager sets up Extensible Storage; a startup error makes the repository
		// unusable, so construction fails rather than returning a broken instance.
		_xsManager = new XSManagerModelChecker(doc);
		if (_xsManager.StartupError)
		{
			throw new Exception(MCResources.Warning_ExtensibleError);
		}

		// Offline checks are not needed: the report translator service is only used
		// for its name loading function
		_reportTranslator = new ReportRunService(checkSetService);
	}

	/// <inheritdoc />
	public IEnumerable<ReportRun> GetStoredRuns()
	{
		// Only one report is kept, in the "LastReport" field, so the result holds at most one run.
		string storageValue = _xsManager.GetFieldData(UtilityRevit.XsNameLastReport);
		if (string.IsNullOrEmpty(storageValue))
			return new List<ReportRun>();

		try
		{
			ReportRun run = _reportTranslator.ReadStorage(storageValue);
			return new List<ReportRun> { run };
		}
		catch (Exception ex)
		{
			// Any read failure, including stored data that cannot be parsed, is wrapped so callers
			// catch a single exception type.
			throw new InvalidOperationException(MCResources.Warning_ExtensibleReadError, ex);
		}
	}

	/// <inheritdoc />
	public void SaveRun(ReportRun run)
	{
		string storageValue = _reportTranslator.GetStorageValue(run);

		// Overwrites the earlier stored report; only the latest run is kept.
		_xsManager.SetFieldData(UtilityRevit.XsNameLastReport, storageValue);
	}
}
