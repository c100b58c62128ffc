namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Specifies the different types of validation for a TextBoxEx control.
    /// </summary>
    public enum TextBoxExType
    {
        /// <summary>
        /// Value will represent a string
        /// </summary>
        String,
        /// <summary>
        /// Value will represent an integer
        /// </summary>
        Integer,
        /// <summary>
        /// Value will represent an unsigned integer
        /// </summary>
        UnsignedInteger,
        /// <summary>
        /// Value will represent a decimal
        /// </summary>
        Decimal
    }
}
