/*
 * Provides a preferences page that loads alert, coordinate, zoom, trail, map overlay and color
 * settings from AppConfig into its controls, and writes them back when the host invokes
 * ApplyChanges. The constructor fills the three zoom lists from SOLBENIADisplayCtrl.ZoomLevels and
 * then applies each stored value. Every control change handler forwards to the dirty callback the
 * host passes in, so the host learns that something changed. OnApply checks the three zoom choices
 * against each other and restores the stored ones on conflict before saving. The map path and
 * display mode live in fields that, after construction, only the file and folder dialogs change,
 * and colors are saved only when their changed flag is set.
 */
namespace GarleNex {
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Drawing;
    using Jalvelin.Utility.Config;
    using Jalvelin.Utility;

    /// <summary>
    /// The host links to this control through the constructor's callback and the public
    /// ApplyChanges delegate; nothing here saves settings until ApplyChanges is invoked.
    /// </summary>
    public class SOLBENIAPreferences : System.Windows.Forms.UserControl {
        /// <summary>
        /// These texts must match the coordinate list items loaded from resources exactly. OnApply
        /// compares ordinally against LAT_LONG, and any other text is saved as false.
        /// </summary>
        protected const string LAT_LONG = "Lat / Long";
        protected const string MGRS = "MGRS";
        /// <summary>
        /// The constructor points this at OnApply, so the host only has to invoke it to commit the
        /// page.
        /// </summary>
        public EventHandler ApplyChanges;

        /// <summary>
        /// Map display mode flags. The file dialog sets single-map, the folder dialog sets tiled,
        /// and each clears the other two; the single-dynamic flag is loaded and saved here, and
        /// both handlers set it false.
        /// </summary>
        protected bool m_DisplaySingleMap;
        protected bool m_DisplayTiledMap;
        protected bool m_DisplaySingleDynamicMap;
        /// <summary>
        /// Holds the current map file or folder. A folder chosen through the dialog always ends in
        /// a backslash.
        /// </summary>
        protected string m_MapPath = String.Empty;
        /// <summary>
        /// Each flag is set when the user confirms a color in the matching picker. OnApply writes a
        /// color only when its flag is set, so an untouched swatch leaves the stored value alone.
        /// </summary>
        protected bool m_RingColorChanged;
        protected bool m_DistanceTextColorChanged;
        protected bool m_DOTTextColorChanged;
        protected bool m_OutDatedDOTColorChanged;
        protected bool m_CurrentDOTColorChanged;
        protected bool m_AgingDOTColorChanged;

        /// <summary>
        /// Supplied by the host and may be null; every handler checks it before calling.
        /// </summary>
        protected EventHandler m_eDirtyCallBack;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox m_cbAlerts;
        private System.Windows.Forms.ComboBox m_cbCoordinateSystem;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown m_udTrackLength;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox m_cbZoomLevels;
        private System.Windows.Forms.CheckBox m_cbSelfInfo;
        private System.Windows.Forms.CheckBox m_cbShowInfo;
        private System.Windows.Forms.CheckBox m_cbShowTrails;
        private System.Windows.Forms.ComboBox m_cbMinZoomLevel;
        private System.Windows.Forms.ComboBox m_cbMaxZoomLevel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox m_cbPinCompass;
        private System.Windows.Forms.CheckBox m_cbEnableMapOverlay;
        private System.Windows.Forms.Button m_bLoadMap;
        private System.Windows.Forms.Button m_bLoadDirectory;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.PictureBox m_pbRingColor;
        private System.Windows.Forms.PictureBox m_pbDistanceTextColor;
        private System.Windows.Forms.PictureBox m_pbDOTTextColor;
        private System.Windows.Forms.Button m_bRingColor;
        private System.Windows.Forms.Button m_bDistanceTextColor;
        private System.Windows.Forms.Button m_bDOTTextColor;
        private System.Windows.Forms.Button m_bCurrentDOTColor;
        private System.Windows.Forms.PictureBox m_pbCurrentDotColor;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button m_bOutDatedDOTColor;
        private System.Windows.Forms.PictureBox m_pbOutdatedDotColor;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.PictureBox m_pbAgingDotColor;
        private System.Windows.Forms.Button m_bAgingDOTColor;
        private System.Windows.Forms.CheckBox m_cbBold;
        private System.Windows.Forms.Label label12;

