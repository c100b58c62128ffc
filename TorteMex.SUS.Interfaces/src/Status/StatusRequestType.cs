using System;

namespace TorteMex.SUS.Interfaces.Status
{
    /// <summary>
    /// Specifies different status request types. The way the 
    /// radio should handle other request types is undefined
    /// in the standard
    /// </summary>
    public enum StatusRequestType
    {
        /// <summary>
        /// Generic Request for the status of the radio
        /// </summary>
        Radio,
        /// <summary>
        /// Requests for the current state of the radio
        /// Mission data must be present in the radio to 
        /// generate a correct response
        /// </summary>
        Mission,
        /// <summary>
        /// A keyline has just been downloaded. Used to
        /// create an error if the user accidentally sends the wrong
        /// file
        /// </summary>
        Keyline,
        /// <summary>
        /// Radio battery status
        /// </summary>
        Battery,
        /// <summary>
        /// An update for the valid neighbors and their locations
        /// </summary>
        Net_Change,
        /// <summary>
        /// Request for common radio information (i.e version #, ip address, etc)
        /// </summary>
        Info,
        /// <summary>
        /// Request for current GPS status
        /// </summary>
        Gps,
        /// <summary>
        /// Unknown Type.  This SHOULD be a request type for 
        /// RadioStatusEventArgs, with the details within the StatusResponse
        /// message
        /// </summary>
        Unknown,

        // Names that the SUS parts use for the request types above.
        HardwareAndSoftware = Radio,
        MissionStatus = Mission,
        StatusRequestMissionMemory = Mission,
        BATTERY = Battery,
        BatteryStatus = Battery,
        StatusRequestBattery = Battery,
        NET_CHANGE = Net_Change,
        NetChange = Net_Change,
        NetChangeStatus = Net_Change,
        StatusRequestNet = Net_Change,
        INFO = Info,
        InfoStatus = Info,
        GpsStatus = Gps,
        GPSStatus = Gps
    }
}
