using System;
using System.Globalization;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// One column of a COBie contact and its value.
    /// </summary>
    public class ContactField : NotifyBase
    {
        private string _value;

        public ContactField(Enums.ColumnTypes dataType, string value)
        {
            this.DataType = dataType;
            _value = value ?? string.Empty;
        }

        public Enums.ColumnTypes DataType { get; }

        public string FieldName { get { return Enums.GetDisplayValue(this.DataType); } }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value == value) { return; }
                _value = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(ValueAsDate));
            }
        }

        /// <summary>
        /// The value read as a date (invariant culture first, then the current one), or null.
        /// </summary>
        public DateTime? ValueAsDate
        {
            get
            {
                if (DateTime.TryParse(_value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ||
                    DateTime.TryParse(_value, out d))
                {
                    return d;
                }
                return null;
            }
        }

        public override string ToString() { return this.Value; }
    }
}
