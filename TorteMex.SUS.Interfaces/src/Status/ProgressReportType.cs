namespace TorteMex.SUS.Interfaces.Status
{
    /// <summary>
    /// Defines the status responses which are possible
    /// from downloading a firmware image to the radio.  This should be expanded
    /// if the SUSStatus protocol is extended
    /// </summary>
    public enum ProgressReportType
    {
        /// <summary>
        /// We haven't yet decoded the type
        /// </summary>
        Unknown,
        /// <summary>
        /// Waiting to download. 
        /// </summary>
        Pending,
        /// <summary>
        /// The firmware is currently downloading
        /// </summary>
        Downloading,
        /// <summary>
        /// After the image has been completely downloaded,
        /// the radio may require additional time to complete the 
        /// required cryptographic checks before the image can be loaded. 
        /// This state is used to represent that type of delay.
        /// </summary>
        Waiting,
        /// <summary>
        /// Internal radio initialization is occurring, 
        /// which is defined as everything after the image is validated, 
        /// up to the point where the radio is completely non-responsive to 
        /// SUS commands. JTRS01074 late for SCA implementations.
        /// </summary>
        Initializing,
        /// <summary>
        /// Completely downloaded and ready.
        /// </summary>
        Complete,
        /// <summary>
        /// A batch of items is being transferred.
        /// </summary>
        BatchMode,

        // Names that the SUS parts use for the report types above.
        INVALID = Unknown,
        percentComplete = Downloading,
        waiting = Waiting,
        complete = Complete
    }
}
