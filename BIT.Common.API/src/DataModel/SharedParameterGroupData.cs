/*
 * A named group of shared parameters with an initially empty list; the name may not be null.
 */
using JALRANIX.BIT.Common.API.Localization;
using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.Common.API.DataModel
{
    public class SharedParameterGroupData
    {
        public string Name { get; }
        public List<SharedParameterData> Parameters { get; }

        public SharedParameterGroupData(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Parameters = new List<SharedParameterData>();
        }
        /// <summary>
        /// Supplies the group used by the placeholder parameter, named with a localized "no groups"
        /// text.
        /// </summary>
        public static SharedParameterGroupData GetPlaceholderGroupData()
        {
            return new SharedParameterGroupData(CommonResources.DefaultText_NoGroupsDefined);
        }
    }
}
