using System.Windows.Controls;

namespace JALRANIX.BIT.Common.Core
{
    /// <summary>
    /// The button of the suite's views.
    /// </summary>
    public class BitButton : Button
    {
    }

    /// <summary>
    /// The tab control of the suite's views.
    /// </summary>
    public class AutodeskTabControl : TabControl
    {
    }

    /// <summary>
    /// A tab of <see cref="AutodeskTabControl"/>.
    /// </summary>
    public class AutodeskTabItem : TabItem
    {
    }
}
