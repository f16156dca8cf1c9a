using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// View model of the contacts window: the project's COBie contacts and the one being edited.
    /// </summary>
    public class ContactDialogVM : NotifyBase
    {
        private Contact _editing;
        private bool _editMode;
        private bool _dirty;

        /// <summary>
        /// A project starts with no contacts; the window adds the first one.
        /// </summary>
        public ContactDialogVM()
        {
            this.Contacts = new ObservableCollection<Contact>();
            this.Contacts.CollectionChanged += this.Contacts_CollectionChanged;
        }

        #region Events
        public event SaveContactsDelegate SaveContacts;
        public delegate void SaveContactsDelegate(ContactDialogVM sender);

        public event GetContactClassificationDelegate GetContactClassification;
        public delegate void GetContactClassificationDelegate(ContactDialogVM sender, Contact contact);

        /// <summary>
        /// Raised before saving, so that the handler marks the contacts that are not valid.
        /// </summary>
        public event Action ValidateContacts;
        #endregion

        #region Properties
        public ObservableCollection<Contact> Contacts { get; }

        public Contact EditingContact
        {
            get { return _editing; }
            set
            {
                if (_editing == value) { return; }
                _editing = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether a contact was added or edited since the last save.
        /// </summary>
        public bool EditMode
        {
            get { return _editMode; }
            set
            {
                if (_editMode == value) { return; }
                _editMode = value;
                this.OnPropertyChanged();
            }
        }

        public bool IsDirty { get { return _dirty; } }

        public string DialogTitle
        {
            get { return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CE_Short); }
        }
        #endregion

        #region Methods
        public void Clean() { _dirty = false; }

        /// <summary>
        /// A copy of the contacts, which can be edited without changing these.
        /// </summary>
        public ContactDialogVM Clone()
        {
            var vm = new ContactDialogVM();
            foreach (var c in this.Contacts) { vm.Contacts.Add(c.Clone()); }
            vm._dirty = _dirty;
            return vm;
        }

        /// <summary>
        /// Adds an empty contact, created now, and edits it.
        /// </summary>
        public void CreateNewContact()
        {
            var c = new Contact(string.Empty, string.Empty, string.Empty, string.Empty, DateTime.Now, string.Empty, string.Empty, string.Empty,
                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, Guid.NewGuid().ToString(), string.Empty);
            this.Contacts.Add(c);
            this.EditingContact = c;
            this.EditMode = true;
        }

        /// <summary>
        /// Validates the contacts and, when none has an error, hands them to <see cref="SaveContacts"/>.
        /// </summary>
        /// <returns>false when a contact is not valid.</returns>
        public bool SaveCurrent()
        {
            this.ValidateContacts?.Invoke();
            if (this.Contacts.Any(x => x.HasValidationError))
            {
                this.EditingContact = this.Contacts.First(x => x.HasValidationError);
                return false;
            }
            this.SaveContacts?.Invoke(this);
            this.Clean();
            this.EditMode = false;
            return true;
        }

        public void RemoveContact(Contact contact)
        {
            if (!this.Contacts.Remove(contact)) { return; }
            if (this.EditingContact == contact) { this.EditingContact = this.Contacts.FirstOrDefault(); }
            this.EditMode = true;
        }

        /// <summary>
        /// Asks the handler of <see cref="GetContactClassification"/> for the category of the contact.
        /// </summary>
        public void GetClassification(Contact contact) { this.GetContactClassification?.Invoke(this, contact); }
        #endregion

        private void Contacts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _dirty = true;
            foreach (Contact c in e.NewItems ?? new Contact[0])
            {
                foreach (var f in c.AllFields) { f.PropertyChanged += this.Field_PropertyChanged; }
                c.AllFields.CollectionChanged += (s, a) => { foreach (ContactField f in a.NewItems ?? new ContactField[0]) { f.PropertyChanged += this.Field_PropertyChanged; } };
            }
        }

        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _dirty = true;
            this.EditMode = true;
        }
    }
}
