using System;

namespace JALRANIX.BIT.Common.API.DataModel
{
    /// <summary>
    /// A unit a value can be shown in: its unit type id and its display name.
    /// </summary>
    public class DisplayUnitData
    {
        public string EnumValue { get; }
        public string DisplayName { get; }

        public DisplayUnitData(string enumValue, string displayName)
        {
            EnumValue = enumValue ?? throw new ArgumentNullException(nameof(enumValue));
            DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
        }

        public override string ToString() => DisplayName;
    }
}
