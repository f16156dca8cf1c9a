/*
 * Writes a classification entry's key and description into a Revit model, either as parameter
 * values or as type names. SetProjectEntry and SetProjectCobie work on project documents and pick
 * target elements from the system's function and the user's selection. SetFamilyEntry and
 * SetFamilyCobie work on family documents and write parameters through the family manager for
 * every family type. Per-element write failures are collected into setErrors so the remaining
 * elements still get written, while passing the wrong document kind throws. Element writes go
 * through SetElementParameter, which falls back from an instance to its type or from a type to its
 * placed instances, and every write ends in a storage-type switch that turns the text into an
 * integer, yes/no, double or string value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using BIT.Common.RevitAPI;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.ClassificationManager.API.Services;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace JALRANIX.BIT.ClassificationManager.Revit.API.Services.Implementation
{
    public class ApplyService : IApplyService
    {
 
        /// <summary>
        /// Resolves COBie parameter names for a given document on each call; its exceptions are
        /// caught and reported through setErrors like any other write failure.
        /// </summary>
        private readonly ICobieDataService _cobieDataService;

        public ApplyService(ICobieDataService cobieDataService)
        {
            // A missing COBie service is rejected at construction rather than surfacing later as a
            // null reference inside one of the set methods.
            _cobieDataService = cobieDataService ?? throw new ArgumentNullException(nameof(cobieDataService));
        }

        /// <summary>
        /// Apply the keyvalue pair from the provided system to the project if the project binding allows
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="system">Classification System</param>
        /// <param name="entry">Keyvalue pair</param>
        /// <param name="blankOnly">Parameter is overridden only if it is currently blank</param>
        /// <param name="selectionIds">Element IDs in the user's model to set</param>
        /// <param name="setErrors">Errors from setting individual parameters</param>
        /// <param name="noInstanceTypes">Elements which cannot have instance parameters</param>
        public void SetProjectEntry(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, List<ElementId> selectionIds, out List<Exception> setErrors, out List<string> noInstanceTypes)
        {
            // Project entries need ProjectInformation and model elements, so a family document is
            // refused before any output list is created.
            if (doc.IsFamilyDocument)
            {
                throw new InvalidOperationException(CMResources.Error_InvalidDocumentType);
            }

            setErrors = new List<Exception>();
            noInstanceTypes = new List<string>();
            var elements = new List<Element>();
            // The system's function decides the targets: Project ignores the selection entirely,
            // Space keeps only rooms, spaces, areas and zones, and every other function keeps
            // everything else that resolved to an element.
            switch (system.Function)
            {
                // None and Unknown each return a single warning and write nothing.
                case SystemFunctions.None:
                    setErrors.Add(new Exception(CMResources.Warning_InvalidAccess_Contacts));
                    return;
                case SystemFunctions.Unknown:
                    setErrors.Add(new Exception(CMResources.Warning_InternalError));
                    return;
                case SystemFunctions.Project:
                    elements.Add(doc.ProjectInformation);
                    break;
                case SystemFunctions.Space:
                    // Ids that do not resolve give null from GetElement, and null fails both type
                    // tests, so stale ids drop out here.
                    elements = selectionIds.Select(doc.GetElement).Where(x => x is SpatialElement || x is Zone).ToList();
                    break;
                default:
                    // Spatial elements and zones are excluded here, so a Space selection and an
                    // element selection never overlap.
                    elements = selectionIds.Select(doc.GetElement).Where(x => x is not null and not SpatialElement and not Zone).ToList();
                    break;
            }

            // The number is written before the description for each element. If both
            // NumberIsTypeName and DescriptionIsTypeName are set, the same type is renamed twice
            // and ends up named after the description.
            foreach (var e in elements)
            {
                // Zones and spatial elements are never renamed; for them the number always goes to
                // ParameterNameNumber, even when NumberIsTypeName is set.
                if (e is not Zone and not SpatialElement && system.NumberIsTypeName)
                {
                    Element el;
                    // A selected type is renamed directly; an instance renames its type, so every
                    // other instance of that type shows the new name too.
                    if (e is ElementType type)
                    {
                        el = type;
                    }
                    else
                    {
                        ElementId typeId = e.GetTypeId();
                        el = doc.GetElement(typeId);
                    }
                    // An element with no type gives an invalid type id, and GetElement returns
                    // null for it, so a warning is recorded instead of a rename.
                    if (el is null)
                    {
                        setErrors.Add(new Exception(CMResources.Warning_ElementTypeMissing));
                    }
                    else
                    {
                        // Renaming can throw, for example on a duplicate name. Like the
                        // parameter path, that exception is collected and the loop goes on.
                        try
                        {
                            el.Name = entry.Key;
                        }
                        catch (Exception ex)
                        {
                            setErrors.Add(ex);
                        }
                    }
                    
                }
                else
                {
                    // Stays null or empty unless the element is a type with no placed instances
                    // and no parameter of that name on itself.
                    string typeName = null;
                    try
                    {
                        SetElementParameter(doc, e, system.ParameterNameNumber, entry.Key, blankOnly, out typeName);
                        
                    }
                    catch (Exception ex)
                    {
                        setErrors.Add(ex);
                    }

                    // Each type name is listed once, so selecting the same instance-less type
                    // twice still reports it only once.
                    if (!String.IsNullOrEmpty(typeName) && !noInstanceTypes.Contains(typeName))
                        noInstanceTypes.Add(typeName);
                }

                // Mirrors the number step above, but renames with or writes entry.Description into
                // ParameterNameDescription.
                if (e is not Zone and not SpatialElement && system.DescriptionIsTypeName)
                {
                    Element el;
                    if (e is ElementType type)
                    {
                        el = type;
                    }
                    else
                    {
                        ElementId typeId = e.GetTypeId();
                        el = doc.GetElement(typeId);
                    }
                    if (el is null)
                    {
                        setErrors.Add(new Exception(CMResources.Warning_ElementTypeMissing));
                    }
                    else
                    {
                        try
                        {
                            el.Name = entry.Description;
                        }
                        catch (Exception ex)
                        {
                            setErrors.Add(ex);
                        }
                    }
                    
                }
                else
                {
                    string typeName = null;
                    try
                    {
                        SetElementParameter(doc, e, system.ParameterNameDescription, entry.Description, blankOnly, out typeName);
                        
                    }
                    catch (Exception ex)
                    {
                        setErrors.Add(ex);
                    }

                    if (!String.IsNullOrEmpty(typeName) && !noInstanceTypes.Contains(typeName))
                        noInstanceTypes.Add(typeName);
                }
            }
        }

        /// <summary>
        /// Apply the keyvalue pair from the provided system to the family if the family binding allows
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="system">Classification System</param>
        /// <param name="entry">Keyvalue pair</param>
        /// <param name="blankOnly">Parameter is overridden only if it is currently blank</param>
        /// <param name="setErrors">Errors from setting individual parameters</param>
        public void SetFamilyEntry(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, out List<Exception> setErrors)
        {
            // Family entries go through FamilyManager, which only a family document provides.
            if (!doc.IsFamilyDocument)
            {
                throw new InvalidOperationException(CMResources.Error_InvalidDocumentType);
            }
            setErrors = new List<Exception>();
            // Only family function systems may write into a family document; any other function gives a
            // single warning and changes nothing.
            if (system.Function != SystemFunctions.FamilyFunction)
            {
                setErrors.Add(new Exception(string.Format(CMResources.Warning_IncorrectSystemTypeFamily, system.Function.GetDisplayFunction())));
                return;

            }

            // RenameCurrentType is outside any try block, so a failed rename reaches the caller
            // instead of setErrors, and only the current family type is renamed.
            if (system.NumberIsTypeName)
            {
                doc.FamilyManager.RenameCurrentType(entry.Key);
            }
            else
            {
                try
                {
                    // SetFamilyData writes the value into every family type, not only the current
                    // one.
                    SetFamilyData(doc, system.ParameterNameNumber, entry.Key, blankOnly);
                }
                catch (Exception ex)
                {
                    setErrors.Add(ex);
                }
            }

            // Runs after the number step, so with both flags set the current type ends up named
            // after the description.
            if (system.DescriptionIsTypeName)
            {
                doc.FamilyManager.RenameCurrentType(entry.Description);
            }
            else
            {
                try
                {
                    SetFamilyData(doc, system.ParameterNameDescription, entry.Description, blankOnly);
                }
                catch (Exception ex)
                {
                    setErrors.Add(ex);
                }

            }

        }
        /// <summary>
        /// Apply the keyvalue pair from the provided system as Cobie metaparameters if set in the File Settings
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="system">Classification System</param>
        /// <param name="entry">Keyvalue pair</param>
        /// <param name="blankOnly">Parameter is overridden only if it is currently blank</param>
        /// <param name="selectionIds">Element IDs in the user's model to set</param>
        /// <param name="setErrors">Errors from setting individual parameters</param>
        public void SetProjectCobie(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, List<ElementId> selectionIds, out List<Exception> setErrors)
        {
            // setErrors is assigned before the document check, unlike SetProjectEntry.
            setErrors = new List<Exception>();
            if (doc.IsFamilyDocument)
            {
                throw new InvalidOperationException(CMResources.Error_InvalidDocumentType);
            }
            var elements = new List<Element>();

            // Same selection rules as SetProjectEntry except that zones are not spatial here: a
            // Space function drops zones, and any other function keeps them, so they receive the
            // Universal COBie parameter.
            switch (system.Function)
            {
                case SystemFunctions.None:
                    setErrors.Add(new Exception(CMResources.Warning_InvalidAccess_Contacts));
                    return;
                case SystemFunctions.Unknown:
                    setErrors.Add(new Exception(CMResources.Warning_InternalError));
                    return;
                case SystemFunctions.Project:
                    elements.Add(doc.ProjectInformation);
                    break;
                case SystemFunctions.Space:
                    elements = selectionIds.Select(doc.GetElement).Where(x => x is SpatialElement).ToList();
                    break;
                default:
                    elements = selectionIds.Select(doc.GetElement).Where(x => x is not null and not SpatialElement).ToList();
                    break;
            }

            string uniCobName = null;
            string systemCobName = null;
            string infoCobName = null;
            string spaceCobName = null;


            // The four names are looked up independently, so one failing lookup still leaves the
            // others usable; an error whose ToString text matches one already collected is not
            // added again.
            try
            {
                uniCobName = _cobieDataService.GetCobieParameterName(CobieParameterType.Universal, doc);
            }
            catch (Exception ex)
            {
                if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null)
                    setErrors.Add(ex);
            }
            try
            {
                systemCobName = _cobieDataService.GetCobieParameterName(CobieParameterType.System, doc);
            }
            catch (Exception ex)
            {
                if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null)
                    setErrors.Add(ex);
            }
            try
            {
                infoCobName = _cobieDataService.GetCobieParameterName(CobieParameterType.Project, doc);
            }
            catch (Exception ex)
            {
                if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null)
                    setErrors.Add(ex);
            }
            try
            {
                spaceCobName = _cobieDataService.GetCobieParameterName(CobieParameterType.Space, doc);
            }
            catch (Exception ex)
            {
                if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null)
                    setErrors.Add(ex);
            }

            // Each element gets exactly one COBie parameter, chosen by its runtime type.
            foreach (var e in elements)
            {
                string paramToSet;
                // MEP systems and their types use the System COBie parameter, spatial elements the
                // Space one, and project info the Project one; everything else falls back to
                // Universal.
                switch (e)
                {
                    case MEPSystem _:
                    case MEPSystemType _:
                        paramToSet = systemCobName;
                        break;
                    case SpatialElement _:
                        paramToSet = spaceCobName;
                        break;
                    case ProjectInfo _:
                        paramToSet = infoCobName; ;
                        break;
                    default:
                        paramToSet = uniCobName;
                        break;
                }
                // A COBie kind with no configured name is skipped silently for that element.
                if (!String.IsNullOrEmpty(paramToSet))
                {
                    try
                    {
                        // Key and description are joined with " : ", so key K and description D
                        // are written as "K : D". The instance-less type name is discarded, so
                        // such types are skipped without any report.
                        SetElementParameter(doc, e, paramToSet, entry.Key + " : " + entry.Description,
                            blankOnly, out string _);
                    }
                    catch (Exception ex)
                    {
                        setErrors.Add(ex);
                    }
                }

            }
        }
        /// <summary>
        /// Sets the keyvalue pair from the provided system in the family if the family binding and cobie settings allow
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="system">Classification System</param>
        /// <param name="entry">Keyvalue pair</param>
        /// <param name="blankOnly">Parameter is overridden only if it is currently blank</param>
        /// <param name="setErrors">Errors from setting individual parameters</param>
        public void SetFamilyCobie(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, out List<Exception> setErrors)
        {
            setErrors = new List<Exception>();
            if (!doc.IsFamilyDocument)
            {
                throw new InvalidOperationException(CMResources.Error_InvalidDocumentType);
            }
            // Same rule as SetFamilyEntry: only family function systems are written into a family
            // document.
            if (system.Function != SystemFunctions.FamilyFunction)
            {
                setErrors.Add(new Exception(string.Format(CMResources.Warning_IncorrectSystemTypeFamily, system.Function.GetDisplayFunction())));
                return;

            }

            string cobieName;

            // Families only use the Universal COBie parameter.
            try
            {
                cobieName = _cobieDataService.GetCobieParameterName(CobieParameterType.Universal, doc);
                // No Universal name configured means nothing is written and no error is reported.
                if (String.IsNullOrEmpty(cobieName))
                    return; 
            }
            catch (Exception ex)
            {
                if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null)
                    setErrors.Add(ex);

                // Without a name there is nothing to write, so the method stops after recording
                // the lookup error.
                return;
            }
            try
            {
                // Same "Key : Description" text as in projects, written into every family type.
                SetFamilyData(doc, cobieName, entry.Key + " : " + entry.Description, blankOnly);
            }
            catch (Exception ex)
            {
                setErrors.Add(ex);
            }
        }

        /// <summary>
        /// Looks for the named parameter first on the element itself. For an instance it falls back
        /// to the instance's type; for a type it falls back to all of its placed instances. Throws
        /// when the parameter is found nowhere, except for a type with no instances, which is
        /// reported through noInstancesType instead.
        /// </summary>
        private void SetElementParameter(Autodesk.Revit.DB.Document revDoc, Element instance, string paramName, string paramValue, bool blankOnly, out string noInstancesType)
        {
            if (revDoc == null) throw new ArgumentNullException(nameof(revDoc));
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            // Empty means success or a thrown error; only the instance-less type case fills it.
            noInstancesType = String.Empty;

            // A system with no parameter name configured for this field writes nothing and raises
            // no error.
            if (String.IsNullOrEmpty(paramName))
                return;
            var elem = instance;
            // The element's own parameter wins, so an instance parameter is used before any type
            // parameter of the same name.
            var param = elem.LookupParameter(paramName);
            if (param != null)
            {
                SetParameter(param, paramValue, blankOnly);
                return;
            }

            // A type lacking the parameter may carry it as an instance parameter, so the value is
            // pushed down to its instances.
            if (elem is ElementType elemType)
            {
                // Collects the non-type elements of the type's category whose type id equals this
                // type's id, that is, its placed instances.
                var allElements = new FilteredElementCollector(revDoc).WhereElementIsNotElementType()
                        .OfCategoryId(elemType.Category.Id).Where(x => x.GetTypeId().IntegerValue == elemType.Id.IntegerValue).ToList();

                // Nothing to write to; the type's display name is passed back and the caller lists
                // it in noInstanceTypes.
                if (allElements.Count == 0)
                {
                    noInstancesType = SharedRevit.GetElementDisplayName(elem);
                    return;
                }
                // Instances lacking the parameter are skipped; one instance that has it is enough
                // for success, and every instance that has it gets the value.
                bool paramFound = false;
                allElements.ForEach(x => {
                        param = x.LookupParameter(paramName);
                        if (param == null) return;
                        paramFound = true;
                        SetParameter(param, paramValue, blankOnly);
                    });
                // If no instance had the parameter, control falls through to the throw at the end.
                if (paramFound)
                {
                    return;
                }
            }
            else
            {
                // An instance without the parameter falls back to its type; a missing type or a
                // type without the parameter throws with the parameter name, the element's display
                // name and its id.
                var type = revDoc.GetElement(elem.GetTypeId());
                if (type?.LookupParameter(paramName) == null)
                    throw new Exception(string.Format(CMResources.Warning_ParameterNotFound, paramName, SharedRevit.GetElementDisplayName(elem), instance.Id.IntegerValue));
                
                param = type.LookupParameter(paramName);
                SetParameter(param, paramValue, blankOnly);
                return;

            }



            // Reached only for a type whose instances all lack the parameter.
            throw new Exception(string.Format(CMResources.Warning_ParameterNotFound, paramName, SharedRevit.GetElementDisplayName(elem), instance.Id.IntegerValue));
        }
        private void SetFamilyData(Document doc, string paramName, string val, bool blankOnly)
        {
            // An empty name writes nothing, as in SetElementParameter.
            if (String.IsNullOrEmpty(paramName))
                return;

            // Family parameters are looked up by name in the family manager; a missing one is
            // reported as an error rather than skipped.
            var p = doc.FamilyManager.get_Parameter(paramName);
            if (p == null)
            {
                throw new Exception(string.Format(CMResources.Warning_ParameterNotInFamily, paramName));
            }
            SetFamilyParameter(doc.FamilyManager, p, val, blankOnly);
        }
        private void SetParameter(Parameter p, string value, bool blankOnly)
        {

            // blankOnly only protects text parameters: a string holding only whitespace counts as
            // blank and is overwritten, and integer, yes/no and double values are always
            // overwritten.
            if (blankOnly && p.StorageType == StorageType.String && !String.IsNullOrWhiteSpace(p.AsString()))
                return;

            switch (p.StorageType)
            {
                case StorageType.Integer:
                    // Yes/no parameters are stored as integers, so they are checked before plain
                    // integer parsing.
                    if (p.IsParameterYesNo())
                    {
                        p.Set(GetYesNoParameterValue(value ?? throw new ArgumentNullException(nameof(value))));
                    }
                    else
                    {
                        // "12" sets 12, while "1.5", "" or "abc" throw InvalidCastException and
                        // leave the parameter unchanged.
                        if (String.IsNullOrWhiteSpace(value) || !int.TryParse(value, out var parsedInt))
                        {
                            throw new InvalidCastException(CMResources.Error_Conversion_Integer);
                        }
                        p.Set(parsedInt);
                    }
                    break;
                case StorageType.Double:
                    // double.TryParse uses the current culture's number format, so the decimal
                    // separator it accepts follows the machine's culture settings.
                    if (String.IsNullOrWhiteSpace(value) || !double.TryParse(value, out var parsedD))
                    {
                        throw new InvalidCastException(CMResources.Error_Conversion_Double);
                    }
                    p.Set(parsedD);
                    break;
                // Text is stored exactly as given, including the joined COBie form.
                case StorageType.String:
                        p.Set(value);
                    break;
                // Any other storage type, such as ElementId, cannot be set from text and throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// FamilyManager.Set writes to the current family type, so each type is made current in
        /// turn and the original current type is restored afterwards.
        /// </summary>
        private void SetFamilyParameter(FamilyManager familyManager, FamilyParameter p, string value, bool blankOnly)
        {
            FamilyType ctype = familyManager.CurrentType;
            foreach (FamilyType t in familyManager.Types)
            {
                // blankOnly is judged per type: a type whose text is already filled is skipped
                // while blank types are still written.
                if (blankOnly && p.StorageType == StorageType.String && !String.IsNullOrWhiteSpace(t.AsString(p)))
                    continue;
                familyManager.CurrentType = t;

                switch (p.StorageType)
                {
                    case StorageType.Integer:
                        if (p.IsParameterYesNo())
                        {
                            familyManager.Set(p, GetYesNoParameterValue(value ?? throw new ArgumentNullException(nameof(value))));
                        }
                        else
                        {
                            if (String.IsNullOrWhiteSpace(value) || !int.TryParse(value, out var parsedInt))
                            {
                                throw new InvalidCastException(CMResources.Error_Conversion_Integer);
                            }
                            familyManager.Set(p, parsedInt);
                        }
                        break;
                    case StorageType.Double:
                        if (String.IsNullOrWhiteSpace(value) || !double.TryParse(value, out var parsedD))
                        {
                            throw new InvalidCastException(CMResources.Error_Conversion_Double);
                        }
                        familyManager.Set(p, parsedD);
                        break;
                    case StorageType.String:
                        familyManager.Set(p, value);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Returns the family to the type that was current before the loop.
            familyManager.CurrentType = ctype;
        }

        /// <summary>
        /// Turns yes/no text into the 1 or 0 that Revit stores; anything else throws
        /// InvalidCastException.
        /// </summary>
        private int GetYesNoParameterValue(string value)
        {
            if (value == null)
                throw new InvalidCastException(CMResources.Error_Conversion_YesNo);
            // Matching ignores case and surrounding spaces: " Yes " gives 1, "FALSE" gives 0, and
            // "2" throws.
            switch (value.ToLower().Trim())
            {
                case "yes":
                case "true":
                case "1":
                    return 1;
                case "no":
                case "false":
                case "0":
                    return 0;
                default:
                    throw new InvalidCastException(CMResources.Error_Conversion_YesNo);
            }
        }
    }
}
