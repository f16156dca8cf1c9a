using System.Collections.ObjectModel;
using System.Linq;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// How the names of one kind of COBie row are built: the fields in order, joined by a separator.
    /// </summary>
    public class NamingConfiguration : NotifyBase
    {
        private bool _useSeparator;
        private string _separator = string.Empty;

        /// <summary>
        /// With defaults, the fields are the default naming of the kind; the slots that the older
        /// settings layout may fill (up to three) are there, unused ones as <see cref="Enums.NameFields.NA"/>.
        /// </summary>
        public NamingConfiguration(Enums.NamingTypes namingType, bool useDefaults)
        {
            this.NamingType = namingType;
            this.Fields = new ObservableCollection<NamingFieldData>();
            if (!useDefaults) { return; }

            _useSeparator = true;
            _separator = "-";
            switch (namingType)
            {
                case Enums.NamingTypes.Spaces:
                    this.AddFields(Enums.NameFields.Number, Enums.NameFields.NA);
                    break;
                case Enums.NamingTypes.Types:
                    this.AddFields(Enums.NameFields.Family, Enums.NameFields.Type, Enums.NameFields.NA);
                    break;
                case Enums.NamingTypes.Systems:
                    this.AddFields(Enums.NameFields.SystemName, Enums.NameFields.NA);
                    break;
                case Enums.NamingTypes.Components:
                    this.AddFields(Enums.NameFields.RevitCategory, Enums.NameFields.ElementId);
                    break;
            }
        }

        public Enums.NamingTypes NamingType { get; }

        public ObservableCollection<NamingFieldData> Fields { get; }

        public bool UseSeparator
        {
            get { return _useSeparator; }
            set
            {
                if (_useSeparator == value) { return; }
                _useSeparator = value;
                this.OnPropertyChanged();
            }
        }

        public string Separator
        {
            get { return _separator; }
            set
            {
                if (_separator == value) { return; }
                _separator = value;
                this.OnPropertyChanged();
            }
        }

        public NamingConfiguration Clone()
        {
            var copy = new NamingConfiguration(this.NamingType, false) { UseSeparator = this.UseSeparator, Separator = this.Separator };
            foreach (var f in this.Fields.Select(x => x.Clone())) { copy.Fields.Add(f); }
            return copy;
        }

        private void AddFields(params Enums.NameFields[] fields)
        {
            foreach (var f in fields) { this.Fields.Add(new NamingFieldData { FieldValue = f }); }
        }
    }
}
