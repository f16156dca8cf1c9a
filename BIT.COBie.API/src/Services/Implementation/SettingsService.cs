/*
 * Loads stored contacts, parameter map and settings once at construction. It falls back to
 * defaults for any part whose stored data is absent or deserializes to null, and writes all three
 * parts back together on Save. The three LoadedAsDefault flags record which parts came from
 * defaults.
 */
using JALRANIX.BIT.COBie.API.DataModel;
using System;

namespace JALRANIX.BIT.COBie.API.Services.Implementation
{
    public class SettingsService : ISettingsService
    {

        private readonly IDataRepository _dataRepository;
        private readonly IXmlSerializer _serializer;

        public SettingsService(IDataRepository dataRepository, IXmlSerializer serializer, IDefaultSettingsService defaultSettingsService, ICategoryParameterDataService categoryParameterDataService)
        {
            if (defaultSettingsService == null)
            {
                throw new ArgumentNullException(nameof(defaultSettingsService));
            }

            _dataRepository = dataRepository ?? throw new ArgumentNullException(nameof(dataRepository));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));

            if (categoryParameterDataService == null)
            {
                throw new ArgumentNullException(nameof(categoryParameterDataService));
            }

            // Attempt to Load Existing Settings Data
            var settingsData = _dataRepository.GetSettingsData();

            // Deserialize and set to property
            ContactDialogVM contacts = null;
            ParameterMap parameters = null;
            SettingManager settings = null;

            if (settingsData != null)
            {
                contacts = _serializer.DeSerializeContacts(settingsData);
                parameters = _serializer.DeSerializeParameterMap(settingsData);
            }

            Contacts = contacts ?? defaultSettingsService.GetDefaultContacts();
            ParameterMap = parameters ?? defaultSettingsService.GetDefaultParameterMap();

            // Load Category-specific Parameter Information
            var categoryParameterData = categoryParameterDataService.GetParameterData(ParameterMap.Mappings);

            if (settingsData != null)
            {
                settings = _serializer.DeSerializeSettings(settingsData, categoryParameterData);
            }

            Settings = settings ?? defaultSettingsService.GetDefaultSettings(categoryParameterData);

            // Set from the deserialization results rather than the properties, so they stay fixed
            // even after the setters replace a part.
            ContactsLoadedAsDefault = contacts == null;
            ParameterMapLoadedAsDefault = parameters == null;
            SettingsLoadedAsDefault = settings == null;
        }

        public ContactDialogVM Contacts { get; set; }
        public SettingManager Settings { get; set; }
        public ParameterMap ParameterMap { get; set; }
        public bool ContactsLoadedAsDefault { get; }
        public bool SettingsLoadedAsDefault { get; }
        public bool ParameterMapLoadedAsDefault { get; }

        // ---------------- methods
        public void Save()
        {
            // Serializes whatever the three properties hold now, including objects assigned
            // through their setters, and stores them as one block.
            var data = _serializer.SerializeData(Contacts, Settings, ParameterMap);
            _dataRepository.SaveSettingsData(data);
        }
    }
}
