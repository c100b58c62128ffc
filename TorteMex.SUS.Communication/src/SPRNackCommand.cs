using System;
using System.Text;

namespace TorteMex.SUS.Communication
{
    /// <summary>
    /// Defines SPR Negative Acknowledgment command.
    /// </summary>
    public class SPRNackCommand : SPRAckCommand
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SPRNackCommand"/> class.
        /// </summary>
        /// <param name="radioType">Type of the radio.</param>
        /// <param name="typeCode">The type code.</param>
        public SPRNackCommand(RadioType radioType, TypeCodes typeCode)
            : base(CommandTypes.Nack, radioType, typeCode, 0)
        {
        }
        #endregion

        #region methods

        /// <summary>
        /// Converts to the next message.
        /// </summary>
        /// <returns>A byte array containing the command, suitable for sending through the LPM.</returns>
        public override byte[] NextMessage()
        {
            // Ten-byte frame of five 16-bit fields: type, length 2, destination, source, then the
            // type being acked. BitConverter follows machine byte order, so on little-endian hosts
            // each field goes low byte first.
            byte[] msg = new byte[10];
            Buffer.BlockCopy(BitConverter.GetBytes((short)this.type), 0, msg, 0, 2);
            // Length field counts only the two payload bytes at offset 8, not the eight-byte
            // header.
            Buffer.BlockCopy(BitConverter.GetBytes((short)2), 0, msg, 2, 2);
            Buffer.BlockCopy(BitConverter.GetBytes((short)this.destination), 0, msg, 4, 2);
            Buffer.BlockCopy(BitConverter.GetBytes((short)this.source), 0, msg, 6, 2);
            // Only a short or smaller integer type fills exactly two bytes; a wider one would
            // throw because the copy runs past the end of the ten-byte frame.
            Buffer.BlockCopy(BitConverter.GetBytes(typeOfCommandToBeAcked), 0, msg, 8, 2);
            return msg;
        }
        #endregion
    }
}
