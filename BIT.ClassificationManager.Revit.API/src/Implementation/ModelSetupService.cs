/*
 * Prepares a Revit document for classification by binding the required shared parameters and
 * storing the classification xl file path in the document's extensible storage. Parameters come
 * either from a temporary definition file built from the xl file's parameter groups or from a
 * shared parameters file at a given path. Both paths switch the application-wide shared parameter
 * file, pass the opened definition file to TryBindParameters, and restore the previous path in a
 * finally block. TryBindParameters asks ISharedParameterService which definitions are missing,
 * binds them, and reports unsupported types and bind failures through notifications.
 * DBPathRepositoryExtensible reads and writes the stored path through an XS manager fetched on
 * each call.
 */
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.StandardizedData.API.Exceptions;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;
using JALRANIX.BIT.ClassificationManager.Revit.API.Services;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Services;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using BIT.Common.RevitAPI.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonResources = JALRANIX.BIT.Common.API.Localization.CommonResources;

namespace JALRANIX.BIT.ClassificationManager.Revit.API.Services.Implementation
{
    /// <inheritdoc />
    public class ModelSetupService : IModelSetupService
    {
        /// <summary>
        /// Supplies the parameter groups and the per-function lists of required parameter names
        /// read from an xl file.
        /// </summary>
        private readonly IParameterDataProvider _parameterProvider;
        private readonly ISharedParameterService _sharedParameterService;
        private readonly INotifyService _notifyService;
        private readonly IXSManagerRepository _xsManagerRepository;

        /// <inheritdoc />
        public ModelSetupService(IParameterDataProvider parameterDataProvider, ISharedParameterService sharedParameterService, INotifyService notifyService, IXSManagerRepository xsManagerRepository)
        {
            // Each dependency is required, so a null one fails at construction rather than at
            // first use.
            _parameterProvider = parameterDataProvider ?? throw new ArgumentNullException(nameof(parameterDataProvider));
            _sharedParameterService =
                sharedParameterService ?? throw new ArgumentNullException(nameof(sharedParameterService));
            _notifyService = notifyService ?? throw new ArgumentNullException(nameof(notifyService));
            _xsManagerRepository = xsManagerRepository ?? throw new ArgumentNullException(nameof(xsManagerRepository));
        }

        /// <inheritdoc />
        public void StoreDB(Document doc, ClassificationDatabase db)
        {
            // Any failure, including one inside the adapter or the XS manager, is rethrown as a
            // CMExtendedException that keeps the original as its inner exception.
            try
            {
                var xsAdapter = new DBPathRepositoryExtensible(doc, SoftwareTitles.ClassificationManager, _xsManagerRepository);
                xsAdapter.StoreValue(db.FilePath);
            }
            catch (Exception e)
            {
                throw new CMExtendedException(CMResources.Warning_SaveExcelPathFailedMainText,
                    CMResources.Warning_SaveExcelPathFailed, e);
            }
        }

        /// <inheritdoc />
        public void BindParametersFromDb(Document doc, IXlFile file)
        {
            // ToList materialises the groups because they are enumerated twice, once for the
            // temporary file and once for the instance names. A null result ends the call before
            // any temporary file is made or the path is changed.
            var parameterGroups = _parameterProvider.GetParameters(file)?.ToList();
            if (parameterGroups == null)
                return;

            var paramSets = _parameterProvider.GetParametersRequiredBySystems(file);
            // This is captured before CreateTempSharedParametersFile points the application at its
            // temporary file, so the user's path can be restored afterwards.
            var appSharedParameterPath = doc.Application.SharedParametersFilename;
            var definitionFile = _sharedParameterService.CreateTempSharedParametersFile(parameterGroups, doc.Application);
            // These are the names flagged Instance == true across all groups, deduplicated. For
            // example, a name flagged in two groups appears once and is later bound as an instance
            // parameter.
            var instanceParams = parameterGroups.SelectMany(x => x.Parameters).Where(x => x.Instance == true).Select(x => x.Name).Distinct().ToList();
            try
            {
                TryBindParameters(doc, definitionFile, instanceParams, paramSets);
            }
            finally
            {
                // Revit reads and writes the shared parameter file path application-wide, not per
                // document, so the user's own path captured above is put back once binding is done,
                // or has failed. If this ran before TryBindParameters, the temporary definition
                // file could no longer serve as the open file while its definitions are bound.
                TrySetSharedParameterFile(doc.Application, appSharedParameterPath);
            }
            // This runs only after binding returned normally, because an exception from
            // TryBindParameters propagates once the finally block has run. Delete errors are
            // swallowed so that cleanup cannot change the outcome of a finished bind.
            try
            {
                if (File.Exists(definitionFile.Filename))
                {
                    File.Delete(definitionFile.Filename);
                }
            }
            catch
            {
                // @ignore
            }
        }

