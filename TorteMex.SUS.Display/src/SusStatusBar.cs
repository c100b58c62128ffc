/*
 * Renders a white status bar that shows the current radio's net name, role id, medic beacon, GPS
 * fix with satellite count, transmit/receive state and battery level, plus a home hot spot at the
 * left. Resize computes one layout rectangle per element, and Paint draws each element into its
 * rectangle from the state fields. The state fields are filled from the RadioManager's current
 * radio: first by synchronous status queries in UpdateDisplay, then by asynchronous
 * RadioStatusUpdate pushes, which redraw only the rectangle that changed. The constructor
 * subscribes to the manager's list updates, and each list update detaches the old radio before
 * attaching the current one. A single click starts a 500 ms timer whose tick requests Up
 * navigation; a double click stops that timer and requests Home navigation instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Imaging;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Interfaces;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// User Control that represents the status bar located on the bottom of the screen.
    /// Important: This control uses the static "RadioManager", which MUST be initialized before use.
    /// </summary>
    public partial class SusStatusBar : UserControl, IContentWindowLoader, INavigater
    {
        /// <summary>
        /// Defaults that ApplyRadioData and ClearRadioData write back into the state fields before,
        /// or instead of, real radio data.
        /// </summary>
        private readonly string DefaultRoleId = String.Empty;
        private readonly string DefaultNetName = String.Empty;
        private const bool DefaultRadioTransmitting = false;
        private const bool DefaultRadioReceiving = false;
        private const int DefaultBatteryLevel = 0;
        private const bool DefaultMedicBeacon = false;
        private const bool DefaultPrivilegedMode = true;
        private const bool DefaultGpsFixGood = false;
        private const int DefaultNumberOfSatellites = 0;

        /// <summary>
        /// Fractions of the control width used by StatusBarResize. The hot spot (0.15), net name
        /// (0.55) and medic beacon (0.1) add up to 0.8, which is where the tx/rx column starts;
        /// battery starts at 0.9 and fills the rest, so the columns cover the full width. The role
        /// id shares the net name column, below it.
        /// </summary>
        private const double RelativeHotSpotWidth = 0.15;
        private const double RelativeNetNameWidth = 0.55;
        private const double RelativeRoleIDWidth = 0.55;
        private const double RelativePrivilegedModeIndicatorWidth = 0.1;
        private const double RelativeGpsStatusIndicatorWidth = 0.1;
        private const double RelativeMedicBeaconWidth = 0.1;
        private const double RelativeTxRxIndicatorWidth = 0.1;
        private const double RelativeBatteryMeterWidth = 0.1;

        /// <summary>
        /// Thickness of the top separator line in pixels; the element rectangles start this far
        /// down so they do not paint over it.
        /// </summary>
        private const int SeparatorWidth = 1;

        /// <summary>
        /// Computed only in StatusBarResize and read by the Draw methods and by the targeted
        /// Invalidate calls in RadioStatusUpdate; they stay empty until the first resize.
        /// </summary>
        private System.Drawing.Rectangle hotSpotRectangle;
        private System.Drawing.Rectangle netNameRectangle;
        private System.Drawing.Rectangle roleIdRectangle;
        private System.Drawing.Rectangle medicBeaconRectangle;
        private System.Drawing.Rectangle privilegedModeIndicatorRectangle;
        private System.Drawing.Rectangle gpsStatusIndicatorRectangle;
        private System.Drawing.Rectangle txRxIndicatorRectangle;
        private System.Drawing.Rectangle batteryRectangle;

        /// <summary>
        /// Display state written by ApplyRadioData, RadioStatusUpdate and ClearRadioData, and read
        /// only when painting. numberOfSatellites is set to -1 when a GPS status is missing or
        /// invalid, and it is drawn as that number.
        /// </summary>
        private string currentNetName;
        private string currentRoleId;
        private bool medicBeaconEnabled;
        private bool inPrivilegedMode;
        private bool radioTransmitting;
        private bool radioReceiving;
        private int currentBatteryChargePercentage;
        private bool gpsFixGood;
        private int numberOfSatellites;

        /// <summary>
        /// A 10-pixel strip at the right edge split into top and bottom halves, recomputed on every
        /// resize.
        /// </summary>
        private System.Drawing.Rectangle addBounds;
        private System.Drawing.Rectangle remBounds;
        /// <summary>
        /// Shared by every image draw. Each Draw method resets its color key just before DrawImage,
        /// so each image makes its own top-left color transparent.
        /// </summary>
        private ImageAttributes imageAttributes;
        /// <summary>
        /// Fetched when the field is initialized, so the manager must already exist when the
        /// control is constructed.
        /// </summary>
        private RadioManager radioManager = RadioManager.GetInstance();
        /// <summary>
        /// Held in a field so that Dispose can unsubscribe the same delegate instance the
        /// constructor added.
        /// </summary>
        private EventHandler<RadioListUpdateEventArgs> radioListHandler;
        /// <summary>
        /// The radio whose RadioStatusUpdate event this control is subscribed to, or null.
        /// UpdateDisplay keeps it so it can unsubscribe before switching radios.
        /// </summary>
        private SPRRadio statusRadio;

        #region Public Events
        /// <summary>
        /// This Navigation Event is raised when the status bar requests Navigation to the Parent Page or the Home Page.
        /// </summary>
        public event EventHandler<NavigationRequestEventArgs> NavigationRequested;
        public event EventHandler<LoadContentWindowEventArgs> LoadItem;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SusStatusBar()
        {
            // Must run first: it creates the click timer and wires the Paint, Resize, Click and
            // DoubleClick handlers used below.
            InitializeComponent();

            this.imageAttributes = new ImageAttributes();
            this.inPrivilegedMode = true;
            // Loads the initial radio state before list updates are subscribed, so the first paint
            // already shows data or an error message.
            UpdateDisplay();
            radioListHandler = new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
            radioManager.ListUpdate += radioListHandler;
        }

        /// <summary>
        /// Handles a change in the RadioManager radio list. Marshals the call onto the
        /// UI thread when needed and then calls UpdateDisplay to process the new data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            // ListUpdate can be raised off the UI thread. BeginInvoke queues the same handler on
            // the UI thread without blocking the caller, and that second call takes the else
            // branch.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate), new object[] { sender, e } );
            }
            else
            {
                this.UpdateDisplay();
            }
        }

        #region DrawMethods
        /// <summary>
        /// Invokes Sub-Draw Methods for Each of the Statusbar Elements.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StatusBarPaint(object sender, PaintEventArgs e)
        {
            // Elements are painted in this order on each Paint, so the hot spot image is drawn
            // last, over anything beneath it.
            DrawSeparatorLine(e.Graphics);
            DrawNetName(e.Graphics);
            DrawRoleId(e.Graphics);
            DrawMedicBeacon(e.Graphics);
            DrawGpsIndicator(e.Graphics);
            DrawTxRxIndicator(e.Graphics);
            DrawBatteryLevel(e.Graphics);
            DrawHotSpot(e.Graphics);
        }

        /// <summary>
        /// This Draw Method Calculates the Rectangles needed by the drawn Status Bar Elements.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StatusBarResize(object sender, EventArgs e)
        {
            // For example, at a size of 320x30 the hot spot is 48x29 and sits at (0,1), just below
            // the 1-pixel separator.
            hotSpotRectangle.Size = new Size((int)(this.Width * RelativeHotSpotWidth), (this.Height - SeparatorWidth));
            hotSpotRectangle.Location = new Point(0, SeparatorWidth);

            // With 320x30: x=48, y=(int)3.6=3, width 176, height (int)(29*0.5)=14, giving the
            // upper line of text.
            netNameRectangle = new Rectangle(
                            hotSpotRectangle.Width,
                            (int)(this.Height * 0.12),
                            (int)(this.Width * RelativeNetNameWidth),
                            (int)((this.Height - SeparatorWidth) * 0.5));

            // With 320x30: y=(int)(3.6+14)=17, width 176, height 30-14=16, giving a second text
            // line directly under the net name.
            roleIdRectangle = new Rectangle(
                hotSpotRectangle.Width,
                (int)(this.Height * 0.12 + netNameRectangle.Height),
                (int)(this.Width * RelativeRoleIDWidth),
                this.Height - netNameRectangle.Height);

            // Starts right after the text column; with 320x30 that is x=224, y=1, size 32x14, the
            // top half of its column.
            medicBeaconRectangle = new Rectangle(
                hotSpotRectangle.Width + netNameRectangle.Width,
                SeparatorWidth,
                (int)(this.Width * RelativeMedicBeaconWidth),
                (int)((this.Height - SeparatorWidth) / 2));

            // Placed below the medic beacon (y=15 with 320x30), in the bottom half of the same
            // column.
            privilegedModeIndicatorRectangle = new Rectangle(
                medicBeaconRectangle.Location.X,
                medicBeaconRectangle.Bottom,
                (int)(this.Width * RelativePrivilegedModeIndicatorWidth),
                (int)((this.Height - SeparatorWidth) / 2));

            // Occupies the same rectangle as the privileged mode indicator: the bottom half under
            // the medic beacon.
            gpsStatusIndicatorRectangle = new Rectangle(
                medicBeaconRectangle.Location.X,
                medicBeaconRectangle.Bottom,
                (int)(this.Width * RelativeGpsStatusIndicatorWidth),
                (int)((this.Height - SeparatorWidth) / 2));

            // Fixed at 80% of the width, full height below the separator; with 320x30 this is
            // x=256, 32x29.
            txRxIndicatorRectangle = new Rectangle(
                (int)(this.Width * 0.8),
                SeparatorWidth,
                (int)(this.Width * RelativeTxRxIndicatorWidth),
                (int)((this.Height - SeparatorWidth)));

            // Last column at 90% of the width; with 320x30 this is x=288, 32x29.
            batteryRectangle = new Rectangle(
                (int)(this.Width * 0.9),
                SeparatorWidth,
                (int)(this.Width * RelativeBatteryMeterWidth),
                (int)(this.Height - SeparatorWidth));

            const int addremsize = 10;
            // With Width 320 this is 310, so both bounds are 9 pixels wide (320-310-1). addBounds
            // covers the top half and remBounds the bottom half.
            int addremposition = this.Width - addremsize;

            addBounds = new Rectangle(addremposition, 1, this.Width - addremposition - 1, this.Height/2);
            remBounds = new Rectangle(addremposition, this.Height/2 + 1, this.Width - addremposition - 1, this.Height/2 - 1);

            // Repaints everything, since every rectangle may have moved.
            this.Invalidate();
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Click Event Handler.
        /// Note: Because the Double Click Event Also raises a single click event, we NEED this timer stuff.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SUSStatusBarClick(object sender, EventArgs e)
        {
            // Only arms the 500 ms timer. Up navigation happens in the tick unless a double click
            // disables the timer first.
            statusBarClickTimer.Enabled = true;
        }

        /// <summary>
        /// Double Click Event Handler.
        /// Because a Double Click raises a single click event, we also need to disable the Click Timer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SUSStatusBarDoubleClick(object sender, EventArgs e)
        {
            // A double click is preceded by a click that armed the timer. Disabling it here,
            // within the interval, cancels that pending Up request, so only Home is raised.
            statusBarClickTimer.Enabled = false;

            // Skipped when nobody has subscribed; raising a null event would throw.
            if (NavigationRequested != null)
            {
                NavigationRequested(this, new NavigationRequestEventArgs(NavigationLocation.Home));
            }
        }
        #endregion

        private void StatusBarClickTimerTick(object sender, EventArgs e)
        {
            // Disabled first so each click yields a single tick and a single Up request.
            statusBarClickTimer.Enabled = false;
            
            if (NavigationRequested != null)
            {
                NavigationRequested(this, new NavigationRequestEventArgs(NavigationLocation.Up));
            }
        }

        /// <summary>
        /// Handles status pushed by the subscribed radio. Each case parses its XML response, and
        /// only a valid response changes the fields for that element and invalidates just that
        /// element's rectangle.
        /// </summary>
        private void RadioStatusUpdate(object sender, RadioStatusEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<RadioStatusEventArgs>(RadioStatusUpdate), new Object[] { sender, e });
                // The return keeps the body on the UI thread only; the queued call repeats the
                // check and falls through.
                return;
            }
            
            RadioManager rm = RadioManager.GetInstance();
            // Pushes that arrive while the manager's radio list is invalid are ignored and leave
            // the display unchanged.
            if (rm.RadiosValid)
            {
                switch (e.StatusType)
                {
                    case StatusRequestType.BatteryStatus:
                        BatteryStatusResponse batteryResponse = new BatteryStatusResponse(e.StatusResponse);
                        if (batteryResponse.IsValid())
                        {
                            this.currentBatteryChargePercentage = batteryResponse.GetBatteryLevel();
                            this.Invalidate(batteryRectangle);
                        }
                        break;
                    case StatusRequestType.InfoStatus:
                        InfoStatusResponse infoResponse = new InfoStatusResponse(e.StatusResponse);
                        if (infoResponse.IsValid())
                        {
                            this.radioReceiving = infoResponse.RxStatus;
                            this.radioTransmitting = infoResponse.TxStatus;
                            this.Invalidate(txRxIndicatorRectangle);
                        }
                        break;
                    case StatusRequestType.MissionStatus:
                        MissionStatusResponse missionResponse = new MissionStatusResponse(e.StatusResponse);
                        if (missionResponse.IsValid())
                        {
                            this.currentRoleId = missionResponse.RoleID;
                            this.Invalidate(roleIdRectangle);
                        }
                        break;
                    // A net change carries both the net name and the beacon flag, so both
                    // rectangles are invalidated.
                    case StatusRequestType.NetChangeStatus:
                        NetChangeStatusResponse netChangeResponse = new NetChangeStatusResponse(e.StatusResponse);
                        if (netChangeResponse.IsValid())
                        {
                            this.currentNetName = netChangeResponse.NetName;
                            this.medicBeaconEnabled = netChangeResponse.Beacon;
                            this.Invalidate(netNameRectangle);
                            this.Invalidate(medicBeaconRectangle);
                        }
                        break;
                    case StatusRequestType.GpsStatus:
                        // Unlike the other cases, a null StatusResponse is accepted here. A
                        // missing or invalid GPS response resets the fix flag and sets the
                        // satellite count to -1, and that count is still drawn as text.
                        GpsStatusResponse gpsResponse = null;
                        if (e.StatusResponse != null)
                        {
                            gpsResponse = new GpsStatusResponse(e.StatusResponse);
                        }
    
                        if (gpsResponse != null && gpsResponse.IsValid())
                        {
                            this.gpsFixGood = gpsResponse.IsGpsFixGood;
                            this.numberOfSatellites = gpsResponse.NumberOfGoodSatellites;
                            this.Invalidate(gpsStatusIndicatorRectangle);
                        }
                        else
                        {
                            gpsFixGood = false;
                            numberOfSatellites = -1;
                            this.Invalidate(gpsStatusIndicatorRectangle);
                        }
                        break;
                    // Status types other than these five are ignored.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Pulls Data from the Selected Radio and Invalidates its elements.
        /// </summary>
        private void UpdateDisplay()
        {
            // Called from the constructor and from every radio list update, always on the UI
            // thread.
            RadioManager rm = RadioManager.GetInstance();
            if (statusRadio != null)
            {
                // Removing a fresh delegate works because delegates with the same target and
                // method compare equal. Detaching first keeps a previously selected radio from
                // pushing status into this control.
                statusRadio.RadioStatusUpdate -= new EventHandler<RadioStatusEventArgs>(RadioStatusUpdate);
                statusRadio = null;
            }
            if (rm.RadiosValid)
            {
                SPRRadio theRadio = rm.CurrentRadio;
                // Radios that are not both connected and authenticated are neither queried nor
                // subscribed; the user sees the reconnection message instead.
                if (theRadio.Connected && theRadio.Authenticated)
                {
                    try
                    {
                        // Runs before subscribing. If it throws, the subscription and AsyncStatus
                        // call are skipped and statusRadio stays null until the next list update.
                        ApplyRadioData(theRadio);

                        theRadio.RadioStatusUpdate += new EventHandler<RadioStatusEventArgs>(RadioStatusUpdate);
                        statusRadio = theRadio;
                        theRadio.AsyncStatus(true);
                    }
                    catch (RadioException ex)
                    {
                        // The error text is shown in the net name slot, because ClearRadioData
                        // stores it there.
                        ClearRadioData(Properties.Resources.StatusRetrievalErrorMessage);
                        ErrorHandler.HandleRadioException(ex, theRadio);
                    }
                }
                else
                {
                    ClearRadioData(Properties.Resources.RadioReconnectionRequired);
                }
            }
            else
            {
                //make user clear duplicates
                if (rm.ListValidity == RadioListValidity.TooFewRadios)
                {
                    ClearRadioData(Properties.Resources.TooFewRadiosErrorMessage);
                }
                else if (rm.ListValidity == RadioListValidity.TooManyRadios)
                {
                    ClearRadioData(Properties.Resources.TooManyRadiosErrorMessage);
                }
            }

            // Full repaint, because any of the fields may have changed.
            this.Invalidate();
        }

        /// <summary>
        /// Offloads the Processing of the SPRR's Data to their Respective Variables.
        /// </summary>
        /// <param name="theRadio"></param>
        private void ApplyRadioData(SPRRadio theRadio)
        {
            // Queries the radio synchronously and stores each valid response in the state fields.
            // Callers must catch RadioException.
            Logger.Log(LogLevel.Debug, "ApplyRadioData Started");

            // Repeats the caller's check; if it fails, only the log and the repaint happen.
            if (theRadio.Connected && theRadio.Authenticated)
            {
                // Resets before querying, so an invalid response leaves a default instead of a
                // stale value. GPS fields are left untouched here; they change only through pushes
                // or ClearRadioData.
                this.currentRoleId = DefaultRoleId;
                this.currentNetName = DefaultNetName;
                this.medicBeaconEnabled = false;
                this.currentBatteryChargePercentage = DefaultBatteryLevel;
                this.radioReceiving = false;
                this.radioTransmitting = false;
            
                try
                {
                    //Mission Status first:  if this fails, we can't do NCS and don't want to know info or batteries
                    System.Xml.XmlNode statusNode = theRadio.Status(StatusRequestType.MissionStatus);
                    
                    MissionStatusResponse missionResponse = new MissionStatusResponse(statusNode);
                    if (missionResponse.IsValid())
                    {
                        this.currentRoleId = missionResponse.RoleID;
                    }

                    // Each query runs only if the previous one returned without throwing. A
                    // RadioException part way through leaves the later fields at the defaults set
                    // above.
                    statusNode = theRadio.Status(StatusRequestType.NetChangeStatus);
                    NetChangeStatusResponse netChangeResponse = new NetChangeStatusResponse(statusNode);
                    if (netChangeResponse.IsValid())
                    {
                        this.currentNetName = netChangeResponse.NetName;
                        this.medicBeaconEnabled = netChangeResponse.Beacon;
                    }   

                    statusNode = theRadio.Status(StatusRequestType.BatteryStatus);
                    BatteryStatusResponse batteryResponse = new BatteryStatusResponse(statusNode);
                    if (batteryResponse.IsValid())
                    {
                        this.currentBatteryChargePercentage = batteryResponse.GetBatteryLevel();
                    }

                    statusNode = theRadio.Status(StatusRequestType.InfoStatus);
                    InfoStatusResponse infoResponse = new InfoStatusResponse(statusNode);
                    if (infoResponse.IsValid())
                    {
                        this.radioReceiving = infoResponse.RxStatus;
                        this.radioTransmitting = infoResponse.TxStatus;
                    }
                }
                catch (RadioException ex)
                {
                    Logger.Log(LogLevel.Error, "ApplyRadioData error: " + ex.Message);
                    // Rethrown with the original stack so that UpdateDisplay can clear the display
                    // and pass the error to ErrorHandler.
                    throw;
                }
            }

            Logger.Log(LogLevel.Debug, "ApplyRadioData Finished");
            this.Invalidate();
        }

        /// <summary>
        /// Resets every displayed field except the privileged mode flag and puts errorMessage where
        /// the net name normally is. It does not invalidate; UpdateDisplay repaints afterwards.
        /// </summary>
        private void ClearRadioData(string errorMessage)
        {
            currentNetName = errorMessage;
            currentRoleId = DefaultRoleId;
            medicBeaconEnabled = DefaultMedicBeacon;
            radioReceiving = DefaultRadioReceiving;
            radioTransmitting = DefaultRadioTransmitting;
            currentBatteryChargePercentage = DefaultBatteryLevel;
            gpsFixGood = DefaultGpsFixGood;
            numberOfSatellites = DefaultNumberOfSatellites;
        }

        #region GraphicsRoutines

        private void DrawSeparatorLine(Graphics graphics)
        {
            // The pen is created and disposed on every paint.
            Pen blackPen = new Pen(System.Drawing.Color.Black);
            blackPen.Width = SeparatorWidth;
            Point p1 = new Point(this.Left , this.Top);
            Point p2 = new Point(this.Right , this.Top);
            graphics.DrawLine(blackPen, p1.X, p1.Y, p2.X, p2.Y);  
            blackPen.Dispose();
        }

        /// <summary>
        /// Draws the HotSpot on the Left Hand Side of the Status Bar.
        /// </summary>
        /// <param name="graphics"></param>
        private void DrawHotSpot(Graphics graphics)
        {
            // Scales the home image into the hot spot and centers it there. With a 48x29 hot spot
            // and a square image, aspectRatio is 1, so the width becomes 29, and the result is
            // placed at ((48-29)/2, 0) = (9,0).
            Image image = Properties.Resources.HomeImage;
            Rectangle sourceRectangle = new Rectangle(0, 0, image.Width, image.Height);

            Rectangle destinationRectangle = new Rectangle(hotSpotRectangle.Location.X,
                hotSpotRectangle.Location.Y, hotSpotRectangle.Width, hotSpotRectangle.Height);
            double aspectRatio = (double)image.Width / (double)image.Height;
            if (destinationRectangle.Width > destinationRectangle.Height)
            {
                destinationRectangle.Width = (int)((double)destinationRectangle.Height / aspectRatio);
            }
            else
            {
                destinationRectangle.Height = (int)((double)destinationRectangle.Width / aspectRatio);
            }
            destinationRectangle.Location = new Point(
                (hotSpotRectangle.Width - destinationRectangle.Width) / 2,
                (hotSpotRectangle.Height - destinationRectangle.Height) / 2);

            // The image's top-left pixel color is made transparent, so its background does not
            // cover the white control.
            Color bgColor = GetBackgroundColor(image);
            imageAttributes.SetColorKey(bgColor, bgColor);
            graphics.DrawImage(image, destinationRectangle,
                sourceRectangle.Location.X, sourceRectangle.Location.Y, sourceRectangle.Width, sourceRectangle.Height,
                GraphicsUnit.Pixel, imageAttributes);
        }

        private void DrawNetName(Graphics graphics)
        {
            // NoWrap keeps the name on one line; text longer than the rectangle is cut off at its
            // edge. Font, brush and format are disposed after each paint.
            Font font = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Regular);
            Brush brush = new SolidBrush(System.Drawing.Color.Black);

            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Alignment = StringAlignment.Near;

            graphics.DrawString(currentNetName, font, brush, netNameRectangle, format);
            font.Dispose();
            brush.Dispose();
            format.Dispose();
        }

        private void DrawRoleId(Graphics graphics)
        {
            Font font = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Regular);
            Brush brush = new SolidBrush(System.Drawing.Color.Black);

            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Alignment = StringAlignment.Near;

            // Draws the role id with the same font and format as the net name, one line lower.
            graphics.DrawString(currentRoleId, font, brush, roleIdRectangle, format);
            font.Dispose();
            brush.Dispose();
            format.Dispose();
        }

        /// <summary>
        /// Drawn only while the beacon is enabled, inset 10% on each side at 80% size. With a 32x14
        /// rectangle: offset (3,1), size 25x11.
        /// </summary>
        private void DrawMedicBeacon(Graphics graphics)
        {
            Image image = Properties.Resources.MedicBeaconImage;
            if (medicBeaconEnabled)
            {
                Rectangle destRectangle = new Rectangle(
                    medicBeaconRectangle.X + (medicBeaconRectangle.Width / 10),
                    medicBeaconRectangle.Y + (medicBeaconRectangle.Height / 10),
                    medicBeaconRectangle.Width * 4 / 5,
                    medicBeaconRectangle.Height * 4 / 5);
                Color bgColor = GetBackgroundColor(image);
                imageAttributes.SetColorKey(bgColor, bgColor);
                graphics.DrawImage(image,
                    destRectangle,
                    0, 0, image.Width, image.Height,
                    GraphicsUnit.Pixel, imageAttributes);
            }
        }

        /// <summary>
        /// Draws the privileged mode image, stretched to the full indicator rectangle, only while
        /// inPrivilegedMode is true.
        /// </summary>
        private void DrawPrivilegedModeIndicator(Graphics graphics)
        {
            if (this.inPrivilegedMode)
            {
                Image image = Properties.Resources.PrivilegedModeImage;
                Color bgColor = GetBackgroundColor(image);
                imageAttributes.SetColorKey(bgColor, bgColor);
                graphics.DrawImage(image,
                    privilegedModeIndicatorRectangle,
                    0, 0, image.Width, image.Height,
                    GraphicsUnit.Pixel, imageAttributes);
            }
        }

        private void DrawGpsIndicator(Graphics graphics)
        {
            // The bad-fix image is the fallback; the good-fix image is used only when gpsFixGood
            // is true.
            Image image = Properties.Resources.BadGpsIndicator;
            if (gpsFixGood) 
            {
                image = Properties.Resources.GoodGpsIndicator;
            }
            Color bgColor = GetBackgroundColor(image);
            imageAttributes.SetColorKey(bgColor, bgColor);
            graphics.DrawImage(image,
                gpsStatusIndicatorRectangle,
                0, 0, image.Width, image.Height,
                GraphicsUnit.Pixel, imageAttributes);

            Brush brush = new SolidBrush(Color.Black);
            // The satellite count is laid out in the lower-right two thirds of the GPS rectangle,
            // over the image.
            RectangleF rectangle = new RectangleF(
                gpsStatusIndicatorRectangle.X + (gpsStatusIndicatorRectangle.Width / 3f),
                gpsStatusIndicatorRectangle.Y + (gpsStatusIndicatorRectangle.Height / 3f),
                gpsStatusIndicatorRectangle.Width * 2f / 3f,
                gpsStatusIndicatorRectangle.Height * 2f / 3f);
            Font font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
            bool calculationsDone = false;
            // Grows the font one point at a time until the text no longer fits, then steps back
            // one point and stops. If 9 pt fits and 10 pt does not, the result is 9 pt; if the
            // starting 8 pt already does not fit, the result is 7 pt.
            while (!calculationsDone)
            {
                SizeF stringSize = graphics.MeasureString(numberOfSatellites.ToString(), font);
                if (stringSize.Height > rectangle.Height || stringSize.Width > rectangle.Width)
                {
                    Font smallerFont = new Font(font.Name, font.Size - 1, font.Style);
                    font.Dispose();
                    font = smallerFont;
                    calculationsDone = true;
                }
                else
                {
                    Font largerFont = new Font(font.Name, font.Size + 1, font.Style);
                    font.Dispose();
                    font = largerFont;
                    calculationsDone = false;
                }
            }

            StringFormat format = new StringFormat();
            // Far alignment on both axes puts the number in the bottom-right corner.
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Far;
            graphics.DrawString(numberOfSatellites.ToString(), font, brush, rectangle, format);
            brush.Dispose();
            font.Dispose();
            format.Dispose();
        }

        private void DrawTxRxIndicator(Graphics graphics)
        {
            // Picks one of three images; when the radio is neither receiving nor transmitting,
            // nothing is drawn and the area stays blank.
            Image image = null;
            if (radioReceiving && radioTransmitting)
            {
                image = Properties.Resources.RxTxImage;
            }
            else if (radioReceiving)
            {
                image = Properties.Resources.RxImage;
            }
            else if (radioTransmitting)
            {
                image = Properties.Resources.TxImage;
            }

            if (image != null)
            {
                Color bgColor = GetBackgroundColor(image);
                imageAttributes.SetColorKey(bgColor, bgColor);
                Rectangle destRectangle = new Rectangle(
                    txRxIndicatorRectangle.X + (txRxIndicatorRectangle.Width / 10),
                    txRxIndicatorRectangle.Y + (txRxIndicatorRectangle.Height / 10),
                    txRxIndicatorRectangle.Width * 4 / 5,
                    txRxIndicatorRectangle.Height * 4 / 5);
                graphics.DrawImage(image,
                    destRectangle,
                    0, 0, image.Width, image.Height,
                    GraphicsUnit.Pixel, imageAttributes);
            }
        }

        /// <summary>
        /// Returns a Relative Point from a Rectangle.
        /// </summary>
        /// <param name="outerRectangle"></param>
        /// <param name="relativeXDistance"></param>
        /// <param name="relativeYDistance"></param>
        /// <returns></returns>
        private Point CreateRelativePoint(Rectangle outerRectangle, double relativeXDistance, double relativeYDistance)
        {
            // Maps fractions to a point inside the rectangle: for (10,0,100,20) with 0.5 and 0.25
            // it returns (60,5).
            return new Point(outerRectangle.X + (int)(outerRectangle.Width * relativeXDistance),
                                             outerRectangle.Y + (int)(outerRectangle.Height * relativeYDistance));
        }

        private void DrawBatteryLevel(Graphics graphics)
        {
            // Maps the bar count to one of six battery images, inset 10% like the other icons. Any
            // other count falls back to the zero-segment image.
            Image image = Properties.Resources.BatteryZeroSegmentsImage;
            switch (GetNumBatteryBarsToDraw())
            {
                case 0:
                    image = Properties.Resources.BatteryZeroSegmentsImage;
                    break;
                case 1:
                    image = Properties.Resources.BatteryOneSegmentImage;
                    break;
                case 2:
                    image = Properties.Resources.BatteryTwoSegmentsImage;
                    break;
                case 3:
                    image = Properties.Resources.BatteryThreeSegmentsImage;
                    break;
                case 4:
                    image = Properties.Resources.BatteryFourSegmentsImage;
                    break;
                case 5:
                    image = Properties.Resources.BatteryFiveSegmentsImage;
                    break;
                default:
                    image = Properties.Resources.BatteryZeroSegmentsImage;
                    break;
            }
            Color bgColor = GetBackgroundColor(image);
            imageAttributes.SetColorKey(bgColor, bgColor);
            Rectangle destRectangle = new Rectangle(
                batteryRectangle.X + (batteryRectangle.Width / 10),
                batteryRectangle.Y + (batteryRectangle.Height / 10),
                batteryRectangle.Width * 4 / 5,
                batteryRectangle.Height * 4 / 5);
            graphics.DrawImage(image,
                destRectangle,
                0, 0, image.Width, image.Height,
                GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>
        /// Buckets the percentage: 90 and above gives 5 bars, 70–89 gives 4, 50–69 gives 3, 30–49
        /// gives 2, 10–29 gives 1, and anything below 10, including negatives, gives 0. For
        /// example, 65 gives 3 bars.
        /// </summary>
        private int GetNumBatteryBarsToDraw()
        {
            int numBars = 0;
            if (this.currentBatteryChargePercentage >= 90)
            {
                numBars = 5;
            }
            else if (90 > this.currentBatteryChargePercentage && this.currentBatteryChargePercentage >= 70)
            {
                numBars = 4;
            }
            else if (70 > this.currentBatteryChargePercentage && this.currentBatteryChargePercentage >= 50)
            {
                numBars = 3;
            }
            else if (50 > this.currentBatteryChargePercentage && this.currentBatteryChargePercentage >= 30)
            {
                numBars = 2;
            }
            else if (30 > this.currentBatteryChargePercentage && this.currentBatteryChargePercentage >= 10)
            {
                numBars = 1;
            }

            return numBars;
        }

        /// <summary>
        /// Copies the image into a new Bitmap to read its top-left pixel, which every Draw method
        /// uses as its transparent color. The copy is made on every draw call and disposed right
        /// away.
        /// </summary>
        private Color GetBackgroundColor(Image image)
        {
            Bitmap bitmap = new Bitmap(image);
            Color color = bitmap.GetPixel(0, 0);
            bitmap.Dispose();
            return color;
        }
        #endregion

        
    }

    /// <summary>
    /// Carries the requested destination of a NavigationRequested event: Up after a single click,
    /// Home after a double click.
    /// </summary>
    public class NavigationRequestEventArgs : System.EventArgs
    {
        private NavigationLocation destination;

        public NavigationLocation Destination
        {
            get
            {
                return this.destination;
            }
        }

        /// <summary>
        /// NavigationRequestEventArgs Constructor.
        /// </summary>
        /// <param name="destination">The location to navigate to.</param>
        public NavigationRequestEventArgs(NavigationLocation destination)
        {
            this.destination = destination;
        }
    }
}
