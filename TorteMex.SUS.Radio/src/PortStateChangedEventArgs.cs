/*
 * Carries the data for one port state change notification: the whole set of port names as nested
 * string lists, the new DeviceState, the name of the port that changed, and the client name. Every
 * value is fixed when the object is built and is read back through read-only properties.
 */
using System;
using System.Collections.Generic;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Communication;

namespace TorteMex.SUS.Radio
{
    public class PortStateChangedEventArgs : EventArgs
    {
        private List<List<string>> portNames;
        private DeviceState deviceState;
        private string portName;
        private string clientName;

        public List<List<string>> PortNames 
        {
            get 
            {
                return this.portNames;
            }
        }

        public DeviceState DeviceState
        {
            get
            {
                return this.deviceState;
            }
        }

        public string PortName
        {
            get 
            {
                return this.portName;
            }
        }

        public string ClientName
        {
            get
            {
                return this.clientName;
            }
        }

        /// <summary>
        /// The list is kept by reference and not copied, so any later change the caller makes to it
        /// also shows through PortNames.
        /// </summary>
        public PortStateChangedEventArgs(List<List<string>> portNames, DeviceState deviceState, string changedPortName, string clientName)
        {
            this.portNames = portNames;
            this.deviceState = deviceState;
            this.portName = changedPortName;
            this.clientName = clientName;
        }
    }
}
