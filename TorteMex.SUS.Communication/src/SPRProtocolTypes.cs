using System;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace TorteMex.SUS.Communication
{
    /// <summary>
    /// Defines codes used in command data blocks.
    /// </summary>
    public enum TypeCodes
    {
        //Command Type Codes
        ACK  = 0,  RESP = 1,      WAIT = 2,   NACK = 3,
        /// <summary>
        /// Codes jump in blocks (0, 16, 32, 48), so a gap is not a missing value; new codes should
        /// stay inside their block.
        /// </summary>
        FILL = 16, KEY  = 17,     SYS  = 18,  AUDO = 19,
        CTDL = 20, ROLE = 21,     UPLD = 22,  FIRM = 23, 
        CERT = 24, ZERO = 25,
        AUTH = 32, STRQ = 33,     ASRQ = 34,  STAT = 35,
        BTRQ = 36, BIT = 37, RST  = 38,       CHK  = 39,
        SARQ = 48, EXT_SA = 49, SACK = 50, SNACK = 51, SA = 52
    }

    /// <summary>
    /// Defines source locations of commands.
    /// </summary>
    public enum SourceLocations
    {
        /// <summary>
        /// Source values sit in the 0x2xx range and the LPM value is 0x401, kept apart from the low
        /// destination addresses.
        /// </summary>
        HostControl = 0x200,
        HostAsyncSA = 0x201,
        HostAsyncStatus = 0x202,
        LPM = 0x401
    }
   
    /// <summary>
    /// Defines destination locations of commands.
    /// </summary>
    public enum DestinationLocations
    {
        /// <summary>
        /// Destination values are not contiguous; 0x004 to 0x00C are left unused.
        /// </summary>
        MainController     = 0x002,
        FillMgr            = 0x003,
        SoftwareUpdater    = 0x00D,
        SAProcessor        = 0x00E,
        ZeroizeMgr         = 0x00F,
        AuthenticationMgr  = 0x010,
        RadioStatusMgr     = 0x011,
        BitMgr             = 0x012
    }

    /// <summary>
    /// Defines TypeCode codes sent by CP controller.
    /// </summary>
    public enum CommandTypes
    {
        /// <summary>
        /// Negative values are the acknowledgement kinds; zero and up are the command kinds. They
        /// are not the TypeCodes wire values, e.g. Fill is 5 here but 16 in TypeCodes.
        /// </summary>
        Response = -3,
        Nack = -2,
        Ack = -1,
        Reset = 0,
        Authentication = 1,
        SA = 2,
        SAResend = 3, //External SA Resend
        Status = 4,
        Fill = 5,
        Key = 6,
        SystemConfig = 7,
        Audio = 8,
        Citadel = 9,
        Role = 10,
        UploadReq = 11,
        FirmwareUpdate = 12,
        Cert = 13,
	    /// <summary>
	    /// Values continue consecutively from Reset = 0, so inserting a member would move every
	    /// later code.
	    /// </summary>
	    Zeroize = 14,
	    BitTest = 15,
	    CheckFill = 16
    }

    /// <summary>
    /// Defines type of radio.
    /// </summary>
    public enum RadioType
    {
        /// <summary>
        /// Radio type is unknown.
        /// </summary>
        Unknown,
        /// <summary>
        /// Radio type is team radio.
        /// </summary>
        TeamRadio,
        /// <summary>
        /// Radio type is leader radio.
        /// </summary>
        LeaderRadio,
        /// <summary>
        /// PTR and second generation (slice) leader radios; no code here identifies a radio as either.
        /// </summary>
        PTR,
        SLICE_LEADER,
        // Other names callers use for the types above.
        UNKNOWN = Unknown,
        SP = TeamRadio,
        TEAM_RADIO = TeamRadio,
        LEADER_RADIO = LeaderRadio,
        LEADER = LeaderRadio
    }
    /// <summary>
    /// Defines SPR response code.
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// A node the response must hold is missing; the lowest code SPRResponse keeps.
        /// </summary>
        ErrorMissingNode = -2,
        /// <summary>
        /// Unknown Response value.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// OK.
        /// </summary>
        OK,
        /// <summary>
        /// Authentication Error.
        /// </summary>
        AuthenticationError,
        /// <summary>
        /// Certificate Signature Error.
        /// </summary>
        SignatureCertError,
        /// <summary>
        /// SA File Signature Error.
        /// </summary>
        SignatureFileError,
        /// <summary>
        /// Parse Error.
        /// </summary>
        ParseError,
        /// <summary>
        /// Role ID Error.
        /// </summary>
        RoleIDError,
        /// <summary>
        /// Key Tag Error.
        /// </summary>
        KeyTagError,
        /// <summary>
        /// Max response code.
        /// </summary>
        MaxResponseCode = KeyTagError,

        /// <summary>
        /// Response for SPR timeout.
        /// </summary>
        Timeout,

        /// <summary>
        /// Response for closing port.
        /// </summary>
        ClosedPort,

        // Other names callers use for the codes above.
        responseOK = OK,
        responseTimeOut = Timeout,
        responseInvalid = Unknown
    }
}
