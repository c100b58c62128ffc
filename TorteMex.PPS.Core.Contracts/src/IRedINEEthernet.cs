namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This feature adds a remote INE option to users that do not have autosarr loaded
    /// or want to manually configure the INE.
    /// </summary>
    public interface IRedINEEthernet
    {
        /// <summary>
        /// The RED INE Address
        /// </summary>
        IIPAddress2 RedINEAddress { get; set; }

        /// <summary>
        /// The RED INE Mask
        /// </summary>
        IIPAddress2 RedINEMask { get; set; }

        /// <summary>
        /// The RED INE Subnet
        /// </summary>
        IIPAddress2 RedINESubnet { get; set; }
    }
}
