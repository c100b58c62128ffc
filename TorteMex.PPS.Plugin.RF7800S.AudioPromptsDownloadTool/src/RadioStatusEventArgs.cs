using System;
using System.Xml;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Response data class container
    /// </summary>
    public class RadioStatusEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Gets the host control port of the radio
        /// </summary>
        public string HostControlPortName { get; private set; }

        /// <summary>
        /// Gets the response node sent back from the radio
        /// </summary>
        public XmlNode StatusResponse { get; private set; }

        /// <summary>
        /// Gets the type of status data requested from the radio
        /// </summary>
        public StatusRequestType StatusType { get; private set; }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// RadioStatusEventArgs constructor for radios
        /// </summary>
        /// <param name="hostControlPortName">Control port name</param>
        /// <param name="statusResponse">Response node from the radio</param>
        /// <param name="statusType">Status type</param>
        public RadioStatusEventArgs(string hostControlPortName, XmlNode statusResponse, StatusRequestType statusType)
        {
            // Values are set once and read-only afterwards.
            this.HostControlPortName = hostControlPortName;
            this.StatusResponse = statusResponse;
            this.StatusType = statusType;
        }
        #endregion
    }
}
