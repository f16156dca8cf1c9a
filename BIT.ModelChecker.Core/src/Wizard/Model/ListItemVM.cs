using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.ModelChecker.Core.Wizard
{
    /// <summary>One entry of a wizard page's list: its id (a condition, category or type), its text, and its tick.</summary>
    public class ListItemVM : NotifyBase
    {
        private bool _isChecked;

        public object Id { get; set; }

        public string Value { get; set; }

        /// <summary>True where the entry needs a value typed beside it (a condition that compares).</summary>
        public bool RequiresAdditionalData { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value) return;
                _isChecked = value;
                OnPropertyChanged();
            }
        }
    }
}
