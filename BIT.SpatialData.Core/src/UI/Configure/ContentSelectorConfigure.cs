/*
 * Chooses a WPF data template by the runtime type of the bound view model. Each listed view model
 * type maps to one template property, null gets no template, and any other object gets
 * ErrorTemplate.
 */
using System.Windows;
using System.Windows.Controls;

using JALRANIX.BIT.Common.Core.ViewModel;
using JALRANIX.BIT.SpatialData.Core.ViewModel.Configure;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;

namespace JALRANIX.BIT.SpatialData.Core.UI.Configure
{
    public class ContentSelectorConfigure : DataTemplateSelector
    {
        /// <summary>
        /// Each template property stays null until set, so a matching item then gets no template.
        /// </summary>
        public DataTemplate StartTemplate { get; set; }
        public DataTemplate SharedParametersTemplate { get; set; }
        public DataTemplate ParametersTemplate { get; set; }
        public DataTemplate ClassificationTemplate { get; set; }
        public DataTemplate OtherParametersTemplate { get; set; }
        public DataTemplate FinishTemplate { get; set; }
        public DataTemplate ErrorTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The type tests run in order, so an item matching several listed types gets the first
            // one's template.
            if (item is StartVM)
                return StartTemplate;
            if (item is SelectSharedParameterFileVM)
                return SharedParametersTemplate;
            if (item is SelectParametersVM)
                return ParametersTemplate;
            if (item is ClassificationDatabaseSelectionVM)
                return ClassificationTemplate;
            if (item is OtherParametersVM)
                return OtherParametersTemplate;
            if (item is FinishVM)
                return FinishTemplate;
            // This check comes after the type tests and keeps null from reaching ErrorTemplate.
            if (item == null)
                return null;
            return ErrorTemplate;
        }
    }
}
