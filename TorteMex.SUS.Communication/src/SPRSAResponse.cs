namespace TorteMex.SUS.Communication
{
    /// <summary>
    /// Defines response to SA command.
    /// </summary>
    public class SPRSAResponse : SPRResponse
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so callers must check SaData
        /// before reading it.
        /// </summary>
        byte[] saData;
        /// <summary>
        /// Gets binary SA data.
        /// </summary>
        /// <value>Binary SA data.</value>
        public byte[] SaData
        {
            get { return saData; }
        }

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SPRSAResponse"/> class.
        /// </summary>
        public SPRSAResponse()
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SPRSAResponse"/> class.
        /// </summary>
        /// <param name="data">The SA data.</param>
        public SPRSAResponse(byte[] data)
        {
            // The caller's array is kept as is, so later changes to it show up through SaData.
            this.saData = data;
        }
        #endregion
    }
}
