using System;
using System.IO;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;

namespace JALRANIX.BIT.SpatialData.API.Services.Implementation
{
	/// <summary>
	/// Spatial data implementation of <see cref="IConfigInfoService"/>.
	/// </summary>
    public class ConfigInfoService : IConfigInfoService
    {
		private readonly IConfigurationRepository _repository;

		/// <summary>
		/// Creates new instance of <see cref="ConfigInfoService"/>.
		/// </summary>
		/// <param name="repository">Specific implementation of configuration repository for Spatial Data which will read and save configurations.</param>
		/// <exception cref="ArgumentNullException">Argument was null.</exception>
		public ConfigInfoService(IConfigurationRepository repository)
			=> _repository = repository ?? throw new ArgumentNullException(nameof(repository));

		/// <summary>
		/// Returns <see cref="Configuration" /> built from and pointing to the configuration at the specified path
		/// </summary>
		/// <param name="filePath">The full path to a config file as a string or a valid URL</param>
		/// <exception cref="ArgumentNullException">
		/// When filePath was null
		/// </exception>
		/// <exception cref="InvalidDataException">
		/// When no configuration could be read from filePath
		/// </exception>
		public Configuration GetConfigurationFromFile(string filePath)
        {
            // A null path is rejected here, before the repository is asked, so the repository
            // never receives null from this service.
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            // Read configuration file
            var config = _repository.GetConfig(filePath);

            // A repository that returns null instead of throwing is reported as a missing
            // configuration rather than passed on.
            if (config == null)
            {
                throw new InvalidDataException(CommonResources.Error_ConfigNotFound);
            }

            // Create configuration
            var configuration = new Configuration
            {
                ApplicationCode = "SD",
                FilePath = filePath,
                Author = string.IsNullOrEmpty(config.Author)
                    ? CommonResources.DefaultText_Unknown
                    : config.Author,
                Date = File.Exists(filePath)
                    ? new FileInfo(filePath).LastWriteTime
                    : DateTime.MinValue,
                Description = string.IsNullOrEmpty(config.Description)
                    ? string.Format(CommonResources.DefaultText_Description, filePath)
                    : config.Description,
                Title = string.IsNullOrEmpty(config.Title)
                    ? Path.GetFileNameWithoutExtension(filePath)
                    : config.Title
            };
            // Date is DateTime.MinValue whenever the path is not an existing local file, for
            // example a web address, so callers cannot read it as a real modification time.
            return configuration;
        }
    }
}
