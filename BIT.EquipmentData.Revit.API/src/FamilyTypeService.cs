/*
 * Reads the type names of Revit family files into FamilyData objects, either for one family or for
 * a batch. The batch method calls the single-family method for each family, reporting progress and
 * gathering failures instead of stopping. Each family's document is reused if it is already open;
 * otherwise it is opened and then closed without saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.Localization;
using JALRANIX.BIT.EquipmentData.API.Services;
using JALRANIX.BIT.StandardizedData.API.Services;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.EquipmentData.Revit.API.Services.Implementation
{
    /// <summary>
    /// Service used to populate the types inside a family.
    /// </summary>
    public class FamilyTypeService : IFamilyTypesService
    {
        private readonly Application _revitApp;

        /// <summary>
        /// Creates a new FamilyTypeService
        /// </summary>
        /// <param name="revitApp"></param>
        public FamilyTypeService(Application revitApp)
        {
            _revitApp = revitApp ?? throw new ArgumentNullException(nameof(revitApp));
        }

        /// <inheritdoc />
        public event ProgressChangedDelegate ProgressChanged;

        /// <inheritdoc />
        public void PopulateTypes(FamilyData family)
        {
            // A document already open at this path is reused and left open; wasClosed marks one
            // opened here.
            var doc = _revitApp.Documents.Cast<Document>().FirstOrDefault(x => x.PathName == family.FilePath);
            var wasClosed = doc == null;
            
            if (doc == null)
            {
                doc = _revitApp.OpenDocumentFile(family.FilePath);
            }

            if (!doc.IsFamilyDocument)
            {
                // A document opened here is closed before the error is thrown.
                if (wasClosed) doc.Close(false);
                throw new InvalidOperationException(EquipmentDataResources.Error_OnlyFamilyDocuments);
            }
            
            // The types are listed afresh, so each call lists each type once.
            family.Types.Clear();
            foreach (FamilyType type in doc.FamilyManager.Types)
            {
                family.Types.Add(new TypeData(type.Name));
            }

            // Blank type names are removed only when at least one named type remains: types "" and
            // "A" leave just "A", while a family whose only type is "" keeps it.
            var nullNames = family.Types.Where(x => string.IsNullOrWhiteSpace(x.Name)).ToList();
            if (nullNames.Any() && family.Types.Count > nullNames.Count)
            {
                nullNames.ForEach(x => family.Types.Remove(x));
            }
            
            // Preserve open documents.
            if (wasClosed)
            {
                // Closed without saving, since the document was only read.
                doc.Close(false);
            }
        }

        /// <inheritdoc />
        public void PopulateTypes(IEnumerable<FamilyData> families, out List<Exception> errors)
        {
            var enumerable = families.ToList();
            // Each family advances progress by 100 divided by the count, so two families report 0,
            // 0 and 50, each before its family runs.
            var interval = 100d/enumerable.Count();
            
            var totalProgress = 0d;

            errors = new List<Exception>();

            ProgressChanged?.Invoke(totalProgress, CommonResources.ProgressSteps_Initializing);
            
            foreach (var family in enumerable)
            {
                ProgressChanged?.Invoke(totalProgress, string.Format(EquipmentDataResources.Progress_PopulatingFamily, family.Name));
                
                try
                {
                    // A failure in one family is caught, so the remaining families are still
                    // populated.
                    PopulateTypes(family);
                }
                catch (Exception ex)
                {
                    // Each error names its family, as "Name - Message".
                    errors.Add(new Exception(family.Name + " - " + ex.Message, ex));
                }

                totalProgress += interval;
            }
        }
    }
}
