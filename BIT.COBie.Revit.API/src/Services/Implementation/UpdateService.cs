/*
 * Writes COBie values into the parameters of elements in a Revit document. UpdateModel walks each
 * field not set to Ignore, reports progress, and for each sheet and column pair asks GetElements
 * for the target elements, works out a value per element and hands it to SetElemParam. GetElements
 * turns the field into built-in categories through the parameter map, collects instances or types,
 * can keep only exportable ones, handles groups and, for SetIfBlank fields, keeps only elements
 * whose parameter is blank. SetElemParam resolves the single mapped parameter, checks SetIfBlank
 * again and writes the value, recording problems in two caller-owned error lists rather than
 * throwing. Setting parameters and dissolving groups change the document, so the caller must run
 * this inside a Revit transaction.
 */
using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;
using JALRANIX.BIT.COBie.API.Localization;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    /// <summary>
    /// Every write goes to the one document given at construction; the room location service is
    /// used only for the Component Space column.
    /// </summary>
    public class UpdateService : IUpdateService
    {
        private readonly Document _doc;
        private readonly IRoomLocationService _roomLocationService;
        /// <summary>
        /// Both dependencies are checked here, so a null fails at construction instead of partway
        /// through an update.
        /// </summary>
        public UpdateService(Document doc, IRoomLocationService roomLocationService)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
            _roomLocationService = roomLocationService ?? throw new ArgumentNullException(nameof(roomLocationService));
        }
        /// <summary>
        /// Raised once per field before that field's work starts, with the percentage already
        /// completed and a localized message naming the sheet and field; with no subscriber the
        /// null-conditional invoke does nothing.
        /// </summary>
        public event ProgressChangedDelegate ProgressChanged;
        /// <summary>
        /// Fields are handled in the order of fields.AllFields, and every element of one field is
        /// written before the next field begins. parameterErrors gathers value and write problems
        /// and categoryErrors gathers mapping and missing-parameter problems; both are only
        /// appended to. A field whose categories cannot be found makes GetElements throw, which
        /// ends the whole run.
        /// </summary>
        public void UpdateModel(FieldsVM fields, ParameterMap parameterMap, SettingManager settings, List<string> parameterErrors, List<string> categoryErrors)
        {
            // Ignored fields are dropped up front so they take no share of the progress.
            List<FieldData> fieldsToPopulate = fields.AllFields.Where(x => x.FieldSetting != FieldSettings.Ignore).ToList();
            double prog = 0;
            // Each field takes an equal share of 100. With 4 fields the step is 25 and the
            // reported values are 0, 25, 50 and 75, because progress is raised before a field is
            // worked on; with no fields the division gives infinity but the loop never runs.
            double step = 100.0 / fieldsToPopulate.Count;
            foreach (FieldData fd in fieldsToPopulate)
            {
                ProgressChanged?.Invoke(
                    prog,
                    string.Format(CobieResources.ProgressSteps_SettingField, fd.SheetName, fd.FieldName));
                // Dispatch is by sheet, then by column; pairs not listed write nothing but still
                // count toward progress.
                switch (fd.SheetType)
                {
                    // The fields of every sheet (created by, created on, external ids) come under All.
                    case CobieSheets.All:
                    // Contact and All share one branch; GetElements picks their categories by
                    // column type and by whether the mapping's root name mentions type, not by
                    // sheet.
                    case CobieSheets.Contact:
                        switch (fd.FieldType)
                        {
                            case ColumnTypes.CreatedBy:
                                // Instances get the selected contact's email; passing the root
                                // name lets GetElements drop, for SetIfBlank fields, instances
                                // that already hold a value.
                                foreach (Element instElem in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.CreatedBy"))
                                {
                                    SetElemParam(instElem, fd, "COBie.CreatedBy", fields.SelectedContact.EmailText, ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                // No blank-parameter name is passed for types, so all types in the
                                // mapped categories come back and the SetIfBlank check happens
                                // only inside SetElemParam.
                                foreach (Element typeElem in GetElements(fd, Hierarchy.Type, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings))
                                {
                                    SetElemParam(typeElem, fd, "COBie.Type.CreatedBy", fields.SelectedContact.EmailText, ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                            case ColumnTypes.CreatedOn:
                                foreach (Element instElem in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.CreatedOn"))
                                {
                                    // DateTime.Now is read once per element, giving a local
                                    // 24-hour timestamp with no zone or fractional seconds, so
                                    // 2:05:09 PM ends in T14:05:09; elements written a second
                                    // apart can carry different values.
                                    SetElemParam(instElem, fd, "COBie.CreatedOn", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                // As for CreatedBy, types are not pre-filtered for blank values
                                // here.
                                foreach (Element typeElem in GetElements(fd, Hierarchy.Type, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings))
                                {
                                    SetElemParam(typeElem, fd, "COBie.Type.CreatedOn", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                            case ColumnTypes.ExternalIDReference:
                                foreach (Element instElem in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.ExternalIdentifier"))
                                {
                                    // With UseElementID the integer element id is written as text,
                                    // otherwise Revit's UniqueId string; both are strings, so only
                                    // a text parameter takes them.
                                    SetElemParam(instElem, fd, "COBie.ExternalIdentifier", fields.UseElementID ? instElem.Id.IntegerValue.ToString() : instElem.UniqueId, ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                // Types get the same choice of id, taken from the type element
                                // itself.
                                foreach (Element typeElem in GetElements(fd, Hierarchy.Type, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Type.ExternalIdentifier"))
                                {
                                    SetElemParam(typeElem, fd, "COBie.Type.ExternalIdentifier", fields.UseElementID ? typeElem.Id.IntegerValue.ToString() : typeElem.UniqueId, ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                        }
                        break;
                    case CobieSheets.Facility:
                        switch (fd.FieldType)
                        {
                            case ColumnTypes.Name:
                                // Facility values come from the project information element
                                // directly, so the category lookup, the COBie-only filter and the
                                // group handling in GetElements do not apply; SetIfBlank is still
                                // checked in SetElemParam.
                                SetElemParam(_doc.ProjectInformation, fd, "COBie.Facility.Name", _doc.ProjectInformation.BuildingName, ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                break;
                            case ColumnTypes.ProjectName:
                                SetElemParam(_doc.ProjectInformation, fd, "COBie.Facility.ProjectName", _doc.ProjectInformation.Name, ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                break;
                        }
                        break;
                    case CobieSheets.Floor:
                        switch (fd.FieldType)
                        {
                            case ColumnTypes.Name:
                                foreach (Element elem in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Floor.Name"))
                                {
                                    // The floor name is the element's own Revit name.
                                    SetElemParam(elem, fd, "COBie.Floor.Name", elem.Name, ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                            case ColumnTypes.Elevation:
                                // OfType keeps only Level elements, so anything else collected
                                // from the mapped categories is skipped for elevation.
                                foreach (Level level in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Floor.Elevation").OfType<Level>())
                                {
                                    // The elevation goes in as a double in Revit internal units,
                                    // so it is written only to a number parameter; a text
                                    // parameter records the not-text warning instead.
                                    SetElemParam(level, fd, "COBie.Floor.Elevation", level.Elevation, ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                        }
                        break;
                    case CobieSheets.Space:
                        switch (fd.FieldType)
                        {
                            case ColumnTypes.Name:
                                foreach (Element elem in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Space.Name"))
                                {
                                    SetElemParam(elem, fd, "COBie.Space.Name", ExportValueUtilities.GetExportName(elem, settings), ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                            case ColumnTypes.GrossArea:
                                // OfType keeps only spatial elements such as rooms and spaces,
                                // whose Area is a double in internal units.
                                foreach (SpatialElement spatial in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Space.GrossArea").OfType<SpatialElement>())
                                {
                                    SetElemParam(
                                        spatial,
                                        fd,
                                        "COBie.Space.GrossArea",
                                        spatial.Area,
                                        ref categoryErrors,
                                        ref parameterErrors,
                                        fields.SetBlankToNa,
                                        parameterMap);
                                }
                                break;
                            case ColumnTypes.NetArea:
                                foreach (SpatialElement spatial in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Space.NetArea").OfType<SpatialElement>())
                                {
                                    SetElemParam(
                                        spatial,
                                        fd,
                                        "COBie.Space.NetArea",
                                        spatial.Area,
                                        ref categoryErrors,
                                        ref parameterErrors,
                                        fields.SetBlankToNa,
                                        parameterMap);
                                }
                                break;
                        }
                        break;
                    case CobieSheets.Type:
                        switch (fd.FieldType)
                        {
                            case ColumnTypes.Name:
                                // Type sheet columns collect element types rather than instances,
                                // so each value is written once per type and is seen by all of its
                                // instances.
                                foreach (Element elem in GetElements(fd, Hierarchy.Type, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Type.Name"))
                                {
                                    SetElemParam(elem, fd, "COBie.Type.Name", ExportValueUtilities.GetExportName(elem, settings), ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                            case ColumnTypes.Category:
                                foreach (Element elem in GetElements(fd, Hierarchy.Type, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Type.Category"))
                                {
                                    SetElemParam(elem, fd, "COBie.Type.Category", ExportValueUtilities.GetExportCategory(elem, settings), ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                            case ColumnTypes.Description:
                                foreach (Element elem in GetElements(fd, Hierarchy.Type, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Type.Description"))
                                {
                                    SetElemParam(elem, fd, "COBie.Type.Description", ExportValueUtilities.GetExportDescription(elem, settings), ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                            case ColumnTypes.Manufacturer:
                                foreach (Element elem in GetElements(fd, Hierarchy.Type, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Type.Manufacturer"))
                                {
                                    // A missing manufacturer parameter yields null, which
                                    // SetElemParam turns into the N/A text or an empty string
                                    // depending on SetBlankToNa.
                                    SetElemParam(
                                        elem,
                                        fd,
                                        "COBie.Type.Manufacturer",
                                        elem.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER)?.AsString(),
                                        ref categoryErrors,
                                        ref parameterErrors,
                                        fields.SetBlankToNa,
                                        parameterMap);
                                }
                                break;
                            case ColumnTypes.ModelNumber:
                                foreach (Element elem in GetElements(fd, Hierarchy.Type, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Type.ModelNumber"))
                                {
                                    SetElemParam(
                                        elem,
                                        fd,
                                        "COBie.Type.ModelNumber",
                                        elem.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL)?.AsString(),
                                        ref categoryErrors,
                                        ref parameterErrors,
                                        fields.SetBlankToNa,
                                        parameterMap);
                                }
                                break;
                            case ColumnTypes.ReplacementCost:
                                foreach (Element elem in GetElements(fd, Hierarchy.Type, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Type.ReplacementCost"))
                                {
                                    // The null-conditional AsDouble gives a nullable double: a
                                    // present cost boxes to a plain double and is written to a
                                    // number parameter, while a missing one boxes to null and
                                    // records the not-length-or-area warning.
                                    SetElemParam(
                                        elem,
                                        fd,
                                        "COBie.Type.ReplacementCost",
                                        elem.get_Parameter(BuiltInParameter.ALL_MODEL_COST)?.AsDouble(),
                                        ref categoryErrors,
                                        ref parameterErrors,
                                        fields.SetBlankToNa,
                                        parameterMap);
                                }
                                break;
                        }
                        break;
                    case CobieSheets.Component:
                        switch (fd.FieldType)
                        {
                            case ColumnTypes.Name:
                                foreach (Element elem in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Component.Name"))
                                {
                                    SetElemParam(elem, fd, "COBie.Component.Name", ExportValueUtilities.GetExportName(elem, settings), ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                            case ColumnTypes.Space:
                                foreach (Element elem in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.Component.Space"))
                                {
                                    // Only family instances can be placed in rooms or spaces. Any
                                    // other element gets a null list and ends up with an empty
                                    // space name, which SetElemParam may turn into the N/A text.
                                    // A door's side without a room is left out.
                                    List<SpatialElement> roomOrSpaces = (elem as FamilyInstance) != null ? _roomLocationService.GetRoomOrSpace((FamilyInstance)elem, settings).Where(x => x != null).ToList() : null;
                                    string spaceName;
                                    if (roomOrSpaces == null || !roomOrSpaces.Any())
                                    {
                                        spaceName = string.Empty;
                                    }
                                    else if (roomOrSpaces.Count == 1)
                                    {
                                        // A single room or space gives its own exported name, with
                                        // lookup problems added straight to parameterErrors.
                                        spaceName = ExportValueUtilities.GetExportParameterValue(roomOrSpaces[0], "COBie.Space.Name", parameterMap, settings, ref parameterErrors);
                                    }
                                    else
                                    {
                                        // With several rooms or spaces, for example two named 101
                                        // and 102, the names are joined with a bare comma as
                                        // 101,102; lookup errors are gathered in a local list and
                                        // appended afterwards, and AddRange does not check for
                                        // messages already present.
                                        List<string> loopParameterErrors = new List<string>();
                                        spaceName = string.Join(",", roomOrSpaces.Select(x => ExportValueUtilities.GetExportParameterValue(x, "COBie.Space.Name", parameterMap, settings, ref loopParameterErrors)));
                                        if (loopParameterErrors.Any())
                                        {
                                            parameterErrors.AddRange(loopParameterErrors);
                                        }
                                    }
                                    SetElemParam(elem, fd, "COBie.Component.Space", spaceName, ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                        }
                        break;
                    case CobieSheets.System:
                        switch (fd.FieldType)
                        {
                            case ColumnTypes.Name:
                                foreach (Element sysElem in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.System.Name"))
                                {
                                    SetElemParam(sysElem, fd, "COBie.System.Name", ExportValueUtilities.GetExportName(sysElem, settings), ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                }
                                break;
                            case ColumnTypes.Category:
                                // When system categories come from classification this column is
                                // left untouched: no elements are collected and nothing is
                                // written.
                                if (settings.SystemCategoryOption != SystemCategoryOptions.ByClassification)
                                {
                                    foreach (Element elem in GetElements(fd, Hierarchy.Instance, fields.COBieElementsOnly, fields.Ungroup, parameterMap, settings, "COBie.System.Category"))
                                    {
                                        SetElemParam(elem, fd, "COBie.System.Category", ExportValueUtilities.GetExportSystemCategory(elem, settings), ref categoryErrors, ref parameterErrors, fields.SetBlankToNa, parameterMap);
                                    }
                                }
                                break;
                        }
                        break;
                }
                prog += step;
            }
        }
        /// <summary>
        /// Returns the elements one field should be written to. Only the first matching mapping
        /// supplies categories; for Contact and All it matches on column type and on whether the
        /// lower-cased root name contains type, so COBie.Type.CreatedBy serves types and
        /// COBie.CreatedBy serves instances, and other sheets match on sheet and column. No match
        /// throws InvalidOperationException, while a match with an empty category list just yields
        /// no elements.
        /// </summary>
        private IEnumerable<Element> GetElements(FieldData fd, Hierarchy hierarchy, bool cobieOnly, bool ungroup, ParameterMap parameterMap, SettingManager settings, [Localizable(false)] string blankParamName = "")
        {
            List<BuiltInCategory> bics;
            if (fd.SheetType == CobieSheets.Contact || fd.SheetType == CobieSheets.All)
            {
                if (hierarchy == Hierarchy.Type)
                {
                    bics = parameterMap.Mappings.FirstOrDefault(x => x.RootParameterName.ToLower().Contains("type") && x.ColumnType == fd.FieldType)?.BICategories.Select(x => (BuiltInCategory)x).ToList();
                }
                else
                {
                    bics = parameterMap.Mappings.FirstOrDefault(x => !x.RootParameterName.ToLower().Contains("type") && x.ColumnType == fd.FieldType)?.BICategories.Select(x => (BuiltInCategory)x).ToList();
                }
            }
            else
            {
                bics = parameterMap.Mappings.FirstOrDefault(x => x.SheetType == fd.SheetType && x.ColumnType == fd.FieldType)?.BICategories.Select(x => (BuiltInCategory)x).ToList();
            }
            List<Element> elems = new List<Element>();
            if (bics == null)
            {
                throw new InvalidOperationException(CobieResources.ErrorText_CategoriesNotFound);
            }
            // Results from each category are appended in the order the mapping lists them; Both
            // takes instances and types together.
            switch (hierarchy)
            {
                case Hierarchy.Both:
                    foreach (BuiltInCategory bic in bics)
                    {
                        using (FilteredElementCollector col = new FilteredElementCollector(_doc))
                        {
                            elems.AddRange(new FilteredElementCollector(_doc).OfCategory(bic).ToElements());
                        }
                    }
                    break;
                case Hierarchy.Instance:
                    foreach (BuiltInCategory bic in bics)
                    {
                        using (FilteredElementCollector col = new FilteredElementCollector(_doc))
                        {
                            elems.AddRange(new FilteredElementCollector(_doc).OfCategory(bic).WhereElementIsNotElementType().ToElements());
                        }
                    }
                    break;
                case Hierarchy.Type:
                    foreach (BuiltInCategory bic in bics)
                    {
                        using (FilteredElementCollector col = new FilteredElementCollector(_doc))
                        {
                            elems.AddRange(new FilteredElementCollector(_doc).OfCategory(bic).WhereElementIsElementType().ToElements());
                        }
                    }
                    break;
            }
            // Keeps elements for which UtilityRevit.ShouldElementExport returns true; it runs
            // before group handling, so only exportable elements can lead to a group being
            // dissolved.
            if (cobieOnly)
            {
                elems = elems.Where(x => UtilityRevit.ShouldElementExport(x, settings, parameterMap, true)).ToList();
            }
            // With ungrouping, each group owning a collected element is dissolved in the document,
            // a model change beyond the COBie parameters; the null-conditional skips ids that do
            // not resolve to a Group. The collected members stay in the result.
            if (ungroup)
            {
                foreach (ElementId grpId in elems.Where(x => x.GroupId.IntegerValue != ElementId.InvalidElementId.IntegerValue).Select(x => x.GroupId))
                {
                    Group group = _doc.GetElement(grpId) as Group;
                    group?.UngroupMembers();
                }
            }
            else
            {
                // Without ungrouping, any element that belongs to a group is dropped and gets no
                // value.
                elems = elems.Where(x => x.GroupId.IntegerValue == ElementId.InvalidElementId.IntegerValue).ToList();
            }
            // For SetIfBlank fields with a root name, only elements whose parameter of exactly
            // that name is missing or has empty text are returned; otherwise all non-null elements
            // come back. The query is lazy, so IsParamBlank runs while the caller enumerates.
            return string.IsNullOrEmpty(blankParamName) || fd.FieldSetting != FieldSettings.SetIfBlank ?
                elems.Where(x => x != null) :
                elems.Where(x => x != null && IsParamBlank(x, blankParamName));
        }
        /// <summary>
        /// Writes one value into the single parameter mapped to rootParamName on one element.
        /// Failures become localized messages and the method returns without throwing: mapping and
        /// missing-parameter problems go to catErrors, value and storage problems to paramErrors.
        /// Apart from the final catch, a message already in its list is not added again, so one
        /// problem repeated over many elements shows once.
        /// </summary>
        private void SetElemParam(
            Element elem,
            FieldData fd,
            [Localizable(false)] string rootParamName,
            object newValue,
            ref List<string> catErrors,
            ref List<string> paramErrors,
            bool setBlankAsNa,
            ParameterMap parameterMap)
        {
            // Panel types named exactly Wall are skipped with no message recorded.
            if (elem is PanelType && elem.Name == "Wall")
            {
                return;
            }
            // The mapping is matched on the exact, case-sensitive root name, unlike the
            // lower-cased type test in GetElements.
            ParameterMapping mapping = parameterMap.Mappings.FirstOrDefault(x => x.RootParameterName == rootParamName);
            if (mapping == null)
            {
                string msg = string.Format(CobieResources.Warning_NoMapping, rootParamName);
                if (!catErrors.Contains(msg))
                {
                    catErrors.Add(msg);
                }
                return;
            }
            // Only fields flagged as parameters count. A root mapped to two parameters gives a
            // count of 2 and nothing is written, as does one mapped to none, since a write needs
            // exactly one target.
            List<ParameterMappingField> mappings = mapping.Fields.Where(x => x.IsParameter).ToList();
            if (mappings.Count != 1)
            {
                string msg = string.Format(CobieResources.Warning_Update_MultiMapping, rootParamName, mappings.Count);
                if (!catErrors.Contains(msg))
                {
                    catErrors.Add(msg);
                }
                return;
            }
            // The element is searched for the mapped name from GetSingleParamName, not for the
            // root name.
            Parameter p = elem.LookupParameter(parameterMap.GetSingleParamName(rootParamName));
            bool isBlank = true;
            if (p == null)
            {
                // The message names the parameter, whether a type or an instance lacked it and the
                // element's category, so the same gap across one category is reported once.
                string label = elem is ElementType ? CobieResources.Warning_Update_ParameterMismatch_TypeLabel : CobieResources.Warning_Update_ParameterMismatch_InstanceLabel;
                string msg = string.Format(
                    CobieResources.Warning_Update_ParameterMismatch,
                    parameterMap.GetSingleParamName(rootParamName),
                    label,
                    elem.Category.Name);
                if (!catErrors.Contains(msg))
                {
                    catErrors.Add(msg);
                }
                return;
            }
            else if (fd.FieldSetting == FieldSettings.SetIfBlank)
            {
                // Under SetIfBlank a number counts as set only when its size exceeds 0.0001, so
                // 0.00005 is treated as blank and overwritten; text counts as set when non-empty.
                // Other storage types always count as blank here and then reach the storage
                // warning below. Fields not set to SetIfBlank skip this test and are always
                // written.
                if ((p.StorageType == StorageType.Double && Math.Abs(p.AsDouble()) > 0.0001) || (p.StorageType == StorageType.String && !string.IsNullOrEmpty(p.AsString())))
                {
                    isBlank = false;
                }
            }
            if (!isBlank)
            {
                return;
            }
            try
            {
                // The branch follows the parameter's storage type, not the type of the value.
                switch (p.StorageType)
                {
                    case StorageType.Double:
                        // Only a boxed double passes; an int or a string is rejected, while a
                        // nullable double holding a value boxes to double and passes.
                        if (newValue is double)
                        {
                            p.Set((double)newValue);
                        }
                        else
                        {
                            string msg = string.Format(CobieResources.Warning_Update_ParameterNotLengthOrArea, p.Definition.Name);
                            if (!paramErrors.Contains(msg))
                            {
                                paramErrors.Add(msg);
                            }
                        }
                        break;
                    case StorageType.String:
                        // A null value, or one whose text is empty, becomes the N/A text when
                        // SetBlankToNa is on and an empty string otherwise, replacing any earlier
                        // value.
                        if (string.IsNullOrEmpty(newValue?.ToString()))
                        {
                            p.Set(setBlankAsNa ? CobieResources.DefaultText_NA : string.Empty);
                        }
                        else
                        {
                            // Non-empty values must already be strings; numbers are not converted,
                            // so an area or elevation sent to a text parameter only records a
                            // warning.
                            string newStrVal = newValue as string;
                            if (newStrVal != null)
                            {
                                p.Set(newStrVal);
                            }
                            else
                            {
                                string msg = string.Format(CobieResources.Warning_Update_ParameterNotText, p.Definition.Name);
                                if (!paramErrors.Contains(msg))
                                {
                                    paramErrors.Add(msg);
                                }
                            }
                        }
                        break;
                    default:
                        // Integer, ElementId and other storage types are not written.
                        string msg2 = string.Format(CobieResources.Warning_Update_ParameterIncorrectStorage, p.Definition.Name);
                        if (!paramErrors.Contains(msg2))
                        {
                            paramErrors.Add(msg2);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception from Set is caught per element, so one failing element does not
                // stop the run; this message carries the element id and is added with no duplicate
                // check.
                paramErrors.Add(string.Format(CobieResources.Warning_Update_SetFailed, parameterMap.GetSingleParamName(rootParamName), elem.Id.IntegerValue, ex.Message));
            }
        }
        /// <summary>
        /// Blank means the named parameter is missing or its AsString result is null or empty; the
        /// name is used as given, with no mapping applied.
        /// </summary>
        private bool IsParamBlank(Element e, string paramName)
        {
            Parameter p = e.LookupParameter(paramName);
            return string.IsNullOrEmpty(p == null ? string.Empty : p.AsString());
        }
    }
}
