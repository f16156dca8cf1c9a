/*
 * Decides whether a contact field must be filled in, based only on its column type and, for the
 * external ID, on the current ID style setting.
 */
using System;
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;

namespace JALRANIX.BIT.COBie.API.Services.Implementation
{
    public class FieldRequirementService : IFieldRequirementService
    {
        private readonly SettingManager _settings;

        public FieldRequirementService(SettingManager settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        // --------- Public Methods
        public bool IsFieldRequired(ContactField field)
        {
            // ExternalId is required only when IDs are mapped; CreatedBy, Email, Category, Company
            // and Phone always are; any other type is optional.
            switch (field.DataType)
            {
                case ColumnTypes.ExternalId:
                    return _settings.IDType == IDStyle.Mapped;
                case ColumnTypes.CreatedBy:
                case ColumnTypes.Email:
                case ColumnTypes.Category:
                case ColumnTypes.Company:
                case ColumnTypes.Phone:
                    return true;
                default:
                    return false;
            }
        }

    }
}
