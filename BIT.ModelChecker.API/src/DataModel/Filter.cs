using System;
using System.Diagnostics;
using JALRANIX.BIT.Common.API;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>
    /// One rule of a check: what it tests (category and property), how (condition) and against
    /// which value. Filters are joined by their operators into groups (see FilterGrouping).
    /// </summary>
    [DebuggerDisplay("{Operator} {Category} {Property} {Condition} {Value}")]
    public class Filter : NotifyBase
    {
        private Check _check;
        private Enums.Operators _operator = Enums.Operators.And;
        private Enums.Categories _category = Enums.Categories.Category;
        private string _property = string.Empty;
        private Enums.Conditions _condition = Enums.Conditions.Equals;
        private string _value = string.Empty;
        private Enums.Units _unit = Enums.Units.Default;
        private Enums.UnitClasses _unitClass = Enums.UnitClasses.None;
        private string _fieldTitle = string.Empty;
        private bool _fieldIsUserDefined;
        private Enums.ValidationTypes _validation = Enums.ValidationTypes.None;
        private bool _caseInsensitive;
        private int _indentLevel;

        /// <summary>
        /// A null or empty idOverride gives a fresh id; any other value must parse as a Guid.
        /// </summary>
        public Filter([CanBeNull] Check check, string idOverride)
        {
            _check = check;
            Id = string.IsNullOrEmpty(idOverride) ? Guid.NewGuid() : new Guid(idOverride);
        }

        public Guid Id { get; }

        /// <summary>The check that holds this filter; set when it is added to the check's filters.</summary>
        [CanBeNull]
        public Check Check
        {
            get => _check;
            set
            {
                _check = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowOperator));
            }
        }

        public Enums.Operators Operator
        {
            get => _operator;
            set { _operator = value; OnPropertyChanged(); }
        }

        public Enums.Categories Category
        {
            get => _category;
            set { _category = value; OnPropertyChanged(); }
        }

        public string Property
        {
            get => _property;
            set { _property = value; OnPropertyChanged(); }
        }

        public Enums.Conditions Condition
        {
            get => _condition;
            set
            {
                _condition = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FieldIsCheckbox));
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        public Enums.Units Unit
        {
            get => _unit;
            set
            {
                _unit = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        public Enums.UnitClasses UnitClass
        {
            get => _unitClass;
            set
            {
                _unitClass = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        /// <summary>The label of the value field shown to the user when the value is user-defined.</summary>
        public string FieldTitle
        {
            get => _fieldTitle;
            set { _fieldTitle = value; OnPropertyChanged(); }
        }

        /// <summary>Whether the user enters this filter's value before a run.</summary>
        public bool FieldIsUserDefined
        {
            get => _fieldIsUserDefined;
            set { _fieldIsUserDefined = value; OnPropertyChanged(); }
        }

        public Enums.ValidationTypes Validation
        {
            get => _validation;
            set { _validation = value; OnPropertyChanged(); }
        }

        public bool CaseInsensitive
        {
            get => _caseInsensitive;
            set { _caseInsensitive = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The conditions that take no value but true or false show their field as a checkbox.
        /// </summary>
        public bool FieldIsCheckbox
        {
            get
            {
                switch (Condition)
                {
                    case Enums.Conditions.IsEmpty:
                    case Enums.Conditions.IsNotEmpty:
                    case Enums.Conditions.IsEmptyOrWhitespace:
                    case Enums.Conditions.IsNull:
                    case Enums.Conditions.NotNull:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>The depth at which the filter shows in its group; set when the groups are built.</summary>
        public int IndentLevel
        {
            get => _indentLevel;
            set
            {
                if (_indentLevel == value)
                {
                    return;
                }

                _indentLevel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Every filter but the first of its check shows its operator.</summary>
        public bool ShowOperator => _check != null && _check.Filters.IndexOf(this) > 0;

        /// <summary>The value as the filter previews show it, with its unit where it has one.</summary>
        public string DisplayText
        {
            get
            {
                var text = "\"" + Value + "\"";
                if (UnitClass != Enums.UnitClasses.None && Unit != Enums.Units.Default && Unit != Enums.Units.None)
                {
                    text += " " + UnitConverter.GetUnitTag(Unit, UnitClass);
                }

                return text;
            }
        }

        [NotNull]
        public Filter Clone(bool newId)
        {
            return new Filter(_check, newId ? string.Empty : Id.ToString())
            {
                Operator = Operator,
                Category = Category,
                Property = Property,
                Condition = Condition,
                Value = Value,
                Unit = Unit,
                UnitClass = UnitClass,
                FieldTitle = FieldTitle,
                FieldIsUserDefined = FieldIsUserDefined,
                Validation = Validation,
                CaseInsensitive = CaseInsensitive,
                IndentLevel = IndentLevel
            };
        }

        /// <summary>Tells the views that the filter's place among its check's filters changed.</summary>
        public void NotifyOrderChanged()
        {
            OnPropertyChanged(nameof(ShowOperator));
            OnPropertyChanged(nameof(IndentLevel));
        }
    }
}
