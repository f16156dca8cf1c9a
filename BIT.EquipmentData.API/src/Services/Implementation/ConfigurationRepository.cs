/*
 * Loads and stores equipment data configurations as text and leaves the conversion between text
 * and EquipmentDataConfig to the injected translator. GetConfig reads from a web address when the
 * path starts with "http" in any letter case, and from the local file system otherwise. Both
 * methods give the translator the directory of the path as the root for relative paths inside the
 * config. Both also stamp the path onto the config object.
 */
using System;
using System.IO;
using System.Net;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.Localization;

namespace JALRANIX.BIT.EquipmentData.API.Services.Implementation
{
    public class ConfigurationRepository : IConfigurationRepository
    {
        private readonly IConfigurationTranslator _translator;

        public ConfigurationRepository(IConfigurationTranslator translator)
        {
            _translator = translator ?? throw new ArgumentNullException(nameof(translator));
        }

        public EquipmentDataConfig GetConfig(string filePath)
        {
            string configFileText;

            if (filePath.ToLower().StartsWith("http"))
            {
                using (var webClient = new WebClient())
                {
                    var stream = webClient.OpenRead(filePath) ??
                                 throw new InvalidOperationException("Could not read stream on null file path");
                    var streamReader = new StreamReader(stream);
                    configFileText = streamReader.ReadToEnd();
                }
            }
            else
            {
                configFileText = File.ReadAllText(filePath);
            }

            // The translator resolves relative paths against the containing directory, not the
            // file path itself. A path whose directory part is null, such as a drive root, stops
            // here with an InvalidOperationException.
            var config = _translator.ParseConfiguration(configFileText,
                Path.GetDirectoryName(filePath) ?? throw new InvalidOperationException(EquipmentDataResources.Error_InvalidPath));
            config.FilePath = filePath;
            return config;
        }

        public void SaveConfig(EquipmentDataConfig config, string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory ??
                                          throw new InvalidOperationException(
                                              string.Format(CommonResources.Error_GetDirectoryFailed,
                                                  filePath)));
            }

            // Translation runs before any existing file is deleted, so an exception from the
            // translator leaves the old file in place.
            var textToWrite = _translator.TranslateConfiguration(config, directory);

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            File.WriteAllText(filePath, textToWrite);
            config.FilePath = filePath;
        }
    }
}
