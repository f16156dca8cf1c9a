using System;
using System.Collections.ObjectModel;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.EquipmentData.Core.UI.Configure;

namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure
{
    /// <summary>
    /// View Model for selecting which Shared Parameter will be used as the Subcategory and
    /// how it will be defined
    /// </summary>
    public class SubcategoryParameterSelectionVM : NotifyBase
    {
        /// <summary>
        /// Nullable so a tri-state check box can show an undecided or mixed state.
        /// </summary>
        private bool? _instance;
        private SharedParameterData _parameter;
        private SharedParameterFileData _sharedParameterFile;
        private ClassificationValueUseTypes _useType;
        private string _concatenation;
        private RevitParameterGroupData _group;

        /// <summary>
        /// Shared Paramater file that defines available Shared Parameters
        /// </summary>
        public SharedParameterFileData SharedParameterFile
        {
            get => _sharedParameterFile;
            set
            {
                if (_sharedParameterFile == value) return;
                _sharedParameterFile = value;
                OnPropertyChanged(nameof(SharedParameterFile));
            }
        }

        /// <summary>
        /// Should the Subcategory Shared Parameter be created as an Instance parameter?
        /// </summary>
        public bool? ApplyAsInstance
        {
            get => _instance;
            set
            {
                if (_instance == value) return;
                _instance = value;
                OnPropertyChanged(nameof(ApplyAsInstance));
            }
        }

        /// <summary>
        /// Parameter to use as the Subcategory Shared Parameter
        /// </summary>
        public SharedParameterData SelectedParameter
        {
            get => _parameter;
            set
            {
                // Reference comparison: setting an equal but different instance still raises the
                // change, which FinishVM uses to refresh its value count.
                if (_parameter == value) return;
                _parameter = value;
                OnPropertyChanged(nameof(SelectedParameter));
            }
        }

        /// <summary>
        /// How should the classification value be applied?
        /// </summary>
        public ClassificationValueUseTypes UseType
        {
            get => _useType;
            set
            {
                if (_useType == value) return;
                _useType = value;
                OnPropertyChanged(nameof(UseType));
            }
        }

        /// <summary>
        /// When using Number+Description, how should the content be combined?
        /// </summary>
        public string ConcatenationValue
        {
            get => _concatenation;
            set
            {
                if (_concatenation == value) return;
                _concatenation = value;
                OnPropertyChanged(nameof(ConcatenationValue));
            }
        }

        /// <summary>
        /// Revit parameter group where the Shared Parameter should be created
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        public RevitParameterGroupData RevitParameterGroup
        {
            get => _group;
            set
            {
                if (_group == value) return;
                _group = value;
                OnPropertyChanged(nameof(RevitParameterGroup));
            }
        }

        /// <summary>
        /// Set of possible selections for the Revit parameter groups
        /// </summary>
        public ObservableCollection<RevitParameterGroupData> GroupOptions { get; }

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="revitParameterGroupService">Service that returns parameter groups for Revit</param>
        public SubcategoryParameterSelectionVM(IRevitParameterGroupService revitParameterGroupService)
        {
            if (revitParameterGroupService == null)
            {
                throw new ArgumentNullException(nameof(revitParameterGroupService));
            }
            // The options are a snapshot taken once at construction; later changes in the service
            // are not reflected.
            GroupOptions = new ObservableCollection<RevitParameterGroupData>(revitParameterGroupService.GetGroups());
        }
    }
}
