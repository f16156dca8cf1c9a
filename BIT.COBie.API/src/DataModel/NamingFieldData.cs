using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// One part of a COBie name: a field to read, and the text that manual and custom fields use.
    /// </summary>
    public class NamingFieldData : NotifyBase
    {
        private Enums.NameFields _value = Enums.NameFields.NA;
        private string _text = string.Empty;

        public Enums.NameFields FieldValue
        {
            get { return _value; }
            set
            {
                if (_value == value) { return; }
                _value = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Manual text, or the parameter name of a custom field.
        /// </summary>
        public string FieldText
        {
            get { return _text; }
            set
            {
                if (_text == value) { return; }
                _text = value;
                this.OnPropertyChanged();
            }
        }

        public NamingFieldData Clone()
        {
            return new NamingFieldData { FieldValue = this.FieldValue, FieldText = this.FieldText };
        }
    }
}
