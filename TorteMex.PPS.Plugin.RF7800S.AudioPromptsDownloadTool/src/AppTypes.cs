using System;
using System.Xml;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Radio list validity values.
    /// </summary>
    public enum RadioListValidity
    {
        /// <summary>
        /// Radio list is valid.
        /// </summary>
        VALID   = 0,

        /// <summary>
        /// Radio list contains too few radios.
        /// </summary>
        TOO_FEW = 1,

        /// <summary>
        /// Radio list contains too many radios.
        /// </summary>
        TOO_MANY = 2
    };

    /// <summary>
    /// Radio list updating types.
    /// </summary>
    public enum RadioListUpdateType
    {
        /// <summary>
        /// Radio list has added an item.
        /// </summary>
        ADDED = 0,
        /// <summary>
        /// Radio list has removed an item.
        /// </summary>
        REMOVED = 1
    };

    /// <summary>
    /// Radio types.
    /// </summary>
    public enum RadioType
    {
        /// <summary>
        /// Team radio.
        /// </summary>
        TEAM = 0,
        /// <summary>
        /// Leader radio.
        /// </summary>
        LEADER = 1
    };

    /// <summary>
    /// Application process identifiers for previous USB download logic
    /// Currently used to identify the log source when sent off to logging interface
    /// </summary>
    public enum SourceLocations
    {
        /// <summary>
        /// These codes tag the source of a log entry sent to the logging interface.
        /// </summary>
        HostControl = 0x200,
        HostAsyncSA = 0x201,
        HostAsyncStatus = 0x202,

        LPM = 0x401
    };

