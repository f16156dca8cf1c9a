using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// A COBie zone: its fields and the rooms and spaces it groups.
    /// </summary>
    public class ZoneData : NotifyBase
    {
        private string _name;
        private string _externalId = string.Empty;
        private string _category;
        private string _description;
        private string _createdBy;
        private string _createdOn;
        private bool _showExternalId;
        private bool _dirty;

        /// <summary>
        /// A zone without an id (a new one) gets a new one, so that two new zones stay apart.
        /// </summary>
        public ZoneData(string name, string id)
        {
            _name = name;
            this.ID = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;
            this.Spaces = new ObservableCollection<SpaceData>();
            this.ContactOptions = new List<string>();
        }

        public string ID { get; }
        public ObservableCollection<SpaceData> Spaces { get; }
        /// <summary>
        /// The e-mails of the contacts that can be chosen as CreatedBy.
        /// </summary>
        public List<string> ContactOptions { get; }

        public string Name { get { return _name; } set { this.Set(ref _name, value); } }
        public string ExternalID { get { return _externalId; } set { this.Set(ref _externalId, value); } }
        public string Category { get { return _category; } set { this.Set(ref _category, value); } }
        public string Description { get { return _description; } set { this.Set(ref _description, value); } }
        public string CreatedBy { get { return _createdBy; } set { this.Set(ref _createdBy, value); } }
        public string CreatedOn { get { return _createdOn; } set { this.Set(ref _createdOn, value); } }

        public bool ShowExternalId
        {
            get { return _showExternalId; }
            set
            {
                if (_showExternalId == value) { return; }
                _showExternalId = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether a field was edited since this was last set false.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                if (_dirty == value) { return; }
                _dirty = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set by the validation of the edit control: whether the zone may be saved.
        /// </summary>
        public bool ValidForReturn { get; set; }

        private void Set(ref string field, string value, [CallerMemberName] string propName = null)
        {
            if (field == value) { return; }
            field = value;
            this.OnPropertyChanged(propName);
            this.Dirty = true;
        }
    }
}
