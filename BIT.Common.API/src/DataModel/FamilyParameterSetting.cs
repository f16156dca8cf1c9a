using System;

namespace JALRANIX.BIT.Common.API.DataModel
{
    /// <summary>
    /// A parameter setting for one type of one family. Each holds its own copy of the setting, so
    /// values set for one type leave the others as they are.
    /// </summary>
    public class FamilyParameterSetting
    {
        public string FamilyName { get; }
        public string TypeName { get; }
        public ParameterSetting ParameterSetting { get; }

        private FamilyParameterSetting(string familyName, string typeName, ParameterSetting parameterSetting)
        {
            FamilyName = familyName ?? throw new ArgumentNullException(nameof(familyName));
            TypeName = typeName ?? throw new ArgumentNullException(nameof(typeName));
            ParameterSetting = parameterSetting ?? throw new ArgumentNullException(nameof(parameterSetting));
        }

        public static FamilyParameterSetting GetFamilyParameterSetting(string familyName, string typeName, ParameterSetting parameterSetting)
        {
            if (parameterSetting == null) throw new ArgumentNullException(nameof(parameterSetting));
            return new FamilyParameterSetting(familyName, typeName, parameterSetting.ShallowClone());
        }
    }
}