/// <summary>
    /// Application process identifiers
    /// </summary>
    public enum DestinationLocations
    {
        /// <summary>
        /// Identifiers of radio-side processes that a message is addressed to.
        /// </summary>
        MainController = 0x02,
        FillMgr = 0x03,
        SoftwareUpdater = 0x0d,
        SAProcessor = 0x0e,
        ZeroizeMgr = 0x0f,
        AuthenticationMgr = 0x10,
        RadioStatusMgr = 0x11,
        BitMgr = 0x12
    };

    /// <summary>
    /// Primary user preferences stored in <see cref="ISPRLibrary"/>.
    /// </summary>
    public enum UserPreferences
    {
        /// <summary>
        /// Download CSVD key file to radio after receiving an AUTH response.
        /// </summary>
        AUTOFILL = 0,

        /// <summary>
        /// Download updated firmware to radio after receiving an AUTH response.
        /// </summary>
        AUTOUPDATE = 1,

        /// <summary>
        /// Generate updated CSVD key file when CSA has changed.
        /// </summary>
        DOWNLOADKEYFILE = 2,
        /// <summary>
        /// automatically download a fill file if one is needed.
        /// </summary>
        DOWNLOADFILL = 3,
        /// <summary>
        /// set the station type when sending an update.
        /// </summary>
        UPDATESTATIONTYPE = 4,
        /// <summary>
        /// set the call sign when sending an update.
        /// </summary>
        UPDATECALLSIGN = 5,
        /// <summary>
        /// key file name preference.
        /// </summary>
        KEYSFILENAME = 6,
        /// <summary>
        /// plan file name preference.
        /// </summary>
        PLANFILENAME = 7,
        /// <summary>
        /// role file name preference.
        /// </summary>
        ROLEFILENAME = 8,
        /// <summary>
        /// current role preference.
        /// </summary>
        ROLE = 9,
        /// <summary>
        /// current station type preference.
        /// </summary>
        STATIONTYPE = 10,
        /// <summary>
        /// passphrase preference for key files for CSVD or DSVD radios.
        /// </summary>
        DEFAULTKEYSPASSPHRASE = 11,

        /// <summary>
        /// baudrate preference for HOSTCONTROL port.
        /// </summary>
        HOSTCONTROLBAUDRATE = 12,
        /// <summary>
        /// baudrate preference for ASYNC STATUS.
        /// </summary>
        ASYNCSTATUSBAUDRATE = 13,

        /// <summary>
        /// Whether Last KEK is usable for downloading
        /// </summary>
        USELASTKEK = 14,

        /// <summary>
        /// Last KEK data usable for generating key fill from downloaded keys
        /// </summary>
        LASTKEK = 15,

        /// <summary>
        /// interval preference for periodic updates when GPS data is poor.
        /// </summary>
        GPSUPDATEINTERVALBADFIX = 16,
        /// <summary>
        /// interval preference for periodic updates when GPS data is good.
        /// </summary>
        GPSUPDATEINTERVALGOODFIX = 17,
        /// <summary>
        /// Holds a log level preference. The values it may take are defined in LogLevel.
        /// </summary>
        LOGLEVEL = 18
    };

    /// <summary>
    /// Radio message types
    /// </summary>
    public enum TypeCodes
    {
        // all messages
        ACK     = 0x00,
        /// <summary>
        /// Reply types 0x00 to 0x03 are shared by all messages. The higher ranges group master
        /// commands (0x1x), slave queries (0x2x) and SA messages (0x3x).
        /// </summary>
        RESP    = 0x01,
        WAIT    = 0x02,
        NACK    = 0x03,

        // master msg types
        FILL    = 0x10,
        KEY     = 0x11,
        SYS     = 0x12,
        AUDO    = 0x13,
        CTDL    = 0x14,
        ROLE    = 0x15,
        UPLD    = 0x16,
        FIRM    = 0x17,
        CERT    = 0x18,
        ZERO    = 0x19,

        // slave queries and responses
        AUTH    = 0x20,
        STRQ    = 0x21,
        ASRQ    = 0x22,
        STAT    = 0x23,
        BTRQ    = 0x24,
        BIT     = 0x25,
        RST     = 0x26,
        CHK     = 0x27,

        // slave sa messages
        SARQ    = 0x30,
        EXT_SA  = 0x31,
        SACK    = 0x32,
        SNACK   = 0x33,
        SA      = 0x34
    };

    /// <summary>
    /// Command types
    /// </summary>
    public enum CommandTypes
    {
        /// <summary>
        /// The negative values stand for reply outcomes, not commands, so they stay clear of the
        /// command range that starts at 0.
        /// </summary>
        Response = -3,
        Nack = -2,
        Ack = -1,

        Reset = 0x00,
        Authentication = 0x01,
        SA = 0x02,
        SAResend = 0x03,
        Status = 0x04,
        Fill = 0x05,
        Key = 0x06,
        SystemConfig = 0x07,
        Audio = 0x08,
        Citadel = 0x09,
        Role = 0x0a,
        UploadReq = 0x0b,
        FirmwareUpdate = 0x0c,
        Cert = 0x0d,
        Zeroize = 0x0e,
        BitTest = 0x0f,
        CheckFill = 0x10
    }

    /// <summary>
    /// Status Request Types
    /// </summary>
    public enum StatusRequestType
    {
        /// <summary>
        /// The values after RADIO follow on implicitly, 1 to 7, so inserting a member renumbers
        /// every later one.
        /// </summary>
        RADIO = 0,
        MISSION,
        KEYLINE,
        BATTERY,
        NET_CHANGE,
        INFO,
        GPS,
        UNKNOWN
    }

    /// <summary>
    /// Radio response codes.
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// OK is 0 and each following code counts up from there. Codes up to KEYTAGERROR (6) are
        /// response codes.
        /// </summary>
        UNKNOWN = -1,
        OK,
        /// <summary>
        /// unsupported authentication response
        /// </summary>
        AUTHENTICATIONERROR,
        /// <summary>
        /// Signature cert error.  Could not load cert.
        /// </summary>
        SIGNATURECERTERROR,
        /// <summary>
        /// Signature file error.  Could not parse file.
        /// </summary>
        SIGNATUREFILEERROR,
        /// <summary>
        /// Communication error.  Could not parse a valid message.
        /// </summary>
        PARSEERROR,
        /// <summary>
        /// invalid role id.
        /// </summary>
        ROLEIDERROR,
        /// <summary>
        /// invalid key tag.
        /// </summary>
        KEYTAGERROR,

        /// <summary>
        /// This is an alias of KEYTAGERROR. TIMEOUT and CLOSEDPORT come after it (7 and 8) and fall
        /// outside the range of response codes.
        /// </summary>
        MAXRESPONSECODE = KEYTAGERROR,

        /// <summary>
        /// Communication error.  Did not recive a response in the serial comm timeout.
        /// </summary>
        TIMEOUT,
        /// <summary>
        /// Communication error.  Comm port was closed.
        /// </summary>
        CLOSEDPORT
    }

    /// <summary>
    /// Battery status values.
    /// </summary>
    public enum BatteryStatus
    {
        /// <summary>
        /// UNKNOWN is negative so that it stays apart from the graded levels 0 to 2.
        /// </summary>
        UNKNOWN = -1,
        OK      =  0,
        LOW     =  1,
        CRITICAL=  2
    }

    /// <summary>
    /// Device connection states.
    /// </summary>
    public enum DeviceState
    {
        /// <summary>
        /// Indicates the device has arrived
        /// </summary>
        DEVICEARRIVAL = 0,
        /// <summary>
        /// Indicates the device has been removed
        /// </summary>
        DEVICEREMOVED = 1,
        /// <summary>
        /// Indicates the device has suspended
        /// </summary>
        DEVICE_ENTER_SUSPENDED = 2,
        /// <summary>
        /// Indicates the device has resumed from suspend
        /// </summary>
        DEVICE_RESUME_SUSPENDED = 3,
        /// <summary>
        /// Fallback for any state that is not one of the four recognised transitions.
        /// </summary>
        UNKNOWN               = 4,
        // The names SPRDeviceListener gives an arrival and a removal.
        Attached = DEVICEARRIVAL,
        Removed = DEVICEREMOVED
    }

    /// <summary>
    /// Log event severity
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// Log event severity, where zero marks a fatal event.
        /// </summary>
        FATAL       =  0,
        NONFATAL    =  1,
        /// <summary>
        /// The radio is unusable: ErrorHandler disconnects it without a message.
        /// </summary>
        DISCONNECT  =  2
    }

    /// <summary>
    /// Preference types.
    /// </summary>
    public enum PreferenceTypes
    {
        /// <summary>
        /// applies to all plugins
        /// </summary>
        USERPREFERENCE = 0,

        /// <summary>
        /// Members without explicit values number on from 0, so MODULEPREFERENCE is 1, ACTIVEMODULE
        /// 2, COMPORT 3 and MULTIPLE 4.
        /// </summary>
        MODULEPREFERENCE,

        /// <summary>
        /// Its value depends on the order of members. Reordering them changes what any stored
        /// preference type code means.
        /// </summary>
        ACTIVEMODULE,

        /// <summary>
        /// Members after this one also shift if a member is inserted above it.
        /// </summary>
        COMPORT,

        /// <summary>
        /// All preferences in a single XML node.
        /// </summary>
        MULTIPLE
    };

    /// <summary>
    /// Common interface to key material sources (fill devices and files on host).
    /// </summary>
    public interface IDownloadItem : IDisposable
    {
        /// <summary>
        /// Displayed to user on success.
        /// </summary>
        string SuccessLabel { get; }

        /// <summary>
        /// Displayed to the user on failure.
        /// </summary>
        string FailureLabel { get; }

        /// <summary>
        /// Get status info for display to user.
        /// Throw <see cref="RadioException"/> on error.
        /// </summary>
        string StatusLabel { get;}

        /// <summary>
        /// Execute the data transfer having first opened ports/files according to the argument.
        /// Throw <see cref="RadioException"/> on error.
        /// </summary>
        /// <param name="radio"> radio to receive the data</param>
        void PerformTransfer(SPRRadio radio);
    }

    /// <summary>
    /// Radio sources of status information
    /// </summary>
    public interface ISPRStatusRadio
    {
        /// <summary>
        /// Status data received from radio
        /// </summary>
        event EventHandler<RadioStatusEventArgs> RadioStatusUpdate;

        /// <summary>
        /// Role ID read from radio during last authorization
        /// Valid Role ID is 20..63
        /// Zero (0) is not valid role ID
        /// Non-zero (1..19) means no valid role id was received
        /// </summary>
        string RoleID { get;}

        /// <summary>
        /// Valid Echelon ID is 01..30.
        /// Zero (0) is not valid Echelon ID
        /// Non-zero (1..30) means no valid role id was received
        /// </summary>
        string EchelonID { get;}

        /// <summary>
        /// Request status of the specified kind from the radio.
        /// </summary>
        /// <param name="reqType"> The status request type desired.</param>
        XmlNode Status(StatusRequestType reqType);

        /// <summary>
        /// Enable or disable asynchronous status updates.
        /// </summary>
        /// <param name="on"> State flag to turn it on and off.</param>
        void AsyncStatus(bool on);
    }

    /// <summary>
    /// Common area for all client event handlers
    /// </summary>
    public interface IDataDownloaderCallback
    {
        /// <summary>
        /// Show a message to the user.
        /// </summary>
        /// <param name="errorMessage">message to be shown</param>
        void ShowMessage(string errorMessage);

        /// <summary>
        /// Handle radio exceptions
        /// </summary>
        /// <param name="radioException">exception to be handled</param>
        /// <param name="theRadio">Radio type</param>
        void HandleRadioException(RadioException radioException, SPRRadio theRadio);

        /// <summary>
        /// Enter the Wait state
        /// </summary>
        /// <param name="status"> Status to be passed </param>
        void OnWaitStateEntered(string status);

        /// <summary>
        /// Radio connection state changed to "transferring".
        /// </summary>
        /// <param name="status"> Status to be passed </param>
        void OnTransferringStateEntered(string hostControlPortName, string status);

        /// <summary>
        /// Handle transfer process completion
        /// </summary>
        /// <param name="status"> Status to be passed </param>
        void OnCompletedStateEntered(string hostControlPortName, string status);

        /// <summary>
        /// Handle successful data transfer
        /// </summary>
        /// <param name="status"> Status to be passed </param>
        void OnSuccessStateEntered(string hostControlPortName, string status);

        /// <summary>
        /// Handle transfer cancellation
        /// </summary>
        /// <param name="status"> Status Code</param>
        /// <param name="details"> details </param>
        void OnCancelStateEntered(string status, string details);

        /// <summary>
        /// Handle transfer errors
        /// </summary>
        /// <param name="hostControlPortName"> Host Control Port Name </param>
        /// <param name="status"> Status Code</param>
        /// <param name="details"> details </param>
        void OnErrorStateEntered(string hostControlPortName, string status, string details);

        /// <summary>
        /// Initialize Reconnection.
        /// </summary>
        /// <param name="message"> Message for display </param>
        void InitializeReconnection(string message);

        /// <summary>
        /// Provides client access to this data transfer processor.
        /// </summary>
        DataDownloader DownloadManager { get; set; }
    }

    /// <summary>
    /// Enum representing log level.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Critical Standard messages.
        /// </summary>
        Info_Critical = 8,

        /// <summary>
        /// Less Verbose (Medium Load), Important Standard messages.
        /// </summary>
        Info_Important = 4,

        /// <summary>
        /// Verbose (Max Load),Level 1 messages.
        /// </summary>
        Info = 1,

        /// <summary>
        /// Warning messages.
        /// </summary>
        Warning = 128,

        /// <summary>
        /// Error messages.
        /// </summary>
        Error = 1024,

    }


    /// <summary>
    /// Enum representing battery type.
    /// </summary>
    public enum BatteryType
    {
        /// <summary>
        /// Lithium-ion battery type.
        /// </summary>
        LITHIUMION,
        /// <summary>
        /// Alkaline battery type.
        /// </summary>
        ALKALINE,
        /// <summary>
        /// Unknown battery type.
        /// </summary>
        UNKNOWN
    }

    /// <summary>
    /// Enum representing the CVSD Mode.
    /// </summary>
    public enum CvsdMode
    {
        /// <summary>
        /// Corresponds to FEI=0 in the DOD STD 188-113A.
        /// FEI Range: = 25, Window= 20, BEI = 08; 0 0101000
        /// </summary>
        MILSTD188133,

        /// <summary>
        /// Corresponds to FEI=1 in the DOD STD 188-113A.
        /// FEI Range:=27, Window = 23, , BEI = 09; 0 0110111
        /// </summary>
        SINCGARS117DV2COMPATIBLE,

        /// <summary>
        /// Corresponds to FEI=2 in the DOD STD 188-113A.
        /// FEI Range:= 28, Window = 24, BEI = 10; 0 0111000
        /// </summary>
        KY57117DCCOMPATIBLE,

        /// <summary>
        /// Corresponds to FEI=3 in the DOD STD 188-113A.
        /// FEI Range:=20, Window = 19, BEI = 07; 0 0100100
        /// </summary>
        FEDSTD1023
    }
}
