/*
 * An immutable RGB color whose Hex gives "#RRGGBB" with uppercase two-digit parts, so (255, 8, 0)
 * becomes "#FF0800".
 */
namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    public class ColorData
    {
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public string Hex => $"#{R:X2}{G:X2}{B:X2}";

        public ColorData(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
    }
}
