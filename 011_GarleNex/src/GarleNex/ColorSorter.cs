using System.Collections;
using System.Drawing;

namespace GarleNex
{
    /// <summary>
    /// Orders colours for the ColorPickControl: by hue, then saturation, then brightness, so that
    /// similar colours stand together.
    /// </summary>
    public class ColorSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            Color a = (Color)x;
            Color b = (Color)y;
            int result = a.GetHue().CompareTo(b.GetHue());
            if (result == 0)
                result = a.GetSaturation().CompareTo(b.GetSaturation());
            if (result == 0)
                result = a.GetBrightness().CompareTo(b.GetBrightness());
            return result;
        }
    }
}
