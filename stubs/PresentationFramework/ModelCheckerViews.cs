// Stand-in for WPF's PresentationFramework, which Mono lacks: the margin that the Model Checker
// wizard's pages slide by.
namespace System.Windows
{
    public partial struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }
}
