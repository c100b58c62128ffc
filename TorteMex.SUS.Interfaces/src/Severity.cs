namespace TorteMex.SUS.Interfaces
{
    /// <summary>
    /// Specifies how bad a radio error is
    /// </summary>
    public enum Severity{
        /// <summary>
        /// Reinitialization is needed 
        /// </summary>
        Fatal,
        /// <summary>
        /// Reinitialization is not needed, 
        /// but the call wasn't succesful
        /// </summary>
        NonFatal,
        /// <summary>
        /// The call did not succeed; the user is only told.
        /// </summary>
        Warning,
        /// <summary>
        /// Shown and logged only, not handed to the radio error handler.
        /// </summary>
        Suppressible,
        INFORMATIONAL,

        // Names that the SUS parts use for the severities above.
        FATAL = Fatal,
        Severe = Fatal,
        Sev1 = Fatal,
        Error = NonFatal,
        MINOR = NonFatal}
 }
