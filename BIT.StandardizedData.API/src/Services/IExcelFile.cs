using System.Collections.Generic;

namespace JALRANIX.BIT.StandardizedData.API.Services
{
    public interface IExcelFile
    {
        IEnumerable<IExcelSheet> Sheets { get; }

        void Close();
    }
}
