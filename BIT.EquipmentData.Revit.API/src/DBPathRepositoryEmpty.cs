using JALRANIX.BIT.Common.API.Services;

namespace JALRANIX.BIT.EquipmentData.Revit.API.Services.Implementation
{
    /// <summary>
    /// A dummy repository that always returns an empty string and does nothing when storing. Used for the Configurator GUI tool.
    /// </summary>
    public class DBPathRepositoryEmpty : IGenericValueRepository
    {
        /// <summary>
        /// Always empty.
        /// </summary>
        /// <returns></returns>
        public string GetStoredValue()
        {
            // Callers get an empty string rather than null, so consumers that only check for empty
            // treat this as "no path stored".
            return string.Empty;
        }

        /// <summary>
        /// Nothing
        /// </summary>
        /// <param name="value"></param>
        public void StoreValue(string value)
        {
        }
    }
}