        /// <summary>
        /// Preference page constructor.
        /// </summary>
        public SOLBENIAPreferences(EventHandler dirtyCallBack) {
            // The InitializeComponent() call is required for Windows Forms designer support.
            InitializeComponent();

            // DropDownList stops users typing free text, so each list's Text comes from its items.
            // The numeric parsing in the zoom validators and the LAT_LONG comparison rely on this.
            m_cbCoordinateSystem.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cbMaxZoomLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cbMinZoomLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cbZoomLevels.DropDownStyle = ComboBoxStyle.DropDownList;

            // The zoom lists must be filled before SelectedIndex is set below. The stored zoom
            // settings are positions in SOLBENIADisplayCtrl.ZoomLevels, not the zoom values themselves.
            for (int i = 0; i < SOLBENIADisplayCtrl.ZoomLevels.GetLength(0); i++) {
                m_cbZoomLevels.Items.Add(SOLBENIADisplayCtrl.ZoomLevels[i, 0]);
                m_cbMinZoomLevel.Items.Add(SOLBENIADisplayCtrl.ZoomLevels[i, 0]);
                m_cbMaxZoomLevel.Items.Add(SOLBENIADisplayCtrl.ZoomLevels[i, 0]);
            }

            // Selects the first coordinate entry so the list has a selection before the stored
            // choice is applied through Text below.
            m_cbCoordinateSystem.SelectedIndex = 0;

            // Get defaults
            m_cbAlerts.Checked = AppConfig.GetBoolVal("AudioAlertsEnabled", true);
            m_cbSelfInfo.Checked = AppConfig.GetBoolVal("ShowSelfInfoBox", true);
            m_cbShowInfo.Checked = AppConfig.GetBoolVal("ShowDOTInfo", false);
            if (AppConfig.GetBoolVal("LatLongCoordinateSystem", true))
            {
                m_cbCoordinateSystem.Text = LAT_LONG;
            }
            else
            {
                m_cbCoordinateSystem.Text = MGRS;
            }
            // Each stored value is an index into the list filled above. An index outside the list
            // makes SelectedIndex throw, and the default of 5 assumes at least six zoom levels.
            m_cbZoomLevels.SelectedIndex = AppConfig.GetIntegerVal("DefaultZoomLevel", 
                5);
            m_cbMaxZoomLevel.SelectedIndex = AppConfig.GetIntegerVal("MaxZoomLevel", 
                ConfigDefaults.MAX_ZOOM_LEVEL);
            m_cbMinZoomLevel.SelectedIndex = AppConfig.GetIntegerVal("MinZoomLevel", 
                0);

            // NumericUpDown.Value throws when outside Minimum..Maximum. The designer sets Maximum
            // to 25 and leaves Minimum at 0, so a stored track length must lie within 0 to 25.
            m_udTrackLength.Value = AppConfig.GetIntegerVal("TrackLength", 
                10);
            m_cbShowTrails.Checked = AppConfig.GetBoolVal("ShowDOTTracks", false);

            m_cbPinCompass.Checked = AppConfig.GetBoolVal("PinSOLBENIACompassToNorth", 
                false);

            m_cbEnableMapOverlay.Checked = AppConfig.GetBoolVal( "ShowSOLBENIAMap", 
                false);
            // Setting ShowSOLBENIAMap to true above raises CheckStateChanged, whose handler forces the
            // compass pin on. A false value raises no event, so the enable states are set here
            // directly for both cases.
            m_cbPinCompass.Enabled = !m_cbEnableMapOverlay.Checked;
            m_bLoadMap.Enabled = m_cbEnableMapOverlay.Checked;
            m_bLoadDirectory.Enabled = m_cbEnableMapOverlay.Checked;

            // Get initial value...
            string defaultPath = Environment.GetFolderPath( 
                Environment.SpecialFolder.Personal);

            m_MapPath = AppConfig.GetStringVal( "SOLBENIAMapPath", defaultPath + 
                "\\Jalvelin RF Communications\\Ground Force Tracker\\Images");
            m_DisplaySingleMap = AppConfig.GetBoolVal("SOLBENIASingleMap", false);
            m_DisplayTiledMap = AppConfig.GetBoolVal("SOLBENIATiledMap", true);
            m_DisplaySingleDynamicMap = AppConfig.GetBoolVal("SOLBENIASingleDynamicMap", 
                false);

            m_RingColorChanged = false;
            m_DistanceTextColorChanged = false;
            m_DOTTextColorChanged = false;

            // Colors are stored as the 32-bit integer from Color.ToArgb and rebuilt with
            // Color.FromArgb, so alpha round-trips too. These assignments overwrite the fixed
            // swatch colors set by the designer.
            this.m_pbRingColor.BackColor = Color.FromArgb(AppConfig.GetIntegerVal(
                "SOLBENIARingColor", ConfigDefaults.SOLBENIA_RING_COLOR));
            this.m_pbDistanceTextColor.BackColor = Color.FromArgb(AppConfig.GetIntegerVal(
                "SOLBENIADistanceTextColor", ConfigDefaults.SOLBENIA_DISTANCE_TEXT_COLOR));
            // Reads GFTDOTTextColor, the same key OnApply writes for this swatch.
            this.m_pbDOTTextColor.BackColor = Color.FromArgb(AppConfig.GetIntegerVal(
                "GFTDOTTextColor", ConfigDefaults.SOLBENIA_DOT_TEXT_COLOR));
            this.m_pbAgingDotColor.BackColor = Color.FromArgb(AppConfig.GetIntegerVal(
                "SOLBENIAAgingDOTColor", ConfigDefaults.SOLBENIA_AGING_DOT_COLOR));
            this.m_pbCurrentDotColor.BackColor = Color.FromArgb(AppConfig.GetIntegerVal(
                "SOLBENIACurrentDOTColor", ConfigDefaults.SOLBENIA_CURRENT_DOT_COLOR));
            this.m_pbOutdatedDotColor.BackColor = Color.FromArgb(AppConfig.GetIntegerVal(
                "SOLBENIAOutDatedDOTColor", ConfigDefaults.SOLBENIA_OUT_DATED_DOT_COLOR));

            this.m_cbBold.Checked = AppConfig.GetBoolVal("SOLBENIABoldText", false);

            ApplyChanges = new EventHandler(this.OnApply);
            // Assigned last on purpose. The value changes above fire the handlers wired in
            // InitializeComponent, and because the callback is still null at that point, loading
            // stored settings does not report the page as changed.
            this.m_eDirtyCallBack = dirtyCallBack;
        }

