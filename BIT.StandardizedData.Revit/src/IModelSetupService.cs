/*
 * Declares two ways to bind shared parameters into a document. One uses a given shared parameters
 * file path, the other builds definitions from the Excel file data alone.
 */
using JALRANIX.BIT.StandardizedData.API.Services;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services
{
    public interface IModelSetupService
    {
        void BindParametersFromFile(Document doc, string sharedParametersPath, IExcelFile file);

        void BindParametersFromDb(Document doc, IExcelFile file);
    }
}
