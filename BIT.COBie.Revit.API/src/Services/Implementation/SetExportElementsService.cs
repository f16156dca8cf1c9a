/*
 * Copies the export flags held in an IdentifyVM onto integer Revit parameters, 1 for checked and 0
 * for unchecked, on element instances and on element types. SetCurrentElements opens one
 * transaction and uses GetCatsByParameter to pick the view-model categories mapped to the "COBie"
 * and "COBie.Type" root parameters. It then runs SetInstanceParameters before SetTypeParameters,
 * and both advance one shared progress counter. Elements that cannot be written are skipped and
 * recorded in the SetActiveResult lists by category or parameter name, each name at most once, and
 * the run goes on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Localization;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    /// <summary>
    /// Service for setting of export flags in Revit elements.
    /// </summary>
    public class SetExportElementsService : ISetExportElementsService
    {
        /// <summary>
        /// Document whose elements are read and modified; every change goes through the transaction
        /// opened in SetCurrentElements.
        /// </summary>
        private readonly Document _doc;

        /// <summary>
        /// Initialize instance of service with Revit document.
        /// </summary>
        public SetExportElementsService(Document doc)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        /// <summary>
        /// Raised to report progress in any using code.
        /// </summary>
        public event ProgressChangedDelegate ProgressChanged;

        /// <summary>
        /// Sets Revit elements properties from UI parameters flags.
        /// </summary>
        /// <param name="vm">Current model state.</param>
        /// <param name="map">Mapping of categories to COBie parameters.</param>
        public SetActiveResult SetCurrentElements(IdentifyVM vm, ParameterMap map)
        {
            SetActiveResult result = new SetActiveResult();

            // All parameter writes and any ungrouping happen in this one transaction and are
            // committed together; if an exception escapes before Commit, disposing the started
            // transaction rolls them back.
            using (Transaction t = new Transaction(_doc, CobieResources.TransactionName_SetParameters))
            {
                if (t.Start() != TransactionStatus.Started)
                {
                    throw new Exception(CobieResources.Warning_TransactionFailed);
                }

                // Categories for instances and types.
                List<CategoryDataModify> bicInstances = GetCatsByParameter(vm, "COBie", map);
                List<CategoryDataModify> bicTypes = GetCatsByParameter(vm, "COBie.Type", map);

                // Progress step
                double progressStep = 50d / (bicInstances.Count + bicTypes.Count);

                // Both passes together cover 0 to 50 of the progress range, with one equal step
                // per category. With 3 instance and 2 type categories the step is 10, and the
                // reported values are 0, 10, 20, 30, 40. With no categories the division gives
                // infinity, but no loop then uses it.
                double currentProgress = 0;

                // Instance elements.
                SetInstanceParameters(vm, bicInstances, map, result, ref currentProgress, progressStep);
                SetTypeParameters(bicTypes, map, result, ref currentProgress, progressStep);

                t.Commit();
            }

            return result;
        }

        /// <summary>
        /// Instances are handled per type because the view model stores each instance's flag under
        /// its TypeData.
        /// </summary>
        private void SetInstanceParameters(
            IdentifyVM vm,
            List<CategoryDataModify> categories,
            ParameterMap map,
            SetActiveResult result,
            ref double currentProgress,
            double progressStep)
        {
            string rootCOBieInstance = map.GetSingleParamName("COBie");

            foreach (CategoryDataModify c in categories)
            {
                ProgressChanged?.Invoke(currentProgress, string.Format(CobieResources.ProgressSteps_SettingInstances, c.CategoryName));

                List<Element> instances = new FilteredElementCollector(_doc)
                    .OfCategory((BuiltInCategory)c.BicId)
                    .WhereElementIsNotElementType()
                    .ToList();

                // Ungroup.
                if (vm.Ungroup)
                {
                    // With Ungroup set, every group holding an instance of this category is
                    // dissolved so its members can be edited; a group id may occur several times,
                    // and anything not resolving to a Group is skipped.
                    List<ElementId> ids = instances
                        .Where(x => x.GroupId.IntegerValue != ElementId.InvalidElementId.IntegerValue)
                        .Select(x => x.GroupId)
                        .ToList();

                    foreach (ElementId id in ids)
                    {
                        (_doc.GetElement(id) as Group)?.UngroupMembers();
                    }
                }
                else
                {
                    // Without ungrouping, grouped instances are left out and keep their current
                    // parameter values.
                    instances = instances
                        .Where(x => x.GroupId.IntegerValue == ElementId.InvalidElementId.IntegerValue)
                        .ToList();
                }

                // Process instances.
                IEnumerable<IGrouping<int, Element>> grouping = instances.GroupBy(x => x.GetTypeId().IntegerValue);
                foreach (IGrouping<int, Element> g in grouping)
                {
                    TypeData type;
                    // Elements of these two electrical categories all take the category's first
                    // TypeData rather than a match by type id, so Types must hold at least one
                    // entry.
                    if (c.BicName != BuiltInCategory.OST_ElectricalDemandFactorDefinitions.ToString()
                        && c.BicName != BuiltInCategory.OST_ElectricalLoadClassifications.ToString())
                    {
                        type = c.Types.FirstOrDefault(x => x.ElemID == g.Key);
                    }
                    else
                    {
                        type = c.Types[0];
                    }

                    if (type == null)
                    {
                        // A missing type marks the category in TypeErrors, except for curtain wall
                        // panels whose type id resolves to a WallType; those are skipped without a
                        // report.
                        if ((c.BicName != BuiltInCategory.OST_CurtainWallPanels.ToString() || !(_doc.GetElement(new ElementId(g.Key)) is WallType))
                            && !result.TypeErrors.Contains(c.CategoryName))
                        {
                            result.TypeErrors.Add(c.CategoryName);
                        }
                        continue;
                    }
                    foreach (Element inst in g)
                    {
                        Parameter param = inst.LookupParameter(rootCOBieInstance);
                        if (param == null)
                        {
                            if (!result.CategoryErrors.Contains(c.CategoryName))
                            {
                                result.CategoryErrors.Add(c.CategoryName);
                            }
                            continue;
                        }

                        // First throws when the type's data has no entry for this instance, so the
                        // view model must list every instance that reaches this point.
                        InstanceData instData = type.Instances.First(x => x.ElemID == inst.Id.IntegerValue);

                        // Only integer parameters can carry the 1/0 flag; other storage types are
                        // reported by parameter name, not by category.
                        if (param.StorageType != StorageType.Integer)
                        {
                            if (!result.StorageTypeErrors.Contains(param.Definition.Name))
                            {
                                result.StorageTypeErrors.Add(param.Definition.Name);
                            }
                            continue;
                        }

                        // Read-only parameters are skipped without any entry in the result.
                        if (!param.IsReadOnly)
                        {
                            param.Set(instData.IsChecked ? 1 : 0);
                        }
                    }
                }
                currentProgress += progressStep;
            }
        }

        /// <summary>
        /// Mirrors the instance pass for element types, but looks up the parameter before matching
        /// TypeData, so a type missing both is reported only in CategoryErrors.
        /// </summary>
        private void SetTypeParameters(List<CategoryDataModify> categories, ParameterMap map, SetActiveResult result, ref double currentProgress, double progressStep)
        {
            string rootCOBieType = map.GetSingleParamName("COBie.Type");

            foreach (CategoryDataModify c in categories)
            {
                ProgressChanged?.Invoke(currentProgress, string.Format(CobieResources.ProgressSteps_SettingTypes, c.CategoryName));

                foreach (Element eType in new FilteredElementCollector(_doc)
                    .OfCategory((BuiltInCategory)c.BicId)
                    .WhereElementIsElementType())
                {
                    Parameter param = eType.LookupParameter(rootCOBieType);
                    if (param == null)
                    {
                        if (!result.CategoryErrors.Contains(c.CategoryName))
                        {
                            result.CategoryErrors.Add(c.CategoryName);
                        }
                        continue;
                    }

                    TypeData type = c.Types.FirstOrDefault(x => x.ElemID == eType.Id.IntegerValue);

                    if (type == null)
                    {
                        if (!result.TypeErrors.Contains(c.CategoryName))
                        {
                            result.TypeErrors.Add(c.CategoryName);
                        }
                        continue;
                    }

                    if (param.StorageType != StorageType.Integer)
                    {
                        if (!result.StorageTypeErrors.Contains(param.Definition.Name))
                        {
                            result.StorageTypeErrors.Add(param.Definition.Name);
                        }
                        continue;
                    }

                    if (!param.IsReadOnly)
                    {
                        param.Set(type.IsChecked ? 1 : 0);
                    }
                }
                currentProgress += progressStep;
            }
        }

        /// <summary>
        /// Returns the view-model categories whose BicId belongs to the mapping with the given root
        /// parameter name, keeping their order in vm.Categories; returns null when no mapping has
        /// that name.
        /// </summary>
        private List<CategoryDataModify> GetCatsByParameter(IdentifyVM vm, [Localizable(false)] string rootParamName, ParameterMap map)
        {
            if (vm == null)
            {
                throw new ArgumentNullException(nameof(vm));
            }

            if (rootParamName == null)
            {
                throw new ArgumentNullException(nameof(rootParamName));
            }

            if (map == null)
            {
                throw new ArgumentNullException(nameof(map));
            }

            ParameterMapping pm = map.Mappings.FirstOrDefault(x => x.RootParameterName == rootParamName);
            if (pm != null)
            {
                return vm.Categories.Where(x => pm.BICategories.Contains(x.BicId)).ToList();
            }
            return null;
        }
    }
}
