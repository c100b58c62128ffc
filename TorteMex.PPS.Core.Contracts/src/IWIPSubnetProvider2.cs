namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extends IWIPSubnetProvider with an editable mask, a mask change event, and a way to reset
    /// subnet and mask together.
    /// </summary>
    public interface IWIPSubnetProvider2
        : IWIPSubnetProvider
    {
        /// <summary>
        /// Event generated whenever one of the IP addresses associated with this network is changed.
        /// </summary>
        event SubnetMaskChangedEventHandler SubnetMaskChanged;

        /// <summary>
        /// The IP mask.
        /// </summary>
        IIPAddress IPMask { get; set; }

        /// <summary>
        /// Sets the subnet and subnet mask to the default initial values.
        /// </summary>
        void SetDefaultSubnet();
    }
}
