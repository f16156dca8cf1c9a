/*
 * Builds the summary text for the finish step from the shared-parameter settings, the subcategory
 * parameter selection and the other-parameter settings passed to the constructor. The display
 * properties are not stored: each read formats a resource string from the current state. To keep
 * bindings current, the class raises PropertyChanged for the affected display names when the
 * classification system is replaced, when rows are added to or removed from the other-parameter
 * collection, or when the subcategory's selected parameter changes. The warning counts
 * lowest-level classification values that have no real parameter assigned to their grouping key.
 */
using System;
using System.Linq;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.Common.Core.ViewModel;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.Localization;
using JALRANIX.BIT.StandardizedData.API;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using Utility = JALRANIX.BIT.ClassificationManager.API.Utility;
using System.Windows.Input;
using JALRANIX.BIT.EquipmentData.Core.UI.Configure;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using JALRANIX.BIT.StandardizedData.Core.UI;

namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure
{
    /// <summary>
    /// View Model for the finish screen
    /// </summary>
    public class FinishVM : NotifyBase
    {
        /// <summary>
        /// Kept private. Only its Parameters collection is read, both for the applied count and for
        /// finding values with no parameter.
        /// </summary>
        private readonly OtherParametersVM _otherParametersSettings;
        private ClassificationSystem _system;

        /// <summary>
        /// Settings for the Shared Parameters file
        /// </summary>
        public SelectSharedParameterFileVM SharedParameterSettings { get; }

        /// <summary>
        /// Settings for the Subcategory parameter selection UI
        /// </summary>
        public SubcategoryParameterSelectionVM SubcategorySettings { get; }

        /// <summary>
        /// Selected classification system
        /// </summary>
        public ClassificationSystem ClassificationSystem
        {
            get => _system;
            set
            {
                // This is a reference comparison, so assigning the same system again raises no
                // notifications.
                if (_system == value) return;
                _system = value;
                // ValueCountDisplay and WarningDisplay are derived from the system, so they are
                // re-raised too. OtherParametersDisplay does not depend on it.
                OnPropertyChanged(nameof(ClassificationSystem));
                OnPropertyChanged(nameof(ValueCountDisplay));
                OnPropertyChanged(nameof(WarningDisplay));
            }
        }

        /// <summary>
        /// How many values are going to be applied display
        /// </summary>
        public string ValueCountDisplay
        {
            // With no system, the count argument is an empty string. With no subcategory parameter
            // chosen, the name argument is null, which string.Format renders as empty.
            get => string.Format(EquipmentDataResources.Display_ValueCount,
                ClassificationSystem == null ? string.Empty : Utility.GetLowestLevelValues(ClassificationSystem.TopLevelEntries).Count.ToString(),
                SubcategorySettings.SelectedParameter?.Name);
        }

        /// <summary>
        /// How many other parameters are going to be applied
        /// </summary>
        public string OtherParametersDisplay
        {
            // Rows whose parameter Id is Guid.Empty are placeholders for grouping keys that have
            // no real parameter, so they are not counted. For example, three rows with one
            // placeholder display 2.
            get => string.Format(EquipmentDataResources.Display_OtherParametersApplied,
                _otherParametersSettings.Parameters.Count(x => x.Parameter.Id != Guid.Empty));
        }

        /// <summary>
        /// List of possible warnings
        /// </summary>
        public string WarningDisplay
        {
            // Recomputed on every read by walking all lowest-level values of the system.
            get => GetWarnings();

        }

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="sharedParameterSettings">Settings related to the Shared Parameters</param>
        /// <param name="subcategorySettings">Settings for the Subcategory Shared Parameter Selection</param>
        /// <param name="otherParametersSettings">Settings for other parameters</param>
        public FinishVM(SelectSharedParameterFileVM sharedParameterSettings,
            SubcategoryParameterSelectionVM subcategorySettings,
            OtherParametersVM otherParametersSettings)
        {
            SharedParameterSettings = sharedParameterSettings ?? throw new ArgumentNullException(nameof(sharedParameterSettings));
            SubcategorySettings = subcategorySettings ?? throw new ArgumentNullException(nameof(subcategorySettings));
            _otherParametersSettings = otherParametersSettings ?? throw new ArgumentNullException(nameof(otherParametersSettings));

            // This fires only for collection changes such as add, remove or replace. Edits to the
            // properties of an existing row do not refresh these displays.
            _otherParametersSettings.Parameters.CollectionChanged += (sender, e) =>
            {
                OnPropertyChanged(nameof(OtherParametersDisplay));
                OnPropertyChanged(nameof(WarningDisplay));
            };

            // Only a change of SelectedParameter affects a display here. The subcategory's other
            // property changes are ignored.
            SubcategorySettings.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(SubcategorySettings.SelectedParameter))
                {
                    OnPropertyChanged(nameof(ValueCountDisplay));
                }
            };
        }

        private string GetWarnings()
        {
            if (ClassificationSystem == null)
            {
                return string.Empty;
            }

            var warningEntries = new System.Collections.Generic.List<ValueEntry>();

            // A value is a warning when no non-placeholder row has its Key as GroupingKey. For
            // example, with values A, B and C, a real parameter on A and only a placeholder on B,
            // both B and C are warnings and the count is 2.
            foreach (var value in Utility.GetLowestLevelValues(ClassificationSystem.TopLevelEntries))
            {
                if (_otherParametersSettings.Parameters
                        .FirstOrDefault(x => x.Parameter.Id != Guid.Empty && x.GroupingKey == value.Key) == null)
                {
                    warningEntries.Add(value);
                }
            }

            // With full coverage the result is empty rather than a zero-count message.
            if (!warningEntries.Any())
            {
                return string.Empty;
            }

            return string.Format(EquipmentDataResources.Warning_OtherParametersNotApplied, warningEntries.Count);
        }
    }
}
