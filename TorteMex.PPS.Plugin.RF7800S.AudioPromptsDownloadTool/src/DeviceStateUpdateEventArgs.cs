/*
 * Carries a device's new state, its port name and its GUID to event handlers; all three are set
 * once in the constructor and cannot be changed afterwards.
 */
namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    using System;

    // class to store arguments for device state update events
    public class DeviceStateUpdateEventArgs : EventArgs
    {
        public DeviceState DeviceState { get; private set; }
        public string PortName { get; private set; }
        public Guid DeviceGuid { get; private set; }

        public DeviceStateUpdateEventArgs(DeviceState newState, string portName, Guid deviceGuid)
        {
            this.DeviceState = newState;
            this.PortName = portName;
            this.DeviceGuid = deviceGuid;
        }
    }
}
