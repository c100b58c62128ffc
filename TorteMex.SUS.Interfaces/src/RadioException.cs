using System;

namespace TorteMex.SUS.Interfaces
{
    /// <summary>
    /// A generic exception used to indicate radio errors
    /// Contains exception
    /// </summary>
    [Serializable]
    public class RadioException : System.Exception
    {
        /// <summary>
        /// Level/Severity of the error
        /// Fatal => Reinitalizaiton is needed
        /// </summary>
        private readonly Severity severity;
        /// <summary>
        /// Readonly retrieval property
        /// </summary>
        public Severity Severity
        {
            // The severity cannot change after construction; a handler deciding whether to
            // reinitialize can read it once and trust it.
            get{ return severity;}
        }
        /// <summary>
        /// Constructor, no message, only severity
        /// </summary>
        /// <param name="severity">Severity</param>
        public RadioException(Severity severity)
        : this(severity, string.Empty, null) { }
        /// <summary>
        /// Constructor, with message, but no Exception
        /// </summary>
        /// <param name="severity">Severity</param>
        /// <param name="message">Error message</param>
        public RadioException(Severity severity, string message)
            : this(severity, message, null) { }
        /// <summary>
        /// Main constructor.  All fields specified
        /// </summary>
        /// <param name="severity">Severity of the error</param>
        /// <param name="message">Error Message</param>
        /// <param name="excp">Exception which generated the error</param>
        public RadioException(Severity severity, string message, Exception excp)
            : base(message, excp)
        {
            // Severity is not part of the serialized exception state, since no serialization
            // constructor or GetObjectData override exists here.
            this.severity = severity;
        }
    }
}
