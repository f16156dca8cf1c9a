using System;
using System.IO;
using JALRANIX.BIT.Common.API.DataModel;
using Newtonsoft.Json;

namespace JALRANIX.BIT.Common.API.Services.Implementation
{
    /// <summary>
    /// Keeps the <see cref="BITSettings"/> of all tools in one JSON file.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        private readonly string _filePath;
        private BITSettings _settings;

        /// <param name="filePath">The settings file; by default BIT\Settings.json in the user's application data.</param>
        public SettingsService(string filePath = null)
        {
            _filePath = filePath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JALRANIX", "BIT", "Settings.json");
        }

        /// <summary>
        /// The one settings object of the file, read on first use, that all tools share and change in place.
        /// </summary>
        public BITSettings GetSettings()
        {
            if (_settings != null)
            {
                return _settings;
            }

            // A missing file gives the defaults; they are written the first time settings are saved.
            if (!File.Exists(_filePath))
            {
                return _settings = new BITSettings();
            }

            return _settings = JsonConvert.DeserializeObject<BITSettings>(File.ReadAllText(_filePath)) ?? new BITSettings();
        }

        public void SaveSettings(BITSettings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            _settings = settings;
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(settings, Formatting.Indented));
        }
    }
}
