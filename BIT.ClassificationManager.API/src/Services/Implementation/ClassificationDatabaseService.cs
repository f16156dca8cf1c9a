/*
 * Builds classification database records from file paths and writes the built-in custom database
 * workbook to disk. GetDb fills a record from the path and the file's timestamp. It then starts a
 * lookup that, for paths beginning with "http", replaces the title, author, description and date
 * with data from the injected public data service. CreateDefaultDB copies an embedded workbook
 * resource to the given path, creating its folder first.
 */
using System;
using System.IO;
using System.Reflection;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.ClassificationManager.API.Services.Implementation
{
    public class ClassificationDatabaseService : IClassificationDatabaseService
    {
        private readonly IDbPublicDataService _publicDataService;

        public ClassificationDatabaseService(IDbPublicDataService publicDataService)
        {
            _publicDataService = publicDataService ?? throw new ArgumentNullException(nameof(publicDataService));
        }

        public ClassificationDatabase GetDb(string filePath)
        {
            // A file that does not exist gets DateTime.MinValue as its date instead of causing an
            // error.
            var newDb = new ClassificationDatabase(
                Path.GetFileNameWithoutExtension(filePath),
                CommonResources.DefaultText_Unknown,
                File.Exists(filePath) ? new FileInfo(filePath).LastWriteTime : DateTime.MinValue,
                filePath,
                string.Format(CMResources.DefaultText_LocalDbDescription, filePath));
            // Not awaited: the record is returned at once with local defaults, and its public
            // fields may be overwritten later, once the fetch finishes.
            GetDataFromPublicAsync(newDb);

            return newDb;
        }

        public void CreateDefaultDB(string filePath)
        {
            var outPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(outPath)) Directory.CreateDirectory(outPath ?? throw new InvalidOperationException());

            // The name is built from the namespace of Utility, so the embedded workbook must sit
            // under Resources in that namespace.
            var resourceName = typeof(Utility).Namespace + ".Resources.Classification Manager Database Custom.xlsx";
            using (var resource =
                   typeof(ClassificationDatabaseService).Assembly.GetManifestResourceStream(resourceName))
            {
                if (resource == null) throw new InvalidOperationException("No resource found with the name " + resourceName);
                // FileMode.Create overwrites any file already at the path.
                using (var file = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    resource.CopyTo(file);
            }
        }

        private async void GetDataFromPublicAsync(ClassificationDatabase db)
        {
            if (db == null) throw new ArgumentNullException(nameof(db));
            // Only web paths are looked up; local files keep the values GetDb set.
            if (!db.FilePath.StartsWith("http", StringComparison.InvariantCultureIgnoreCase)) return;

            var data = await _publicDataService.GetPublicData(db);
            // A null result leaves the record unchanged.
            if (data == null) return;
            db.Title = data.Title;
            db.Author = data.Author;
            db.Description = data.Description;
            db.Date = data.Date;
        }
    }
}
