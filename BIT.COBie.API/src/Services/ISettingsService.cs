/*
 * Holds the current contacts, settings and parameter map as settable properties, with read-only
 * flags reporting whether each one was loaded as a default, and persists them through Save.
 */
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.API.Services
{
    public interface ISettingsService
    {
        ContactDialogVM Contacts { get; set; }
        SettingManager Settings { get; set; }
        ParameterMap ParameterMap { get; set; }

        bool ContactsLoadedAsDefault { get; }
        bool SettingsLoadedAsDefault { get; }
        bool ParameterMapLoadedAsDefault { get; }

        void Save();
    }
}
