using JALRANIX.BIT.Common.API.DataModel;
using System.Collections.Generic;

namespace JALRANIX.BIT.Common.API.Services
{
    /// <summary>
    /// Provides functions to read and write to ini files, for use with the settings system.
    /// </summary>
    public interface IIniService
    {
        /// <summary>
        /// Gets all entries in the provided ini file. 
        /// </summary>
        /// <param name="filePath">The file path to the file. Supports environmental path variables.</param>
        /// <returns>A list of ini entries.</returns>
        List<IniEntry> GetAllEntries(string filePath);
        
        /// <summary>
        /// Overwrites the provided files all ini settings with the provided ones. 
        /// </summary>
        /// <param name="filePath">The target file path. Supports environmental path variables.</param>
        /// <param name="entries">The entries to save.</param>
        void WriteAllSettings(string filePath, IEnumerable<IniEntry> entries);
    }
}
