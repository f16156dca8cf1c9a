/*
 * Adds the shared parameters that the classification systems require to a Revit document. The
 * definitions come either from an Excel file turned into a temporary shared parameters file, or
 * from a shared parameters file the caller names. Both paths point the application at another
 * shared parameters file, collect the definitions that are not yet in the document, and bind them.
 * They then point the application back at the user's original file, even when binding throws.
 * Unsupported data types and bind failures are not thrown; they are shown to the user as
 * notification messages.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.StandardizedData.API.Exceptions;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.StandardizedData.API.Services;
using INotifyService = JALRANIX.BIT.ClassificationManager.API.Services.INotifyService;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services.Implementation
{
    public class ModelSetupService : IModelSetupService
    {
        private readonly IParameterDataProvider _parameterProvider;
        private readonly ISharedParameterService _sharedParameterService;
        private readonly INotifyService _notifyService;

        public ModelSetupService(
            IParameterDataProvider parameterDataProvider,
            ISharedParameterService sharedParameterService,
            INotifyService notifyService)
        {
            _parameterProvider = parameterDataProvider ?? throw new ArgumentNullException(nameof(parameterDataProvider));
            _sharedParameterService = sharedParameterService ?? throw new ArgumentNullException(nameof(sharedParameterService));
            _notifyService = notifyService ?? throw new ArgumentNullException(nameof(notifyService));
        }

        /// <summary>Bind parameters using the parameter data read from a file.</summary>
        /// <param name="doc">The Revit document where the parameters are bound.</param>
        /// <param name="file">The file with the parameter data.</param>
        public void BindParametersFromDb(Document doc, IExcelFile file)
        {
            // A null result ends the call before the application's shared parameters file is
            // touched, so nothing has to be restored.
            var fileData = _parameterProvider.GetParameters(file)?.ToList();
            if (fileData == null)
                return;

            // Maps each system function to the parameter names it needs; only definitions with
            // those names are considered for binding.
            var paramSets = _parameterProvider.GetParametersRequiredBySystems(file);
            // Read before the temporary file is created, because creating that file switches the
            // application over to it.
            var sharedParamsFilePath = doc.Application.SharedParametersFilename;
            var df = _sharedParameterService.CreateTempSharedParametersFile(fileData, doc.Application);

            // Names flagged as instance parameters in the file data; they get instance bindings in
            // projects and instance parameters in families, and every other name is bound by type.
            var instanceParams = fileData
                ?.SelectMany(x => x.Parameters)
                ?.Where(x => x.Instance == true)
                ?.Select(x => x.Name)
                ?.Distinct()
                ?.ToList();

            try
            {
                TryBindParameters(doc, df, instanceParams, paramSets);
            }
            finally
            {
                // Restores the user's path before the temporary file is deleted, so the application
                // no longer points at a file that is gone, also when binding throws.
                TrySetSharedParameterFile(doc.Application, sharedParamsFilePath);
            }
            // Deletion failures are ignored, so a leftover temporary file never fails a bind that
            // has already completed.
            try
            {
                if (File.Exists(df.Filename))
                {
                    File.Delete(df.Filename);
                }
            }
            catch
            {

            }
        }

        /// <summary>Bind parameters to the Revit document from a file.</summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="sharedParametersPath">The path to the shared parameters file.</param>
        /// <param name="file">The file with the parameter data.</param>
        public void BindParametersFromFile(Document doc, string sharedParametersPath, IExcelFile file)
        {
            // Saved so the user's shared parameters file can be set again after the caller's file
            // has been used.
            var originalPath = doc.Application.SharedParametersFilename;

            try
            {
                DefinitionFile df;
                try
                {
                    doc.Application.SharedParametersFilename = sharedParametersPath;
                    df = doc.Application.OpenSharedParameterFile();
                }
                catch (Exception ex)
                {
                    // Wraps any error from setting or opening the file, so the caller gets one
                    // exception type with the localized warning text.
                    throw new CMExtendedException(CMResources.Warning_SharedParameterFailedMainText, string.Format(CMResources.Warning_SharedParameterFailed, ex));
                }

                // OpenSharedParameterFile can return null without throwing, for example when the
                // file cannot be read; that case raises the same warning.
                if (df == null)
                {
                    throw new CMExtendedException(CMResources.Warning_SharedParameterFailedMainText, CMResources.Warning_SharedParameterFailed);
                }

                var paramSets = _parameterProvider.GetParametersRequiredBySystems(file);
                // An empty list means no parameter is forced to instance, so the default system
                // functions get type bindings and family parameters are added as type parameters.
                TryBindParameters(doc, df, new List<string>(), paramSets);
            }
            finally
            {
                // Runs also when opening or binding throws, so the user's file is active again.
                TrySetSharedParameterFile(doc.Application, originalPath);
            }
        }

        /// <summary>
        /// Binds only the definitions that are still missing and tells the user what could not be
        /// bound. If nothing is missing, it returns without opening a transaction and without
        /// showing a message.
        /// </summary>
        private void TryBindParameters(Document doc, DefinitionFile df, List<string> forceInstance, Dictionary<SystemFunctions, List<string>> paramSets)
        {
            var requiredToAdd = _sharedParameterService.GetParametersRequiredToAdd(doc, df, paramSets);
            if (!requiredToAdd.Any())
                return;

            _sharedParameterService.BindSharedParameters(doc, requiredToAdd, forceInstance, out var bindFailures, out var unsupportedTypes);

            // Unsupported types are reported before bind failures, so the user can get two
            // messages from one call.
            if (unsupportedTypes.Any())
            {
                var message = string.Format(CMResources.Warning_UnsupportedParameterTypes, string.Join(Environment.NewLine, unsupportedTypes));
                _notifyService.ShowMessageWithDescription(CommonResources.Application_Title_StD_Short, CMResources.Warning_UnsupportedParameters_MainText, message);
            }

            if (!bindFailures.Any())
                return;

            var failures = string.Format(CMResources.Warning_BindFailed, string.Join(Environment.NewLine, bindFailures));
            _notifyService.ShowMessageWithDescription(CommonResources.Application_Title_StD_Short, CMResources.Warning_BindFailedMainText, failures);
        }

        /// <summary>
        /// Sets and reopens the given shared parameters file, ignoring any error, because it runs
        /// inside finally blocks where throwing would hide the original exception.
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

            }
        }
    }
}
