using System;
using System.Xml;

namespace TorteMex.SUS.Interfaces.Status
{
    /// <summary>
    /// Handles keyline download results and 
    /// results from all sorts of different requests.  
    /// This should be kept as generic as possible.
    /// </summary>
    public class RadioStatusEventArgs : EventArgs
    {
        /// <summary>
        /// The results of the request, uses XmlNode so that it can be
        /// parsed into as many XmlNode "chunks" as needed
        /// </summary>
        private XmlNode statusResponse;
        /// <summary>
        /// Retreives the status responses from the radio
        /// </summary>
        public XmlNode StatusResponse
        {
            // The node is shared with whoever built the event, not cloned; editing it changes what
            // every later handler sees.
            get { return statusResponse; }
        }
        /// <summary>
        /// Reports the type of status request this was
        /// </summary>
        private StatusRequestType statusType;
        /// <summary>
        /// Retrieves type of status request
        /// </summary>
        public StatusRequestType StatusType
        {
            // Handlers should switch on this before reading StatusResponse, because the XML layout
            // differs for each request type.
            get { return statusType; }
        }
        /// <summary>
        /// Main constructor for data
        /// </summary>
        /// <param name="statusResponse">The xml response</param>
        /// <param name="statusType">What type of request we're looking at</param>
        public RadioStatusEventArgs(XmlNode statusResponse, StatusRequestType statusType)
        {
            // A null node is accepted, for example when a status request was answered
            // asynchronously and no XML came back.
            this.statusResponse = statusResponse;
            this.statusType = statusType;
        }
    }
}
