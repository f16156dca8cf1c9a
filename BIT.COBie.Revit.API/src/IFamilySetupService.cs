using System.Collections.Generic;
using JALRANIX.BIT.COBie.API.DataModel;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.COBie.Revit.API
{
    public interface IFamilySetupService
    {

        /// <summary>
        /// Adds shared parameters from the definition file to the family at the given path;
        /// problems are reported through errors rather than thrown.
        /// </summary>
        void SetupFamily(string famPath, FamilyProcessVM vm, DefinitionFile df, out List<string> errors);
        /// <summary>
        /// Same setup applied to an already open family document.
        /// </summary>
        void SetupFamily(Document doc, FamilyProcessVM vm, DefinitionFile df, out List<string> errors);
        /// <summary>
        /// Copies the given files under baseFolder before they are modified.
        /// </summary>
        void CreateBackups(string baseFolder, IEnumerable<string> files);
        /// <summary>
        /// Checks all files specified in the array and returns file paths
        /// that are missing or inaccessible (locked/read-only).
        /// </summary>
        /// <param name="files">Enumerable list of file paths</param>
        /// <returns>List of missing/locked files</returns>
        List<string> GetInvalidFiles(IEnumerable<string> files);
    }
}
