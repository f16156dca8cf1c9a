/*
 * Resolves a classification database's file path to a local file, downloading web paths into the
 * temp folder at most once per calendar day and remembering the result per database in memory.
 * GetLocalPathLocation fills that map, HasCache reads it, and RemoveLocalCache clears it and
 * deletes the downloaded copies. When a download fails for a database with a built-in type, a
 * bundled spreadsheet beside the assembly is used instead.
 */
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    public class LocalCacheService : ILocalCacheService
    {
        private readonly IFileDownloader _fileDownloader;
        private readonly Dictionary<ClassificationDatabase, string> _cacheLocations;

        public LocalCacheService(IFileDownloader fileDownloader)
        {
            _fileDownloader = fileDownloader ?? throw new ArgumentNullException(nameof(fileDownloader));
            _cacheLocations = new Dictionary<ClassificationDatabase, string>();
        }

        public string GetLocalPathLocation(ClassificationDatabase db)
        {
            // Any path starting with http in any case, https included, counts as remote; every
            // other path is returned as it is.
            if (!db.FilePath.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                return db.FilePath;
            }

            // A remembered path is reused only while its file still exists; if it was deleted,
            // resolution starts again.
            if (_cacheLocations.ContainsKey(db) && File.Exists(_cacheLocations[db]))
            {
                return _cacheLocations[db];
            }

            // The date stamp gives one copy per day: a path ending in Data.xlsx becomes Data, an
            // eight-digit yyyyMMdd stamp and .xlsx in the temp folder, so today's copy is reused
            // and a new day downloads afresh.
            string targetPath = Path.Combine(
                Path.GetTempPath(),
                Path.GetFileNameWithoutExtension(db.FilePath) + DateTime.Now.ToString("yyyyMMdd") + Path.GetExtension(db.FilePath));

            if (!File.Exists(targetPath))
            {
                try
                {
                    _fileDownloader.DownloadFile(db.FilePath, targetPath);
                }
                catch
                {
                    // Without a built-in type there is nothing to fall back to, so the download
                    // error reaches the caller.
                    if (db.BuiltInType == BuiltInDatabases.None)
                    {
                        throw;
                    }

                    targetPath = GetBuiltInPath(db.BuiltInType);
                }
            }

            _cacheLocations[db] = targetPath;
            return targetPath;
        }

        public void RemoveLocalCache(ClassificationDatabase db)
        {
            if (!db.FilePath.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            if (_cacheLocations.ContainsKey(db))
            {
                _cacheLocations.Remove(db);
            }

            // Deletes every temp file with the same extension whose name starts with the remote
            // file's base name, which covers all dated copies.
            var cacheFiles = Directory.GetFiles(Path.GetTempPath(), "*" + Path.GetExtension(db.FilePath))
                .Where(x => Path.GetFileNameWithoutExtension(x).StartsWith(Path.GetFileNameWithoutExtension(db.FilePath)));

            foreach (string file in cacheFiles)
            {
                File.Delete(file);
            }
        }

        public bool HasCache(ClassificationDatabase db)
        {
            // True once a path was resolved, even if that file has since been deleted.
            return _cacheLocations.ContainsKey(db);
        }

        [Localizable(false)]
        private string GetBuiltInPath(BuiltInDatabases dbType)
        {
            string file;
            switch (dbType)
            {
                case BuiltInDatabases.Uniclass2015:
                    file = "Uniclass2015.xlsx";
                    break;

                case BuiltInDatabases.OmniClass:
                    file = "OmniClass.xlsx";
                    break;

                case BuiltInDatabases.UniFormatIIMasterFormat:
                    file = "UniFormat_MasterFormat.xlsx";
                    break;

                case BuiltInDatabases.IFC:
                    file = "IFC.xlsx";
                    break;

                case BuiltInDatabases.AstmE1557UniFormatII:
                    file = "ASTM_E1557_UniFormat_II.xlsx";
                    break;

                case BuiltInDatabases.FICM:
                    file = "FICM.xlsx";
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(dbType), dbType, null);
            }

            // Bundled files sit in a Resources folder next to this assembly; types with no mapped
            // file throw above.
            string rootDir = Path.GetDirectoryName(typeof(LocalCacheService).Assembly.Location);
            return rootDir + @"\Resources\" + file;
        }
    }
}
