// Stand-in for Revit's UIDocument.ShowElements (RevitAPIUI.dll), which the Model Checker's report calls
// to show an element of a result: Revit zooms the view to the elements; there is no view here, so
// only the elements are looked up, as Revit does first.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        public void ShowElements(ICollection<ElementId> elementIds)
        {
            if (elementIds == null || !elementIds.Any(x => Document.GetElement(x) != null))
            {
                throw new Exceptions.ArgumentException("None of the elements can be shown.");
            }
        }
    }
}
