/*
 * Builds the tree of categories, types and instances used to choose which elements carry the COBie
 * flags, starting from the categories mapped to the requested root parameters. Each type's box
 * follows its type flag and each instance's box follows its instance flag, where a missing, empty
 * or non-integer flag counts as set. Instances without a type go under one entry per category that
 * holds the invalid id, and that entry's box is tied both ways to its instances' boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Services;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    /// <summary>
    /// Fills the select dialog's view model from the document: the categories that the given root
    /// parameters are mapped to, their types and the instances of each type, checked as their
    /// COBie / COBie.Type flags stand (unset flags count as checked).
    /// </summary>
    public class IdentifyVMService : IIdentifyVMService
    {
        private readonly Document _doc;

        public IdentifyVMService(Document doc)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        public IdentifyVM GetIdentifyVM(ParameterMap map, List<string> parameterNames)
        {
            var vm = new IdentifyVM();
            // Categories are gathered from every mapping whose root name was requested, and each
            // category is taken once however many mappings list it.
            var categoryIds = map.Mappings.Where(x => parameterNames.Contains(x.RootParameterName)).SelectMany(x => x.BICategories).Distinct();
            // The flag parameter names come from the map, so the lookups below follow whatever
            // names the map gives.
            string instanceFlag = map.GetSingleParamName("COBie");
            string typeFlag = map.GetSingleParamName("COBie.Type");

            foreach (int id in categoryIds)
            {
                // A category that the document's settings cannot find still gets an entry, named
                // after its built-in enum value.
                var category = _doc.Settings.Categories.get_Item((BuiltInCategory)id);
                var cat = new CategoryDataModify(category?.Name ?? ((BuiltInCategory)id).ToString(), id, ((BuiltInCategory)id).ToString());
                var instances = new FilteredElementCollector(_doc).OfCategory((BuiltInCategory)id).WhereElementIsNotElementType().ToList();
                var types = new FilteredElementCollector(_doc).OfCategory((BuiltInCategory)id).WhereElementIsElementType()
                    .Select(x => (x.Name, x.Id, IsChecked: IsFlagged(x, typeFlag))).ToList();
                // Rooms, spaces and the other instances without a type stand under one entry with the invalid id,
                // whose box stands for its instances.
                if (instances.Any(x => x.GetTypeId() == ElementId.InvalidElementId))
                {
                    // The instances without a type get one entry named after the category. Its
                    // initial true check state is replaced by StandForInstances.
                    types.Add((cat.CategoryName, ElementId.InvalidElementId, true));
                }

                foreach (var eType in types)
                {
                    var type = new TypeData(eType.Name, eType.Id.IntegerValue) { IsChecked = eType.IsChecked };
                    // Instances are matched to a type by type id, so instances without a type
                    // appear only under the entry with the invalid id.
                    foreach (var inst in instances.Where(x => x.GetTypeId() == eType.Id))
                    {
                        // Only family instances report a room; other elements get an empty room
                        // number and name.
                        var room = (inst as FamilyInstance)?.Room;
                        type.Instances.Add(new InstanceData(inst.Name, inst.Id.IntegerValue)
                        {
                            IsChecked = IsFlagged(inst, instanceFlag),
                            Mark = inst.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ?? string.Empty,
                            RoomNumber = room?.Number ?? string.Empty,
                            RoomName = room?.Name ?? string.Empty
                        });
                    }
                    if (eType.Id == ElementId.InvalidElementId)
                    {
                        StandForInstances(type);
                    }
                    cat.Types.Add(type);
                }
                vm.Categories.Add(cat);
            }

            return vm;
        }

        /// <summary>
        /// The entry shows ticked when all its instances are; ticking or unticking it ticks or unticks them.
        /// </summary>
        private static void StandForInstances(TypeData type)
        {
            // The changing flag keeps the two handlers from triggering each other. Ticking the
            // entry sets every instance, and without the guard each instance change would
            // recompute the entry in the middle of that loop.
            bool changing = false;
            void Change(Action change)
            {
                if (changing) return;
                changing = true;
                change();
                changing = false;
            }

            // All returns true for an empty list, so an entry with no instances shows ticked.
            type.IsChecked = type.Instances.All(x => x.IsChecked);
            type.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(TypeData.IsChecked))
                {
                    Change(() => type.Instances.ToList().ForEach(x => x.IsChecked = type.IsChecked));
                }
            };
            foreach (var instance in type.Instances)
            {
                instance.CheckChange += _ => Change(() => type.IsChecked = type.Instances.All(x => x.IsChecked));
            }
        }

        private static bool IsFlagged(Element element, string flagName)
        {
            var param = element.LookupParameter(flagName);
            // A flag counts as set when the parameter is missing, has no value or is not an
            // integer. An integer flag counts as set only when it is 1, so 0 or 2 read as unset.
            return param == null || !param.HasValue || param.StorageType != StorageType.Integer || param.AsInteger() == 1;
        }
    }
}
