/*
 * Answers Revit's duplicate type name callback by always keeping the destination document's
 * existing types.
 */
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.COBie.Revit.API
{
    public class CopyOptions : Autodesk.Revit.DB.IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            // The args are ignored, so every clash resolves the same way.
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }
}
