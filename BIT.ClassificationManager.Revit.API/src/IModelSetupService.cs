using Autodesk.Revit.DB;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;

namespace JALRANIX.BIT.ClassificationManager.Revit.API.Services
{
    /// <summary>
    /// Service responsible for controlling model specific setup of Revit
    /// </summary>
    public interface IModelSetupService
    {
        /// <summary>
        /// Binds classification parameters from a specified shared parameters file using details from a classification xl file.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="sharedParametersPath">The file path to a shared parameters file</param>
        /// <param name="file">Classification xl file containing descriptions of the parameters to be added</param>
        void BindParametersFromFile(Document doc, string sharedParametersPath, IXlFile file);

        /// <summary>
        /// Writes path to classification xl file ("ExcelPath") to extensible storage of the specified document
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="db">Classification database</param>
        void StoreDB(Document doc, ClassificationDatabase db);

        /// <summary>
        /// Binds classification parameters using details from a classification xl file.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="file">Classification xl file containing descriptions of the parameters to be added</param>
        void BindParametersFromDb(Document doc, IXlFile file);
    }
}
