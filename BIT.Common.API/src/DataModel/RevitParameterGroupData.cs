/*
 * An immutable pair of a BipValue string and a display name; the constructor rejects null for
 * either.
 */
using System;

namespace JALRANIX.BIT.Common.API.DataModel
{
    public class RevitParameterGroupData
    {
        public string BipValue { get; }
        public string DisplayName { get; }

        public RevitParameterGroupData(string bipValue, string displayName)
        {
            BipValue = bipValue ?? throw new ArgumentNullException(nameof(bipValue));
            DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
        }
    }
}
