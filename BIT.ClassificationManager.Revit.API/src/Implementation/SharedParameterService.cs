/*
 * Builds, finds and binds classification shared parameters. CreateTempSharedParametersFile points
 * the Revit application at a new temporary file and writes the configured groups and definitions
 * into it. GetParametersRequiredToAdd selects the definitions in a file that some system function
 * requires and the document lacks, grouped by function. BindSharedParameters adds them in one
 * transaction: as family parameters in a family document, or otherwise as project bindings whose
 * categories depend on the function. Unsupported data types and per-parameter failures go into out
 * lists instead of being thrown, so the remaining parameters are still processed.
 */
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.StandardizedData.API.Exceptions;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.Revit.API.Services;
using JALRANIX.BIT.Common.API;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApplicationServices = Autodesk.Revit.ApplicationServices;
using CommonResources = JALRANIX.BIT.Common.API.Localization.CommonResources;

namespace JALRANIX.BIT.ClassificationManager.Revit.API.Services.Implementation
{
    /// <inheritdoc />
    public class SharedParameterService : ISharedParameterService
    {
        /// <summary>
        /// Provides the BindingCategories used for parameters outside the Levels and Rooms
        /// functions.
        /// </summary>
        private readonly ICategorySetService _categorySetService;

        /// <inheritdoc />
        public SharedParameterService(ICategorySetService categorySetService)
        {
            _categorySetService =
                categorySetService ?? throw new ArgumentNullException(nameof(categorySetService));
        }

        /// <inheritdoc />
        public DefinitionFile CreateTempSharedParametersFile(IEnumerable<SharedParameterGroupData> parameterGroups, ApplicationServices.Application revitApp)
        {
            // GetTempFileName creates an empty file on disk. The application-wide path set below
            // is not restored here, so callers must restore it and delete the file.
            var tempFilePath = Path.GetTempFileName();

            revitApp.SharedParametersFilename = tempFilePath;
            var definitionFile = revitApp.OpenSharedParameterFile();
            // Groups are created in ascending ID order, each holding its parameters in their
            // listed order.
            foreach (var groupData in parameterGroups.OrderBy(x => x.ID))
            {
                var group = definitionFile.Groups.Create(groupData.Name);
                foreach (var param in groupData.Parameters)
                {
                    // A data type recognised by CommonUtility is mapped to its Forge type id. Any
                    // other data type string is used directly as the id.
                    var forgeType = CommonUtility.IsValidParameterType(param.DataType)
                        ? new ForgeTypeId(CommonUtility.GetMappedForgeType(param.DataType))
                        : new ForgeTypeId(param.DataType);
                    // The definition takes the configured GUID, so it matches parameters already
                    // bound in a document with the same GUID.
                    var opt = new ExternalDefinitionCreationOptions(param.Name, forgeType)
                    {
                        GUID = param.ID,
                        UserModifiable = param.UserModifiable,
                        Visible = param.Visible
                    };
                    // An empty or null description leaves the definition's default description in
                    // place.
                    if (!string.IsNullOrEmpty(param.Description))
                    {
                        opt.Description = param.Description;
                    }
                    group.Definitions.Create(opt);
                }
            }
            return definitionFile;
        }

