namespace JALRANIX.BIT.Common.API.DataModel
{
    /// <summary>
    /// A value with a check box state for binding.
    /// </summary>
    public class Checkable<T> : NotifyBase
    {
        public T Value { get; }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value) return;
                _isChecked = value;
                OnPropertyChanged();
            }
        }

        public Checkable(T value)
        {
            Value = value;
        }
    }
}
