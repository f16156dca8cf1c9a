using System;
using System.IO;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using Microsoft.Win32;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    public class DownloadService : IDownloadService
    {
        private readonly ILocalCacheService _localCacheService;

        public DownloadService(ILocalCacheService localCacheService)
        {
            _localCacheService = localCacheService ?? throw new ArgumentNullException(nameof(localCacheService));
        }

        public string NewLocalDb(ClassificationDatabase source)
        {
            // The workbook is fetched into the cache first, so that a failed download is reported
            // before the user picks a destination.
            string localPath = _localCacheService.GetLocalPathLocation(source);

            var dialog = new SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                DefaultExt = ".xlsx",
                DereferenceLinks = true,
                Filter = "Excel Files (*.xlsx)|*.xlsx",
                OverwritePrompt = true,
                Title = CMResources.Naming_SaveDialogTitle
            };

            if (dialog.ShowDialog() != true)
            {
                return null;
            }

            // The dialog has already confirmed an overwrite. The cached copy stays, since it may be
            // the bundled workbook of a built-in database.
            File.Copy(localPath, dialog.FileName, true);
            return dialog.FileName;
        }
    }
}
