namespace TorteMex.SUS.Communication
{
    /// <summary>
    /// Defines response to wait command.
    /// </summary>
    public class SPRWaitResponse : SPRResponse
    {
        /// <summary>
        /// Milliseconds to wait before polling again; zero from the default constructor means no
        /// delay is given.
        /// </summary>
        private int waitTime;
        /// <summary>
        /// Gets the wait time in milliseconds after which we should check
        /// to see if command is complete.
        /// </summary>
        /// <value>The wait time.</value>
        public int WaitTime
        {
            get { return waitTime; }
        }

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SPRWaitResponse"/> class.
        /// </summary>
        public SPRWaitResponse()
        {
            waitTime = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SPRWaitResponse"/> class.
        /// </summary>
        /// <param name="time">The wait time.</param>
        public SPRWaitResponse(int time)
        {
            // The value is stored unchecked; a negative time is kept as passed.
            this.waitTime = time;
        }

        #endregion
    }
}