        /// <inheritdoc />
        public void BindParametersFromFile(Document doc, string sharedParametersPath, IXlFile file)
        {
            // Captured before the path is changed, so the finally block can restore it whatever
            // happens during open or bind.
            var originalSharedParameterPath = doc.Application.SharedParametersFilename;
            try
            {
                DefinitionFile definitionFile;
                try
                {
                    // This changes the application-wide path before the file is opened. The finally
                    // below restores it, also when opening or binding throws.
                    doc.Application.SharedParametersFilename = sharedParametersPath;
                    definitionFile = doc.Application.OpenSharedParameterFile();
                }
                catch (Exception e)
                {
                    // The open error is formatted into the description, so the user sees the
                    // underlying reason under the common main text.
                    throw new CMExtendedException(CMResources.Warning_SharedParameterFailedMainText,
                        string.Format(CMResources.Warning_SharedParameterFailed, e));
                }

                // A null definition file gets the same warning as a failed open, but without
                // detail. Binding never proceeds without a file.
                if (definitionFile == null)
                {
                    throw new CMExtendedException(CMResources.Warning_SharedParameterFailedMainText,
                        CMResources.Warning_SharedParameterFailed);
                }

                // Required names are keyed by system function, and that key decides which binding
                // each parameter later receives.
                var paramSets = _parameterProvider.GetParametersRequiredBySystems(file);
                // No names are forced to instance here, so in a project every parameter outside the
                // Levels and Rooms functions is bound by type.
                TryBindParameters(doc, definitionFile, new List<string>(), paramSets);
            }
            finally
            {
                TrySetSharedParameterFile(doc.Application, originalSharedParameterPath);
            }
        }

        /// <summary>
        /// When nothing is missing, it returns before any transaction or notification. Otherwise up
        /// to two messages can appear in one call, with unsupported types shown before bind
        /// failures.
        /// </summary>
        private void TryBindParameters(Document doc, DefinitionFile df, List<string> forceInstance, Dictionary<SystemFunctions, List<string>> paramSets)
        {
            var requiredToAdd = _sharedParameterService.GetParametersRequiredToAdd(doc, df, paramSets);

            if (!requiredToAdd.Any())
                return;

            _sharedParameterService.BindSharedParameters(doc, requiredToAdd, forceInstance, out var bindFailures,out var unsupportedTypes);

            if (unsupportedTypes.Any())
            {
                // Each entry is a "Name (data type)" string on its own line.
                var unsupportedTypesMessage = string.Format(CMResources.Warning_UnsupportedParameterTypes, string.Join(Environment.NewLine, unsupportedTypes));
                _notifyService.ShowMessageWithDescription(CommonResources.Application_Title_CM_Short, CMResources.Warning_UnsupportedParameters_MainText, unsupportedTypesMessage);
            }

            if (!bindFailures.Any())
                return;

            var failures = string.Format(CMResources.Warning_BindFailed, string.Join(Environment.NewLine, bindFailures));
            _notifyService.ShowMessageWithDescription(CommonResources.Application_Title_CM_Short, CMResources.Warning_BindFailedMainText, failures);
        }

        /// <summary>
        /// Errors are swallowed because this runs in finally blocks, where a throw would replace
        /// the exception coming from binding.
        /// </summary>
        private void TrySetSharedParameterFile(Autodesk.Revit.ApplicationServices.Application app, string filePath)
        {
            try
            {
                app.SharedParametersFilename = filePath;
                app.OpenSharedParameterFile();
            }
            catch
            {
                // @ignore
            }
        }
    }

    /// <summary>
    /// Keeps one string, the xl file path, in the FnExcelPath field of the document's extensible
    /// storage, scoped by the software title.
    /// </summary>
    public class DBPathRepositoryExtensible : IGenericValueRepository
    {
        private readonly Document _doc;
        private readonly IXSManagerRepository _xsManagerRepository;
        private readonly SoftwareTitles _software;

        public DBPathRepositoryExtensible(Document doc, SoftwareTitles software, IXSManagerRepository xsManagerRepository)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
            _xsManagerRepository = xsManagerRepository ?? throw new ArgumentNullException(nameof(xsManagerRepository));
            // Currently SoftwareTitles.ClassificationManager is used,
            // but this class can be used with extensible storage in different components, so software title is passed to the constructor.
            // As long as all software that access the same info is using this class then pathway must always be the same.
            _software = software;
        }

        /// <summary>
        /// Returns the text before the first '|'. For example, "a.xlsx|extra" yields "a.xlsx". A
        /// null or empty value, or one without '|', is returned unchanged.
        /// </summary>
        public string GetStoredValue()
        {
            var xsStringValue = _xsManagerRepository.GetXSManager(_doc, _software).GetFieldData(Common.API.Constants.FnExcelPath, true, CommonResources.TransactionName_SetExtensible);
            if (string.IsNullOrEmpty(xsStringValue) || !xsStringValue.Contains("|"))
                return xsStringValue;

            return xsStringValue.Split('|')[0];
        }

        public void StoreValue(string path)
        {
            // Writes the path as given, with no '|' suffix, so GetStoredValue returns it whole.
            _xsManagerRepository.GetXSManager(_doc, _software).SetFieldData(Common.API.Constants.FnExcelPath, path,
                CMResources.TransactionName_SetExcelPath, CommonResources.TransactionName_SetExtensible);
        }
    }
}
