/*
 * Binds shared parameters from a shared parameter file either into a family, as family parameters,
 * or into a project, as instance or type bindings on a category set. It can also check whether
 * such bindings already exist. Each ParameterSetting is matched to its external definition by
 * GUID, and its Revit group text is parsed into a BuiltInParameterGroup. Settings are processed in
 * order and the first failure throws, leaving earlier ones already added; no transaction is opened
 * here, so the caller needs one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALRANIX.BIT.Common.API.DataModel;
using Autodesk.Revit.DB;

namespace BIT.Common.RevitAPI.Services.Implementation
{
    public class SharedParameterBindingService : ISharedParameterBindingService
    {
        public void BindToFamily(Document doc, DefinitionFile sharedParameterFile,
            IEnumerable<ParameterSetting> parameters)
        {
            if (!doc.IsFamilyDocument)
            {
                throw new InvalidOperationException("Document must be a family document");
            }

            foreach (var parameterData in parameters)
            {
                // Searches every group in the file for the first definition whose GUID equals the
                // setting's parameter id, and repeats the scan for each setting.
                var definition = sharedParameterFile.Groups.SelectMany(x => x.Definitions).Cast<ExternalDefinition>()
                    .FirstOrDefault(x => x.GUID == parameterData.Parameter.Id);
                if (definition == null)
                {
                    throw new InvalidDataException($"Parameter with id {parameterData.Parameter.Id} was not found");
                }

                if (parameterData.RevitParameterGroup == null)
                {
                    throw new InvalidOperationException(
                        $"Could not bind parameter without revit group set");
                }

                // BipValue must be an exact BuiltInParameterGroup member name, as ToString on that
                // enum gives. Enum.Parse is case-sensitive here and throws on any other text.
                var group =
                    (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup),
                        parameterData.RevitParameterGroup.BipValue);
                // The Instance flag decides whether the new family parameter is an instance or a
                // type parameter.
                doc.FamilyManager.AddParameter(definition, group,
                    parameterData.Instance);
            }
        }

        /// <summary>
        /// Adds a new binding for a parameter that is not yet bound, or widens an existing binding
        /// to the given categories without removing any it already has.
        /// </summary>
        public void BindToProject(Document doc, DefinitionFile sharedParameterFile,
            IEnumerable<ParameterSetting> parameters, CategorySet categories)
        {
            if (doc.IsFamilyDocument)
            {
                throw new InvalidOperationException("Document can not be a family document");
            }

            foreach (var parameterData in parameters)
            {
                var definition = sharedParameterFile.Groups.SelectMany(x => x.Definitions).Cast<ExternalDefinition>()
                    .FirstOrDefault(x => x.GUID == parameterData.Parameter.Id);
                if (definition == null)
                {
                    throw new InvalidDataException($"Parameter with id {parameterData.Parameter.Id} was not found");
                }

                if (parameterData.RevitParameterGroup == null)
                {
                    throw new InvalidOperationException(
                        $"Could not bind parameter without revit group set");
                }

                var group =
                    (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup),
                        parameterData.RevitParameterGroup.BipValue);
                // The indexer returns the current binding for this definition, and the as cast
                // gives null when there is none.
                var existingBinding =
                    doc.ParameterBindings[definition] as ElementBinding;
                if (existingBinding == null)
                {
                    // add new binding
                    if (parameterData.Instance)
                    {
                        var binding = doc.Application.Create.NewInstanceBinding(categories);
                        doc.ParameterBindings.Insert(definition, binding, group);
                    }
                    else
                    {
                        var binding = doc.Application.Create.NewTypeBinding(categories);
                        doc.ParameterBindings.Insert(definition, binding, group);
                    }
                }
                else
                {
                    // An existing binding keeps its kind: asking for instance on a type binding,
                    // or the reverse, throws instead of rebinding.
                    if (parameterData.Instance)
                    {
                        if (!(existingBinding is InstanceBinding))
                        {
                            throw new InvalidOperationException(
                                $"Could not change parameter {parameterData.Name} from type to instance");
                        }
                    }
                    else
                    {
                        if (!(existingBinding is TypeBinding))
                        {
                            throw new InvalidOperationException(
                                $"Could not change parameter {parameterData.Name} from instance to type");
                        }
                    }

                    // add any categories that might be missing
                    foreach (var category in categories.Cast<Category>().Where(x =>
                                 !existingBinding.Categories.Contains(x)))
                    {
                        // Only categories missing from the binding reach this insert. For example,
                        // a binding on Walls that is asked for Walls and Doors gains Doors alone.
                        existingBinding.Categories.Insert(category);
                    }

                    // ReInsert writes the widened binding back, and a false return is turned into
                    // an exception naming the parameter.
                    if (!doc.ParameterBindings.ReInsert(definition, existingBinding))
                    {
                        throw new InvalidOperationException(
                            $"Failed to update categories for parameter {parameterData.Name}");
                    }
                }
            }
        }

        /// <summary>
        /// Looks the parameter up in the family by its Id. It reports only presence, not whether
        /// the parameter is instance or type, or which group it is in.
        /// </summary>
        public bool FamilyHasBoundParameter(Document doc, SharedParameterData parameter)
        {
            return doc.FamilyManager.get_Parameter(parameter.Id) != null;
        }

        /// <summary>
        /// Returns true only when a binding exists and all of the given categories are bound; an
        /// empty category set also gives true.
        /// </summary>
        public bool ProjectHasBoundParameter(Document doc, Definition parameter, CategorySet categories)
        {
            var existingBinding = doc.ParameterBindings[parameter] as ElementBinding;
            if (existingBinding == null)
            {
                return false;
            }

            return categories.Cast<Category>().All(x => existingBinding.Categories.Contains(x));
        }
    }
}
