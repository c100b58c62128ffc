#region Using Directive(s)

using System;
using System.Xml;
using System.Text;

#endregion Using Directive(s)

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// This class handles the creation of and breakdown of SPR commands.
    /// </summary>
    public class SPRCommand : IDisposable
    {
        #region Local Fields

        /// <summary>
        /// Contains the entire command or response to be fetched in segments.
        /// </summary>
        private byte[] payload;

        /// <summary>
        /// Contains the length of the payload.
        /// </summary>
        private long payloadLength;

        /// <summary>
        /// Contains the next segment of data to be fetched.
        /// </summary>
        private byte[] nextSegmentData = new byte[4096];

        /// <summary>
        /// Contains the payload sequence number.
        /// </summary>
        private int sequenceNumber;

        /// <summary>
        /// Contains the position to fetch the next segment from.
        /// </summary>
        private long payloadPosition = 0;

        /// <summary>
        /// Contains the flag to indicate whether the sequence number 
        /// should be used.
        /// </summary>
        protected Boolean useSequenceNumber;

        /// <summary>
        /// Contains the maximum size of the payload.
        /// </summary>
        protected short maxAllowedPayload;

        /// <summary>
        /// Contains the length of the next segment of data to be fetched.
        /// </summary>
        private int nextSegmentLength;

        #endregion Local Fields

        #region Properties

        /// <summary>
        /// Gets the type of the current SPR command.
        /// </summary>
        /// <value>
        /// Contains the type of the SPR command being sent to the SPR radio.
        /// </value>
        public TypeCodes Type { get; private set; }

        /// <summary>
        /// Gets the sequence number of the current command being sent 
        /// to the SPR radio.
        /// </summary>
        public int SequenceNumber { get { return sequenceNumber; } }

        /// <summary>
        /// Gets the length of the current command being sent to the SPR radio.
        /// </summary>
        public long PayloadLength { get { return payloadLength; } }

        /// <summary>
        /// Gets the current position of the command. This is used when the 
        /// command is being separated into smaller parts to be sent to the 
        /// SPR radio.
        /// </summary>
        public long PayloadPosition { get { return payloadPosition; } }

        /// <summary>
        /// Gets a value indicating whether acknowledgement is needed or not.
        /// </summary>
        public Boolean AckPayloadNeeded { get; private set; }

        /// <summary>
        /// Gets the source of the command form which the command is 
        /// sent to the SPR radio.
        /// </summary>
        public SourceLocations Source { get; private set; }

        /// <summary>
        /// Gets the destination of the command to which the command is 
        /// sent to the SPR radio.
        /// </summary>
        public DestinationLocations Destination { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SPRCommand class.
        /// </summary>
        /// <param name="commandType">Value specifying the SPR command type.</param>
        /// <param name="radioType">Value specifying the SPR radio type.</param>
        public SPRCommand(CommandTypes commandType, RadioType radioType)
        {
            // Set the header values based on the command type.
            SetHeaderValues(commandType, radioType);
        }

        /// <summary>
        /// Initializes a new instance of the SPRCommand class.
        /// </summary>
        /// <param name="commandType">Value specifying the SPR command type.</param>
        /// <param name="radioType">Value specifying the SPR radio type.</param>
        /// <param name="node">Value containing the SPR command data.</param>
        public SPRCommand(CommandTypes commandType, RadioType radioType, 
            XmlNode node) : this(commandType, radioType)
        {
            if (node != null)
            {
                // Converts the node content to an array of bytes.
                SetPayloadFromString(node.InnerXml);
            }
            else
            {
                SetPayloadFromString(string.Empty);
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the SPRCommand class.
        /// </summary>
        /// <param name="commandType">Value specifying the SPR command type.</param>
        /// <param name="radioType">Value specifying the SPR radio type.</param>
        /// <param name="data">Value containing the SPR command data.</param>
        public SPRCommand(CommandTypes commandType, RadioType radioType, 
            byte[] data) : this(commandType, radioType)
        {
            if (data != null)
            {
                // Set the payload and it's length.
                payloadLength = data.Length;
                payload = data;
            }
            else
            {
                SetPayloadFromString(string.Empty);
            }
        }

        /// <summary>
        /// Reset the Command
        /// </summary>
        public void ResetCommand()
        {
            this.payloadPosition = 0;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// This method separates the command into defined segments and returns
        /// the next segment.
        /// </summary>
        /// <param name="last">Contains the flag to indicate if the next 
        /// segment is the last one.</param>
        /// <param name="segmentLength">Contains the length of the next 
        /// segment.</param>
        /// <returns>Array of bytes containing the next segment of the 
        /// command.</returns>
        public byte[] GetNextSegment(ref Boolean last, ref int segmentLength)
        {
            // This local hides the payloadLength field, so the field keeps the length of the whole
            // payload.
            short payloadLength;
            long bytesRemaining = this.payloadLength - this.payloadPosition;

            // Increment the sequence number.
            ++this.sequenceNumber;
            
            // Check if the remaining bytes are more than the maximum allowed payload.
            if (bytesRemaining > maxAllowedPayload)
            {
                payloadLength = maxAllowedPayload;
                last = false;
            }
            else
            {
                payloadLength = (short)bytesRemaining;
                last = true;
            }

            // Check if sequence number must be added.
            if (useSequenceNumber)
            {
                // Increment the size of the payload to include the sequence 
                // number.
                payloadLength += 2;
            }

            // The frame length is the payload plus 8 header bytes. For example, a full sequenced
            // segment is 4086 + 2 + 8 = 4096 bytes.
            nextSegmentLength = payloadLength + 8;
            segmentLength = nextSegmentLength;

            // Build the next segment.
            Buffer.BlockCopy(BitConverter.GetBytes((short)Type), 0, 
                nextSegmentData, 0, 2);
            // The length field counts the payload including the 2-byte sequence number but not the
            // 8-byte header.
            Buffer.BlockCopy(BitConverter.GetBytes(payloadLength), 0, 
                nextSegmentData, 2, 2);
            Buffer.BlockCopy(BitConverter.GetBytes((short)Destination), 0, 
                nextSegmentData, 4, 2);
            Buffer.BlockCopy(BitConverter.GetBytes((short)Source), 0, 
                nextSegmentData, 6, 2);

            int index = 8;

            // Check if sequence number needs to be copied.
            if (useSequenceNumber)
            {
                // Copy the payload sequence number.
                Buffer.BlockCopy(BitConverter.GetBytes((short)sequenceNumber), 
                    0, nextSegmentData, index, 2);
                index += 2;
                // The 2 bytes are taken back off so that only real payload is copied and
                // payloadPosition advances by data bytes alone.
                payloadLength -= 2;
            }

            // Copy the segment data
            Buffer.BlockCopy(payload, (int)payloadPosition, nextSegmentData, 
                index, payloadLength);

            // Increment the position by the number of bytes copied.
            payloadPosition += payloadLength;

            // The shared buffer is returned as is; only the first segmentLength bytes are valid,
            // and the rest may hold data from an earlier segment.
            return nextSegmentData;
        }
        /// <summary>
        /// This method converts the 'command' portion of the given message to
        /// an ASCII string. Used for logging purposes.
        /// </summary>
        /// <param name="command">Value containing the command object.</param>
        /// <returns>String containing the command details.</returns>
        public string GetPayloadAsASCIIString(SPRCommand command)
        {
            if (command != null)
            {
                // The log text is capped at 256 bytes, with a marker added when it is cut short.
                if (command.payloadLength <= 256)
                {
                    return Encoding.ASCII.GetString(command.payload,
                        0, (int)command.payloadLength);
                }
                else
                {
                    return Encoding.ASCII.GetString(command.payload,
                        0, 256)
                            + " ** payload truncated at 256 bytes";
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This method defines the header information for the SPR command.
        /// </summary>
        /// <param name="commandType">Value specifying the type of the SPR 
        /// command.</param>
        protected void SetHeaderValues(CommandTypes commandType, 
            RadioType radioType)
        {
            AckPayloadNeeded = false;
            useSequenceNumber = false;
            // Every type sends from HostControl except SA and SAResend, which change the source
            // below.
            Source = SourceLocations.HostControl;

            switch (commandType)
            {
                // Set these values when a command of type Ack is being used.
                case CommandTypes.Ack:
                {
                    Type = TypeCodes.ACK;
                    Destination = DestinationLocations.FillMgr;
                    break;
                }

                // Set these values when a command of type Audio is being used.
                case CommandTypes.Audio:
                {
                    Type = TypeCodes.AUDO;
                    Destination = DestinationLocations.FillMgr;
                    // Data-carrying types (Audio, Fill, FirmwareUpdate, Key, Role) need an
                    // acknowledgement and a sequence number on every segment.
                    AckPayloadNeeded = true;
                    useSequenceNumber = true;
                    break;
                }

                // Set these values when a command of type Authentication is being used.
                case CommandTypes.Authentication:
                {
                    Type = TypeCodes.AUTH;
                    Destination = 
                        DestinationLocations.AuthenticationMgr;
                    break;
                }

                // Set these values when a command of type BitTest is being used.
                case CommandTypes.BitTest:
                {
                    Type = TypeCodes.BTRQ;
                    Destination = DestinationLocations.BitMgr;
                    break;
                }

                // Set these values when a command of type CheckFill is being used.
                case CommandTypes.CheckFill:
                {
                    Type = TypeCodes.CHK;
                    Destination = DestinationLocations.FillMgr;
                    break;
                }

                // Set these values when a command of type Fill is being used.
                case CommandTypes.Fill:
                {
                    Type = TypeCodes.FILL;
                    Destination = DestinationLocations.FillMgr;
                    AckPayloadNeeded = true;
                    useSequenceNumber = true;
                    break;
                }

                // Set these values when a command of type FirmwareUpdate is being used.
                case CommandTypes.FirmwareUpdate:
                {
                    Type = TypeCodes.FIRM;
                    Destination = DestinationLocations.FillMgr;
                    AckPayloadNeeded = true;
                    useSequenceNumber = true;
                    break;
                }

                // Set these values when a command of type Key is being used.
                case CommandTypes.Key:
                {
                    Type = TypeCodes.KEY;
                    Destination = DestinationLocations.FillMgr;
                    AckPayloadNeeded = true;
                    useSequenceNumber = true;
                    break;
                }

                // Set these values when a command of type Nack is being used.
                case CommandTypes.Nack:
                {
                    Type = TypeCodes.NACK;
                    Destination = DestinationLocations.FillMgr;
                    break;
                }

                // Set these values when a command of type Reset is being used.
                case CommandTypes.Reset:
                {
                    Type = TypeCodes.RST;
                    Destination = DestinationLocations.MainController;
                    break;
                }

                // Set these values when a command of type Response is being used.
                case CommandTypes.Response:
                {
                    Type = TypeCodes.RESP;
                    Destination = DestinationLocations.FillMgr;
                    break;
                }

                // Set these values when a command of type Role is being used.
                case CommandTypes.Role:
                {
                    Type = TypeCodes.ROLE;
                    Destination = DestinationLocations.FillMgr;
                    AckPayloadNeeded = true;
                    useSequenceNumber = true;
                    break;
                }

                // Set these values when a command of type SA is being used.
                case CommandTypes.SA:
                {
                    Type = TypeCodes.SA;
                    Destination = DestinationLocations.SAProcessor;
                    Source = SourceLocations.HostAsyncSA;
                    break;
                }

                // Set these values when a command of type SAResend is being used.
                case CommandTypes.SAResend:
                {
                    Type = TypeCodes.SARQ;
                    Destination = DestinationLocations.SAProcessor;
                    Source = SourceLocations.HostAsyncSA;
                    break;
                }

                // Set these values when a command of type Status is being used.
                case CommandTypes.Status:
                {
                    Type = TypeCodes.STRQ;
                    Destination = DestinationLocations.RadioStatusMgr;
                    break;
                }

                // Set these values when a command of type UploadReq is being used.
                case CommandTypes.UploadReq:
                {
                    Type = TypeCodes.UPLD;
                    Destination = DestinationLocations.FillMgr;
                    break;
                }

                // Set these values when a command of type Zeroize is being used.
                case CommandTypes.Zeroize:
                {
                    Type = TypeCodes.ZERO;
                    Destination = DestinationLocations.ZeroizeMgr;
                    break;
                }
            }
            
            // Setup the maximum segment size based on the use of the sequence number.
            maxAllowedPayload = (useSequenceNumber) ? (short)4086 : SPRCommunication.MAXPAYLOAD;
        }

        /// <summary>
        /// Convert the given data to a byte array
        /// </summary>
        /// <param name="payloadString">Value containing the data to be converted.</param>
        private void SetPayloadFromString(string payloadString)
        {
            // Any character outside ASCII becomes '?', so the payload is meant to be ASCII XML.
            payload = Encoding.ASCII.GetBytes(payloadString);
            payloadLength = payload.Length;
        }

        #endregion Methods

        #region IDisposable Interface Members

        /// <summary>
        /// This method implements the dispose function that deallocates 
        /// resources used.
        /// </summary>
        public void Dispose()
        {
            // After Dispose, GetNextSegment can no longer be called.
            nextSegmentData = null;
            payload = null;
        }

        #endregion IDisposable Interface Members
    }
}
