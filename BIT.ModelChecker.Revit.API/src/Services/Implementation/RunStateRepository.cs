/*
 * Stores a RunState in a Revit document as a string under one field name and reads it back. The
 * translator converts between state and string, and the storage manager created for that document
 * holds the string.
 */
using System;

using JetBrains.Annotations;

using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Services;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;

using Autodesk.Revit.DB;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
  public class RunStateRepository : IRunStateRepository
  {
    [NotNull] private readonly XSManagerModelChecker _xs;
    [NotNull] private readonly IRunStateTranslator _runStateService;

    public RunStateRepository([NotNull] Document doc)
    {
      if (doc == null) {
        throw new ArgumentNullException(nameof(doc));
      }

      _runStateService = new RunStateTranslatorXml();
      _xs = new XSManagerModelChecker(doc);

      // Construction fails outright rather than handing back a repository whose manager reported a
      // startup error.
      if (_xs.StartupError) {
        throw new InvalidOperationException();
      }
    }

    public void SaveRunState(RunState runState)
    {
      _xs.SetFieldData(UtilityRevit.XsNameCheckData, _runStateService.GetStorageValue(runState));
    }

    public RunState GetRunState()
    {
      string storage = _xs.GetFieldData(UtilityRevit.XsNameCheckData);

      // A missing or empty stored string yields null and is never passed to the translator.
      if (!string.IsNullOrEmpty(storage))
        return _runStateService.GetRunStateFromStorage(storage);

      return null;
    }
  }
}
