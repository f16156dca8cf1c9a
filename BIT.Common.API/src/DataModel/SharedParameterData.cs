/*
 * Describes one shared parameter with an id, name, owning group, parameter type, parameter group
 * and unit type, all fixed at construction. Only Description and IsSelected can change, and only
 * IsSelected raises a change notification. The constructor rejects null for the name, the group
 * and the unit type, but it accepts any Guid. An empty Guid marks the placeholder built by
 * GetPlaceholderParameterData, which ParameterSetting.IsPlaceholder tests for.
 */
using JALRANIX.BIT.Common.API.Localization;
using System;

namespace JALRANIX.BIT.Common.API.DataModel
{
    public class SharedParameterData : NotifyBase
    {
        public Guid Id { get; }
        public string Name { get; }
        public SharedParameterGroupData SharedParameterGroup { get; }
        public Enums.ParameterTypes ParameterType { get; }
        public Enums.ParameterGroups ParameterGroup { get; }
        public string UnitTypeEnumValue { get; }
        public string Description { get; set; }

        /// <summary>
        /// The constructor rejects a null group, so this never dereferences null.
        /// </summary>
        public string SharedParameterGroupName => SharedParameterGroup.Name;

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public SharedParameterData(Guid id, string name, SharedParameterGroupData groupData, Enums.ParameterTypes parameterType, Enums.ParameterGroups group, string unitTypeEnum)
        {
            Id = id;
            Name = name ?? throw new ArgumentNullException(nameof(name));
            SharedParameterGroup = groupData ?? throw new ArgumentNullException(nameof(groupData));
            ParameterType = parameterType;
            ParameterGroup = group;
            UnitTypeEnumValue = unitTypeEnum ?? throw new ArgumentNullException(nameof(unitTypeEnum));
        }

        public static SharedParameterData GetPlaceholderParameterData()
        {
            return new SharedParameterData(
                id: Guid.Empty,
                name: CommonResources.DefaultText_NoParametersDefined,
                groupData: SharedParameterGroupData.GetPlaceholderGroupData(),
                parameterType: Enums.ParameterTypes.Text,
                group: Enums.ParameterGroups.INVALID,
                unitTypeEnum: CommonResources.DefaultText_NoUnitTypeDefined);
        }
    }
}
