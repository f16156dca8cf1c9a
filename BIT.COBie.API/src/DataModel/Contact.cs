/*
 * Models one COBie contact row as an id plus an observable list of typed fields, which are looked
 * up by column type rather than held as separate properties. The public constructor fills every
 * field in a fixed order and takes the id from the external id when that parses as a Guid. The
 * private constructor starts with no fields and is used only by Clone. Both constructors hook up
 * watching, so that EmailText raises a change notice when the e-mail field's value changes or the
 * field list changes. Validation state is set from outside and is copied by Clone.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// A row of the COBie Contact sheet: one field per contact column.
    /// </summary>
    public class Contact : NotifyBase
    {
        private bool _hasError;
        private string _validationText = string.Empty;

        /// <summary>
        /// The contact's <see cref="ID"/> is read from <paramref name="externalId"/> when that is a Guid, else it is new.
        /// </summary>
        public Contact(string createdBy, string email, string category, string company, DateTime? createdOn,
            string phone, string department, string organizationCode, string firstName, string lastName,
            string street, string poBox, string town, string state, string zip, string externalId, string country)
        {
            // A Guid text in externalId keeps that id each time the contact is built; empty or
            // other text gives a fresh Guid on every construction.
            this.ID = Guid.TryParse(externalId, out var id) ? id : Guid.NewGuid();
            // CreatedOn is stored as invariant-culture text, or null when no date is given, and
            // ContactField turns a null value into empty text.
            this.AllFields = new ObservableCollection<ContactField>
            {
                new ContactField(Enums.ColumnTypes.Email, email),
                new ContactField(Enums.ColumnTypes.CreatedBy, createdBy),
                new ContactField(Enums.ColumnTypes.CreatedOn, createdOn?.ToString(CultureInfo.InvariantCulture)),
                new ContactField(Enums.ColumnTypes.Category, category),
                new ContactField(Enums.ColumnTypes.Company, company),
                new ContactField(Enums.ColumnTypes.Phone, phone),
                new ContactField(Enums.ColumnTypes.ExternalId, externalId),
                new ContactField(Enums.ColumnTypes.Department, department),
                new ContactField(Enums.ColumnTypes.OrganizationCode, organizationCode),
                new ContactField(Enums.ColumnTypes.FirstName, firstName),
                new ContactField(Enums.ColumnTypes.LastName, lastName),
                new ContactField(Enums.ColumnTypes.Street, street),
                new ContactField(Enums.ColumnTypes.PoBox, poBox),
                new ContactField(Enums.ColumnTypes.Town, town),
                new ContactField(Enums.ColumnTypes.State, state),
                new ContactField(Enums.ColumnTypes.Zip, zip),
                new ContactField(Enums.ColumnTypes.Country, country),
            };
            // This must run after AllFields is filled, so that the handler attaches to each
            // initial field.
            this.WatchEmail();
        }

        private Contact(Guid id)
        {
            this.ID = id;
            // Clone adds the copied fields after this point, so they get their handlers through
            // the CollectionChanged hook set up by WatchEmail.
            this.AllFields = new ObservableCollection<ContactField>();
            this.WatchEmail();
        }

        public Guid ID { get; }

        public ObservableCollection<ContactField> AllFields { get; }

        public ContactField Email { get { return this.GetField(Enums.ColumnTypes.Email); } }

        /// <summary>
        /// This is null when the contact has no e-mail field.
        /// </summary>
        public string EmailText { get { return this.Email?.Value; } }

        public ContactField ExternalId { get { return this.GetField(Enums.ColumnTypes.ExternalId); } }

        /// <summary>
        /// The date of the CreatedOn field, or null when it is missing or no date.
        /// </summary>
        public DateTime? CreationTime { get { return this.GetField(Enums.ColumnTypes.CreatedOn)?.ValueAsDate; } }

        public bool HasValidationError
        {
            get { return _hasError; }
            set
            {
                if (_hasError == value) { return; }
                _hasError = value;
                this.OnPropertyChanged();
            }
        }

        public string ValidationText
        {
            get { return _validationText; }
            set
            {
                if (_validationText == value) { return; }
                _validationText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// A copy with the same id and field values.
        /// </summary>
        public Contact Clone()
        {
            var c = new Contact(this.ID) { HasValidationError = this.HasValidationError, ValidationText = this.ValidationText };
            // Each field is copied as a new object, so editing the copy leaves this contact's
            // fields unchanged.
            foreach (var f in this.AllFields) { c.AllFields.Add(new ContactField(f.DataType, f.Value)); }
            return c;
        }

        /// <summary>
        /// Tells of a change of <see cref="EmailText"/> when the e-mail field's value or the list of fields changes.
        /// </summary>
        private void WatchEmail()
        {
            foreach (var f in this.AllFields) { f.PropertyChanged += this.Field_PropertyChanged; }
            this.AllFields.CollectionChanged += (s, e) =>
            {
                // NewItems is null for resets and removals, so an empty array is used instead;
                // EmailText is announced for any change to the list.
                foreach (ContactField f in e.NewItems ?? new ContactField[0]) { f.PropertyChanged += this.Field_PropertyChanged; }
                this.OnPropertyChanged(nameof(EmailText));
            };
        }

        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the Value of the e-mail field counts; other fields, and other properties such
            // as ValueAsDate, are ignored.
            if (((ContactField)sender).DataType == Enums.ColumnTypes.Email && e.PropertyName == nameof(ContactField.Value)) { this.OnPropertyChanged(nameof(EmailText)); }
        }

        /// <summary>
        /// When fields share a type, the first one wins; the result is null when there is none.
        /// </summary>
        private ContactField GetField(Enums.ColumnTypes type) { return this.AllFields.FirstOrDefault(x => x.DataType == type); }
    }
}
