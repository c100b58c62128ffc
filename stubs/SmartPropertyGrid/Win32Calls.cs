// Stand-in for VisualHint.SmartPropertyGrid's Win32Calls helper: the text drawing and measuring calls the
// SPG looks and editors use, done with the managed TextRenderer (the DT_* values are TextFormatFlags' own),
// so they also run where no user32/gdi32 is.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    public static class Win32Calls
    {
        public const int WM_SETFOCUS = 0x0007;
        public const int WM_KILLFOCUS = 0x0008;

        [Flags]
        public enum DrawTextFormatFlags
        {
            DT_LEFT = 0x0,
            DT_CENTER = 0x1,
            DT_RIGHT = 0x2,
            DT_VCENTER = 0x4,
            DT_SINGLELINE = 0x20,
            DT_NOPREFIX = 0x800,
            DT_END_ELLIPSIS = 0x8000,
            DT_RTLREADING = 0x20000
        }

        [Flags]
        public enum DTFlags
        {
            DT_CENTER = DrawTextFormatFlags.DT_CENTER,
            DT_VCENTER = DrawTextFormatFlags.DT_VCENTER,
            DT_SINGLELINE = DrawTextFormatFlags.DT_SINGLELINE,
            DT_NOPREFIX = DrawTextFormatFlags.DT_NOPREFIX
        }

        public struct TEXTMETRIC
        {
            public int tmHeight;
        }

        public static void DrawText(Graphics graphics, string text, ref Rectangle rect, Font font, Color color, int flags)
        {
            TextRenderer.DrawText(graphics, text, font, rect, color, (TextFormatFlags)flags);
        }

        public static Size GetTextExtent(Graphics graphics, string text, Font font)
        {
            TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix;
            return graphics == null ? TextRenderer.MeasureText(text ?? string.Empty, font, Size.Empty, flags)
                : TextRenderer.MeasureText(graphics, text ?? string.Empty, font, Size.Empty, flags);
        }

        /// <summary>
        /// Ignores graphics and sets only tmHeight, to Font.Height, unlike Win32's GetTextMetrics,
        /// which fills a full TEXTMETRIC from the font selected into the device context.
        /// </summary>
        public static void GetTextMetrics(Graphics graphics, Font font, ref TEXTMETRIC textMetric)
        {
            textMetric.tmHeight = font.Height;
        }
    }
}
