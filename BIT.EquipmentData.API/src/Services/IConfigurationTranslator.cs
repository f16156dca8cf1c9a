using JALRANIX.BIT.EquipmentData.API.DataModel;

namespace JALRANIX.BIT.EquipmentData.API.Services
{
    /// <summary>
    /// Describes a service that translates the configuration between text and <see cref="EquipmentDataConfig"/>.
    /// </summary>
    public interface IConfigurationTranslator
    {
        /// <summary>
        /// Translates the <see cref="EquipmentDataConfig"/> to a text string.
        /// </summary>
        /// <param name="config">The <see cref="EquipmentDataConfig"/> to translate.</param>
        /// <param name="relativePathRoot">The path to calculate all relative paths from if needed.</param>
        /// <returns>A text representation of the <see cref="EquipmentDataConfig"/>.</returns>
        string TranslateConfiguration(EquipmentDataConfig config, string relativePathRoot);

        /// <summary>
        /// Parses a <see cref="EquipmentDataConfig"/> from a text string.
        /// </summary>
        /// <param name="configText">The text string to translate.</param>
        /// <param name="relativePathRoot">The path to calculate relative paths from.</param>
        /// <returns>A <see cref="EquipmentDataConfig"/> that was read from the text string.</returns>
        EquipmentDataConfig ParseConfiguration(string configText, string relativePathRoot);
    }
}
