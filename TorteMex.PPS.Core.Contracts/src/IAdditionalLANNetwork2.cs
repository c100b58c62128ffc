namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extends IAdditionalNetwork with the property Subnet and Mask
    /// </summary>
    public interface IAdditionalLANNetwork2 : TorteMex.PPS.Core.Contracts.IAdditionalLANNetwork
    {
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
