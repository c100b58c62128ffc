using System;
using System.Linq;

using TorteMex.PPS.Plugin.RF7800S.Radio;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    #region Enumerations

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
