using System;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Severity is not written to serialization data, so it is lost if the exception is serialized
    /// and read back.
    /// </summary>
    [Serializable]
    public class RadioException : Exception
    {
        /// <summary>
        /// Serverity property
        /// </summary>
        public Severity Severity { get; private set; }

        /// <summary>
        /// RadioException constructor, no message or inner exception passed
        /// </summary>
        /// <param name="severity">RadioException severity</param>
        public RadioException(Severity severity)
            : this(severity, string.Empty, null)
        {
        }

        /// <summary>
        /// RadioException constructor, no inner exception passed
        /// </summary>
        /// <param name="severity">RadioException severity</param>
        /// <param name="message">Exception message</param>
        public RadioException(Severity severity, string message)
            : this(severity, message, null)
        {
        }

        /// <summary>
        /// RadioException constructor, all parameters passed
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="excp">Exception this exception was caused by</param>
        /// <param name="severity">RadioException severity</param>
        public RadioException(Severity severity, string message, Exception excp)
            : base(message, excp)
        {
            // Severity cannot change after construction.
            this.Severity = severity;
        }
    }
}
