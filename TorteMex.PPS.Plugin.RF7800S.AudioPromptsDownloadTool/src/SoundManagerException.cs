#region Using directives

using System;

#endregion Using directives

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// <para>
    /// Custom exception, to notify managers.
    /// </para>
    /// </summary>

    public class SoundManagerException : Exception
    {
        #region Fields

        /// <summary>
        /// Holds the name of the file whose conversion failed. It is empty when the message-only
        /// constructor is used.
        /// </summary>
        private string fileName;

        #endregion Fields

        #region Properties

        public string FileName { get { return fileName; } }

        #endregion Properties

        #region Methods

        #region Public Methods

        /// <summary>
        /// Constructs the manager-specific exception, passing one
        /// parameter down to the base class.
        /// </summary>
        /// <param name="message">
        /// The custom message to send to the message pump.
        /// </param>
        public SoundManagerException(string message)
            : base(message)
        {
            // Set to empty rather than null so readers of FileName need no null check.
            fileName = String.Empty;
        }

        /// <summary>
        /// Constructs the manager-specific exception, passing one
        /// parameter down to the base class.
        /// </summary>
        /// <param name="message">
        /// The custom message to send to the message pump.
        /// </param>
        public SoundManagerException(string theFileName, string message)
            : base(message)
        {
            fileName = theFileName;
        }

        /// <summary>
        /// Constructs the manager-specific exception, passing two
        /// custom parameters down to the base class.
        /// </summary>
        /// <param name="message">
        /// The custom message to send to the message pump.
        /// </param>
        /// <param name="exception">
        /// The exception object that the message pump should log.
        /// </param>
        public SoundManagerException(string theFileName, string message, Exception exception)
            : base(message, exception)
        {
            fileName = theFileName;
        }

        #endregion Public Methods

        #endregion Methods
    }
}
