using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.Common.API.Services
{
    /// <summary>
    /// One-way migration from the older registry and ini storage into a BITSettings object.
    /// </summary>
    public interface ISettingsMigrationService
    {
        /// <summary>
        /// Migrates old data stored in the registry and ini file to the new settings format.
        /// </summary>
        /// <param name="baseFolder">The base folder to migrate data from. If null, defaults to System.Environment.SpecialFolder.CommonApplicationData.</param>
        /// <returns>The updated settings object.</returns>
        BITSettings MigratePre2022_02(string baseFolder = null);
    }
}
