using System;
using System.Linq;

using TorteMex.PPS.Plugin.RF7800S.Radio;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    #region Enumerations

    /// <summary>
    /// The commands of the radio API (Radio.Command.CommandType, as the firmware loader names it).
    /// </summary>
    public static class Command
    {
    /// <summary>
    /// Command type of the radio API request.
    /// </summary>
    public enum CommandType : int
    {
        /// <summary>
        /// Each member has an explicit value, so the numbers do not depend on member order.
        /// </summary>
        Firm = 0x17,
        Auth = 0x20,
        StatusRequest = 0x21,
        Reset = 0x26,
        // the names the firmware loader (019) uses
        AuthenticateX = Auth,
        Firmware = Firm,
    }
    }

    /// <summary>
    /// The radio's answers: the content format of a message and the result code of a RESP.
    /// </summary>
    public static class Response
    {
        public enum ContentFormat : int
        {
            XML = 0x200,
        }

        public enum ResultCode : int
        {
            RC_SUCCESS = 0,
            // no radio sends it: the code of a RESP that could not be read
            RC_FAILURE = -1,
            GeneralError = RC_FAILURE,
        }
    }

    /// <summary>
    /// Type code of a message the battery level monitor sends or receives.
    /// </summary>
    public enum MessageType : int
    {
        Ack = ResponseType.Ack,
        Resp = ResponseType.Resp,
        Auth = Command.CommandType.Auth,
        StatusRequest = Command.CommandType.StatusRequest,
        Status = ResponseType.Status,
        Reset = Command.CommandType.Reset,
    }

    /// <summary>
    /// The word after the length: the destination of a command sent, or the type of the reports
    /// a 7780-S7 sends instead of a status message.
    /// </summary>
    public enum MessageTypeHighlight : int
    {
        Auth = DestinationLocation.AuthenticationMgr,
        StatusRequest = DestinationLocation.RadioStatusMgr,
        Reset = DestinationLocation.MainController,
        ExtStatus = ResponseType.ExtSA,
        BatteryStatus = ResponseType.SA,
    }

    /// <summary>
    /// Destination of the API request.
    /// </summary>
    public enum DestinationLocation : int
    {
        MainController = 0x02,      // Main Controller
        FillMgr = 0x03,
        SoftwareUpdater = 0x0D,     // DLCtrl
        SAProcessor = 0x0E,
        ZeroizeMgrr = 0x0F,
        AuthenticationMgr = 0x10,
        RadioStatusMgr = 0x11,		// XACCtrl
        BitMgr = 0x12,
    }

    /// <summary>
    /// Firmware file attributes.
    /// </summary>
    [Flags]
    public enum FirmwareFileAttributes : int
    {
        None = 0x0,
        IPLAndRecovery = 0x1,   // equvalent to "-ipl-"
        Compressed = 0x2,       // equivalent to "/secure/" in file path
        CryptoKey1 = 0x4,       // equvalent to "-1-" in file name
        CryptoKey2 = 0x8,       // equvalent to "-2-" in file name
    }

    /// <summary>
    /// Type of response from the radio.
    /// </summary>
    public enum ResponseType : int
    {
        Ack = 0x00,
        Resp = 0x01,
        Wait = 0x02,
        Status = 0x23,
        ExtSA = 0x31,
        SA = 0x34,
        // the names the firmware loader (019) uses
        ACK = Ack,
        RESP = Resp,
        WAIT = Wait,
        EXT_SA = ExtSA,
    }

    /// <summary>
    /// Source of the request.
    /// </summary>    
    public enum SourceLocation : int
    {
        HostControl = 0x200,
        HostAsyncSA = 0x201,
        HostAsyncStatus = 0x202,
    }    
    #endregion
}
