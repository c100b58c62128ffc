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
        NonFatal}
 }
