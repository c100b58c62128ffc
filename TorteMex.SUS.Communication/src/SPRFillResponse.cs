namespace TorteMex.SUS.Communication
{
    #region Fill Response

    /// <summary>
    /// Defines fill response.
    /// </summary>
    public class SPRFillResponse : SPRNodeResponse
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SPRFillResponse"/> class.
        /// </summary>
        public SPRFillResponse()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SPRFillResponse"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public SPRFillResponse(byte[]data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SPRFillResponse"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public SPRFillResponse(string data)
            : base(data)
        {
        }
        #endregion
    }
    #endregion
}
