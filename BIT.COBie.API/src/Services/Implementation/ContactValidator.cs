/*
 * Checks each contact for missing required fields and a malformed email address, then flags every
 * contact that shares a non-empty email with another. The injected requirement service decides
 * which fields are required, except CreatedBy, which is checked apart from it. Results are written
 * onto each contact's HasValidationError and ValidationText, replacing what an earlier run left
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Localization;

namespace JALRANIX.BIT.COBie.API.Services.Implementation
{
    public class ContactValidator : IContactValidator
    {
        private readonly IFieldRequirementService _fieldRequirementService;

        public ContactValidator(IFieldRequirementService fieldRequirementService)
        {
            _fieldRequirementService = fieldRequirementService ?? throw new ArgumentNullException(nameof(fieldRequirementService));
        }

        #region Methods

        public void DoContactValidation(IEnumerable<Contact> allContacts)
        {
            // Materialized once so both passes below work on the same contact objects; a null
            // sequence throws here.
            var contacts = allContacts.ToList();

            foreach (var contact in contacts)
            {
                contact.HasValidationError = false;
                contact.ValidationText = string.Empty;
                var validation = new List<string>();

                // ----- Required Fields
                var notProvided = contact.AllFields.Where(x => _fieldRequirementService.IsFieldRequired(x) && string.IsNullOrEmpty(x.Value) && x.DataType != Enums.ColumnTypes.CreatedBy).ToList();
                // CreatedBy counts as missing when it is absent, empty or still equal to the
                // not-set label, whatever the requirement service says about it.
                var createdBy = contact.AllFields.FirstOrDefault(x => x.DataType == Enums.ColumnTypes.CreatedBy);
                if (createdBy == null || createdBy.Value == CobieResources.Label_NotSet || string.IsNullOrEmpty(createdBy.Value))
                {
                    // A contact without a CreatedBy field is reported by that field's name.
                    notProvided.Add(createdBy ?? new ContactField(Enums.ColumnTypes.CreatedBy, null));
                }

                if (notProvided.Count > 0)
                {
                    validation.Add(String.Format(CobieResources.Validation_Contact_MissingFields, string.Join(", ", notProvided.Select(x => x.FieldName))));
                }

                // ------ Validate Email format
                var expression = new Regex(".+@.+");
                // A contact without an Email field is checked as an empty address.
                if (!expression.IsMatch(contact.EmailText ?? string.Empty))
                {
                    validation.Add(CobieResources.Warning_Contact_InvalidEmail);
                }

                // ------ Store validation
                if (!validation.Any())
                {
                    // A contact that passes here can still be flagged by the duplicate-email pass
                    // below.
                    continue;
                }

                contact.HasValidationError = true;
                contact.ValidationText = String.Join(Environment.NewLine + Environment.NewLine, validation);
            }

            var dupes = contacts.Where(x => !string.IsNullOrEmpty(x.Email?.Value)).GroupBy(x => x.EmailText).Where(x => x.Count() > 1);
            foreach (var group in dupes)
            {
                foreach (var contact in group)
                {
                    contact.HasValidationError = true;
                    contact.ValidationText += (string.IsNullOrEmpty(contact.ValidationText) ? string.Empty : Environment.NewLine + Environment.NewLine) + CobieResources.Validation_Contacts_EmailExists;
                }
            }


        }
        #endregion
    }
}