        /// <inheritdoc />
        public void BindSharedParameters(Document doc, Dictionary<SystemFunctions, List<ExternalDefinition>> bindings, IEnumerable<string> forceInstance, out List<string> bindFailures, out List<string> unsupportedTypes)
        {
            bindFailures = new List<string>();
            unsupportedTypes = new List<string>();
            using (var trn = new Transaction(doc, CMResources.TransactionName_AddParameters))
            {
                // If the transaction does not start, nothing is added and
                // InvalidOperationException carries the localised cause as its inner exception.
                if (trn.Start() != TransactionStatus.Started)
                {
                    throw new InvalidOperationException(CMResources.Warning_TransactionFailedMainText,
                        new Exception(CMResources.Warning_TransactionFailed_AddParameters));
                }
                // These names are checked only in the project branch's default case. In family
                // documents they are added like any other parameter.
                var excludedParameters = new List<string> { "Classification.System.Systems", "Classification.System.WorkResults", "Classification.System.Products" };
                var forceInstanceList = forceInstance.ToList();
                // In a family document, system functions do not matter: every definition goes to
                // PG_DATA, and only the forced-instance list decides between instance and type.
                if (doc.IsFamilyDocument)
                {
                    foreach (var param in bindings.SelectMany(x => x.Value))
                    {
                        if (!IsParameterTypeSupported(param, ref unsupportedTypes))
                            continue;

                        try
                        {
                            // A failure is recorded by name and the loop continues, so the other
                            // parameters are still added.
                            doc.FamilyManager.AddParameter(param, BuiltInParameterGroup.PG_DATA, forceInstanceList.Contains(param.Name));
                        }
                        catch
                        {
                            bindFailures.Add(param.Name);
                        }
                    }
                }
                else
                {
                    foreach (var binding in bindings)
                    {
                        var function = binding.Key;

                        foreach (var param in binding.Value)
                        {
                            if (!IsParameterTypeSupported(param, ref unsupportedTypes))
                                continue;

                            Binding bind;
                            switch (function)
                            {
                                // Levels parameters are bound as instance parameters to Project
                                // Information only, whatever the forced instance list says.
                                case SystemFunctions.Levels:
                                    var catset = new CategorySet();
                                    // A single category is used, so these values live on the
                                    // document's one Project Information element.
                                    catset.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation));
                                    bind = doc.Application.Create.NewInstanceBinding(catset);
                                    break;
                                // These system functions are not included in the BindingCategories collection, because their use cases are so specific,
                                // and they are not applicable to the general Revit user, so we create the CategorySets in-case to reduce any confusion.
                                case SystemFunctions.Rooms:
                                    var catsetZones = new CategorySet();
                                    catsetZones.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms));
                                    catsetZones.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_MEPSpaces));
                                    catsetZones.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_HVAC_Zones));
                                    catsetZones.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Areas));
                                    bind = doc.Application.Create.NewInstanceBinding(catsetZones);
                                    break;
                                // For example, a name in the forced-instance list is bound by
                                // instance to every category in BindingCategories. Any other name
                                // gets a type binding over the same set.
                                default:
                                    // The exclusion and force-instance checks apply only here.
                                    // Levels and Rooms parameters always get their fixed instance
                                    // bindings.
                                    if (excludedParameters.Contains(param.Name))
                                        bind = null;
                                    else if (forceInstanceList.Contains(param.Name))
                                        bind = doc.Application.Create.NewInstanceBinding(_categorySetService.BindingCategories);
                                    else
                                        bind = doc.Application.Create.NewTypeBinding(_categorySetService.BindingCategories);
                                    break;
                            }

                            try
                            {
                                // Failures, including ones caused by the binding chosen above, are
                                // recorded by name without stopping the loop.
                                doc.ParameterBindings.Insert(param, bind, BuiltInParameterGroup.PG_DATA);
                            }
                            catch
                            {
                                bindFailures.Add(param.Name);
                            }
                        }
                    }
                }
                // The transaction is committed even when some parameters failed, so the successful
                // bindings are kept.
                trn.Commit();
            }
        }

        /// <summary>
        /// Returns the parameters that are defined in the shared parameters file but are not added to the project.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="definitionFile">Definition file containing the shared parameters</param>
        /// <param name="requiredParameters">The list of parameters that are required for the system</param>
        public Dictionary<SystemFunctions, List<ExternalDefinition>> GetParametersRequiredToAdd(Document doc, DefinitionFile definitionFile, Dictionary<SystemFunctions, List<string>> requiredParameters)
        {
            // A definition qualifies when its name appears in any function's list and it is
            // missing from the document. For a family, FamilyManager returns no parameter; for a
            // project, ParameterBindings has no entry.
            var requiredByFunction = new Dictionary<SystemFunctions, List<ExternalDefinition>>();
            var requiredToAdd = definitionFile.Groups.SelectMany(x => x.Definitions)
                                              .Where(x => requiredParameters.Any(y => y.Value.Contains(x.Name)))
                                              .Cast<ExternalDefinition>()
                                              .Where(x => doc.IsFamilyDocument ? doc.FamilyManager.get_Parameter(x) == null :
                                                  doc.ParameterBindings[x] == null).ToList();

            if (!requiredToAdd.Any())
                return requiredByFunction;

            foreach (var def in requiredToAdd)
            {
                // The filter above guarantees a match. A name listed under several functions is
                // grouped only under the first one found in dictionary order, so it gets that
                // function's binding.
                var function = requiredParameters.FirstOrDefault(y => y.Value.Contains(def.Name));
                if (requiredByFunction.ContainsKey(function.Key))
                {
                    requiredByFunction[function.Key].Add(def);
                }
                else
                {
                    requiredByFunction.Add(function.Key, new List<ExternalDefinition> { def });
                }
            }

            return requiredByFunction;
        }

        /// <summary>
        /// An unsupported type is recorded as "Name (data type)", and the caller skips that
        /// definition without counting it as a bind failure.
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
