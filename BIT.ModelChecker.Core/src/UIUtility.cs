using System;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Core
{
    public static class UIUtility
    {
        private static IRecentFileService _recentFileManager;

        [NotNull]
        public static IRecentFileService RecentManager
        {
            get
            {
                // The cached service is rebuilt whenever SharedData.PublicConfigCode no longer
                // matches the code it was created with, so a changed code never shows the previous
                // code's recent files. The getter never returns null.
                if (_recentFileManager == null || _recentFileManager.SoftwareCode != SharedData.PublicConfigCode)
                {
                    _recentFileManager = new RecentFileService(SharedData.PublicConfigCode, null);
                }
                return _recentFileManager;
            }
        }

        /// <summary>
        /// Copies relevant details from the <see cref="Configuration"/> to the <see cref="CheckSet"/>. Does
        /// <b>not</b> copy rules!
        /// </summary>
        [NotNull]
        public static CheckSet GetDbFromConfig([NotNull] Configuration config)
        {
            if (config == null) throw new ArgumentNullException("config");
            return new CheckSet
            {
                Title = config.Title,
                Author = config.Author,
                LastUpdate = config.Date,
                Description = config.Description,
                FilePath = config.FilePath,
                ImagePath = config.ImagePath
            };
        }

        /// <summary>
        /// Copies relevant details from the <see cref="CheckSet"/> to a <see cref="Configuration"/>. Does
        /// <b>not</b> copy rules!
        /// </summary>
        [NotNull]
        public static Configuration GetConfigFromDb([NotNull] CheckSet db)
        {
            if (db == null) throw new ArgumentNullException("db");
            return new Configuration
            {
                Title = db.Title,
                Author = db.Author,
                Date = db.LastUpdate,
                Description = db.Description,
                FilePath = db.FilePath,
                ImagePath = db.ImagePath,
                //Need to copy the Application Code as well, to identify it as a MC config set later.
                ApplicationCode = "MC"
            };
        }
    }
}