        /// <summary>
        /// Writes the controls back to AppConfig. Plain settings are saved first. The zoom choices
        /// are then checked and, on a conflict, replaced by the stored indices before being
        /// written. The map fields and any changed colors follow.
        /// </summary>
        private void OnApply(Object sender, EventArgs e)
        {
            AppConfig.SetBoolVal("AudioAlertsEnabled", m_cbAlerts.Checked);
            AppConfig.SetBoolVal("ShowSelfInfoBox", m_cbSelfInfo.Checked);
            AppConfig.SetBoolVal("ShowDOTInfo", m_cbShowInfo.Checked);
            // Saved as a single flag: true only when the list text equals LAT_LONG exactly,
            // otherwise MGRS is assumed.
            AppConfig.SetBoolVal("LatLongCoordinateSystem", 
                m_cbCoordinateSystem.Text.Equals(LAT_LONG, StringComparison.Ordinal));

            // The zoom checks compare the numeric zoom values shown in the lists, not their
            // indices. For example, min 8 with max 4 fails here, shows MinimumZoomTooSmall and
            // reloads all three lists from AppConfig. Each later check then runs on the reloaded
            // values, so it fails only if the stored values themselves conflict.
            if (!ValidateMinZoomAgainstMaxZoom())
            {
                MessageBox.Show(SOLBENIAPlugIn.RM.GetString("MinimumZoomTooSmall"));
                ResetZoomLevels();
            }

            if (!ValidateMaxZoomAgainstMinZoom())
            {
                MessageBox.Show(SOLBENIAPlugIn.RM.GetString("MaximumZoomTooLarge"));
                ResetZoomLevels();
            }

            // The default must lie between min and max inclusive; equality at either end passes.
            if (!ValidateDefaultZoomAgainstMinZoom())
            {
                MessageBox.Show(SOLBENIAPlugIn.RM.GetString("DefaultZoomInvalid"));
                ResetZoomLevels();
            }

            if (!ValidateDefaultZoomAgainstMaxZoom())
            {
                MessageBox.Show(SOLBENIAPlugIn.RM.GetString("DefaultZoomInvalid"));
                ResetZoomLevels();
            }

            // Indices, not zoom values, are stored, matching how the constructor and
            // ResetZoomLevels read them back.
            AppConfig.SetIntegerVal("DefaultZoomLevel", m_cbZoomLevels.SelectedIndex);
            AppConfig.SetIntegerVal("MaxZoomLevel", m_cbMaxZoomLevel.SelectedIndex);
            AppConfig.SetIntegerVal("MinZoomLevel", m_cbMinZoomLevel.SelectedIndex);
            // The control bounds the value to 0..25, so the conversion to int cannot overflow.
            AppConfig.SetIntegerVal("TrackLength", Convert.ToInt32(m_udTrackLength.Value));
            AppConfig.SetBoolVal("ShowDOTTracks", m_cbShowTrails.Checked);

            AppConfig.SetBoolVal("PinSOLBENIACompassToNorth", m_cbPinCompass.Checked);

            // The map path and mode are saved whether or not the overlay is enabled, so a path
            // picked earlier survives turning the overlay off.
            AppConfig.SetBoolVal("ShowSOLBENIAMap", m_cbEnableMapOverlay.Checked);
            AppConfig.SetStringVal("SOLBENIAMapPath", m_MapPath);
            AppConfig.SetBoolVal("SOLBENIASingleMap", m_DisplaySingleMap);
            AppConfig.SetBoolVal("SOLBENIATiledMap", m_DisplayTiledMap);
            AppConfig.SetBoolVal("SOLBENIASingleDynamicMap", m_DisplaySingleDynamicMap);

            // Only colors picked since construction are written; the rest keep whatever AppConfig
            // already holds.
            if (this.m_DOTTextColorChanged)
            {
                AppConfig.SetIntegerVal("GFTDOTTextColor", m_pbDOTTextColor.BackColor.ToArgb());
            }

            if (this.m_DistanceTextColorChanged)
            {
                AppConfig.SetIntegerVal("SOLBENIADistanceTextColor", m_pbDistanceTextColor.BackColor.ToArgb());
            }

            if (this.m_RingColorChanged)
            {
                AppConfig.SetIntegerVal("SOLBENIARingColor", m_pbRingColor.BackColor.ToArgb());
            }

            if (this.m_AgingDOTColorChanged)
            {
                AppConfig.SetIntegerVal("SOLBENIAAgingDOTColor", m_pbAgingDotColor.BackColor.ToArgb());
            }

            if (this.m_CurrentDOTColorChanged)
            {
                AppConfig.SetIntegerVal("SOLBENIACurrentDOTColor", m_pbCurrentDotColor.BackColor.ToArgb());
            }

            if (this.m_OutDatedDOTColorChanged)
            {
                AppConfig.SetIntegerVal("SOLBENIAOutDatedDOTColor", m_pbOutdatedDotColor.BackColor.ToArgb());
            }

            AppConfig.SetBoolVal("SOLBENIABoldText", m_cbBold.Checked);
        }

