/*
 * Hosts a filter's value combo box and keeps its numeric validation in step with the filter's unit
 * class. The constructor attaches one ValidatorNumeric to the combo's Text binding. Each time
 * DataContext becomes a Filter, the control subscribes to its PropertyChanged and copies its
 * UnitClass into the validator.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.Core;

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    /// <summary>
    /// Interaction logic for UC_FilterValue.xaml
    /// </summary>
    public partial class UC_FilterValue : UserControl
    {
        #region Fields

        private readonly ValidatorNumeric _validator = new ValidatorNumeric();

        #endregion

        #region Constructors

        public UC_FilterValue()
        {
            InitializeComponent();

            // Add Validation
            BindingExpression be = CmbValue.GetBindingExpression(ComboBox.TextProperty);
            // If CmbValue has no Text binding, no validator is attached and the value is never
            // checked.
            be?.ParentBinding.ValidationRules.Add(_validator);

            DataContextChanged += UC_FilterValue_DataContextChanged;
        }

        #endregion

        #region Event Handling

        private void UC_FilterValue_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is Filter filterVM)) return;

            filterVM.PropertyChanged += filterVM_PropertyChanged;
            _validator.UnitClass = filterVM.UnitClass;
        }

        private void filterVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is Filter filterVM)) return;
            // Only a UnitClass change affects validation; other property changes are ignored.
            if (e.PropertyName != "UnitClass") return;

            _validator.UnitClass = filterVM.UnitClass;

            BindingExpression be = CmbValue.GetBindingExpression(ComboBox.TextProperty);
            // Pushing the current text back to the source reruns the binding's validation rules,
            // so a value already entered is checked again against the new unit class.
            be?.UpdateSource();
        }

        #endregion
    }
}
