/*
 * Reads and writes a check set location stored in a Revit document's extensible storage, under the
 * UtilityRevit.XsNameConfigPath field, through an XSManagerModelChecker built for that document.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Services;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
    public class CheckSetLocationRepository : ICheckSetLocationRepository
    {
        [NotNull]private readonly XSManagerModelChecker _xsManager;

        public CheckSetLocationRepository([NotNull] Autodesk.Revit.DB.Document doc)
        {
            if (doc is null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            _xsManager = new XSManagerModelChecker(doc);
            // If the storage manager reports a startup error, construction fails with a localized
            // message, so the read and write methods never run against it.
            if (_xsManager.StartupError)
            {
                throw new Exception(MCResources.Warning_ExtensibleError);
            }
        }

        public string GetCurrentCheckSetLocation()
        {
            return _xsManager.GetFieldData(UtilityRevit.XsNameConfigPath);
        }

        public void SaveCheckSetLocation(string path)
        {
            _xsManager.SetFieldData(UtilityRevit.XsNameConfigPath, path);
        }
    }
}
