using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Communication.Properties;

namespace TorteMex.SUS.Communication
{
	/// <summary>
	/// This is the base class for a request made of the SPR. Examples are
	/// <seealso cref="SPRAckCommand"/>, <seealso cref="SPRBitCommand"/>, 
	/// <seealso cref="SPROpenCloseCommand"/>, and <seealso cref="SPRStatusCommand"/>.
	/// It essentially provides the header for the SPR message format.
	/// </summary>
	public class SPRCommand : IDisposable
	{
		/// <summary>
		/// Gets command type of the command.
		/// </summary>
		public TypeCodes Type
		{
			get { return type; }
		}

		/// <summary>
		/// Gets the sequence number of the command.
		/// </summary>
		public int SequenceNumber
		{
			get { return sequenceNumber; }
		}

		/// <summary>
		/// Gets the length of the payload associated
		/// with the command.
		/// </summary>
		public long PayloadLength
		{
			get { return payloadLength; }
		}

		/// <summary>
		/// Gets the offset into the payload of the data
		/// being written currently.
		/// </summary>
		public long PayloadPosition
		{
			get { return payloadPosition; }
		}

		/// <summary>
		/// Indicates whether the acknowledgement of the command needs a payload.
		/// </summary>
		public bool AckPayloadNeeded
		{
			get { return ackPayloadNeeded; }
		}

		/// <summary>
		/// Gets the source of the command.
		/// </summary>
		public SourceLocations Source
		{
			get { return source; }
		}

		/// <summary>
		/// Gets the destination of the command.
		/// </summary>
		public DestinationLocations Destination
		{
			get { return destination; }
		}

		protected DestinationLocations destination;
		protected SourceLocations source;
		private byte[] payload = null;
		private long payloadLength = 0;
		protected TypeCodes type;
		private int sequenceNumber = 0;
		private long payloadPosition = 0;
		/// <summary>
		/// One reusable 4096-byte buffer: 8 header bytes + 4088 payload bytes, or 8 + 2 sequence +
		/// 4086. GetNextSegment returns this same buffer every time, so its contents are
		/// overwritten by the next call.
		/// </summary>
		private byte[] nextSegmentData = new byte[4096];
		private int nextSegmentLength = 0;
		protected bool ackPayloadNeeded;
		protected bool useSequenceNumber;

		protected short maxAllowedPayload;

		/// <summary>
		/// Constructor for <c>SPRCommand</c>. Will result in an empty
		/// payload.
		/// </summary>
		/// <param name="commandType"><see cref="CommandTypes"/> value indicating
		/// the type of the this command.</param>
		/// <param name="radioType">Type of the radio to which the commands is being sent</param>
		public SPRCommand(CommandTypes commandType, RadioType radioType)
		{
			SetHeaderValues(commandType, radioType);
		}

		/// <summary>
		/// Constructor for <c>SPRCommand</c>.
		/// </summary>
		/// <param name="commandType"><see cref="CommandTypes"/> value indicating
		/// the type of the this command.</param>
		///  <param name="radioType">Type of the radio to which the commands is being sent</param>
		/// <param name="node">Node object from an XML document representing the payload
		/// for the current request</param>
		public SPRCommand(CommandTypes commandType, RadioType radioType, XmlNode node)
			: this(commandType, radioType)
		{
			if (node != null)
			{
				// The cast assumes the node is a whole XmlDocument; any other XmlNode throws
				// InvalidCastException.
				var document = (XmlDocument)node;
				XmlAttribute fillContents = null;

				if (document.LastChild.Attributes != null)
				{
					// A "signContents" attribute on the root element asks for the document to be
					// signed before sending.
					fillContents = document.LastChild.Attributes["signContents"];
				}

				if (fillContents != null)
				{
					// remove signContents attribute
					document.LastChild.Attributes.Remove(fillContents);

					// temporarily write file out to disk
					string fileName = Path.GetTempFileName();
					// GetTempFileName creates the file. It is deleted so that Save, and later the
					// signing tool's move, start from a path with nothing on it.
					File.Delete(fileName);
					document.Save(fileName);
					string signedFileName = Path.GetTempFileName();
					File.Delete(signedFileName);

					string keyFileName = Path.GetTempFileName();

					try
					{
						// The key file is still empty from GetTempFileName, so appending writes
						// exactly the resource contents.
						using (StreamWriter writer = File.AppendText(keyFileName))
						{
							writer.Write(Resources.PrivateKeyContents);
						}

						// Use the DSS controller to sign the file.
						DssController.SignFile(fileName, signedFileName, keyFileName, "FillFileDSSPublicTF.pkey");
					}
					finally
					{
						// The key file and the temp source file are removed whether or not
						// signing succeeds.
						File.Delete(keyFileName);
						File.Delete(fileName);
					}

					using (FileStream fileStream = File.OpenRead(signedFileName))
					{
						Debug.Assert(fileStream.Length <= Int32.MaxValue);
						payload = new byte[fileStream.Length];
						fileStream.Read(payload, 0, (int)fileStream.Length);
					}

					payloadLength = payload.Length;
				}
				else
				{
					// Only InnerXml is sent, so any XML declaration on the document is dropped.
					// Non-ASCII characters become '?'.
					SetPayloadFromString(node.InnerXml);
				}
			}
			else
			{
				// A null node gives a zero-length payload, so a single header-only segment is
				// sent.
				SetPayloadFromString(String.Empty);
			}
		}

