namespace JALRANIX.BIT.StandardizedData.API.Services
{
    public interface IExcelSheet
    {
        string Name { get; set; }

        /// <summary>
        /// Rows and columns count from 1. A string read of an empty cell gives an empty string.
        /// </summary>
        T GetValue<T>(int row, int column);
    }
}
