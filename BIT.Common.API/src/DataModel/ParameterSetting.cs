/*
 * Wraps one shared parameter with editable settings: instance flag, parameter group, default
 * value, value, classification data and a display unit, raising a change notification when any of
 * them changes. Value and DefaultValue are checked by a shared validator against the parameter's
 * type, and a rejected string throws and leaves the stored value as it was. ValueDisplay and
 * DefaultValueDisplay convert between the stored db units and DisplayUnit through
 * ServiceContainer.UnitConverter when the text parses as a number. SetNewUseType and
 * SetNewClassificationValue feed the classification fields into UpdateValues, which writes the
 * combined text to either DefaultValue or Value.
 */
using JALRANIX.BIT.Common.API.Validation;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JALRANIX.BIT.Common.API.DataModel
{
    public class ParameterSetting : NotifyBase
    {
        public SharedParameterData Parameter { get; }
        private bool _instance;
        public bool Instance
        {
            get { return _instance; }
            set
            {
                if (_instance == value) return;
                _instance = value;
                OnPropertyChanged(nameof(Instance));
            }
        }

        private RevitParameterGroupData _group;
        public RevitParameterGroupData RevitParameterGroup
        {
            get { return _group; }
            set
            {
                if (_group == value) return;
                _group = value;
                OnPropertyChanged(nameof(RevitParameterGroup));
            }
        }

        private string _defaultValue;
        public string DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                if (_defaultValue == value) return;
                // The equality check above runs first, so assigning the current value skips
                // validation. An invalid string throws a plain Exception carrying the validator's
                // message before the field or any notification changes.
                if (!Validator.Validate(value, Parameter.ParameterType, out string errorMessage))
                {
                    throw new Exception(errorMessage);
                }
                _defaultValue = value;
                OnPropertyChanged(nameof(DefaultValue));
                // DefaultValueDisplay is computed from DefaultValue, so bindings to it must be
                // told to refresh as well.
                OnPropertyChanged(nameof(DefaultValueDisplay));
            }
        }

        /// <summary> Gets or sets the DefaultValue in the currently selected <see cref="DisplayUnit"/> if possible, otherwise the DefaultValue is returned in db units.</summary> 
        public string DefaultValueDisplay
        {
            get
            {
                // Falls back to the raw stored text when there is no unit, no converter, or the
                // text does not parse as an invariant-culture number. For example, "abc" is
                // returned unchanged, while "12.5" is converted.
                if (DisplayUnit == null
                    || ServiceContainer.UnitConverter == null
                    || !double.TryParse(DefaultValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double defaultValue))
                {
                    return DefaultValue;
                }

                // Formatting with the invariant culture produces text that the setter's
                // invariant-culture parse can read back.
                return ServiceContainer.UnitConverter.ConvertFromDbUnits(defaultValue, DisplayUnit).ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                if (DisplayUnit == null
                   || ServiceContainer.UnitConverter == null
                   || !double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double defaultValue))
                {
                    // Non-numeric or unconvertible text is stored as typed, but it still passes
                    // through DefaultValue's validation and may throw.
                    DefaultValue = value;
                    return;
                }

                // Converts the entered number back to db units, so DefaultValue holds db units
                // whenever a conversion was possible.
                DefaultValue = ServiceContainer.UnitConverter.ConvertToDbUnits(defaultValue, DisplayUnit).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Gets or sets the Value in the currently selected <see cref="DisplayUnit"/> if possible, otherwise the Value is returned in db units.</summary>
        public string ValueDisplay
        {
            get
            {
                // Mirrors DefaultValueDisplay for Value: it converts only when a unit and a
                // converter exist and the stored text parses as a number.
                if (DisplayUnit != null
                    && ServiceContainer.UnitConverter != null
                    && double.TryParse(Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value))
                {
                    return ServiceContainer.UnitConverter.ConvertFromDbUnits(value, DisplayUnit).ToString(CultureInfo.InvariantCulture);
                }

                return Value;
            }
            set
            {
                if (DisplayUnit == null
                    || ServiceContainer.UnitConverter == null
                    || !double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double displayValue))
                {
                    // Goes through the Value setter, so an unconvertible entry is still validated.
                    Value = value;
                    return;
                }

                Value = ServiceContainer.UnitConverter.ConvertToDbUnits(displayValue, DisplayUnit).ToString(CultureInfo.InvariantCulture);
            }
        }

        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value == value) return;
                if (!Validator.Validate(value, Parameter.ParameterType, out string errorMessage))
                {
                    throw new Exception(errorMessage);
                }
                _value = value;
                OnPropertyChanged(nameof(Value));
                // ValueDisplay is derived from Value, so it is notified along with it.
                OnPropertyChanged(nameof(ValueDisplay));
            }
        }

        private string _classificationKey;
        public string ClassificationKey
        {
            get { return _classificationKey; }
            set
            {
                if (_classificationKey == value) return;
                _classificationKey = value;
                OnPropertyChanged(nameof(ClassificationKey));
            }
        }

        private string _classificationDescription;
        public string ClassificationDescription
        {
            get { return _classificationDescription; }
            set
            {
                if (_classificationDescription == value) return;
                _classificationDescription = value;
                OnPropertyChanged(nameof(ClassificationDescription));
            }
        }

        private Enums.ClassificationValueUseTypes _cmValueUseType;
        public Enums.ClassificationValueUseTypes CMValueUseType
        {
            get { return _cmValueUseType; }
            set
            {
                if (_cmValueUseType == value) return;
                _cmValueUseType = value;
                OnPropertyChanged(nameof(CMValueUseType));
            }
        }

        /// <summary>
        /// Lists both possible values for Instance.
        /// </summary>
        public List<bool> InstanceOptions { get; } = new List<bool> { true, false };
        /// <summary>
        /// Created empty in the constructor, and this class never adds to it.
        /// </summary>
        public List<DisplayUnitData> UnitOptions { get; }

        private DisplayUnitData _displayUnit;
        public DisplayUnitData DisplayUnit
        {
            get { return _displayUnit; }
            set
            {
                if (_displayUnit == value) return;
                _displayUnit = value;
                // Changing the unit leaves the stored values untouched and only changes how they
                // are shown, so both display properties are re-notified.
                OnPropertyChanged(nameof(DisplayUnit));
                OnPropertyChanged(nameof(ValueDisplay));
                OnPropertyChanged(nameof(DefaultValueDisplay));
            }
        }

        /// <summary>
        /// A single static instance is shared by every ParameterSetting. It is configured with
        /// AllowEmptyValues so that empty strings pass validation.
        /// </summary>
        private static readonly ParameterValueValidator Validator = new ParameterValueValidator { AllowEmptyValues = true };

        public string GroupingKey { get; set; }
        public string GroupingDisplay { get; set; }

        public string Name => Parameter.Name;
        public string Description => Parameter.Description;
        /// <summary>
        /// A placeholder is recognised only by its empty Guid, as produced by
        /// SharedParameterData.GetPlaceholderParameterData.
        /// </summary>
        public bool IsPlaceholder => Parameter.Id == Guid.Empty;

        public ParameterSetting(SharedParameterData parameter)
        {
            Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
            // Goes through the property setter, so PropertyChanged is raised during construction.
            CMValueUseType = Enums.ClassificationValueUseTypes.NumberAndDescription;
            UnitOptions = new List<DisplayUnitData>();
        }

        /// <summary>
        /// The new use type takes effect immediately: the target value is rebuilt from the current
        /// classification fields.
        /// </summary>
        public void SetNewUseType(Enums.ClassificationValueUseTypes useType, string concatenationValue, bool setDefault = true)
        {
            CMValueUseType = useType;
            UpdateValues(setDefault, concatenationValue);
        }

        public void SetNewClassificationValue(string key, string description, string concatenationValue, bool setDefault = true)
        {
            // A null key throws before anything changes. A null description throws after
            // ClassificationKey has already been updated, and UpdateValues is not reached in
            // either case.
            ClassificationKey = key ?? throw new ArgumentNullException(nameof(key));
            ClassificationDescription = description ?? throw new ArgumentNullException(nameof(description));

            UpdateValues(setDefault, concatenationValue);
        }

        /// <summary>
        /// Writes to DefaultValue when setDefault is true, otherwise to Value, and both go through
        /// validation. For example, key "21.1", concatenation " - " and description "Walls" give
        /// "21.1 - Walls" under NumberAndDescription. The call throws if the validator rejects the
        /// result for the parameter type.
        /// </summary>
        private void UpdateValues(bool setDefault, string concatenationValue)
        {
            switch (CMValueUseType)
            {
                case Enums.ClassificationValueUseTypes.Number:
                    if (setDefault) DefaultValue = ClassificationKey;
                    else Value = ClassificationKey;
                    break;
                case Enums.ClassificationValueUseTypes.Description:
                    if (setDefault) DefaultValue = ClassificationDescription;
                    else Value = ClassificationDescription;
                    break;
                case Enums.ClassificationValueUseTypes.NumberAndDescription:
                    string newValue = ClassificationKey + concatenationValue + ClassificationDescription;
                    if (setDefault) DefaultValue = newValue;
                    else Value = newValue;
                    break;
                default:
                    // Any use type outside the three handled cases throws instead of leaving the
                    // values stale.
                    throw new ArgumentOutOfRangeException(nameof(CMValueUseType), CMValueUseType, null);
            }
        }

        public ParameterSetting ShallowClone()
        {
            // The copy shares every reference with the original, including Parameter, DisplayUnit,
            // RevitParameterGroup and the UnitOptions and InstanceOptions lists.
            return (ParameterSetting)MemberwiseClone();
        }
    }
}
