// Stand-in for WPF's Window, which Mono lacks: no window is shown under the tests. It is here only so
// that the types declared inside a window, such as the message box's image and result enums that
// INotifyService names, can be loaded.
namespace System.Windows
{
    public partial class Window
    {
    }
}
