/*
 * Picks the template for an item in the check-set structure by its runtime type. Heading, Section
 * and Check each map to their own settable template property, and anything else, null included,
 * gets DefaultTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.ModelChecker.API.DataModel;

// ReSharper disable ParameterHidesMember

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    internal class ContentSelectorStructureItem : DataTemplateSelector
    {
        #region Properties

        public DataTemplate HeadingTemplate { get; set; }
        public DataTemplate SectionTemplate { get; set; }
        public DataTemplate CheckTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        #endregion

        #region DataTemplateSelector Members

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The tests run in this order, so a type deriving from more than one of these classes
            // gets the first match.
            if (item is Heading) return HeadingTemplate;
            if (item is Section) return SectionTemplate;
            if (item is Check) return CheckTemplate;
            return DefaultTemplate;
        }

        #endregion
    }
}
