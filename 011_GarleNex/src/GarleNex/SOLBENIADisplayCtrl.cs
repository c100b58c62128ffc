/*
 * Draws the situation held by an ISituation as a self-centred map display and keeps its view state
 * (zoom index, pan offset, drag) and display settings in fields. RefreshSettings reads every
 * setting from AppConfig, clamps the zoom range, reloads maps through MapHandler and swaps the
 * alarm sound; it runs at construction and again after the right-click ContextMenu closes. OnPaint
 * copies the dot lists under the situation's mutex, then draws maps, rings and dots from that
 * copy, placing each dot with ToScreen at the current meters per pixel and rotation. The alarm is
 * started or stopped at the end of each paint, depending on whether any active dot has its beacon
 * on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Jalvelin.Utility.Config;

namespace GarleNex
{
    /// <summary>
    /// The map display of the situation: the self dot in the middle (moved by PanX/PanY), range
    /// rings and a compass around it, the map images under them, and every other unit as a dot at
    /// its distance and bearing, coloured by the age of its last report, with its trail and
    /// information text when the settings ask for them. Drag pans, the + and - buttons (or the
    /// mouse wheel) zoom within the allowed zoom levels, the right button opens the ContextMenu.
    /// </summary>
    public class SOLBENIADisplayCtrl : UserControl
    {
        /// <summary>
        /// One row per zoom level: [i, 0] the range of the outer ring in meters (shown in the
        /// preferences), [i, 1] the number of range rings.
        /// </summary>
        public static readonly int[,] ZoomLevels = new int[,]
        {
            { 50, 5 }, { 100, 4 }, { 250, 5 }, { 500, 5 }, { 1000, 4 }, { 2000, 4 },
            { 5000, 5 }, { 10000, 4 }, { 25000, 5 }, { 50000, 5 }, { 100000, 4 }
        };

        /// <summary>
        /// Pixels kept free between the outer ring and the nearer edge of the control.
        /// </summary>
        private const int MARGIN = 16;

        private readonly ISituation m_Situation;
        private readonly Button m_bZoomIn;
        private readonly Button m_bZoomOut;
        /// <summary>
        /// Index into ZoomLevels; it always lies between m_iMinZoom and m_iMaxZoom, which
        /// RefreshSettings and Zoom enforce.
        /// </summary>
        private int m_iZoomLevel;
        private int m_iMinZoom;
        private int m_iMaxZoom;
        private int m_iPanX;
        private int m_iPanY;
        /// <summary>
        /// Mouse position at the last drag step; each move adds only the change since this point to
        /// the pan.
        /// </summary>
        private Point m_DragStart;
        private bool m_bDragging;

        private bool m_bShowTracks;
        private bool m_bShowInfo;
        private bool m_bShowSelfInfo;
        private bool m_bLatLong;
        private bool m_bPinNorth;
        private bool m_bShowMap;
        private bool m_bAudioAlerts;
        private string m_sMapPath;
        private Font m_Font;
        private Color m_RingColor;
        private Color m_DistanceTextColor;
        private Color m_DotTextColor;
        private Color m_CurrentDotColor;
        private Color m_AgingDotColor;
        private Color m_OutDatedDotColor;
        private int m_iDotRadius;
        private int m_iTrailRadius;
        private Sound m_Alarm;

        public SOLBENIADisplayCtrl(ISituation situation)
        {
            m_Situation = situation;
            // Double buffering, together with painting everything in OnPaint, keeps the frequent
            // Invalidate calls from flickering; ResizeRedraw repaints on resize because the ring
            // radius depends on the client size.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            Dock = DockStyle.Fill;

            m_bZoomIn = new Button();
            m_bZoomIn.Text = "+";
            m_bZoomIn.Size = new Size(28, 28);
            m_bZoomIn.Location = new Point(4, 4);
            // A lower index means a smaller range and so a closer view, which is why + steps by
            // -1.
            m_bZoomIn.Click += delegate { Zoom(-1); };
            m_bZoomOut = new Button();
            m_bZoomOut.Text = "-";
            m_bZoomOut.Size = new Size(28, 28);
            m_bZoomOut.Location = new Point(4, 36);
            m_bZoomOut.Click += delegate { Zoom(1); };
            Controls.Add(m_bZoomIn);
            Controls.Add(m_bZoomOut);

            RefreshSettings();
        }

        /// <summary>
        /// Horizontal offset of the centre in pixels; 0 centres the self dot.
        /// </summary>
        public int PanX
        {
            get { return m_iPanX; }
            set { m_iPanX = value; Invalidate(); }
        }

        /// <summary>
        /// Vertical offset of the centre in pixels; 0 centres the self dot.
        /// </summary>
        public int PanY
        {
            get { return m_iPanY; }
            set { m_iPanY = value; Invalidate(); }
        }

        /// <summary>
        /// The current index into ZoomLevels.
        /// </summary>
        public int ZoomLevel
        {
            get { return m_iZoomLevel; }
        }

        /// <summary>
        /// Reads the display settings again and redraws.
        /// </summary>
        public void RefreshSettings()
        {
            // ZoomLevels has 11 rows, so last is 10.
            int last = ZoomLevels.GetLength(0) - 1;
            // Clamped in order: the minimum into 0..last, the maximum into min..last, then the
            // level into min..max. A configured maximum below the minimum therefore becomes the
            // minimum, and every clamp leaves a valid row index.
            m_iMinZoom = Math.Max(0, Math.Min(last, AppConfig.GetIntegerVal(ConfigKeys.MIN_ZOOM_LEVEL, ConfigDefaults.MIN_ZOOM_LEVEL)));
            m_iMaxZoom = Math.Max(m_iMinZoom, Math.Min(last, AppConfig.GetIntegerVal(ConfigKeys.MAX_ZOOM_LEVEL, ConfigDefaults.MAX_ZOOM_LEVEL)));
            // The zoom level returns to the configured default on every refresh, including the one
            // after the context menu closes.
            m_iZoomLevel = Math.Max(m_iMinZoom, Math.Min(m_iMaxZoom, AppConfig.GetIntegerVal(ConfigKeys.DEFAULT_ZOOM_LEVEL, ConfigDefaults.DEFAULT_ZOOM_LEVEL)));

            m_bShowTracks = AppConfig.GetBoolVal(ConfigKeys.SHOW_DOT_TRACKS, false);
            m_bShowInfo = AppConfig.GetBoolVal(ConfigKeys.SHOW_DOT_INFO, false);
            m_bShowSelfInfo = AppConfig.GetBoolVal(ConfigKeys.SHOW_SELF_INFO_BOX, true);
            m_bLatLong = AppConfig.GetBoolVal(ConfigKeys.LAT_LONG_COORDINATE_SYSTEM, true);
            m_bPinNorth = AppConfig.GetBoolVal(ConfigKeys.PIN_SOLBENIA_COMPASS_TO_NORTH, false);
            m_bShowMap = AppConfig.GetBoolVal(ConfigKeys.SHOW_SOLBENIA_MAP, false);
            m_bAudioAlerts = AppConfig.GetBoolVal(ConfigKeys.AUDIO_ALERTS_ENABLED, true);
            bool bold = AppConfig.GetBoolVal(ConfigKeys.SOLBENIA_BOLD_TEXT, false);
            m_Font = new Font(Font, bold ? FontStyle.Bold : FontStyle.Regular);

            m_RingColor = Color.FromArgb(AppConfig.GetIntegerVal(ConfigKeys.SOLBENIA_RING_COLOR, ConfigDefaults.SOLBENIA_RING_COLOR));
            m_DistanceTextColor = Color.FromArgb(AppConfig.GetIntegerVal(ConfigKeys.SOLBENIA_DISTANCE_TEXT_COLOR, ConfigDefaults.SOLBENIA_DISTANCE_TEXT_COLOR));
            m_DotTextColor = Color.FromArgb(AppConfig.GetIntegerVal(ConfigKeys.SOLBENIA_DOT_TEXT_COLOR, ConfigDefaults.SOLBENIA_DOT_TEXT_COLOR));
            m_CurrentDotColor = Color.FromArgb(AppConfig.GetIntegerVal(ConfigKeys.SOLBENIA_CURRENT_DOT_COLOR, ConfigDefaults.SOLBENIA_CURRENT_DOT_COLOR));
            m_AgingDotColor = Color.FromArgb(AppConfig.GetIntegerVal(ConfigKeys.SOLBENIA_AGING_DOT_COLOR, ConfigDefaults.SOLBENIA_AGING_DOT_COLOR));
            m_OutDatedDotColor = Color.FromArgb(AppConfig.GetIntegerVal(ConfigKeys.SOLBENIA_OUT_DATED_DOT_COLOR, ConfigDefaults.SOLBENIA_OUT_DATED_DOT_COLOR));

            bool highDpi;
            // A Graphics is created only to read the screen DPI; at 192 DPI or more the larger
            // radius defaults (10 and 4 pixels instead of 5 and 2) and the high-DPI keys are used.
            using (Graphics g = CreateGraphics())
            {
                highDpi = g.DpiX >= 192;
            }
            m_iDotRadius = AppConfig.GetIntegerVal(highDpi ? ConfigKeys.DOT_RADIUS_HIGH_DPI : ConfigKeys.DOT_RADIUS_REGULAR_DPI, highDpi ? 10 : 5);
            m_iTrailRadius = AppConfig.GetIntegerVal(highDpi ? ConfigKeys.TRAIL_RADIUS_HIGH_DPI : ConfigKeys.TRAIL_RADIUS_REGULAR_DPI, highDpi ? 4 : 2);

            string mapPath = AppConfig.GetStringVal(ConfigKeys.SOLBENIA_MAP_PATH, string.Empty);
            // Maps are loaded only when they are shown and the path is not empty, and only when
            // the path changed or nothing is loaded. Because m_sMapPath is updated even while maps
            // are hidden, turning maps on with an unchanged path still loads them through the
            // LoadedMapCount == 0 test.
            if (m_bShowMap && (mapPath != m_sMapPath || MapHandler.LoadedMapCount == 0) && mapPath.Length > 0)
            {
                MapHandler.EnumerateMaps(mapPath);
            }
            m_sMapPath = mapPath;

            string alarmPath = AppConfig.GetStringVal(ConfigKeys.ALARM_PATH, string.Empty);
            // The old sound is stopped before it is replaced, so it cannot go on playing after
            // m_Alarm stops referring to it.
            StopAlarm();
            m_Alarm = File.Exists(alarmPath) ? new Sound(alarmPath) : null;

            Invalidate();
        }

        /// <summary>
        /// The main application is closing: the alarm stops.
        /// </summary>
        public void Shutdown()
        {
            StopAlarm();
        }

        private void StopAlarm()
        {
            if (m_Alarm != null && m_Alarm.Playing)
                m_Alarm.Stop();
        }

        private void Zoom(int step)
        {
            // Out-of-range steps are absorbed by the clamp, so pressing + at the minimum level
            // only repaints.
            m_iZoomLevel = Math.Max(m_iMinZoom, Math.Min(m_iMaxZoom, m_iZoomLevel + step));
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Wheel forward (positive Delta) zooms in, like the + button.
            Zoom(e.Delta > 0 ? -1 : 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                m_bDragging = true;
                m_DragStart = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_bDragging)
            {
                // Dragging right by 10 pixels adds 10 to m_iPanX, which moves the centre and
                // everything drawn around it 10 pixels right.
                m_iPanX += e.X - m_DragStart.X;
                m_iPanY += e.Y - m_DragStart.Y;
                m_DragStart = e.Location;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any button release ends a drag, not only the left one.
            m_bDragging = false;
            if (e.Button == MouseButtons.Right)
            {
                using (ContextMenu menu = new ContextMenu(this))
                {
                    // The menu is modal, so the settings are reread only after it closes.
                    menu.ShowDialog(this);
                }
                RefreshSettings();
            }
        }

        /// <summary>
        /// Meters shown by one pixel at the current zoom.
        /// </summary>
        private double MetersPerPixel
        {
            get
            {
                // The outer ring radius is half the smaller client side minus the margin, with a
                // floor of 1 so a tiny control cannot divide by zero. For a 600 by 400 client: 200
                // - 16 = 184 pixels, and at level 5 (2000 m) one pixel is 2000 / 184, about 10.87
                // m.
                int radius = Math.Max(1, Math.Min(ClientSize.Width, ClientSize.Height) / 2 - MARGIN);
                return ZoomLevels[m_iZoomLevel, 0] / (double)radius;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Everything is drawn around this point, the client centre shifted by the pan.
            Point centre = new Point(ClientSize.Width / 2 + m_iPanX, ClientSize.Height / 2 + m_iPanY);
            double metersPerPixel = MetersPerPixel;

            Dot self = null;
            List<LinkedList<Dot>> units = new List<LinkedList<Dot>>();
            // Only the copying happens under the mutex. Each non-empty list is copied, so drawing
            // never holds the lock or sees a list change part way through.
            m_Situation.DOTSMutex.WaitOne();
            try
            {
                foreach (LinkedList<Dot> dots in m_Situation.DOTS.Values)
                {
                    if (dots.Count == 0)
                        continue;
                    units.Add(new LinkedList<Dot>(dots));
                    // The first node is treated as the unit's newest report, and self is the unit
                    // whose newest dot carries SelfID; without it every dot is drawn at the
                    // centre.
                    if (dots.First.Value.UniqueID == m_Situation.SelfID)
                        self = dots.First.Value;
                }
            }
            finally
            {
                m_Situation.DOTSMutex.ReleaseMutex();
            }

            // heading up unless the compass is pinned to north
            double rotation = (self != null && !m_bPinNorth) ? -GeoMath.ConvertDegreesToRadians(self.Heading) : 0.0;

            // Map images are drawn only when the view is unrotated, since DrawImage places them
            // axis-aligned; with heading-up on and a self dot, no map is shown.
            if (m_bShowMap && self != null && rotation == 0.0)
                DrawMaps(g, centre, metersPerPixel, self);
            DrawRings(g, centre, rotation);

            bool beacon = false;
            using (Brush textBrush = new SolidBrush(m_DotTextColor))
            using (Brush distanceBrush = new SolidBrush(m_DistanceTextColor))
            {
                foreach (LinkedList<Dot> dots in units)
                {
                    Dot newest = dots.First.Value;
                    Color color = DotColor(newest);
                    if (m_bShowTracks)
                    {
                        using (Brush trailBrush = new SolidBrush(color))
                        {
                            // The trail starts after the first node, so the newest dot is not
                            // drawn twice; trail points use the unit's current colour.
                            for (LinkedListNode<Dot> node = dots.First.Next; node != null; node = node.Next)
                            {
                                Point p = ToScreen(node.Value, self, centre, metersPerPixel, rotation);
                                g.FillEllipse(trailBrush, p.X - m_iTrailRadius, p.Y - m_iTrailRadius, 2 * m_iTrailRadius, 2 * m_iTrailRadius);
                            }
                        }
                    }

                    Point pos = ToScreen(newest, self, centre, metersPerPixel, rotation);
                    using (Brush dotBrush = new SolidBrush(color))
                    {
                        g.FillEllipse(dotBrush, pos.X - m_iDotRadius, pos.Y - m_iDotRadius, 2 * m_iDotRadius, 2 * m_iDotRadius);
                    }
                    // Screen y grows downward, so the heading line subtracts the cosine: heading
                    // 90 with no rotation ends 3 dot radii to the right.
                    double heading = GeoMath.ConvertDegreesToRadians(newest.Heading) + rotation;
                    using (Pen headingPen = new Pen(color, 2))
                    {
                        g.DrawLine(headingPen, pos.X, pos.Y,
                            pos.X + (int)(3 * m_iDotRadius * Math.Sin(heading)), pos.Y - (int)(3 * m_iDotRadius * Math.Cos(heading)));
                    }
                    if (newest.BeaconActivated && newest.Active)
                    {
                        beacon = true;
                        // The red beacon ring has twice the dot radius.
                        g.DrawEllipse(Pens.Red, pos.X - 2 * m_iDotRadius, pos.Y - 2 * m_iDotRadius, 4 * m_iDotRadius, 4 * m_iDotRadius);
                    }

                    if (m_bShowInfo && newest != self)
                    {
                        g.DrawString(newest.UniqueID + "\n" + Position(newest), m_Font, textBrush, pos.X + m_iDotRadius + 2, pos.Y - m_iDotRadius);
                        if (self != null)
                        {
                            double distance, bearing;
                            GeoMath.GetDistanceAndBearing(self.Latitude, self.Longitude, newest.Latitude, newest.Longitude, out distance, out bearing);
                            // The distance line is set two font heights down so it falls below the
                            // two-line identifier and position text.
                            g.DrawString(Distance(distance), m_Font, distanceBrush, pos.X + m_iDotRadius + 2, pos.Y + 2 * m_Font.Height - m_iDotRadius);
                        }
                    }
                }

                if (m_bShowSelfInfo && self != null)
                {
                    string info = self.UniqueID + "\n" + Position(self);
                    SizeF size = g.MeasureString(info, m_Font);
                    // The box is placed at the top right, 4 pixels from the top and 8 from the
                    // right edge, and sized to the measured text plus 4 pixels.
                    RectangleF box = new RectangleF(ClientSize.Width - size.Width - 8, 4, size.Width + 4, size.Height + 4);
                    g.FillRectangle(Brushes.WhiteSmoke, box);
                    g.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
                    g.DrawString(info, m_Font, textBrush, box.X + 2, box.Y + 2);
                }
            }

            if (m_Alarm != null)
            {
                // The sound is played once while it is idle and stopped as soon as no beacon
                // remains or audio alerts are off; a beacon without an alarm file just draws the
                // red ring.
                if (beacon && m_bAudioAlerts && !m_Alarm.Playing)
                    m_Alarm.Play();
                else if (!(beacon && m_bAudioAlerts) && m_Alarm.Playing)
                    m_Alarm.Stop();
            }
        }

        private Color DotColor(Dot dot)
        {
            // Age of the last report in seconds: below 60 it is current, from 60 to below 300
            // aging, at 300 or more outdated. A report 90 seconds old is drawn in the aging
            // colour, and an inactive dot is outdated at any age.
            double age = (DateTime.Now - dot.ReceivedTime).TotalSeconds;
            if (!dot.Active || age >= ConfigDefaults.OUT_DATED_DOT_SECONDS)
                return m_OutDatedDotColor;
            return age >= ConfigDefaults.AGING_DOT_SECONDS ? m_AgingDotColor : m_CurrentDotColor;
        }

        /// <summary>
        /// The screen point of a dot; its Cartesian coordinates are meters east (X) and north (Y)
        /// of the self dot.
        /// </summary>
        private static Point ToScreen(Dot dot, Dot self, Point centre, double metersPerPixel, double rotation)
        {
            // Without a self dot there is no reference point, so every dot falls on the centre.
            if (dot == self || self == null)
                return centre;
            double x = dot.CartesianCoords.X / metersPerPixel;
            double y = dot.CartesianCoords.Y / metersPerPixel;
            double cos = Math.Cos(rotation), sin = Math.Sin(rotation);
            // Rotates the east/north offset by rotation, then flips y for the screen. A dot 100 m
            // east at 10 m per pixel and no rotation lands 10 pixels right of the centre.
            return new Point(centre.X + (int)Math.Round(x * cos - y * sin), centre.Y - (int)Math.Round(x * sin + y * cos));
        }

        private void DrawRings(Graphics g, Point centre, double rotation)
        {
            int rings = ZoomLevels[m_iZoomLevel, 1];
            // At level 5: 2000 m over 4 rings gives a ring every 500 m, labelled 500 m, 1 km, 1.5
            // km and 2 km.
            double ringMeters = ZoomLevels[m_iZoomLevel, 0] / (double)rings;
            double metersPerPixel = MetersPerPixel;
            using (Pen ringPen = new Pen(m_RingColor))
            using (Brush distanceBrush = new SolidBrush(m_DistanceTextColor))
            {
                for (int i = 1; i <= rings; i++)
                {
                    float radius = (float)(i * ringMeters / metersPerPixel);
                    g.DrawEllipse(ringPen, centre.X - radius, centre.Y - radius, 2 * radius, 2 * radius);
                    // 0.7071 is cos 45°, which puts each label on its ring's lower right.
                    g.DrawString(Distance(i * ringMeters), m_Font, distanceBrush, centre.X + radius * 0.7071f, centre.Y + radius * 0.7071f);
                }
                float outer = (float)(ZoomLevels[m_iZoomLevel, 0] / metersPerPixel);
                // North is straight up when rotation is 0 and turns with the view when heading-up
                // is on; the line reaches the outer ring.
                PointF north = new PointF(centre.X + outer * (float)Math.Sin(rotation), centre.Y - outer * (float)Math.Cos(rotation));
                g.DrawLine(ringPen, centre, north);
                SizeF size = g.MeasureString("N", m_Font);
                // The white rectangle hides the ring line under the N label.
                g.FillRectangle(Brushes.White, north.X - size.Width / 2, north.Y - size.Height / 2, size.Width, size.Height);
                g.DrawString("N", m_Font, distanceBrush, north.X - size.Width / 2, north.Y - size.Height / 2);
            }
        }

        private static void DrawMaps(Graphics g, Point centre, double metersPerPixel, Dot self)
        {
            foreach (GeoBitmap map in MapHandler.Maps)
            {
                // The map's corners become offsets in meters from the self dot, and then screen
                // points with y flipped like ToScreen, so the image is stretched to cover its
                // geographic extent at the current scale.
                Point topLeft = GeoMath.GetCartesianCoords(self.Latitude, self.Longitude, map.TopLatitude, map.LeftLongitude);
                Point bottomRight = GeoMath.GetCartesianCoords(self.Latitude, self.Longitude, map.BottomLatitude, map.RightLongitude);
                float left = centre.X + (float)(topLeft.X / metersPerPixel);
                float top = centre.Y - (float)(topLeft.Y / metersPerPixel);
                float right = centre.X + (float)(bottomRight.X / metersPerPixel);
                float bottom = centre.Y - (float)(bottomRight.Y / metersPerPixel);
                g.DrawImage(map.Image, left, top, right - left, bottom - top);
            }
        }

        private string Position(Dot dot)
        {
            if (m_bLatLong)
                return dot.Latitude.ToString("F5", CultureInfo.InvariantCulture) + ", " + dot.Longitude.ToString("F5", CultureInfo.InvariantCulture);
            return dot.MGRSString;
        }

        private static string Distance(double meters)
        {
            // At 1000 m and above the value is in kilometres with at most one decimal: 1500 gives
            // 1.5 km and 1000 gives 1 km; below that, whole metres such as 250 m.
            return meters >= 1000 ? (meters / 1000).ToString("0.#", CultureInfo.InvariantCulture) + " km"
                                  : meters.ToString("0", CultureInfo.InvariantCulture) + " m";
        }
    }
}
