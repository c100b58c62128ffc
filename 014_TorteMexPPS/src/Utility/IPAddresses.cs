namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Shared, read-only address values used as defaults, so callers need not build the same
    /// addresses again.
    /// </summary>
    public struct IPAddresses
    {
        public static readonly Core.Contracts.IIPAddress _0_0_0_0 = new IPAddress("0.0.0.0");
        public static readonly Core.Contracts.IIPAddress _172_16_0_1 = new IPAddress("172.16.0.1");
        public static readonly Core.Contracts.IIPAddress _255_255_255_0 = new IPAddress("255.255.255.0");
        public static readonly Core.Contracts.IIPAddress _255_255_255_255 = new IPAddress("255.255.255.255");
    }
}
