/*
 * Declares the sources of default contacts, settings and parameter map, where the default settings
 * are built from a supplied attribute template.
 */
using System.Collections.Generic;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.API.Services
{
    public interface IDefaultSettingsService
    {
        ContactDialogVM GetDefaultContacts();
        SettingManager GetDefaultSettings(IEnumerable<CategoryParameterData> attributeTemplate); 
        ParameterMap GetDefaultParameterMap();
    }
}
