/*
 * Holds one classification system view model for binding and raises a change notification only
 * when a different instance is assigned.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;

namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Execute
{
    public class ValueSelectVM : NotifyBase
    {
        private ClassificationSystemVM _system;

        public ClassificationSystemVM System
        {
            get => _system;
            set
            {
                if (_system == value)
                    return;

                _system = value;
                OnPropertyChanged(nameof(System));
            }
        }
    }
}
