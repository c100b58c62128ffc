namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Specifies the different types of IP addresses
    /// </summary>
    public enum IP_ADDRESS_TYPE
    {
        /// <summary>
        /// ANY
        /// </summary>
        ANY,
        /// <summary>
        /// Network ID
        /// </summary>
        NETWORK_ID,
        /// <summary>
        /// Network ID Including Default
        /// </summary>
        NETWORK_ID_INCLUDING_DEFAULT,
        /// <summary>
        /// Multicast
        /// </summary>
        MULTICAST,
        /// <summary>
        /// Subnet Mask
        /// </summary>
        SUBNET_MASK,
        /// <summary>
        /// Subnet Mask Allow 0s
        /// </summary>
        SUBNET_MASK_ALLOW_0s,
        /// <summary>
        /// Valid Destination
        /// </summary>
        VALID_DESTINATION
    }
}
