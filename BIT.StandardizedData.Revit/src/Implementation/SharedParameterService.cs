/*
 * Builds shared parameter definitions and binds them into Revit documents. A temporary definition
 * file is filled from group data; this leaves the application pointing at that temporary file, so
 * the caller has to restore the user's file. From a definition file, only the definitions that the
 * required names ask for and the document does not yet hold are picked and grouped by system
 * function. Binding then adds them in one transaction. Family documents get family parameters. In
 * project documents the system function decides the categories and whether the binding is by
 * instance or by type.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services.Implementation
{
    public class SharedParameterService : ISharedParameterService
    {
        private readonly ICategorySetService _categorySetService;

        public SharedParameterService(ICategorySetService categorySetService)
        {
            _categorySetService = categorySetService ?? throw new ArgumentNullException(nameof(categorySetService));
        }

        /// <summary>
        /// Creates a temporary shared parameters file to avoid making any changes to a user's shared parameters file used in Revit.
        /// </summary>
        /// <param name="parameterGroups">The properties groups.</param>
        /// <param name="revitApp">The Revit application.</param>
        /// <returns>The definition file.</returns>
        public DefinitionFile CreateTempSharedParametersFile(IEnumerable<SharedParameterGroupData> parameterGroups, Autodesk.Revit.ApplicationServices.Application revitApp)
        {
            // GetTempFileName creates an empty file with a unique name, so opening it yields a
            // definition file with no groups yet.
            var tempSpPath = Path.GetTempFileName();

            // Changes the application-wide setting; this method does not restore it.
            revitApp.SharedParametersFilename = tempSpPath;
            var df = revitApp.OpenSharedParameterFile();
            // Groups are created in order of ID, so the file layout does not depend on the order
            // of the input.
            foreach (var group in parameterGroups.OrderBy(x => x.ID))
            {
                var definitionGroup = df.Groups.Create(group.Name);
                foreach (var spData in group.Parameters)
                {
                    // Known type names are mapped to a Forge type id; any other string is used as
                    // a Forge type id as it stands.
                    var forgeTypeId = CommonUtility.IsValidParameterType(spData.DataType) ?
                        new ForgeTypeId(CommonUtility.GetMappedForgeType(spData.DataType)) :
                        new ForgeTypeId(spData.DataType);
                    // The GUID is taken from the data, so the same parameter keeps the same
                    // identity every time the file is rebuilt.
                    var def = new ExternalDefinitionCreationOptions(spData.Name, forgeTypeId)
                    {
                        GUID = spData.ID,
                        UserModifiable = spData.UserModifiable,
                        Visible = spData.Visible
                    };
                    // The description is only assigned when there is text, so empty entries keep
                    // the default.
                    if (!string.IsNullOrEmpty(spData.Description))
                        def.Description = spData.Description;

                    definitionGroup.Definitions.Create(def);
                }
            }

            return df;
        }

        /// <summary>
        /// Binds Revit Shared Parameters to the Revit document for the selected categories.
        /// The Shared Parameters file must already have been configured before calling this method.
        /// </summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="bindings">The parameters to be bound.</param>
        /// <param name="forceInstance">Parameters that should be forced to instance binding.</param>
        /// <param name="bindFailures">Parameters that failed to bind.</param>
        /// <param name="unsupportedTypes">Parameters that have an unsupported Revit data type.</param>
        public void BindSharedParameters(Document doc, Dictionary<SystemFunctions, List<ExternalDefinition>> bindings, IEnumerable<string> forceInstance, out List<string> bindFailures, out List<string> unsupportedTypes)
        {
            bindFailures = new List<string>();
            unsupportedTypes = new List<string>();

            // All insertions share one transaction. It is committed even when some parameters
            // fail, so the parameters that did bind are kept.
            using (Transaction t = new Transaction(doc, CMResources.TransactionName_AddParameters))
            {
                // If the transaction cannot start, nothing has been changed yet; the out lists are
                // empty when the exception leaves.
                if (t.Start() != TransactionStatus.Started)
                {
                    throw new InvalidOperationException(CMResources.Warning_TransactionFailedMainText, new Exception(CMResources.Warning_TransactionFailed_AddParameters));
                }

                // These names are excluded from the category binding that other parameters in the
                // default system functions receive.
                var nonModelCatParams = new List<string>()
                    {
                        "Classification.System.Systems",
                        "Classification.System.WorkResults",
                        "Classification.System.Products"
                    };
                var forceInstanceList = forceInstance.ToList();

                //Handle family document param binding.
                if (doc.IsFamilyDocument)
                {
                    // In family documents the system function is not used: every parameter goes
                    // into the data group as a family parameter, and it is an instance parameter
                    // only if its name is forced.
                    foreach (var parameter in bindings.SelectMany(x => x.Value))
                    {
                        if (IsParameterTypeSupported(parameter, ref unsupportedTypes))
                        {
                            try
                            {
                                // An exception here, for example a parameter that already exists,
                                // is caught so the loop can go on with the remaining parameters.
                                doc.FamilyManager.AddParameter(parameter, BuiltInParameterGroup.PG_DATA, forceInstanceList.Contains(parameter.Name));
                            }
                            catch
                            {
                                bindFailures.Add(parameter.Name);
                            }
                        }
                    }
                }
                else //Handle project document param binding.
                {
                    // Levels parameters are bound by instance to Project Information only.
                    var projectInfoCategories = new CategorySet();
                    projectInfoCategories.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation));
                    // Rooms parameters are bound by instance to rooms, MEP spaces, HVAC zones and
                    // areas together.
                    var spatialCategories = new CategorySet();
                    spatialCategories.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms));
                    spatialCategories.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_MEPSpaces));
                    spatialCategories.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_HVAC_Zones));
                    spatialCategories.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Areas));

                    foreach (var systemFunction in bindings)
                    {
                        var function = systemFunction.Key;
                        // Sorts by the name with Number and Description removed, then puts Number
                        // first, so each pair is inserted side by side. For example, X.Number and
                        // X.Description both sort as X., and X.Number (key 0) comes before
                        // X.Description (key 1).
                        foreach (var parameter in systemFunction.Value.OrderBy(x => x.Name.Replace("Number", string.Empty).Replace("Description", string.Empty)).ThenBy(p => p.Name.Contains("Number") ? 0 : 1))
                        {
                            // An unsupported parameter is only recorded and gets no binding at
                            // all.
                            if (IsParameterTypeSupported(parameter, ref unsupportedTypes))
                            {
                                Binding binding;

                                switch (function)
                                {
                                    case SystemFunctions.Levels:
                                        binding = doc.Application.Create.NewInstanceBinding(projectInfoCategories);
                                        break;
                                    case SystemFunctions.Rooms:
                                        binding = doc.Application.Create.NewInstanceBinding(spatialCategories);
                                        break;
                                    default:
                                        if (nonModelCatParams.Contains(parameter.Name))
                                        {
                                            binding = null;
                                        }
                                        else
                                        {
                                            // Forced names get instance bindings on the shared
                                            // category set; all other names get type bindings on
                                            // the same set.
                                            if (forceInstanceList.Contains(parameter.Name))
                                            {
                                                binding = doc.Application.Create.NewInstanceBinding(_categorySetService.BindingCategories);
                                            }
                                            else
                                            {
                                                binding = doc.Application.Create.NewTypeBinding(_categorySetService.BindingCategories);
                                            }
                                        }
                                        break;
                                }

                                // Each failed insert is recorded by name, and the loop goes on, so
                                // one failure does not stop the other bindings.
                                try
                                {
                                    doc.ParameterBindings.Insert(parameter, binding, BuiltInParameterGroup.PG_DATA);
                                }
                                catch
                                {
                                    bindFailures.Add(parameter.Name);
                                }
                            }
                        }
                    }
                }

                t.Commit();
            }
        }

        /// <summary>Validates that parameters required to be added by this tool are not already bound.</summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="definitionFile">The definition file with parameters</param>
        /// <param name="requiredParameters">The required parameters.</param>
        /// <returns>The parameters required to be added to the document.</returns>
        public Dictionary<SystemFunctions, List<ExternalDefinition>> GetParametersRequiredToAdd(
            Document doc,
            DefinitionFile definitionFile,
            Dictionary<SystemFunctions, List<string>> requiredParameters)
        {
            var paramsToAdd = new Dictionary<SystemFunctions, List<ExternalDefinition>>();
            // Keeps the definitions whose name appears in any required list and that are not yet
            // in the document. In a family that means the FamilyManager has no such parameter; in
            // a project it means ParameterBindings has no entry. Definitions with the same name in
            // two groups are both kept.
            var definitionParameters = definitionFile.Groups.SelectMany(x => x.Definitions)
                .Where(x => requiredParameters.Any(y => y.Value.Contains(x.Name)))
                .Cast<ExternalDefinition>()
                .Where(x => doc.IsFamilyDocument
                    ? doc.FamilyManager.get_Parameter(x) == null
                    : doc.ParameterBindings[x] == null)
                .ToList();

            // An empty dictionary makes TryBindParameters return before it opens a transaction.
            if (!definitionParameters.Any())   //All parameters already bound
                return paramsToAdd;

            foreach (var parameter in definitionParameters)
            {
                // FirstOrDefault always finds a match here, because the filter above kept only
                // names that appear in some list. A name listed under several system functions is
                // assigned only to the first one in dictionary order.
                var required = requiredParameters.FirstOrDefault(y => y.Value.Contains(parameter.Name));
                if (paramsToAdd.ContainsKey(required.Key))
                {
                    paramsToAdd[required.Key].Add(parameter);
                }
                else
                {
                    paramsToAdd.Add(required.Key, new List<ExternalDefinition>() { parameter });
                }
            }

            return paramsToAdd;
        }

        /// <summary>
        /// Appends Name (data type) to the list for each unsupported definition, and the caller
        /// shows that list to the user.
        /// </summary>
        private bool IsParameterTypeSupported(Definition def, ref List<string> unsupportedTypes)
        {
            if (!SharedRevit.SupportedParameterTypes.Contains(def.GetDataType()))
            {
                unsupportedTypes.Add($"{def.Name} ({def.GetDataType()})");
                return false;
            }
            return true;
        }
    }
}
