namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exception representing a cipher key that cannot be loaded into the cipher device due to some internal limitations of the cipher.
    /// </summary>
    public class InvalidCipherKeyException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCipherKeyException"/> class.
        /// </summary>
        public InvalidCipherKeyException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCipherKeyException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public InvalidCipherKeyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCipherKeyException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public InvalidCipherKeyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCipherKeyException"/> class.
        /// </summary>
        /// <param name="info">The data needed to serialize an exception.</param>
        /// <param name="context">Describes the source and destination of the serialized stream specified by info.</param>
        protected InvalidCipherKeyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
