namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Specifies the different types of icons that can appear in a TextBoxEx control
    /// </summary>
    public enum TextBoxExIconType
    {
        /// <summary>
        /// The Error icon can appear in a TextBoxEx control
        /// </summary>
        Error,
        /// <summary>
        /// The Warning icon can appear in a TextBoxEx control
        /// </summary>
        Warning,
        /// <summary>
        /// No icon is asked for (the designer code of 007's KEKForm and MissingKeyDialog sets it)
        /// </summary>
        None
    }
}
