/*
 * Holds one Revit category as a node of the select dialog, known by display name, built-in id and
 * OST_ name, with the types listed under it and whether the node is shown expanded.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// A Revit category in the select dialog, with its types.
    /// </summary>
    [DebuggerDisplay("{" + nameof(CategoryName) + "}")]
    public class CategoryDataModify : JALRANIX.BIT.Common.API.NotifyBase
    {
        private bool _expand;

        public CategoryDataModify(string categoryName, int bicId, string bicName)
        {
            this.CategoryName = categoryName;
            this.BicId = bicId;
            this.BicName = bicName;
            // Types starts empty; callers add the category's types after construction.
            this.Types = new ObservableCollection<TypeData>();
        }

        public string CategoryName { get; }
        public int BicId { get; }
        /// <summary>
        /// The OST_ name of the category.
        /// </summary>
        public string BicName { get; }
        public ObservableCollection<TypeData> Types { get; }

        public bool IsExpanded
        {
            get { return _expand; }
            set
            {
                // An unchanged value returns early, so a no-op set raises no change notice.
                if (_expand == value) { return; }
                _expand = value;
                this.OnPropertyChanged();
            }
        }
    }
}
