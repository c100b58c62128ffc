/*
 * Adds a collapse toggle to a WinForms splitter by laying a borderless panel exactly over it in
 * the parent's controls. The splitter's own Paint handler adds that overlay to the parent on first
 * paint and keeps it matched to the splitter's location and size. Clicks on the overlay collapse
 * the left-docked neighbour to width 0 or restore its saved width. Mouse moves far enough along
 * the overlay resize that neighbour directly and set a flag, so the click that follows is
 * swallowed rather than toggling. The overlay paints a triangle showing which way a click would
 * move the edge.
 */
using System;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    public class SnappableSplitter : Splitter
    {
        /// <summary>
        /// Sits above the splitter and takes its mouse input, so the base splitter's drag never
        /// sees these events.
        /// </summary>
        Panel overlayPanel;
        /// <summary>
        /// Width of the neighbour before its last collapse; it starts at 0, so restoring before any
        /// collapse leaves the width at 0.
        /// </summary>
        int oldWidth;
        /// <summary>
        /// Set by a resize during mouse movement and cleared by the next click, so that click does
        /// not also toggle the collapse.
        /// </summary>
        bool dragged;

        public SnappableSplitter()
        {
            dragged = false;

            overlayPanel = new Panel();
            // Copied once; painting clears with the splitter's current BackColor instead.
            overlayPanel.BackColor = this.BackColor;
            overlayPanel.Paint += new PaintEventHandler(OverlayPanelPaint);
            overlayPanel.Click += new EventHandler(OverlayPanelClick);
            overlayPanel.MouseMove += new MouseEventHandler(OverlayPanelMouseMove);
            
            this.Paint += new PaintEventHandler(SnappableSplitterPaint);
        }

        private void OverlayPanelMouseMove(object sender, MouseEventArgs e)
        {
            // e.X is relative to the overlay, so with a 5-pixel splitter a pointer at X = -20
            // passes this test and shrinks the neighbour by 20 pixels.
            if (Math.Abs(e.X) > this.Width)
            {
                foreach (Control c in this.Parent.Controls)
                {
                    if (ControlBordersSplitterToTheLeft(c))
                    {
                        c.Size = new System.Drawing.Size(c.Width + e.X, c.Height);
                    }
                }
                dragged = true;
            }

            // Resizing the docked neighbour moves the splitter, so the overlay is pinned back onto
            // it.
            overlayPanel.Location = this.Location;
        }

        private void OverlayPanelPaint(object sender, PaintEventArgs e)
        {
            // Skipped while hosted in the designer.
            if (this.Site != null && this.Site.DesignMode)
            {
                return;
            }

            foreach (Control c in this.Parent.Controls)
            {
                if (ControlBordersSplitterToTheLeft(c))
                {
                    // A collapsed neighbour gets a triangle whose tip is at 95% of the width,
                    // pointing right toward expanding; otherwise the tip is at 5%, pointing left.
                    // The base spans 45% to 55% of the height.
                    if (c.Width == 0)
                    {
                        e.Graphics.Clear(this.BackColor);

                        System.Drawing.Brush triangleBrush1 = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                        System.Drawing.Point[] points1 = new System.Drawing.Point[3];
                        points1[0].X = (int)(overlayPanel.Width * 0.95);
                        points1[0].Y = (int)(overlayPanel.Height * 0.5);
                        points1[1].X = (int)(overlayPanel.Width * 0.05);
                        points1[1].Y = (int)(overlayPanel.Height * 0.45);
                        points1[2].X = (int)(overlayPanel.Width * 0.05);
                        points1[2].Y = (int)(overlayPanel.Height * 0.55);
                        e.Graphics.FillPolygon(triangleBrush1, points1);
                    }
                    else
                    {
                        e.Graphics.Clear(this.BackColor);

                        System.Drawing.Brush triangleBrush1 = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                        System.Drawing.Point[] points1 = new System.Drawing.Point[3];
                        points1[0].X = (int)(overlayPanel.Width * 0.05);
                        points1[0].Y = (int)(overlayPanel.Height * 0.5);
                        points1[1].X = (int)(overlayPanel.Width * 0.95);
                        points1[1].Y = (int)(overlayPanel.Height * 0.45);
                        points1[2].X = (int)(overlayPanel.Width * 0.95);
                        points1[2].Y = (int)(overlayPanel.Height * 0.55);
                        e.Graphics.FillPolygon(triangleBrush1, points1);
                    }
                }
            }
        }

        private void OverlayPanelClick(object sender, EventArgs e)
        {
            // The click that ends a drag only clears the flag.
            if (dragged)
            {
                dragged = false;
            }
            else
            {
                foreach (Control c in this.Parent.Controls)
                {
                    if (ControlBordersSplitterToTheLeft(c))
                    {
                        if (c.Width == 0)
                        {
                            c.Size = new System.Drawing.Size(oldWidth, c.Height);
                        }
                        else
                        {
                            // The width is saved before collapsing so the next click can restore
                            // it.
                            oldWidth = c.Width;
                            c.Size = new System.Drawing.Size(0, c.Height);
                        }
                    }
                }
            }

            overlayPanel.Location = this.Location;
        }

        private void SnappableSplitterPaint(object sender, PaintEventArgs e)
        {
            if (this.Site != null && this.Site.DesignMode)
            {
                return;
            }

            // The overlay can only be parented once the splitter has a parent, so this is deferred
            // to the first paint.
            if (!this.Parent.Controls.Contains(overlayPanel))
            {
                this.Parent.Controls.Add(overlayPanel);
            }

            overlayPanel.Location = this.Location;
            overlayPanel.Size = this.Size;
            // Keeps the overlay above the splitter so it receives the mouse input.
            overlayPanel.BringToFront();
        }

        private bool ControlBordersSplitterToTheLeft(Control control)
        {
            // The splitter is itself docked left, so it is excluded; only the left-docked
            // sibling whose right edge meets the splitter matches.
            return control.Dock == DockStyle.Left && !control.Equals(this) && control.Right == this.Left;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.ResumeLayout(false);
        }
    }
}
