// Stand-in for what Revit shows of its ribbon: the example host (examples/RevitHost) reads back the tabs
// that the applications filled at start-up.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public partial class UIControlledApplication
    {
        /// <summary>
        /// The tabs made with CreateRibbonTab, then any other tab that holds a panel, in order.
        /// </summary>
        public IList<string> GetRibbonTabNames() => _tabs.Concat(_panels.Select(x => x.TabName)).Distinct().ToList();
    }
}
