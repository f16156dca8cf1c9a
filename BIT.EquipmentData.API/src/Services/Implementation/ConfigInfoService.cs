/*
 * Loads an equipment data configuration through the injected repository and turns it into a
 * Configuration summary, filling blank or unavailable fields with fallbacks.
 */
using System;
using System.IO;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;

namespace JALRANIX.BIT.EquipmentData.API.Services.Implementation
{
    public class ConfigInfoService : IConfigInfoService
    {
        private readonly IConfigurationRepository _repository;

        public ConfigInfoService(IConfigurationRepository repository)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public Configuration GetConfigurationFromFile(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            var configData = _repository.GetConfig(filePath);
            if (configData == null)
            {
                throw new InvalidDataException(CommonResources.Error_ConfigNotFound);
            }

            // Each fallback is chosen separately. Author falls back to the localized unknown text.
            // Description falls back to a localized template formatted with the path. Title falls
            // back to the file name, so "C:\cfg\pumps.xml" gives "pumps". Date is the last write
            // time only when File.Exists finds the path locally, and DateTime.MinValue otherwise.
            return new Configuration
            {
                ApplicationCode = "ED",
                FilePath = filePath,
                Author = string.IsNullOrEmpty(configData.Author) ? CommonResources.DefaultText_Unknown : configData.Author,
                Date = File.Exists(filePath) ? new FileInfo(filePath).LastWriteTime : DateTime.MinValue,
                Description = string.IsNullOrEmpty(configData.Description) ? string.Format(CommonResources.DefaultText_Description, filePath) : configData.Description,
                Title = string.IsNullOrEmpty(configData.Title) ? Path.GetFileNameWithoutExtension(filePath) : configData.Title
            };
        }
    }
}
