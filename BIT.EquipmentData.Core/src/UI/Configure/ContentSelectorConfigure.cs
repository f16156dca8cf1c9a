/*
 * Picks the template that shows a configuration step by testing the bound item's runtime type
 * against each step view model in turn. The template properties are set by whoever configures the
 * selector, and an unset one yields null.
 */
using JALRANIX.BIT.Common.Core.ViewModel;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace JALRANIX.BIT.EquipmentData.Core.UI.Configure
{
    /// <summary>
    /// One or more Template to use for a view based on its underlying ViewModel
    /// </summary>
    public class ContentSelectorConfigure : DataTemplateSelector
    {
        public DataTemplate StartTemplate { get; set; }
        public DataTemplate SharedParametersTemplate { get; set; }
        public DataTemplate SubcategoryTemplate { get; set; }
        public DataTemplate ClassificationTemplate { get; set; }
        public DataTemplate WorksheetTemplate { get; set; }
        public DataTemplate OtherParametersTemplate { get; set; }
        public DataTemplate FinishTemplate { get; set; }
        public DataTemplate ErrorTemplate { get; set; }
        
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                // The first matching case wins, so a subclass of a listed view model gets its base
                // type's template.
                case StartVM _: return StartTemplate;
                case SelectSharedParameterFileVM _: return SharedParametersTemplate;
                case SubcategoryParameterSelectionVM _: return SubcategoryTemplate;
                case ClassificationDatabaseSelectionVM _: return ClassificationTemplate;
                case WorksheetSelectionVM _: return WorksheetTemplate;
                case OtherParametersVM _: return OtherParametersTemplate;
                case FinishVM _: return FinishTemplate;
                // Null matches no type pattern, and this case keeps empty content away from the
                // error template.
                case null: return null;
                // Any other object lands here, so a new step view model shows ErrorTemplate until
                // it gets its own case.
                default: return ErrorTemplate;
            }
        }
    }
}
