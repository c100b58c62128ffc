using System;

namespace TorteMex.SUS.Interfaces
{
    /// <summary>
    /// A general exception which is used to indicate
    /// Problems with communicating with a radio.
    /// It has a severity component, so even 
    /// real errors may be labled as non-fatal
    /// </summary>
    [Serializable]
    public class CommunicationException : Exception
    {
        /// <summary>
        /// How bad is this exception?
        /// A non-fatal exception may still 
        /// be unsuccessful in delivering data,
        /// but no recovery precautions need to be made
        /// A fatal exception means that reinitalization 
        /// will be needed.
        /// </summary>
        private readonly Severity severity;
        /// <summary>
        /// Read only property fo ...
        /// How severe is this exception?
        /// </summary>
        public Severity Severity
        {
            // Severity is set only in the constructor, so callers can rely on it not changing
            // while the exception travels up the stack.
            get { return severity; }
        }
        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="severity">How bad is this?</param>
        public CommunicationException(Severity severity)
            : this(severity, string.Empty, null) { }
        /// <summary>
        /// Second constructor
        /// </summary>
        /// <param name="severity">How bad is this?</param>
        /// <param name="message">Error message</param>
        public CommunicationException(Severity severity, string message)
            : this(severity, message, null) { }
        /// <summary>
        /// Constructor used for saving and loading exceptions
        /// </summary>
        /// <param name="severity">How bad is this?</param>
        /// <param name="message">What is the error message?</param>
        /// <param name="e">Was there an inner exception?</param>
        public CommunicationException(Severity severity, string message, Exception e)
            : base(message, e)
        {
            // The two shorter constructors chain here, so every instance has a severity; the
            // message is empty rather than null when none is given, and the inner exception may be
            // null.
            this.severity = severity;
        }
    }
}
