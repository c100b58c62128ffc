#region Using Directive(s)

using System;
using System.Text;

#endregion Using Directive(s)

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// This class provides methods to build an Acknowledge command
    /// to send to the SPR radio.
    /// </summary>
    public class SPRAckCommand : SPRCommand
    {
        #region Local Constants

        /// <summary>
        /// Contains the number of bytes in a short value.
        /// </summary>
        protected const int NUMBYTES_IN_SHORT = 2;
        
        /// <summary>
        /// Contains the length of the payload of the Acknowledge command.
        /// </summary>
        private const short ACK_PAYLOAD_BYTES = 4;

        #endregion Local Constants

        #region Local Fields

        /// <summary>
        /// Contains the type of the command for acknowledge is to be sent.
        /// </summary>
        protected short typeOfCommandToBeAcked;

        /// <summary>
        /// Contains the sequence number of the acknowledge command being sent
        /// to the SPR radio.
        /// </summary>
        private short sequenceNum;

        #endregion Local Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SPRAckCommand class.
        /// Defaults the command type to Ack
        /// </summary>
        /// <param name="radioType">Value specifying the radio type of the 
        /// SPR command.</param>
        /// <param name="typeCode">Value specifying the acknowledge the 
        /// SPR command type.</param>
        /// <param name="sequenceNum">Value specifying the acknowledge the
        /// sequence number.</param>
        public SPRAckCommand(RadioType radioType, TypeCodes typeCode, 
            short sequenceNum) : this(CommandTypes.Ack, radioType, typeCode, sequenceNum)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SPRAckCommand class.
        /// </summary>
        /// <param name="commandType">Value specifying the SPR command type.</param>
        /// <param name="radioType">Value specifying the radio type of the 
        /// SPR command.</param>
        /// <param name="typeCode">Value specifying the acknowledge the 
        /// SPR command type.</param>
        /// <param name="sequenceNum">Value specifying the acknowledge the
        /// sequence number.</param>
        public SPRAckCommand(CommandTypes commandType, RadioType radioType, 
            TypeCodes typeCode, short sequenceNum) : base(commandType, radioType)
        {
            this.typeOfCommandToBeAcked = (short)typeCode;
            this.sequenceNum = sequenceNum;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns the next message to be sent from this command.
        /// 
        /// Acknowledgments are always a single segment and have no other
        /// segments so no need to worry about copying segments around.
        /// </summary>
        /// <returns>The next message to be sent as an array of bytes.</returns>
        public virtual byte[] NextMessage()
        {
            // Determine buffer length based on the whether sequence number is 
            // used or not.
            short bufferLength = (sequenceNum < 0) ? (short)0 : ACK_PAYLOAD_BYTES;

            // Allocate for the buffer, fixed data plus sequence number.
            byte[] newMessageBuffer = new byte[8 + bufferLength];
            
            // Set the common header information.
            Buffer.BlockCopy(BitConverter.GetBytes((short)Type), 0, newMessageBuffer, 
                0, NUMBYTES_IN_SHORT);
            // This is a fresh buffer each time, not the shared segment buffer of the base class.
            Buffer.BlockCopy(BitConverter.GetBytes(bufferLength), 0, newMessageBuffer, 
                2, NUMBYTES_IN_SHORT);
            Buffer.BlockCopy(BitConverter.GetBytes((short)Destination), 0, newMessageBuffer, 
                4, NUMBYTES_IN_SHORT);
            Buffer.BlockCopy(BitConverter.GetBytes((short)Source), 0, newMessageBuffer, 
                6, NUMBYTES_IN_SHORT);
            if (bufferLength > 0)
            {
                // Set the command type and sequence number of the acknowledge 
                // command.
                Buffer.BlockCopy(BitConverter.GetBytes(typeOfCommandToBeAcked),
                    0, newMessageBuffer, 8, 
                    NUMBYTES_IN_SHORT);
                Buffer.BlockCopy(BitConverter.GetBytes(sequenceNum), 0,
                    newMessageBuffer, 10, NUMBYTES_IN_SHORT);
            }
            return newMessageBuffer;
        }
        #endregion Methods
    }
}
