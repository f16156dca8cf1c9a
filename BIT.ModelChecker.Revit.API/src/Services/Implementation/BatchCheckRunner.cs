/*
 * Runs one check set over a list of Revit files and merges all their results into a single
 * ReportRun. Each file is opened or found through UtilityRevit.FindRevitDoc and passed to a
 * DocumentCheckRunner, which adds its results to the same run. A file that fails to open is added
 * to errors and skipped. Per-document progress is forwarded through ProgressChanged, followed by
 * one final completion event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;
using Autodesk.Revit.ApplicationServices;
using JetBrains.Annotations;
using Document = Autodesk.Revit.DB.Document;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
	/// <summary>
	/// Runs checks across multiple Revit files, surfacing cross-cutting progress.
	/// </summary>
	public class BatchCheckRunner : IBatchCheckRunner
	{
		[NotNull] private readonly Application _revitApp;

		public event ProgressChangedDelegate ProgressChanged;

		public BatchCheckRunner([NotNull] Application revitApplication)
		{
			_revitApp = revitApplication ?? throw new ArgumentNullException(nameof(revitApplication));
		}

		public ReportRun RunChecks(IEnumerable<FileCheckSetting> files, CheckSet checkSet, out List<Exception> errors)
		{
			if (files == null)
			{
				throw new ArgumentNullException(nameof(files));
			}
			if (checkSet == null)
			{
				throw new ArgumentNullException(nameof(checkSet));
			}
			errors = new List<Exception>();
			// Counts only files that opened and is passed as the file's position, so if the second
			// of three files fails, the third is reported as file 2 of 3.
			int filesCompleted = 0;
			ReportRun retVal = new ReportRun(checkSet, DateTime.Now);
			// Materialised so the total file count is known and the input is enumerated once.
			var fileList = files.ToList();
			foreach (FileCheckSetting item in fileList)
			{
				Document revitDoc;
				bool docOpened;
				try
				{
					revitDoc = UtilityRevit.FindRevitDoc(_revitApp, item.FilePath, out docOpened);
				}
				catch (Exception ex)
				{
					errors.Add(new InvalidOperationException(string.Format(MCResources.Warning_OpenFailed, item.FilePath), ex));
					continue;
				}
				filesCompleted++;
				DocumentCheckRunner docRunner = new DocumentCheckRunner(revitDoc);
				// The handler reads ProgressChanged on every call, so subscribers added later
				// still receive document progress.
				docRunner.ProgressChanged += progress => ProgressChanged?.Invoke(progress);
				// retVal is threaded through each call so every document adds to the same run.
				retVal = docRunner.RunChecks(item.CheckLinks, checkSet, retVal, filesCompleted, fileList.Count);
				// Only documents that FindRevitDoc reported as opened here are closed, without
				// saving; documents that were already open stay open.
				if (docOpened)
				{
					revitDoc.Close(false);
				}
			}
			ProgressChanged?.Invoke(new ProgressData(100, MCResources.ProgressSteps_Complete, 100, MCResources.ProgressSteps_FullComplete));
			return retVal;
		}
	}
}
