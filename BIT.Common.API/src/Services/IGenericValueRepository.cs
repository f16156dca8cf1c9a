namespace JALRANIX.BIT.Common.API.Services
{
    /// <summary>
    /// Stores and reads back one string value.
    /// </summary>
    public interface IGenericValueRepository
    {
        string GetStoredValue();
        void StoreValue(string value);
    }
}
