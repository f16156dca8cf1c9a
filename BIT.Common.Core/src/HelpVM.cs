using System;
using System.Collections.Generic;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.Common.Core
{
    /// <summary>
    /// The help dialog of the suite: the help pages of the tools, by the tool's name. They are the
    /// pages that each tool's own help opens.
    /// </summary>
    public class HelpVM
    {
        public List<KeyValuePair<string, Uri>> Links { get; } =
        [
            new(CommonResources.Application_Title_CM_Short, new Uri("https://knowledge.example/community/collection/classification-manager-for-revit")),
            new(CommonResources.Application_Title_ED_Short, new Uri("https://knowledge.example/community/collection/equipment-data-tool-for-revit")),
            new(CommonResources.Application_Title_SD_Short, new Uri("https://help.example/community/collection/spatial-data-tool-for-revit")),
            new(CommonResources.Application_Title_MC_Short, new Uri("https://knowledge.vendor.example/community/collection/model-checker-for-revit")),
            new(CommonResources.Application_Title_Configurator_Short, new Uri("https://knowledge.vendor.example/community/collection/model-checker-configurator"))
        ];
    }
}
