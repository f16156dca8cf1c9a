/*
 * View model for the wizard step that picks shared parameters and chooses whether they apply to
 * rooms and areas. Commands add single parameters or whole groups, remove one, or clear all, and
 * each addition skips parameters already in the list. SelectedView shows the list sorted by name.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.Core;

namespace JALRANIX.BIT.SpatialData.Core.ViewModel.Configure
{
    public class SelectParametersVM : NotifyBase
    {
        private bool _applyRooms;
        private bool _applyAreas;

        public ObservableCollection<SharedParameterGroupData> Groups { get; }

        public ObservableCollection<SharedParameterData> SelectedParameters { get; }
        private readonly CollectionViewSource _selectedSource;
        /// <summary>
        /// A sorted view over SelectedParameters; the collection itself keeps insertion order.
        /// </summary>
        public ICollectionView SelectedView => _selectedSource.View;

        public bool ApplyRooms
        {
            get => _applyRooms;
            set
            {
                if (_applyRooms == value)
                    return;
                _applyRooms = value;
                OnPropertyChanged(nameof(ApplyRooms));
            }
        }
        public bool ApplyAreas
        {
            get => _applyAreas;
            set
            {
                if (_applyAreas == value)
                    return;
                _applyAreas = value;
                OnPropertyChanged(nameof(ApplyAreas));
            }
        }

        public ICommand CmdAddParameter { get; }
        public ICommand CmdAddGroup { get; }
        public ICommand CmdRemoveParameter { get; }

        public ICommand CmdClearParameters { get; }

        public SelectParametersVM()
        {
            Groups = new ObservableCollection<SharedParameterGroupData>();
            SelectedParameters = new ObservableCollection<SharedParameterData>();
            _selectedSource = new CollectionViewSource { Source = SelectedParameters };
            // Sorting by Name ascending applies only to the view, so bindings to SelectedView see
            // alphabetical order.
            _selectedSource.SortDescriptions.Add(new SortDescription(nameof(SharedParameterData.Name), ListSortDirection.Ascending));

            // Each command throws InvalidOperationException when its parameter has the wrong type,
            // null included.
            CmdAddParameter = new RelayCommand(delegate(object parameter)
            {
                if (parameter is not SharedParameterData p)
                {
                    throw new InvalidOperationException("Parameter was not of type SharedParameterData");
                }
                AddParameter(p);
            });
            CmdAddGroup = new RelayCommand(delegate (object parameter)
            {
                if (parameter is not SharedParameterGroupData g)
                {
                    throw new InvalidOperationException("Parameter was not of type SharedParameterGroupData");
                }
                // Adding a group goes through AddParameter for each member, so parameters already
                // selected are not added twice.
                g.Parameters.ForEach(AddParameter);
            });
            CmdRemoveParameter = new RelayCommand(delegate(object parameter)
            {
                if (parameter is not SharedParameterData p)
                {
                    throw new InvalidOperationException("Parameter was not of type SharedParameterData");
                }
                RemoveParameter(p);
            });
            CmdClearParameters = new RelayCommand(delegate(object _)
            {
                ClearParameters();
            });
        }

        private void AddParameter(SharedParameterData parameter)
        {
            if (parameter is null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }
            // Duplicates, as judged by Contains, are skipped, so repeated adds leave a single
            // entry.
            if (!SelectedParameters.Contains(parameter))
            {
                SelectedParameters.Add(parameter);
            }
        }
        private void RemoveParameter(SharedParameterData parameter)
        {
            if (parameter is null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // Removing a parameter that is not in the list leaves it unchanged.
            SelectedParameters.Remove(parameter);
        }
        private void ClearParameters()
        {
            SelectedParameters.Clear();
        }
    }
}
