using System.Collections.Generic;
using System.Threading.Tasks;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.DataModel;

namespace JALRANIX.BIT.StandardizedData.API.Services
{
    public interface IClassificationSystemService
    {
        /// <summary>
        /// Fills the system from its sheet. The other systems are passed in so that its cross-maps
        /// can refer to them; problems are returned in the result.
        /// </summary>
        Task<ExcelSheetParseResult> LoadFromSheet(IExcelSheet sheet, ClassificationSystem system, List<ClassificationSystem> allSystems);

        Enums.SystemFunctions GetFunction(IExcelSheet sheet);

        string GetTitle(IExcelSheet sheet);
    }
}
