/*
 * Chooses the WPF template that shows a check's prebuilt-option editor. SelectTemplate casts the
 * item to Check and picks a template from the runtime type of its PrebuiltOptions. The five
 * templates come in through the settable properties, for example from XAML resources.
 */
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using JALRANIX.BIT.ModelChecker.API.Localization;

// ReSharper disable ParameterHidesMember

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    internal class ContentSelectorPrebuiltConfig : DataTemplateSelector
    {
        #region Properties

        public DataTemplate FileNameTemplate { get; set; }
        public DataTemplate WorksetTemplate { get; set; }
        public DataTemplate DesignOptionTemplate { get; set; }
        public DataTemplate WarningTemplate { get; set; }
        public DataTemplate ErrorTemplate { get; set; }

        #endregion

        #region DataTemplateSelector Members

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not a Check get ErrorTemplate. A Check whose PrebuiltOptions matches
            // none of the four option types, null included, gets a new empty DataTemplate, so
            // nothing is shown for it.
            Check i = item as Check;
            if (i == null) return ErrorTemplate;
            // The type tests run in this order, so an options type that derives from more than one
            // listed type gets the earlier template.
            if (i.PrebuiltOptions is OptionsFileName) return FileNameTemplate;
            if (i.PrebuiltOptions is OptionsWorksets) return WorksetTemplate;
            if (i.PrebuiltOptions is OptionsDesignOptions) return DesignOptionTemplate;
            if (i.PrebuiltOptions is OptionsWarnings) return WarningTemplate;
            return new DataTemplate();
        }

        #endregion
    }
}
