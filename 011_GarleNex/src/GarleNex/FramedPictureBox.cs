using System.Drawing;
using System.Windows.Forms;

namespace GarleNex
{
    /// <summary>
    /// A picture box that draws a one pixel frame in FrameColor around its contents; a colour
    /// swatch of the ColorPickControl.
    /// </summary>
    public class FramedPictureBox : PictureBox
    {
        private Color m_FrameColor = Color.Black;

        public Color FrameColor
        {
            get { return m_FrameColor; }
            set
            {
                m_FrameColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            using (Pen pen = new Pen(m_FrameColor))
            {
                pe.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }
    }
}
