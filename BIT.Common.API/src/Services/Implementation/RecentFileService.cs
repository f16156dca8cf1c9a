using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALRANIX.BIT.Common.API.DataModel;
using Newtonsoft.Json;

namespace JALRANIX.BIT.Common.API.Services.Implementation
{
    /// <summary>
    /// Keeps the recent configurations of one tool in a JSON file, most recent first and each path
    /// once.
    /// </summary>
    public class RecentFileService : IRecentFileService
    {
        private const int MaxEntries = 10;
        private readonly string _filePath;

        public string SoftwareCode { get; }

        /// <param name="softwareCode">The application code of the tool, e.g. "ED".</param>
        /// <param name="folder">The folder of the list; by default BIT in the user's application data.</param>
        public RecentFileService(string softwareCode, string folder = null)
        {
            SoftwareCode = softwareCode ?? throw new ArgumentNullException(nameof(softwareCode));
            folder = folder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JALRANIX", "BIT");
            _filePath = Path.Combine(folder, "Recent_" + SoftwareCode + ".json");
        }

        public List<Configuration> GetRecentFiles()
        {
            if (!File.Exists(_filePath))
            {
                return new List<Configuration>();
            }

            return JsonConvert.DeserializeObject<List<Configuration>>(File.ReadAllText(_filePath)) ?? new List<Configuration>();
        }

        public void AddRecent(Configuration config)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            var recent = GetRecentFiles();
            recent.RemoveAll(x => string.Equals(x.FilePath, config.FilePath, StringComparison.OrdinalIgnoreCase));
            recent.Insert(0, config);
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(recent.Take(MaxEntries).ToList(), Formatting.Indented));
        }
    }
}