        /// <summary>
        /// This handler and the similar ones below only forward the original sender and args to the
        /// host's dirty callback, when one was given.
        /// </summary>
        private void m_cbAlerts_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        private void m_cbCoordinateSystem_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        private void m_cbZoomLevels_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        private void m_cbSelfInfo_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        private void m_cbShowInfo_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        private void m_udTrackLength_ValueChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        private void m_cbShowTrails_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        /// <summary>
        /// Combined zoom rule: max strictly above min, and default within them inclusive. For
        /// example, min 2, max 2, default 2 fails because max must exceed min.
        /// </summary>
        private bool ValidateZooms()
        {
            int minZoom = Convert.ToInt32(m_cbMinZoomLevel.Text);
            int maxZoom = Convert.ToInt32(m_cbMaxZoomLevel.Text);
            int defaultZoom = Convert.ToInt32(m_cbZoomLevels.Text);

            bool zoomsValid = false;
            
            if ( maxZoom > minZoom &&
                 defaultZoom >= minZoom &&
                 defaultZoom <= maxZoom)
            {
                zoomsValid = true;
            }

            return zoomsValid;
        }

        private void m_cbEnableMapOverlay_CheckStateChanged(object sender, EventArgs e)
        {
            // If it's on, the overlay is only going to be on the pinned-to-north compass.
            if (m_cbEnableMapOverlay.Checked)
            {
                // Checking the pin raises its own CheckStateChanged when it was unchecked, so one
                // click here can reach the dirty callback twice.
                m_cbPinCompass.Checked = true;
                m_cbPinCompass.Enabled = false;
                m_bLoadDirectory.Enabled = true;
                m_bLoadMap.Enabled = true;
            }
            else
            {
                // Turning the overlay off leaves the pin as it was; only its lock is lifted.
                m_cbPinCompass.Enabled = true;
                m_bLoadDirectory.Enabled = false;
                m_bLoadMap.Enabled = false;
            }

            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        /// <summary>
        /// Picking an existing file switches to single-map mode. On cancel, the overlay is
        /// unchecked only if the current path no longer points at a file or folder. Through
        /// m_cbEnableMapOverlay_CheckStateChanged, unchecking it also disables both load buttons.
        /// </summary>
        private void m_bLoadMap_Click(object sender, EventArgs e)
        {
            GeoImageFileBrowserDialog dlg = 
                new GeoImageFileBrowserDialog(m_MapPath, m_bLoadMap.Text);

            // A result that is not a file on disk is handled like a cancel.
            if (dlg.ShowDialog() == DialogResult.OK &&
                File.Exists(dlg.SelectedFile))
            {
                m_MapPath = dlg.SelectedFile;
                m_DisplaySingleMap = true;
                m_DisplayTiledMap = false;
                m_DisplaySingleDynamicMap = false;

                if (m_eDirtyCallBack != null)
                {
                    m_eDirtyCallBack(sender, e);
                }
            }
            else if (!Directory.Exists(m_MapPath) && 
                !File.Exists(m_MapPath))
            {
                m_cbEnableMapOverlay.Checked = false;
            }

            // Runs on every way out of the handler, whether or not a new map was chosen.
            MapHandler.DisposeMaps();
        }

        /// <summary>
        /// Lets the user pick a tile folder, which switches to tiled mode. Cancel follows the same
        /// fallback as the file dialog.
        /// </summary>
        private void m_bLoadDirectory_Click(object sender, EventArgs e)
        {
            GeoImageFolderBrowser dlg = 
                new GeoImageFolderBrowser(m_bLoadDirectory.Text);

            // The starting folder falls back from the stored path, to its parent, to its root. For
            // example, the file C:\Maps\area.tif gives C:\Maps if that folder exists, otherwise
            // C:\.
            if (Directory.Exists(m_MapPath))
            {
                dlg.PathSpec = m_MapPath;
            }
            else
            {
                // see if the path has a directory in it.
                string path = Path.GetDirectoryName(m_MapPath);

                if (Directory.Exists(path))
                {
                    dlg.PathSpec = path;
                }
                else
                {
                    // Just use the path root
                    dlg.PathSpec = Path.GetPathRoot(m_MapPath);
                }
            }

            if (DialogResult.OK == dlg.ShowDialog())
            {
                string newPath = dlg.PathSpec;

                // Add a trailing slash if necessary.
                if (!newPath.EndsWith("\\"))
                {
                    newPath += "\\";
                }

                m_MapPath = newPath;
                // Choosing a folder always means tiled mode, replacing any earlier single-map
                // choice.
                m_DisplaySingleMap = false;
                m_DisplayTiledMap = true;
                m_DisplaySingleDynamicMap = false;

                if (m_eDirtyCallBack != null)
                {
                    m_eDirtyCallBack(sender, e);
                }
            }
            else if (!Directory.Exists(m_MapPath) && 
                !File.Exists(m_MapPath))
            {
                m_cbEnableMapOverlay.Checked = false;
            }

            // Called after either outcome, matching m_bLoadMap_Click.
            MapHandler.DisposeMaps();
        }

        private void m_cbMinZoomLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        private void m_cbMaxZoomLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        private void m_cbPinCompass_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        /// <summary>
        /// Seeds the picker with the current swatch. Only an OK result updates the swatch, sets the
        /// changed flag and notifies the host. The other five color handlers follow the same
        /// pattern with their own swatch and flag.
        /// </summary>
        private void m_bRingColor_Click(object sender, EventArgs e)
        {
            ColorPickDialog cpd = new ColorPickDialog();
            cpd.SelectedColor = m_pbRingColor.BackColor;

            if (cpd.ShowDialog() == DialogResult.OK)
            {
                m_pbRingColor.BackColor = ((ColorPickDialog)cpd).SelectedColor;
                m_RingColorChanged = true;

                if (m_eDirtyCallBack != null)
                {
                    m_eDirtyCallBack(sender, e);
                }
            }
        }

        private void m_bDistanceTextColor_Click(object sender, EventArgs e)
        {
            ColorPickDialog cpd = new ColorPickDialog();
            cpd.SelectedColor = m_pbDistanceTextColor.BackColor;

            if (cpd.ShowDialog() == DialogResult.OK)
            {
                m_pbDistanceTextColor.BackColor = ((ColorPickDialog)cpd).SelectedColor;
                m_DistanceTextColorChanged = true;

                if (m_eDirtyCallBack != null)
                {
                    m_eDirtyCallBack(sender, e);
                }
            }
        }

        private void m_bDOTTextColor_Click(object sender, EventArgs e)
        {
            ColorPickDialog cpd = new ColorPickDialog();
            cpd.SelectedColor = m_pbDOTTextColor.BackColor;

            if (cpd.ShowDialog() == DialogResult.OK)
            {
                m_pbDOTTextColor.BackColor = ((ColorPickDialog)cpd).SelectedColor;
                m_DOTTextColorChanged = true;

                if (m_eDirtyCallBack != null)
                {
                    m_eDirtyCallBack(sender, e);
                }
            }
        }

        private void m_bCurrentDOTColor_Click(object sender, System.EventArgs e)
        {
            ColorPickDialog cpd = new ColorPickDialog();
            cpd.SelectedColor = m_pbCurrentDotColor.BackColor;

            if (cpd.ShowDialog() == DialogResult.OK)
            {
                m_pbCurrentDotColor.BackColor = ((ColorPickDialog)cpd).SelectedColor;
                m_CurrentDOTColorChanged = true;

                if (m_eDirtyCallBack != null)
                {
                    m_eDirtyCallBack(sender, e);
                }
            }
        }

        private void m_bAgingDOTColor_Click(object sender, System.EventArgs e)
        {
            ColorPickDialog cpd = new ColorPickDialog();
            cpd.SelectedColor = m_pbAgingDotColor.BackColor;

            if (cpd.ShowDialog() == DialogResult.OK)
            {
                m_pbAgingDotColor.BackColor = ((ColorPickDialog)cpd).SelectedColor;
                m_AgingDOTColorChanged = true;

                if (m_eDirtyCallBack != null)
                {
                    m_eDirtyCallBack(sender, e);
                }
            }
        }

        private void m_bOutDatedDOTColor_Click(object sender, System.EventArgs e)
        {
            ColorPickDialog cpd = new ColorPickDialog();
            cpd.SelectedColor = m_pbOutdatedDotColor.BackColor;

            if (cpd.ShowDialog() == DialogResult.OK)
            {
                m_pbOutdatedDotColor.BackColor = ((ColorPickDialog)cpd).SelectedColor;
                m_OutDatedDOTColorChanged = true;

                if (m_eDirtyCallBack != null)
                {
                    m_eDirtyCallBack(sender, e);
                }
            }
        }

        private void m_cbBold_CheckStateChanged(object sender, System.EventArgs e)
        {
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        /// <summary>
        /// Parses the zoom values from each list's text. Min equal to max fails, so the range must
        /// span at least two levels.
        /// </summary>
        private bool ValidateMinZoomAgainstMaxZoom()
        {
            bool valid = true;
            int minZoom = Convert.ToInt32(m_cbMinZoomLevel.Text);
            int maxZoom = Convert.ToInt32(m_cbMaxZoomLevel.Text);

            valid = minZoom < maxZoom;
            return valid;
        }

        /// <summary>
        /// Applies the same min-below-max test. In OnApply it runs after any reset triggered by the
        /// check before it.
        /// </summary>
        private bool ValidateMaxZoomAgainstMinZoom()
        {
            bool valid = true;
            int minZoom = Convert.ToInt32(m_cbMinZoomLevel.Text);
            int maxZoom = Convert.ToInt32(m_cbMaxZoomLevel.Text);

            valid = minZoom < maxZoom;
            return valid;
        }

        /// <summary>
        /// Passes when the default equals min, for example both at 3.
        /// </summary>
        private bool ValidateDefaultZoomAgainstMinZoom()
        {
            bool valid = true;
            int minZoom = Convert.ToInt32(m_cbMinZoomLevel.Text);
            int defaultZoom = Convert.ToInt32(m_cbZoomLevels.Text);

            valid = defaultZoom >= minZoom;
            return valid;
        }

        /// <summary>
        /// Passes when the default equals max; only a default above max fails.
        /// </summary>
        private bool ValidateDefaultZoomAgainstMaxZoom()
        {
            bool valid = true;
            int maxZoom = Convert.ToInt32(m_cbMaxZoomLevel.Text);
            int defaultZoom = Convert.ToInt32(m_cbZoomLevels.Text);

            valid = defaultZoom <= maxZoom;
            return valid;
        }

        /// <summary>
        /// Reloads all three lists from the stored indices, using the same defaults as the
        /// constructor. Any index that actually changes raises SelectedIndexChanged, and since the
        /// callback is set by now, the page can be reported dirty again.
        /// </summary>
        private void ResetZoomLevels()
        {
            m_cbZoomLevels.SelectedIndex = AppConfig.GetIntegerVal("DefaultZoomLevel",
                5);
            m_cbMaxZoomLevel.SelectedIndex = AppConfig.GetIntegerVal("MaxZoomLevel",
                ConfigDefaults.MAX_ZOOM_LEVEL);
            m_cbMinZoomLevel.SelectedIndex = AppConfig.GetIntegerVal("MinZoomLevel",
                0);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The components container is released only on an explicit Dispose, not from a
            // finalizer; base cleanup runs in both cases.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = 
                new System.ComponentModel.ComponentResourceManager(typeof(SOLBENIAPreferences));

            this.m_cbAlerts = new System.Windows.Forms.CheckBox();
            this.m_cbCoordinateSystem = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_udTrackLength = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.m_cbZoomLevels = new System.Windows.Forms.ComboBox();
            this.m_cbSelfInfo = new System.Windows.Forms.CheckBox();
            this.m_cbShowInfo = new System.Windows.Forms.CheckBox();
            this.m_cbShowTrails = new System.Windows.Forms.CheckBox();
            this.m_cbMinZoomLevel = new System.Windows.Forms.ComboBox();
            this.m_cbMaxZoomLevel = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.m_cbPinCompass = new System.Windows.Forms.CheckBox();
            this.m_cbEnableMapOverlay = new System.Windows.Forms.CheckBox();
            this.m_bLoadMap = new System.Windows.Forms.Button();
            this.m_bLoadDirectory = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.m_pbRingColor = new System.Windows.Forms.PictureBox();
            this.m_pbDistanceTextColor = new System.Windows.Forms.PictureBox();
            this.m_pbDOTTextColor = new System.Windows.Forms.PictureBox();
            this.m_bRingColor = new System.Windows.Forms.Button();
            this.m_bDistanceTextColor = new System.Windows.Forms.Button();
            this.m_bDOTTextColor = new System.Windows.Forms.Button();
            this.m_bCurrentDOTColor = new System.Windows.Forms.Button();
            this.m_pbCurrentDotColor = new System.Windows.Forms.PictureBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.m_bOutDatedDOTColor = new System.Windows.Forms.Button();
            this.m_pbOutdatedDotColor = new System.Windows.Forms.PictureBox();
            this.label10 = new System.Windows.Forms.Label();
            this.m_pbAgingDotColor = new System.Windows.Forms.PictureBox();
            this.m_bAgingDOTColor = new System.Windows.Forms.Button();
            this.m_cbBold = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_cbAlerts
            // 
            this.m_cbAlerts.Checked = true;
            this.m_cbAlerts.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.m_cbAlerts, "m_cbAlerts");
            this.m_cbAlerts.Name = "m_cbAlerts";
            this.m_cbAlerts.CheckStateChanged += new System.EventHandler(this.m_cbAlerts_CheckStateChanged);
            // 
            // m_cbCoordinateSystem
            // 
            this.m_cbCoordinateSystem.Items.Add(resources.GetString("m_cbCoordinateSystem.Items"));
            this.m_cbCoordinateSystem.Items.Add(resources.GetString("m_cbCoordinateSystem.Items1"));
            resources.ApplyResources(this.m_cbCoordinateSystem, "m_cbCoordinateSystem");
            this.m_cbCoordinateSystem.Name = "m_cbCoordinateSystem";
            this.m_cbCoordinateSystem.SelectedIndexChanged += new System.EventHandler(this.m_cbCoordinateSystem_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_udTrackLength
            // 
            resources.ApplyResources(this.m_udTrackLength, "m_udTrackLength");
            this.m_udTrackLength.Maximum = new System.Decimal(new int[] {
                                                                            25,
                                                                            0,
                                                                            0,
                                                                            0});
            this.m_udTrackLength.Name = "m_udTrackLength";
            this.m_udTrackLength.Value = new System.Decimal(new int[] {
                                                                          10,
                                                                          0,
                                                                          0,
                                                                          0});
            this.m_udTrackLength.ValueChanged += new System.EventHandler(this.m_udTrackLength_ValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_cbZoomLevels
            // 
            resources.ApplyResources(this.m_cbZoomLevels, "m_cbZoomLevels");
            this.m_cbZoomLevels.Name = "m_cbZoomLevels";
            this.m_cbZoomLevels.SelectedIndexChanged += new System.EventHandler(this.m_cbZoomLevels_SelectedIndexChanged);
            // 
            // m_cbSelfInfo
            // 
            this.m_cbSelfInfo.Checked = true;
            this.m_cbSelfInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.m_cbSelfInfo, "m_cbSelfInfo");
            this.m_cbSelfInfo.Name = "m_cbSelfInfo";
            this.m_cbSelfInfo.CheckStateChanged += new System.EventHandler(this.m_cbSelfInfo_CheckStateChanged);
            // 
            // m_cbShowInfo
            // 
            resources.ApplyResources(this.m_cbShowInfo, "m_cbShowInfo");
            this.m_cbShowInfo.Name = "m_cbShowInfo";
            this.m_cbShowInfo.CheckStateChanged += new System.EventHandler(this.m_cbShowInfo_CheckStateChanged);
            // 
            // m_cbShowTrails
            // 
            resources.ApplyResources(this.m_cbShowTrails, "m_cbShowTrails");
            this.m_cbShowTrails.Name = "m_cbShowTrails";
            this.m_cbShowTrails.CheckStateChanged += new System.EventHandler(this.m_cbShowTrails_CheckStateChanged);
            // 
            // m_cbMinZoomLevel
            // 
            resources.ApplyResources(this.m_cbMinZoomLevel, "m_cbMinZoomLevel");
            this.m_cbMinZoomLevel.Name = "m_cbMinZoomLevel";
            this.m_cbMinZoomLevel.SelectedIndexChanged += new System.EventHandler(this.m_cbMinZoomLevel_SelectedIndexChanged);
            // 
            // m_cbMaxZoomLevel
            // 
            resources.ApplyResources(this.m_cbMaxZoomLevel, "m_cbMaxZoomLevel");
            this.m_cbMaxZoomLevel.Name = "m_cbMaxZoomLevel";
            this.m_cbMaxZoomLevel.SelectedIndexChanged += new System.EventHandler(this.m_cbMaxZoomLevel_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_cbPinCompass
            // 
            resources.ApplyResources(this.m_cbPinCompass, "m_cbPinCompass");
            this.m_cbPinCompass.Name = "m_cbPinCompass";
            this.m_cbPinCompass.CheckStateChanged += new System.EventHandler(this.m_cbPinCompass_CheckStateChanged);
            // 
            // m_cbEnableMapOverlay
            // 
            resources.ApplyResources(this.m_cbEnableMapOverlay, "m_cbEnableMapOverlay");
            this.m_cbEnableMapOverlay.Name = "m_cbEnableMapOverlay";
            this.m_cbEnableMapOverlay.CheckStateChanged += new System.EventHandler(this.m_cbEnableMapOverlay_CheckStateChanged);
            // 
            // m_bLoadMap
            // 
            resources.ApplyResources(this.m_bLoadMap, "m_bLoadMap");
            this.m_bLoadMap.Name = "m_bLoadMap";
            this.m_bLoadMap.Click += new System.EventHandler(this.m_bLoadMap_Click);
            // 
            // m_bLoadDirectory
            // 
            resources.ApplyResources(this.m_bLoadDirectory, "m_bLoadDirectory");
            this.m_bLoadDirectory.Name = "m_bLoadDirectory";
            this.m_bLoadDirectory.Click += new System.EventHandler(this.m_bLoadDirectory_Click);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // m_pbRingColor
            // 
            this.m_pbRingColor.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.m_pbRingColor, "m_pbRingColor");
            this.m_pbRingColor.Name = "m_pbRingColor";
            // 
            // m_pbDistanceTextColor
            // 
            this.m_pbDistanceTextColor.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.m_pbDistanceTextColor, "m_pbDistanceTextColor");
            this.m_pbDistanceTextColor.Name = "m_pbDistanceTextColor";
            // 
            // m_pbDOTTextColor
            // 
            this.m_pbDOTTextColor.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.m_pbDOTTextColor, "m_pbDOTTextColor");
            this.m_pbDOTTextColor.Name = "m_pbDOTTextColor";
            // 
            // m_bRingColor
            // 
            resources.ApplyResources(this.m_bRingColor, "m_bRingColor");
            this.m_bRingColor.Name = "m_bRingColor";
            this.m_bRingColor.Click += new System.EventHandler(this.m_bRingColor_Click);
            // 
            // m_bDistanceTextColor
            // 
            resources.ApplyResources(this.m_bDistanceTextColor, "m_bDistanceTextColor");
            this.m_bDistanceTextColor.Name = "m_bDistanceTextColor";
            this.m_bDistanceTextColor.Click += new System.EventHandler(this.m_bDistanceTextColor_Click);
            // 
            // m_bDOTTextColor
            // 
            resources.ApplyResources(this.m_bDOTTextColor, "m_bDOTTextColor");
            this.m_bDOTTextColor.Name = "m_bDOTTextColor";
            this.m_bDOTTextColor.Click += new System.EventHandler(this.m_bDOTTextColor_Click);
            // 
            // m_bCurrentDOTColor
            // 
            resources.ApplyResources(this.m_bCurrentDOTColor, "m_bCurrentDOTColor");
            this.m_bCurrentDOTColor.Name = "m_bCurrentDOTColor";
            this.m_bCurrentDOTColor.Click += new System.EventHandler(this.m_bCurrentDOTColor_Click);
            // 
            // m_pbCurrentDotColor
            // 
            this.m_pbCurrentDotColor.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.m_pbCurrentDotColor, "m_pbCurrentDotColor");
            this.m_pbCurrentDotColor.Name = "m_pbCurrentDotColor";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // m_bOutDatedDOTColor
            // 
            resources.ApplyResources(this.m_bOutDatedDOTColor, "m_bOutDatedDOTColor");
            this.m_bOutDatedDOTColor.Name = "m_bOutDatedDOTColor";
            this.m_bOutDatedDOTColor.Click += new System.EventHandler(this.m_bOutDatedDOTColor_Click);
            // 
            // m_pbOutdatedDotColor
            // 
            this.m_pbOutdatedDotColor.BackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.m_pbOutdatedDotColor, "m_pbOutdatedDotColor");
            this.m_pbOutdatedDotColor.Name = "m_pbOutdatedDotColor";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // m_pbAgingDotColor
            // 
            this.m_pbAgingDotColor.BackColor = System.Drawing.Color.DarkSalmon;
            resources.ApplyResources(this.m_pbAgingDotColor, "m_pbAgingDotColor");
            this.m_pbAgingDotColor.Name = "m_pbAgingDotColor";
            // 
            // m_bAgingDOTColor
            // 
            resources.ApplyResources(this.m_bAgingDOTColor, "m_bAgingDOTColor");
            this.m_bAgingDOTColor.Name = "m_bAgingDOTColor";
            this.m_bAgingDOTColor.Click += new System.EventHandler(this.m_bAgingDOTColor_Click);
            // 
            // m_cbBold
            // 
            resources.ApplyResources(this.m_cbBold, "m_cbBold");
            this.m_cbBold.Name = "m_cbBold";
            this.m_cbBold.CheckStateChanged += new System.EventHandler(this.m_cbBold_CheckStateChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // SOLBENIAPreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.label12);
            this.Controls.Add(this.m_cbBold);
            this.Controls.Add(this.m_bAgingDOTColor);
            this.Controls.Add(this.m_pbAgingDotColor);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.m_bOutDatedDOTColor);
            this.Controls.Add(this.m_pbOutdatedDotColor);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.m_bCurrentDOTColor);
            this.Controls.Add(this.m_pbCurrentDotColor);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.m_bDOTTextColor);
            this.Controls.Add(this.m_bDistanceTextColor);
            this.Controls.Add(this.m_bRingColor);
            this.Controls.Add(this.m_pbDOTTextColor);
            this.Controls.Add(this.m_pbDistanceTextColor);
            this.Controls.Add(this.m_pbRingColor);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.m_bLoadDirectory);
            this.Controls.Add(this.m_bLoadMap);
            this.Controls.Add(this.m_cbEnableMapOverlay);
            this.Controls.Add(this.m_cbPinCompass);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.m_cbMaxZoomLevel);
            this.Controls.Add(this.m_cbMinZoomLevel);
            this.Controls.Add(this.m_cbShowTrails);
            this.Controls.Add(this.m_cbShowInfo);
            this.Controls.Add(this.m_cbSelfInfo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_cbZoomLevels);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_udTrackLength);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_cbCoordinateSystem);
            this.Controls.Add(this.m_cbAlerts);
            this.Name = "SOLBENIAPreferences";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
