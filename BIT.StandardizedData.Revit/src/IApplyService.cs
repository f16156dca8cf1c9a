/*
 * Declares operations that write a value entry from a classification system into a Revit document,
 * with separate methods for project and family documents and for COBie data. Each takes a
 * blank-only flag and returns the errors it collected through an out list.
 */
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services
{
    public interface IApplyService
    {
        /// <summary>
        /// The project variants also take a list of element ids, and this one also reports names
        /// through noInstanceTypes.
        /// </summary>
        void SetProjectEntry(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, List<ElementId> selectionIds, out List<Exception> setErrors, out List<string> noInstanceTypes);
        void SetFamilyEntry(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, out List<Exception> setErrors);
        void SetProjectCobie(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, List<ElementId> selectionIds, out List<Exception> setErrors);
        void SetFamilyCobie(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, out List<Exception> setErrors);
    }
}
