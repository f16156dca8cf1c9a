/*
 * Holds one part of a mapped value: text that is either a Revit parameter name or literal text,
 * with IsParameter always the inverse of IsPlainText.
 */
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// One part of a mapped value: the name of a Revit parameter, or plain text.
    /// </summary>
    public class ParameterMappingField : NotifyBase
    {
        private string _text = string.Empty;
        /// <summary>
        /// False by default, so a new field counts as a parameter name.
        /// </summary>
        private bool _plainText;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value) { return; }
                _text = value;
                this.OnPropertyChanged();
            }
        }

        public bool IsPlainText
        {
            get { return _plainText; }
            set
            {
                if (_plainText == value) { return; }
                _plainText = value;
                this.OnPropertyChanged();
                // IsParameter has no field of its own, so its change is announced here; setting
                // IsParameter goes through IsPlainText and raises both notices.
                this.OnPropertyChanged(nameof(IsParameter));
            }
        }

        public bool IsParameter
        {
            get { return !_plainText; }
            set { this.IsPlainText = !value; }
        }
    }
}
