namespace TorteMex.SUS.Radio
{
    /// <summary>
    /// Plain holder of one device connection; fields are public and mutable, so callers can change
    /// them after construction.
    /// </summary>
    public class SPRDriverInfo
    {
        /// <summary>
        /// The port types
        /// </summary>
        public enum PortTypes
        {
            // The invalid port
            InvalidPort = 0,
            // The status port
            StatusPort = 2,
            // The command port
            CommandPort = 6,
        }

        public string deviceName;
        public string portName;
        /// <summary>
        /// Enum values are 0, 2 and 6, not sequential; InvalidPort is 0, so an unset field reads as
        /// invalid.
        /// </summary>
        public PortTypes portType;

        public SPRDriverInfo(string deviceName, string portName, PortTypes portType)
        {
            this.deviceName = deviceName;
            this.portName = portName;
            this.portType = portType;
        }
    }
}
