namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the properties of an additional network
    /// </summary>
    public interface IAdditionalNetwork
    {
        // Properties

        /// <summary>
        /// Gets the parent ILANWaveform of the additional network.
        /// </summary>
        ILANWaveform Parent { get; }

        /// <summary>
        /// Gets the Subnet.
        /// </summary>
        IIPAddress Subnet { get; }

        /// <summary>
        /// Gets the Subnet Mask.
        /// </summary>
        IIPAddress Mask { get; }
    }
}
