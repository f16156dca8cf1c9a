/*
 * Builds the list of built-in classification databases, each pointing at a workbook address
 * derived from the configured public configurations URL. The settings are read and new database
 * objects are made on every call, so a changed address applies to the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Enums;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    /// <summary>
    /// The built-in databases are served beside the public list, one workbook named after each
    /// type. Where the download fails, LocalCacheService takes the workbook bundled in Resources.
    /// </summary>
    public class DbRepository : IDbRepository
    {
        public List<ClassificationDatabase> GetBuiltInDatabases()
        {
            // new Uri throws when the setting is not an absolute URI. Relative resolution against
            // a base without a trailing '/' replaces that base's last path segment, so the base
            // must end in '/' to keep it.
            var server = new Uri(ServiceContainer.SettingService.GetSettings().PublicConfigurationsUrl);
            // The file name is the enum member's name plus ".xlsx", so BuiltInDatabases.IFC gives
            // IFC.xlsx, and renaming a member changes the address fetched.
            return new List<(BuiltInDatabases Type, string Title)>
                {
                    (BuiltInDatabases.Uniclass2015, CMResources.BuiltInDbTitle_Uniclass2015),
                    (BuiltInDatabases.OmniClass, CMResources.BuiltInDbTitle_OmniClass),
                    (BuiltInDatabases.UniFormatIIMasterFormat, CMResources.BuiltInDbTitle_UniFormatMasterFormat),
                    (BuiltInDatabases.IFC, CMResources.BuiltInDbTitle_IFC),
                    (BuiltInDatabases.AstmE1557UniFormatII, CMResources.BuiltInDbTitle_UniformatII),
                    (BuiltInDatabases.FICM, CMResources.BuiltInDbTitle_FICM)
                }
                .Select(x => new ClassificationDatabase(x.Title, string.Empty, DateTime.MinValue, new Uri(server, x.Type + ".xlsx").AbsoluteUri, string.Empty) { BuiltInType = x.Type })
                .ToList();
        }
    }
}
