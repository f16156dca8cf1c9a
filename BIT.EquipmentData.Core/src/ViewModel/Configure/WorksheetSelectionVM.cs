using System.Collections.ObjectModel;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;

namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure
{
    /// <summary>
    /// Contains a list of systems. Worksheet can only contain one system, so there will
    /// be one selected system.
    /// </summary>
    public class WorksheetSelectionVM : NotifyBase
    {
        /// <summary>
        /// A worksheet holds one system, so a single selection is kept instead of a collection.
        /// </summary>
        private ClassificationSystem _selectedSystem;

        /// <summary>
        /// Selected Classification System
        /// </summary>
        public ClassificationSystem SelectedSystem
        {
            get => _selectedSystem;
            set
            {
                if (_selectedSystem == value) return;
                _selectedSystem = value;
                OnPropertyChanged(nameof(SelectedSystem));
            }
        }

        /// <summary>
        /// Collection of all Classification Systems
        /// </summary>
        public ObservableCollection<ClassificationSystem> AllSystems { get; }

        /// <summary>
        /// Create a new instance
        /// </summary>
        public WorksheetSelectionVM()
        {
            // Starts empty and is filled by the caller; SelectedSystem is not checked against it.
            AllSystems = new ObservableCollection<ClassificationSystem>();
        }
    }
}
