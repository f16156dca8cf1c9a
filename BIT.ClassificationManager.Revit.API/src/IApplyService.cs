using JALRANIX.BIT.ClassificationManager.API.DataModel;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace JALRANIX.BIT.ClassificationManager.Revit.API.Services
{
    /// <summary>
    /// Service responsible for applying classification metadata to Revit projects and families.
    /// </summary>
    public interface IApplyService
    {
        /// <summary>
        /// Applies a classification entry to all elements in the current Revit project.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="system">Classification system</param>
        /// <param name="entry">Selected value entry</param>
        /// <param name="blankOnly">Set only to blank parameters</param>
        /// <param name="selectionIds">Element ids to set</param>
        /// <param name="setErrors"></param>
        /// <param name="noInstanceTypes"></param>
        void SetProjectEntry(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, List<ElementId> selectionIds, out List<System.Exception> setErrors, out List<string> noInstanceTypes);

        /// <summary>
        /// Applies a classification entry to a Revit family element.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="system">Classification system</param>
        /// <param name="entry">Selected value entry</param>
        /// <param name="blankOnly">Set only to blank parameters</param>
        /// <param name="setErrors"></param>
        void SetFamilyEntry(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, out List<System.Exception> setErrors);

        /// <summary>
        /// Applies a classification entry to COBie BaseProperties for project document (legacy project CM parameter
        /// values).
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="system"></param>
        /// <param name="entry"></param>
        /// <param name="blankOnly"></param>
        /// <param name="selectionIds"></param>
        /// <param name="setErrors"></param>
        void SetProjectCobie(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, List<ElementId> selectionIds, out List<System.Exception> setErrors);

        /// <summary>
        /// Applies a classification entry to a Revit family element.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="system">Classification system</param>
        /// <param name="entry">Selected value entry</param>
        /// <param name="blankOnly">Set only to blank parameters</param>
        /// <param name="setErrors"></param>
        void SetFamilyCobie(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, out List<System.Exception> setErrors);
    }
}
