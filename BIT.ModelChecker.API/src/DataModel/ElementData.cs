/*
 * Base for one listed result row, with change notifications for whether it may be shown (false by
 * default) and for its item count.
 */
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    public abstract class ElementData : NotifyBase
    {
        public bool AllowShow
        {
            get => _allowShow;
            set
            {
                _allowShow = value;
                OnPropertyChanged(nameof(AllowShow));
            }
        }

        private bool _allowShow = false;

        /// <summary>
        /// CheckResult sorts its view by the property name "ItemsCount" when the count column is
        /// shown, so renaming this property breaks that sort.
        /// </summary>
        public int ItemsCount
        {
            get => _count;
            set
            {
                _count = value;
                OnPropertyChanged(nameof(ItemsCount));
            }
        }
        private int _count;
    }
}
