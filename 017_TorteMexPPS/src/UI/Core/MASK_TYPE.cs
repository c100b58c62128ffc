namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Specifies the different types of masks for an IPAddressBoxEx control
    /// </summary>
    public enum MASK_TYPE
    {
        /// <summary>
        /// Specifies that no mask is to be used
        /// </summary>
        NONE,
        /// <summary>
        /// Specifies that a subnet mask is used
        /// </summary>
        SUBNET,
        /// <summary>
        /// Specifies that a user defined mask will be used
        /// </summary>
        EDIT
    }
}
