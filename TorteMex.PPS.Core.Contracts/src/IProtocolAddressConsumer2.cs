namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Makes ProtocolAddress writable by hiding the read-only property it inherits; -1 still means
    /// the address is not known.
    /// </summary>
    public interface IProtocolAddressConsumer2 : IProtocolAddressConsumer
    {
        /// <summary>
        /// Gets the protocol address that this consumer consumes from the protocol address pool.
        /// If you are implementing this interface and this value is not known in advanced,
        /// just return -1.
        /// </summary>
        new int ProtocolAddress { get; set; }
    }
}
