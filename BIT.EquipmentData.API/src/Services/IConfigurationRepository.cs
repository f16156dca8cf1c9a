using JALRANIX.BIT.EquipmentData.API.DataModel;

namespace JALRANIX.BIT.EquipmentData.API.Services
{
    /// <summary>
    /// Describes a service that provides access to the <see cref="EquipmentDataConfig"/> saved on the computer.
    /// </summary>
    public interface IConfigurationRepository
    {
        /// <summary>
        /// Reads a <see cref="EquipmentDataConfig"/> from the file path.
        /// </summary>
        /// <param name="filePath">The full path to the <see cref="EquipmentDataConfig"/> to read.</param>
        /// <returns>A model of the <see cref="EquipmentDataConfig"/>.</returns>
        EquipmentDataConfig GetConfig(string filePath);

        /// <summary>
        /// Saves the <see cref="EquipmentDataConfig"/> to the file path.
        /// </summary>
        /// <param name="config">The <see cref="EquipmentDataConfig"/> to save.</param>
        /// <param name="filePath">The full path to the location to save the <see cref="EquipmentDataConfig"/>.</param>
        void SaveConfig(EquipmentDataConfig config, string filePath);
    }
}
