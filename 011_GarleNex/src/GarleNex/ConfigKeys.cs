/*
 * Holds the names under which settings are stored and looked up, each as a string constant;
 * callers pass them to the configuration store, as CoTDataProtocol does with
 * AppConfig.GetIntegerVal to read its ports. Because they are const, each value is compiled into
 * the code that uses it.
 */
using System.Windows.Forms;
using System.Resources;

using Jalvelin.Utility.Config;
using TorteMex.Utility.Threading;


namespace GarleNex
{
    /// <summary>
    /// Only the string values matter to the store: changing a value makes the code look up a
    /// different stored setting, so anything saved under the old string is no longer found, while
    /// renaming a constant changes only the source.
    /// </summary>
    class ConfigKeys
    {
        public const string SHOW_DOT_TRACKS = "ShowDOTTracks";
        public const string SHOW_DOT_INFO = "ShowDOTInfo";
        public const string DEFAULT_ZOOM_LEVEL = "DefaultZoomLevel";
        /// <summary>
        /// Each size setting has a separate key for high-DPI and for regular-DPI displays.
        /// </summary>
        public const string DOT_DIAMTER_HIGH_DPI = "DOTDiamterHighDPI";
        public const string DOT_DIAMTER_REGULAR_DPI = "DOTDiamterRegularDPI";
        public const string DOT_RADIUS_HIGH_DPI = "DOTRadiusHighDPI";
        public const string DOT_RADIUS_REGULAR_DPI = "DOTRadiusRegularDPI";
        public const string TRAIL_RADIUS_HIGH_DPI = "TrailRadiusHighDPI";
        public const string TRAIL_RADIUS_REGULAR_DPI = "TrailRadiusRegularDPI";
        public const string SOLBENIA_MAP_PATH = "SOLBENIAMapPath";
        public const string SHOW_SOLBENIA_MAP = "ShowSOLBENIAMap";
        public const string SOLBENIA_BOLD_TEXT = "SOLBENIABoldText";
        public const string SOLBENIA_RING_COLOR = "SOLBENIARingColor";
        /// <summary>
        /// The stored key uses a different prefix from its neighbours; a constant's name does not
        /// have to match its string.
        /// </summary>
        public const string SOLBENIA_DOT_TEXT_COLOR = "GFTDOTTextColor";
        public const string SOLBENIA_DISTANCE_TEXT_COLOR = "SOLBENIADistanceTextColor";
        public const string SOLBENIA_CURRENT_DOT_COLOR = "SOLBENIACurrentDOTColor";
        public const string SOLBENIA_AGING_DOT_COLOR = "SOLBENIAAgingDOTColor";
        public const string SOLBENIA_OUT_DATED_DOT_COLOR = "SOLBENIAOutDatedDOTColor";
        public const string MIN_ZOOM_LEVEL = "MinZoomLevel";
        public const string MAX_ZOOM_LEVEL = "MaxZoomLevel";
        public const string SOLBENIA_TILED_MAP = "SOLBENIATiledMap";
        public const string SOLBENIA_SINGLE_DYNAMIC_MAP = "SOLBENIASingleDynamicMap";
        public const string SOLBENIA_SINGLE_MAP = "SOLBENIASingleMap";
        public const string SHOW_SELF_INFO_BOX = "ShowSelfInfoBox";
        public const string LAT_LONG_COORDINATE_SYSTEM = "LatLongCoordinateSystem";
        public const string PIN_SOLBENIA_COMPASS_TO_NORTH = "PinSOLBENIACompassToNorth";
        public const string AUDIO_ALERTS_ENABLED = "AudioAlertsEnabled";
        public const string LAST_SELF_ADDR = "LastSelfAddr";
        public const string GENERATE_LOG = "GenerateLog";
        public const string USE_INTERNAL_COMMS = "UseInternalComms";
        public const string TRACK_LENGTH = "TrackLength";
        public const string INTERNAL_CAPTURE = "InternalCapture";
        public const string PORT_NAME = "PortName";
        public const string PORT_BIT_RATE = "PortBitRate";
        public const string PARITY = "Parity";
        public const string DATA_BITS = "DataBits";
        public const string STOP_BITS = "StopBits";
        public const string HANDSHAKE = "Handshake";
        public const string ALARM_PATH = "AlarmPath";

        public const string SOLBENIA_SEND_PORT = "SOLBENIA_SEND_PORT";
        public const string SOLBENIA_RECEIVE_PORT = "SOLBENIA_RECEIVE_PORT";
        /// <summary>
        /// For these ports the constant names and stored strings point opposite ways:
        /// CoTDataProtocol reads its transmit port through COT_RECEIVE_PORT (stored as
        /// "COTTransmitPort") and its receive port through COT_TRANSMIT_PORT (stored as
        /// "COTReceivePort").
        /// </summary>
        public const string C2CX_RECEIVE_PORT = "UDPTransmitPort";
        public const string COT_RECEIVE_PORT = "COTTransmitPort";
        public const string COT_TRANSMIT_PORT = "COTReceivePort";
        public const string SPR_SEND_PORT = "SPR_SEND_PORT";
        public const string SPR_RECEIVE_PORT = "SPR_RECEIVE_PORT";
        public const string SOLBENIA_ALLOW_CONTEXT_MENU = "SOLBENIA_ALLOW_CONTEXT_MENU";

        public const string C2CE_USE_FOUR_DIGIT_YEAR = "C2CE_UseFourDigitYear";
        public const string SOLBENIA_LOG_PATH = "SOLBENIALogPath";
        public const string DEFAULT_SA_APP_NAME = "DefaultSAAppName";

    }
}
