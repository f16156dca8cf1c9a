using System;
using System.IO;
using System.Net;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.SpatialData.API.DataModel;

namespace JALRANIX.BIT.SpatialData.API.Services.Implementation
{
	/// <summary>
	/// Implementation of <see cref="IConfigurationRepository" /> to deal with loading the configuration from
	/// a file (using the specified <see cref="IConfigurationTranslator"/> to convert to and from text in the file).
	/// </summary>
	public class ConfigurationRepositoryFile : IConfigurationRepository
	{
		/// <summary>
		/// Converts between configuration text and the data model; this class only moves the text
		/// to and from disk or the web.
		/// </summary>
		private readonly IConfigurationTranslator _translator;

		/// <summary>
		/// Creates new instance of the file-based Configuration Repository.
		/// </summary>
		/// <param name="translator">File-based configuration translator.</param>
		/// <exception cref="ArgumentNullException">Argument was null.</exception>
		public ConfigurationRepositoryFile(IConfigurationTranslator translator)
		{
			_translator = translator ?? throw new ArgumentNullException(nameof(translator));
		}
		/// <summary>
		/// Get the configuration at the specified path in the file system
		/// </summary>
		/// <param name="filePath">Path to the configuration file.</param>
		/// <returns>The configuration at <paramref name="filePath"/></returns>
		/// <exception cref="InvalidDataException">Configuration file is not in a valid format for the Translator.</exception>
		public SpatialDataConfig GetConfig(string filePath)
        {
            // Read the configuration text
            string configText;
            // Any path whose lower-cased form begins with "http" is fetched as a web address,
            // which covers both http and https; all other paths are read from the file system.
            if (filePath.ToLower().StartsWith("http")) // Check if it's a URL
            {
                using (WebClient client = new WebClient())
                {
                    // OpenRead is given the same path that was tested above, so a null stream is
                    // reported as a read failure rather than surfacing later inside StreamReader.
                    Stream stream = client.OpenRead(filePath)??throw new InvalidOperationException("Could not read stream on null file path");
                    configText = new StreamReader(stream).ReadToEnd();
                }
            }
            else
            {
                // A local path that does not exist throws from File.ReadAllText; nothing here
                // catches it.
                configText = File.ReadAllText(filePath);
            }
			//Load configuration
	        var rootPath = Path.GetDirectoryName(filePath);
	        // The directory of the configuration is passed on so that a relative shared-parameter
	        // path can be resolved against it; for a web address this is the directory part of the
	        // address as Path sees it.
	        return _translator.ParseConfiguration(configText, rootPath);
        }

		/// <summary>
		/// Save the specified <paramref name="config"/> to the given <paramref name="filePath"/>.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="config"/> value was null</exception>
		/// <exception cref="InvalidOperationException">Parent directory path could not be determined, because the <paramref name="filePath"/> value appeared to not represent an actual file path.
		/// <para/>Or converting the <paramref name="config"/> to text failed.</exception>
		public void SaveConfig(SpatialDataConfig config, string filePath)
		{
			if (config == null)
			{
				throw new ArgumentNullException(nameof(config));
			}

			// This directory is both where the file is written and the base against which the
			// shared-parameter path is made relative, so loading from the same place resolves it
			// back.
			var relativePathRoot = Path.GetDirectoryName(filePath);
			if (!Directory.Exists(relativePathRoot))
			{
				// GetDirectoryName returns null for a root or an empty directory part; that case
				// is reported with the path rather than passed to CreateDirectory.
				Directory.CreateDirectory(relativePathRoot ?? throw new InvalidOperationException(string.Format(CommonResources.Error_GetDirectoryFailed, filePath)));
			}

			// The text is built before the old file is touched, so a translation failure leaves
			// any existing file in place.
			string configText = _translator.TranslateConfiguration(config, relativePathRoot);

			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
			File.WriteAllText(filePath, configText);
		}
	}
}
