// Stand-in for WPF's FrameworkElement, which Mono lacks: the COBie zone manager's connector names it
// as the type of its model preview, so it must load for the zone manager's model to run under the
// tests. No element is shown.
namespace System.Windows
{
    public partial class FrameworkElement
    {
    }
}
