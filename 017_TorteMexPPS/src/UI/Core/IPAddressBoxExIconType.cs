namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Specifies the different types of icons that can appear in an IPAddressBoxEx control
    /// </summary>
    public enum IPAddressBoxExIconType
    {
        /// <summary>
        /// The Error icon can appear in an IPAddressBoxEx control
        /// </summary>
        Error,
        /// <summary>
        /// The Warning icon can appear in an IPAddressBoxEx control
        /// </summary>
        Warning
    }
}
