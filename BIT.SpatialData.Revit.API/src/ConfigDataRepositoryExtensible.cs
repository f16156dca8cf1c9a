/*
 * Persists the spatial data configuration as one serialized string in a document-bound field,
 * reached through the XS manager for the SpatialData title. SaveConfig turns the config into text
 * and writes it, and GetConfig reads that text back and parses it with the same translator, so
 * both directions must agree on the format. Nothing is cached: every call fetches the manager and
 * the field again.
 */
namespace JALRANIX.BIT.SpatialData.Revit.API.Services.Implementation
{
    using System;
    using System.Linq;

    using JALRANIX.BIT.Common.API;
    using JALRANIX.BIT.Common.API.Enums;
    using JALRANIX.BIT.Common.API.Localization;
    using JALRANIX.BIT.SpatialData.API.DataModel;
    using JALRANIX.BIT.SpatialData.API.Services;

    using Autodesk.Revit.DB;

    using global::BIT.Common.RevitAPI.Services;

    public class ConfigDataRepositoryExtensible : IConfigurationRepository
    {
        private readonly Document _doc;
        private readonly IXSManagerRepository _xsManagerRepository;
        private readonly IConfigurationTranslator _translator;

        public ConfigDataRepositoryExtensible(Document doc, IXSManagerRepository xsManagerRepository, IConfigurationTranslator translator)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
            _xsManagerRepository = xsManagerRepository ?? throw new ArgumentNullException(nameof(xsManagerRepository));
            _translator = translator ?? throw new ArgumentNullException(nameof(translator));
        }

        /// <summary>
        /// Returns null when no configuration text is stored, including after SaveConfig was given
        /// null, which writes an empty string.
        /// </summary>
        public SpatialDataConfig GetConfig(string filePath)
        {
            var serialized = GetStoredValue();
            if (!string.IsNullOrEmpty(serialized))
            {
                return _translator.ParseConfiguration(serialized, null);
            }

            return null;
        }

        public void SaveConfig(SpatialDataConfig config, string filePath)
        {
            // A null config is written as an empty string rather than skipped, which clears any
            // configuration stored earlier.
            var serialized = config == null ? string.Empty : _translator.TranslateConfiguration(config, null);
            StoreValue(serialized);
        }

        private string GetStoredValue()
        {
            // The stored value is read whole; a '|' may stand in the configuration's own text.
            return _xsManagerRepository.GetXSManager(_doc, SoftwareTitles.SpatialData)
                                       .GetFieldData(Constants.FnConfig, true, CommonResources.TransactionName_SetExtensible);
        }

        private void StoreValue(string value)
        {
            // Writes under the same field name that GetStoredValue reads, which keeps saving and
            // loading paired.
            _xsManagerRepository.GetXSManager(_doc, SoftwareTitles.SpatialData)
                                .SetFieldData(
                                    Constants.FnConfig,
                                    value,
                                    CommonResources.TransactionName_SetConfigPath,
                                    CommonResources.TransactionName_SetExtensible);
        }
    }
}
