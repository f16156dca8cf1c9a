/*
 * Configures a batch of Revit family files. For each family it binds a subcategory shared
 * parameter and any further per-family parameters, writes their values into every family type,
 * records the configuration file path in the family's extensible storage and saves the file.
 * ProcessFamilies switches the application to the configured shared parameter file, runs
 * ProcessFamily for each family while reporting progress and collecting per-family exceptions,
 * then switches back to the previous file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using BIT.Common.RevitAPI;
using BIT.Common.RevitAPI.Services;
using BIT.Common.RevitAPI.Services.Implementation;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.Localization;
using JALRANIX.BIT.EquipmentData.API.Services;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.Services;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.EquipmentData.Revit.API.Services.Implementation
{
    /// <summary>
    /// Service that sets up families for the Family Configurator.
    /// </summary>
    public class FamilySetupService : IFamilySetupService
    {
        private readonly Application _revitApp;
        private readonly ISharedParameterBindingService _sharedParameterBindingService;

        /// <summary>
        /// Creates a new FamilySetupService
        /// </summary>
        /// <param name="revitApp"></param>
        /// <param name="sharedParameterBindingService"></param>
        public FamilySetupService(Application revitApp, ISharedParameterBindingService sharedParameterBindingService)
        {
            _revitApp = revitApp ?? throw new ArgumentNullException(nameof(revitApp));
            _sharedParameterBindingService = sharedParameterBindingService ?? throw new ArgumentNullException(nameof(sharedParameterBindingService));
        }

        /// <inheritdoc />
        public event ProgressChangedDelegate ProgressChanged;

        /// <inheritdoc />
        public void ProcessFamilies(IEnumerable<FamilyData> families, EquipmentDataConfig config, ValueEntry subcategoryValue, IEnumerable<FamilyParameterSetting> otherParameters, out Dictionary<FamilyData, Exception> errors)
        {
            // Checked before any state changes, so a missing shared parameter file throws without
            // touching the application's settings.
            if (config.SharedParameterFile == null)
            {
                throw new InvalidOperationException(CommonResources.Error_NoSharedParametersFile);
            }

            // Each failing family gets one entry holding its exception, and the batch carries on
            // with the next family.
            errors = new Dictionary<FamilyData, Exception>();
            
            var enumerable = families.ToList();
            // With four families the reports are 0, 0, 25, 50 and 75, each given before its family
            // is processed; an empty list gives an infinite interval that is never used.
            var interval = 100d/enumerable.Count();
            var totalProgress = 0d;
            
            ProgressChanged?.Invoke(totalProgress, CommonResources.ProgressSteps_Initializing);

            // The previous file name is kept so it can be restored and reopened after the loop,
            // leaving the application's setting as it was found.
            var previousSharedParametersFile = _revitApp.SharedParametersFilename;
            _revitApp.SharedParametersFilename = config.SharedParameterFile.FilePath;
            var definitionFile = _revitApp.OpenSharedParameterFile();

            var otherParametersList = otherParameters.ToList();
            foreach (var familyData in enumerable)
            {
                ProgressChanged?.Invoke(totalProgress, string.Format(EquipmentDataResources.Progress_ProcessingFamily, familyData.Name));
                
                try
                {
                    // Only the settings whose FamilyName matches this family are passed on.
                    ProcessFamily(familyData, config, subcategoryValue, definitionFile, otherParametersList.Where(x => x.FamilyName == familyData.Name));
                }
                catch (Exception ex)
                {
                    errors.Add(familyData, ex);
                }

                totalProgress += interval;
            }

            _revitApp.SharedParametersFilename = previousSharedParametersFile;
            _revitApp.OpenSharedParameterFile();
        }

        private void ProcessFamily(FamilyData family, EquipmentDataConfig config, ValueEntry subcategoryValue, DefinitionFile definitionFile, IEnumerable<FamilyParameterSetting> otherParameters)
        {
            if (family == null)
            {
                throw new ArgumentNullException(nameof(family));
            }

            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            if (subcategoryValue == null)
            {
                throw new ArgumentNullException(nameof(subcategoryValue));
            }

            if (definitionFile == null)
            {
                throw new ArgumentNullException(nameof(definitionFile));
            }

            if (otherParameters == null)
            {
                throw new ArgumentNullException(nameof(otherParameters));
            }

            if (config.SubcategoryParameter == null)
            {
                throw new InvalidOperationException(EquipmentDataResources.Error_SubcategoryParameterNull);
            }

            // A document already open at the same path is reused; wasClosed records whether this
            // method opened it, which decides later whether it is closed or only saved.
            var doc = _revitApp.Documents.Cast<Document>().FirstOrDefault(x => x.PathName == family.FilePath);
            var wasClosed = doc == null;
            if (doc == null)
            {
                doc = _revitApp.OpenDocumentFile(family.FilePath);
            }

            try
            {
                if (!doc.IsFamilyDocument)
                {
                    throw new InvalidOperationException(EquipmentDataResources.Error_DocumentNotFamily);
                }
            
                var binds = new List<ParameterSetting>();
            
                using (var trans = new Transaction(doc, EquipmentDataResources.TransactionName_ConfigureParameters))
                {
                    trans.Start();

                    // The subcategory parameter is bound only when the family lacks it.
                    if (!_sharedParameterBindingService.FamilyHasBoundParameter(doc, config.SubcategoryParameter))
                    {
                        binds.Add(new ParameterSetting(config.SubcategoryParameter)
                        {
                            Instance = config.SubCategoryParameterIsInstance,
                            RevitParameterGroup = config.SubcategoryGroup
                        });
                    }

                    var otherParametersList = otherParameters.ToList();
                    // Settings are grouped by parameter Id and the first of each group is kept, so
                    // a parameter listed for several types is bound once; parameters already
                    // queued or already bound in the family are skipped.
                    foreach (var ps in otherParametersList
                                       .GroupBy(x => x.ParameterSetting.Parameter.Id)
                                       .Select(x => x.First())
                                       .Where(x => binds.All(y => y.Parameter.Id != x.ParameterSetting.Parameter.Id) && !_sharedParameterBindingService.FamilyHasBoundParameter(doc, x.ParameterSetting.Parameter)))
                    {
                        binds.Add(ps.ParameterSetting);
                    }

                    _sharedParameterBindingService.BindToFamily(doc, definitionFile, binds);
                
                    // Values are written by switching FamilyManager.CurrentType to each type in
                    // turn, so the current type is saved here and restored before the commit.
                    var current = doc.FamilyManager.CurrentType;
                
                    foreach (FamilyType familyType in doc.FamilyManager.Types)
                    {
                        var fp = doc.FamilyManager.get_Parameter(config.SubcategoryParameter.Id);
                        doc.FamilyManager.CurrentType = familyType;
                        string value;

                        // With Key "23", Description "Pumps" and ConcatenationString " - ", Both
                        // gives "23 - Pumps"; any other use type throws, leaving the transaction
                        // uncommitted.
                        switch (config.SubcategoryUseType)
                        {
                            case ClassificationValueUseTypes.Key:
                                value = subcategoryValue.Key;
                                break;
                            case ClassificationValueUseTypes.Description:
                                value = subcategoryValue.Description;
                                break;
                            case ClassificationValueUseTypes.Both:
                                value = $"{subcategoryValue.Key}{config.ConcatenationString}{subcategoryValue.Description}";
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        ParameterUtilities.SetFamilyParameter(doc, fp, value);

                        // Only settings for this type name with a non-empty value are written, so
                        // blank entries keep the parameter's current value.
                        foreach (var ps in otherParametersList.Where(x => x.TypeName == familyType.Name && !string.IsNullOrEmpty(x.ParameterSetting.Value)))
                        {
                            fp = doc.FamilyManager.get_Parameter(ps.ParameterSetting.Parameter.Id);
                            ParameterUtilities.SetFamilyParameter(doc, fp, ps.ParameterSetting.Value);
                        }
                    }
                
                    doc.FamilyManager.CurrentType = current;

                    trans.Commit();
                }

                // The configuration file path is stored after the transaction has committed, and
                // the storage call is given its own transaction names.
                IXSManagerRepository repository = new XSManagerRepository();
                var repo = new DBPathRepositoryExtensible(doc, SoftwareTitles.EquipmentData, repository);
                repo.StoreValue(config.FilePath);
            }
            catch
            {
                // On any failure a document opened here is closed without saving, an already open
                // document stays open, and the exception is rethrown for ProcessFamilies to
                // record.
                if (wasClosed)
                {
                    doc.Close(false);
                }

                throw;
            }

            // Preserve open documents.
            if (wasClosed)
            {
                // A document opened here is saved as it closes; an already open one is saved and
                // left open.
                doc.Close(true);
                return;
            }

            doc.Save();
        }
    }
}
