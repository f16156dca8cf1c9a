/*
 * Checks that ParameterSetting and ParameterValueValidator refuse text that does not fit the
 * parameter type, and that a classification key and name are joined or split according to the
 * chosen use type.
 */
using System;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Validation;
using Xunit;

namespace BIT.Tests.Common
{
    public class ParameterSettingTests
    {
        /// <summary>
        /// Each call wraps new shared parameter data with a fresh Guid, so no two tests share a
        /// setting.
        /// </summary>
        private static ParameterSetting Setting(ParameterTypes type) =>
            new ParameterSetting(new SharedParameterData(Guid.NewGuid(), "P", new SharedParameterGroupData("G"), type, ParameterGroups.PG_DATA, "autodesk.spec:spec.string-2.0.0"));

        [Theory]
        [InlineData(ParameterTypes.Integer, "12", "1.5")]
        [InlineData(ParameterTypes.Number, "1.5", "wide")]
        [InlineData(ParameterTypes.YesNo, "Yes", "maybe")]
        public void AValueOfTheWrongKindIsRefusedAndTheOldOneKept(ParameterTypes type, string good, string bad)
        {
            var setting = Setting(type);
            setting.Value = good;
            // Assert.Throws matches the exact type, so the setter must throw System.Exception
            // itself and not a subclass. The earlier valid value must stay in place after the
            // refusal.
            Assert.Throws<Exception>(() => setting.Value = bad);
            Assert.Equal(good, setting.Value);
            Assert.Throws<Exception>(() => setting.DefaultValue = bad);
        }

        [Fact]
        public void EmptyValuesPassOnlyWhenAllowed()
        {
            Assert.True(new ParameterValueValidator { AllowEmptyValues = true }.Validate("", ParameterTypes.Integer, out _));
            Assert.False(new ParameterValueValidator().Validate("", ParameterTypes.Text, out string message));
            Assert.NotNull(message);
        }

        [Fact]
        public void AClassificationValueIsWrittenAsItsUseTypeSays()
        {
            var setting = Setting(ParameterTypes.Text);
            // Key "21" and name "Walls" joined by " - " give "21 - Walls" as the default.
            // Switching the use type then writes only the key or only the name into Value.
            setting.SetNewClassificationValue("21", "Walls", " - ");
            Assert.Equal("21 - Walls", setting.DefaultValue);

            setting.SetNewUseType(ClassificationValueUseTypes.Key, " - ", false);
            Assert.Equal("21", setting.Value);
            setting.SetNewUseType(ClassificationValueUseTypes.OnlyName, " - ", false);
            Assert.Equal("Walls", setting.Value);
        }
    }
}
