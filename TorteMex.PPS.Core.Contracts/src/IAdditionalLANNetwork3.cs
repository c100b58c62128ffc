namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extends IAdditionalNetwork with the property Gateway
    /// </summary>
    public interface IAdditionalLANNetwork3 : TorteMex.PPS.Core.Contracts.IAdditionalLANNetwork2, IAdditionalLANNetwork
    {
        /// <summary>
        /// Gets the Gateway.
        /// </summary>
        IIPAddress Gateway
        {
            // This is the gateway of the additional LAN, separate from the Subnet and Mask
            // inherited from IAdditionalLANNetwork2.
            get;
        }
    }
}
