/*
 * Carries a port state change: the nested list of port names, the new device state, the port that
 * changed and a client name, all set once in the constructor.
 */
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class PortStateChangedEventArgs : EventArgs
    {
        public List<List<string>> PortNames { get; private set; }
        public DeviceState DeviceState { get; private set; }
        public string PortName { get; private set; }
        public string ClientName { get; private set; }

        public PortStateChangedEventArgs(List<List<string>> portNames, DeviceState deviceState, string changedPortName, string clientName)
        {
            this.PortNames = portNames;
            this.DeviceState = deviceState;
            this.PortName = changedPortName;
            this.ClientName = clientName;
        }
    }
}
