using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.Common.Core.ViewModel;
using JALRANIX.BIT.EquipmentData.Core.ViewModel.Execute;

namespace JALRANIX.BIT.EquipmentData.Core.UI.Execute
{
    /// <summary>
    /// Chooses the right template based on view model for the content control
    /// Template type inferred by type
    /// </summary>
    public class ContentSelectorExecute : DataTemplateSelector
    {
        /// <summary>
        /// Template for the start screen
        /// </summary>
        public DataTemplate StartTemplate { get; set; }
        /// <summary>
        /// Template for family selection
        /// </summary>
        public DataTemplate FamiliesTemplate { get; set; }
        /// <summary>
        /// Template for classification value selection
        /// </summary>
        public DataTemplate ValueTemplate { get; set; }
        /// <summary>
        /// Temaplte for setting up other parameters
        /// </summary>
        public DataTemplate OtherParametersTemplate { get; set; }
        /// <summary>
        /// Template for content of the error view
        /// </summary>
        public DataTemplate ErrorTemplate { get; set; }

        /// <summary>
        /// Choose the right datatemplate based on type of item
        /// </summary>
        /// <param name="item">Item to select data template for</param>
        /// <param name="container">Item container</param>
        /// <returns>The correct data template or null</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Order matters only if one view model derives from another, since the first matching
            // case wins.
            switch (item)
            {
                case StartVM _:
                    return StartTemplate;
                case FamilySelectVM _:
                    return FamiliesTemplate;
                case ValueSelectVM _:
                    return ValueTemplate;
                case OtherParameterSetupVM _:
                    return OtherParametersTemplate;
                // A null item returns no template, so the content area stays empty and does not
                // show the error view.
                case null:
                    return null;
                // An unknown view model type gets the error template instead of null, so a missing
                // mapping is visible.
                default:
                    return ErrorTemplate;
            }
        }
    }
}
