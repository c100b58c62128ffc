namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Enumeration that describes what devices can be set to enable the publici interface of a network
    /// </summary>
    public enum PublicInterfaceOptions
    {
        /// <summary>
        /// There is no public interface
        /// </summary>
        INE,
        /// <summary>
        /// The Undefined Station has an Ethernet port that is considered the public interface
        /// </summary>
        ETHERNET
    }
}
