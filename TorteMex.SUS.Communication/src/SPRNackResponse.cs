namespace TorteMex.SUS.Communication
{
    /// <summary>
    /// Defines response to negative acknowledgment.
    /// </summary>
    public class SPRNackResponse : SPRResponse
    {
        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SPRNackResponse"/> class.
        /// </summary>
        public SPRNackResponse()
        {

        }
        #endregion
    }
}