		/// <summary>
		/// Constructor for <c>SPRCommand</c>.
		/// </summary>
		/// <param name="commandType"><see cref="CommandTypes"/> value indicating
		/// the type of the this command.</param>
		///  <param name="radioType">Type of the radio to which the commands is being sent</param>
		/// <param name="data">Array of data representing the payload
		/// for the current request</param>
		public SPRCommand(CommandTypes commandType, RadioType radioType, byte[] data)
			: this(commandType, radioType)
		{
			if (data != null)
			{
				payloadLength = data.Length;
				payload = data;
			}
			else
			{
				SetPayloadFromString(String.Empty);
			}
		}

		/// <summary>
		/// Resets some attributes of the command in order to allow
		/// it to be resent to the SPR.
		/// </summary>
		public void ResetCommand()
		{
			// The sequence number is not reset, so a resent command continues numbering from where
			// it stopped.
			payloadPosition = 0;
		}

		/// <summary>
		/// Gets the next message segment for the associated command.
		/// </summary>
		/// <param name="last">Indicates whether the segment is the last
		/// segment for the current command.</param>
		/// <param name="segmentLength">Receives the length of the segment, including the header.</param>
		/// <returns>The buffer holding the segment.</returns>
		public byte[] GetNextSegment(ref bool last, ref int segmentLength)
		{
			ushort length;
			long remainingLength = payloadLength - payloadPosition;

			// Incremented before use, so the first segment carries 1. The value is written as
			// ushort and wraps after 65535.
			sequenceNumber++;

			if (remainingLength > maxAllowedPayload)
			{
				length = (ushort)maxAllowedPayload;
				last = false;
			}
			else
			{
				length = (ushort)remainingLength;
				last = true;
			}

			if (useSequenceNumber)
			{
				// The length field counts the 2 sequence bytes as payload. For example, a
				// 4086-byte chunk is sent with length 4088 and is 4096 bytes on the wire.
				length += 2;
			}

			nextSegmentLength = length + 8;
			segmentLength = nextSegmentLength;

			Buffer.BlockCopy(BitConverter.GetBytes((ushort)type), 0, nextSegmentData, 0, 2);
			Buffer.BlockCopy(BitConverter.GetBytes(length), 0, nextSegmentData, 2, 2);
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)destination), 0, nextSegmentData, 4, 2);
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)source), 0, nextSegmentData, 6, 2);

			int index = 8;

			if (useSequenceNumber)
			{
				Buffer.BlockCopy(BitConverter.GetBytes((ushort)sequenceNumber), 0, nextSegmentData, index, 2);
				index += 2;
				// Undo the sequence adjustment so only real payload bytes are copied and counted.
				length -= 2;
			}

			Buffer.BlockCopy(payload, (int)payloadPosition, nextSegmentData, index, length);
			payloadPosition += length;

			return nextSegmentData;
		}

		/// <summary>
		/// Gets an ASCII string respresentation of the payload for the
		/// given command.
		/// </summary>
		/// <param name="command">The <see cref="SPRCommand"/> to get the string version
		/// of the payload.</param>
		/// <returns>A string representing the command payload, truncated at 256 bytes.</returns>
		public string GetPayloadAsASCIIString(SPRCommand command)
		{
			if (command != null)
			{
				if (command.payloadLength > 256)
				{
					// Only truncates the text; payloads are assumed to be ASCII-readable for
					// logging.
					return Encoding.ASCII.GetString(command.payload, 0, 256) + " ** payload truncated at 256 bytes";
				}

				return Encoding.ASCII.GetString(command.payload, 0, (int)command.payloadLength);
			}

			return string.Empty;
		}

		/// <summary>
		/// Sets the header values of the command based on the
		/// passed CommandType value.
		/// </summary>
		/// <param name="commandType"><see cref="CommandTypes"/> indicating
		/// the type of command to set up the header for.</param>
		/// <param name="radioType">Type of the radio to which the commands is being sent</param>
		protected void SetHeaderValues(CommandTypes commandType, RadioType radioType)
		{
			ackPayloadNeeded = false;
			useSequenceNumber = false;

			// Only on the LeaderRadio platform, when talking to a LeaderRadio, does the source
			// become LPM; everywhere else it is HostControl.
			if (PlatformDetector.IsLeaderRadioPlatform)
			{
				if (radioType == RadioType.LeaderRadio)
				{
					source = SourceLocations.LPM;
				}
				else
				{
					source = SourceLocations.HostControl;
				}
			}
			else
			{
				source = SourceLocations.HostControl;
			}

			
			
			switch(commandType)
			{
				case CommandTypes.Ack:
					type = TypeCodes.ACK;
					destination = DestinationLocations.FillMgr;
					break;

				case CommandTypes.Audio:
					type = TypeCodes.AUDO;
					destination = DestinationLocations.FillMgr;
					ackPayloadNeeded = true;
					useSequenceNumber = true;
					break;

				case CommandTypes.Authentication:
					type = TypeCodes.AUTH;
					destination = DestinationLocations.AuthenticationMgr;
					break;

				case CommandTypes.BitTest:
					type = TypeCodes.BTRQ;
					destination = DestinationLocations.BitMgr;
					break;

				case CommandTypes.CheckFill:
					type = TypeCodes.CHK;
					destination = DestinationLocations.FillMgr;
					break;

				case CommandTypes.Fill:
					type = TypeCodes.FILL;
					destination = DestinationLocations.FillMgr;
					ackPayloadNeeded = true;
					useSequenceNumber = true;
					break;

				case CommandTypes.FirmwareUpdate:
					type = TypeCodes.FIRM;
					destination = DestinationLocations.FillMgr;
					ackPayloadNeeded = true;
					useSequenceNumber = true;
					break;

				case CommandTypes.Key:
					type = TypeCodes.KEY;
					destination = DestinationLocations.FillMgr;
					ackPayloadNeeded = true;
					useSequenceNumber = true;
					break;

				case CommandTypes.Nack:
					type = TypeCodes.NACK;
					destination = DestinationLocations.FillMgr;
					break;

				case CommandTypes.Reset:
					type = TypeCodes.RST;
					destination = DestinationLocations.MainController;
					break;

				case CommandTypes.Response:
					type = TypeCodes.RESP;
					destination = DestinationLocations.FillMgr;
					break;

				case CommandTypes.Role:
					type = TypeCodes.ROLE;
					destination = DestinationLocations.FillMgr;
					ackPayloadNeeded = true;
					useSequenceNumber = true;
					break;

				case CommandTypes.SA:
					type = TypeCodes.SA;
					destination = DestinationLocations.SAProcessor;
					// SA traffic overrides the platform-based source chosen above.
					source = SourceLocations.HostAsyncSA;
					break;

				case CommandTypes.SAResend:
					type = TypeCodes.SARQ;
					destination = DestinationLocations.SAProcessor;
					source = SourceLocations.HostAsyncSA;
					break;

				case CommandTypes.Status:
					type = TypeCodes.STRQ;
					destination = DestinationLocations.RadioStatusMgr;
					break;

				case CommandTypes.UploadReq:
					type = TypeCodes.UPLD;
					destination = DestinationLocations.FillMgr;
					break;

				case CommandTypes.Zeroize:
					type = TypeCodes.ZERO;
					destination = DestinationLocations.ZeroizeMgr;
					break;
			}

			// Keeps each segment within the 4096-byte buffer. Sequenced commands lose 2 bytes of
			// payload room.
			maxAllowedPayload = useSequenceNumber ? (short)4086 : SPRCommunication.MaxPayload;
		}

		/// <summary>
		/// Sets the payload to the ASCII bytes of the given string.
		/// </summary>
		/// <param name="payloadString">The string to use as the payload.</param>
		private void SetPayloadFromString(string payloadString)
		{
			payload = Encoding.ASCII.GetBytes(payloadString);
			payloadLength = payload.Length;
		}

        #region IDisposable Members

        public void Dispose()
        {
            // GetNextSegment fails after Dispose.
            nextSegmentData = null;
            payload = null;
        }

        #endregion
    }
}
