/*
 * Code-behind for a wizard page where a condition and a parameter value, optionally with a unit,
 * are chosen. A numeric validator is attached to the value box's binding and kept in step with the
 * context's unit class through PropertyChanged. The button handler checks that the value parses as
 * a number when the condition or the unit needs one. It shows a warning message box and stays on
 * the page if not, and otherwise completes the page.
 */
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.Localization;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using static JALRANIX.BIT.ModelChecker.API.Enums;

namespace JALRANIX.BIT.ModelChecker.Core.Wizard
{
    public partial class UC_PageParameter : UserControl
    {
        #region Constructor

        public UC_PageParameter()
        {
            InitializeComponent();

            DataContextChanged += UC_PageParameter_DataContextChanged;

            // The validator is added to the existing binding's rules. If the box has no binding
            // expression, no validator is attached.
            TbValue.GetBindingExpression(TextBox.TextProperty)?.ParentBinding.ValidationRules.Add(_validator);
        }

        #endregion

        #region Fields
        private readonly ValidatorNumeric _validator = new ValidatorNumeric();

        #endregion

        #region Event Handler

        private void UC_PageParameter_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only PageParameter contexts are observed. With any other context the validator's
            // unit class is left as it was.
            if (DataContext is PageParameter ctx)
                ctx.PropertyChanged += UC_PageParameter_PropertyChanged;
        }

        private void UC_PageParameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(PageParameter.UnitClass) || sender is not PageParameter pg)
                return;

            // Updates the validator's unit and pushes the text again, so the box's error state is
            // re-checked under the new unit class.
            _validator.UnitClass = pg.UnitClass;
            TbValue.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PageParameter ctx = (PageParameter)DataContext;
            // The selected item's Id is read as a Conditions value, so an item must be selected
            // when the button is clicked.
            Conditions condition = (Conditions)ctx.SelectedItem.Id;

            // Parses with the current culture and NumberStyles.Any, so thousands separators,
            // currency symbols and exponents such as "1e3" count as numeric. Only the success flag
            // is used.
            bool isNumeric = double.TryParse(ctx.ParameterValue, NumberStyles.Any, CultureInfo.CurrentCulture, out double result);

            // The condition check comes first, so a value that fails both checks gets the
            // condition-specific message.
            if (Enums.ConditionRequiresNumeric(condition) && !isNumeric)
            {
                string text = string.Format(MCResources.Validation_NonNumericWhenRequired, Enums.GetConditionDisplayLong(condition, false));
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_InvalidValueTitle, text, 
                    AutodeskMessagebox.AutodeskMessageboxImages.Warning, null, 
                    AutodeskMessagebox.AutodeskMessageboxResults.OK, AutodeskMessagebox.AutodeskMessageboxResults.OK);
                return; // bail out before CompletePage()
            }
            else if (ctx.EnableUnits && ctx.UnitClass != UnitClasses.None && !isNumeric)
            {
                // Reached only when the condition itself accepts text but an active unit class
                // still needs a number.
                string text = MCResources.Validation_NonNumericWithUnit;
                
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, MCResources.Warning_InvalidValueTitle, text, 
                    AutodeskMessagebox.AutodeskMessageboxImages.Warning, null, 
                    AutodeskMessagebox.AutodeskMessageboxResults.OK, AutodeskMessagebox.AutodeskMessageboxResults.OK);
                return;
            }

            // Reached only after both checks pass or do not apply.
            ctx.CompletePage();
        }

        #endregion
    }
}
