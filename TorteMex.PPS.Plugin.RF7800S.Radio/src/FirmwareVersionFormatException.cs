using System;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    /// <summary>
    /// An exception in cases where the format of a version number is
    /// itself incorrect, generally at the the casting to this value
    /// </summary>
    public class FirmwareVersionFormatException : ApplicationException
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public FirmwareVersionFormatException()
        {
            // no implementation required
        }

        /// <summary>
        /// Constructor initializing message
        /// </summary>
        /// <param name="msg">Message</param>
        public FirmwareVersionFormatException(string msg) : base(msg)
        {
            // no implementation required
        }

        /// <summary>
        /// Constructor initializing message and inner exception
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="inner">Inner exception</param>
        public FirmwareVersionFormatException(string msg, Exception inner)
            : base(msg, inner)
        {
            // no implementation required
        }

        /// <summary>
        /// Constructor initializing serialization info and streaming context
        /// </summary>
        /// <param name="info">Serialization Info</param>
        /// <param name="context">Streaming Context</param>
        public FirmwareVersionFormatException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // no implementation required
        }
    }
}
