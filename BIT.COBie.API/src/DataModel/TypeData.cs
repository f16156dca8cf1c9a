/*
 * Holds one type of the select dialog: its name, its id and an observable list of its instances,
 * plus checked and expanded flags whose setters call OnPropertyChanged only when the value really
 * changes.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// A Revit type in the select dialog, with its instances.
    /// </summary>
    [DebuggerDisplay("{" + nameof(ElemName) + "}")]
    public class TypeData : JALRANIX.BIT.Common.API.NotifyBase
    {
        /// <summary>
        /// Types start checked, so a type stays selected unless the user clears it, and they start
        /// collapsed.
        /// </summary>
        private bool _checked = true;
        private bool _expand;

        public TypeData(string name, int id)
        {
            this.ElemName = name;
            this.ElemID = id;
            this.Instances = new ObservableCollection<InstanceData>();
        }

        public string ElemName { get; }
        public int ElemID { get; }
        public ObservableCollection<InstanceData> Instances { get; }

        /// <summary>
        /// Whether the type is exported.
        /// </summary>
        public bool IsChecked
        {
            get { return _checked; }
            set
            {
                // An equal value returns early, so setting the same state again raises no change
                // notice.
                if (_checked == value) { return; }
                _checked = value;
                this.OnPropertyChanged();
            }
        }

        public bool IsExpanded
        {
            get { return _expand; }
            set
            {
                if (_expand == value) { return; }
                _expand = value;
                this.OnPropertyChanged();
            }
        }
    }
}
