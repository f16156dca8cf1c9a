// Stand-in for WPF's PresentationCore, which Mono lacks: the keyboard state that the Model Checker
// wizard reads when a page is continued. A process under Mono has no WPF keyboard device, so no key
// reads as down.
namespace System.Windows.Input
{
    public static partial class Keyboard
    {
        public static bool IsKeyDown(Key key) => false;
    }
}
