namespace TorteMex.SUS.Communication
{
    #region Role Response

    /// <summary>
    /// Defines response to role command.
    /// </summary>
    public class SPRRoleResponse : SPRNodeResponse
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SPRRoleResponse"/> class.
        /// </summary>
        public SPRRoleResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SPRRoleResponse"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public SPRRoleResponse(byte[]data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SPRRoleResponse"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public SPRRoleResponse(string data)
            : base(data)
        {
        }
        #endregion
    }

    #endregion
}
