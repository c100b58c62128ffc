using System;
using System.Text;
using System.Xml;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Communication
{
	/// <summary>
	/// Represents a command to acknowledge a message received by the Host to the
	/// radio.
	/// </summary>
	public class SPRAckCommand : SPRCommand
	{
		protected const int NumBytesInShort = 2;
		private const short AckPayloadBytes = 4;

		protected short typeOfCommandToBeAcked;
		private short sequenceNum;

		/// <summary>
		/// Constructor for <c>SPRAckCommand</c>. Builds the <see cref="CommandTypes.Ack"/> object.
		/// </summary>
		/// <param name="radioType">Type of the radio to which the commands is being sent</param>
		/// <param name="typeCode">Type code of the message being acknowledged.</param>
		/// <param name="sequenceNum">Sequence number of the message being acknowledged; negative for none.</param>
		public SPRAckCommand(RadioType radioType, TypeCodes typeCode, short sequenceNum)
			: this(CommandTypes.Ack, radioType, typeCode, sequenceNum) { }

		/// <summary>
		/// Constructor for <c>SPRAckCommand</c>.
		/// </summary>
		/// <param name="commandType"><see cref="CommandTypes"/> value indicating
		/// the type of the this command.</param>
		/// <param name="radioType">Type of the radio to which the commands is being sent</param>
		/// <param name="typeCode">Type code of the message being acknowledged.</param>
		/// <param name="sequenceNum">Sequence number of the message being acknowledged; negative for none.</param>
		public SPRAckCommand(CommandTypes commandType, RadioType radioType, TypeCodes typeCode, short sequenceNum)
			: base(commandType, radioType)
		{
			typeOfCommandToBeAcked = (short)typeCode;
			this.sequenceNum = sequenceNum;
		}

		/// <summary>
		/// Retrieves the bytes that make up the message followed with
		/// it's sequence number.
		/// </summary>
		/// <returns>The header, followed by the acknowledged type code and
		/// sequence number when there is one.</returns>
		public virtual byte[] NextMessage()
		{
			short payloadLength;

			// A negative sequence number means the ack carries no payload and is only an 8-byte
			// header.
			if (sequenceNum < 0)
			{
				// There isn't a sequence number for this acknowledgement.
				payloadLength = 0;
			}
			else
			{
				payloadLength = AckPayloadBytes;
			}

			// Acks build their own fresh buffer and do not use segmenting. Payload is the acked
			// type code, then the sequence number, each 2 bytes.
			byte[] buffer = new byte[8 + payloadLength];

			Buffer.BlockCopy(BitConverter.GetBytes((ushort)type), 0, buffer, 0, NumBytesInShort);
			Buffer.BlockCopy(BitConverter.GetBytes(payloadLength), 0, buffer, 2, NumBytesInShort);
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)destination), 0, buffer, 4, NumBytesInShort);
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)source), 0, buffer, 6, NumBytesInShort);

			if (payloadLength > 0)
			{
				Buffer.BlockCopy(BitConverter.GetBytes(typeOfCommandToBeAcked), 0, buffer, 8, NumBytesInShort);
				Buffer.BlockCopy(BitConverter.GetBytes(sequenceNum), 0, buffer, 10, NumBytesInShort);
			}

			return buffer;
		}
	}

	/// <summary>
	/// Represents a response from the radio to the host after performing an operation.
	/// </summary>
	public class SPRResponse
	{
		/// <summary>
		/// Gets or sets the response code.
		/// </summary>
		public ResponseCode ResponseCode
		{
			get { return responseCode; }
			set
			{
				// Relies on ErrorMissingNode..MaxResponseCode being a contiguous enum range; any value
				// outside it is stored as Unknown.
				if (((int)value >= (int)ResponseCode.ErrorMissingNode) &&
					((int)value <= (int)ResponseCode.MaxResponseCode))
				{
					responseCode = value;
				}
				else
				{
					responseCode = ResponseCode.Unknown;
				}
			}
		}

		/// <summary>
		/// Gets the response string.
		/// </summary>
		public string ResponseString
		{
			get { return responseString; }
		}

		/// <summary>
		/// Gets the XML data associated with the response.
		/// </summary>
		public XmlNode Data
		{
			get { return data as XmlNode; }
		}

		protected object data;
		protected ResponseCode responseCode;
		protected string responseString;
		protected readonly char[] trimChars = { ' ', '\t', '\n' };

		/// <summary>
		/// Constructor for <c>SPRResponse</c>.
		/// </summary>
		public SPRResponse()
		{
		}

		/// <summary>
		/// Constructor for <c>SPRResponse</c>. Uses a byte array containing
		/// the response.
		/// </summary>
		/// <param name="data">UTF-8 bytes of the response.</param>
		public SPRResponse(byte[] data)
			: this(new string(Encoding.UTF8.GetChars(data)))
		{

		}

		/// <summary>
		/// Constructor for <c>SPRResponse</c>. Trims the passed string before
		/// passing it to <see cref="XmlDocument.LoadXml"/>.
		/// </summary>
		/// <param name="responseStr">The response text.</param>
		public SPRResponse(string responseStr)
		{
			responseString = responseStr;

			XmlDocument doc = new XmlDocument();

			try
			{
				string trimmedResponseStr = responseString.TrimStart(trimChars);
				if (trimmedResponseStr.StartsWith("<?xml"))
				{
					// Skips the declaration only when it ends with CRLF. Otherwise the declaration
					// is left to LoadXml.
					int xmlStart = trimmedResponseStr.IndexOf("?>\r\n");
					if (xmlStart >= 0)
					{
						trimmedResponseStr = trimmedResponseStr.Substring(xmlStart + 4);
					}
				}
				doc.LoadXml(trimmedResponseStr);

				data = doc;

				CreateResults(doc);
			}
			catch (XmlException)
			{
				// Only malformed XML becomes ParseError. A missing result node or attribute in
				// CreateResults throws NullReferenceException, and a non-numeric code throws
				// FormatException; neither is caught here.
				ResponseCode = ResponseCode.ParseError;
			}
		}

		/// <summary>
		/// Checks for an OK result from the SPR controller. Can be called before
		/// <see cref="ResponseCode"/> is checked or a value is assigned.
		/// </summary>
		/// <returns>True if the response code is OK.</returns>
		public bool ResponseOK()
		{
			// Authentication failures are logged for diagnosis but still return false like any
			// other non-OK code.
			if (responseCode == ResponseCode.AuthenticationError)
			{
				Logger.Log(Utility.LogLevel.Detail, "ResponseOK() reports AuthenticationError ");
			}

			return (responseCode == ResponseCode.OK);
		}

		/// <summary>
		/// Reads the result code and string from the response document.
		/// </summary>
		/// <param name="doc">The parsed response document.</param>
		protected virtual void CreateResults(XmlNode doc)
		{
			XmlNode resultNode = doc.SelectSingleNode("/response/result");
			XmlNode attribute = resultNode.Attributes.GetNamedItem("code");
			ResponseCode = (ResponseCode)Convert.ToInt32(attribute.Value);
			attribute = resultNode.Attributes.GetNamedItem("string");
			responseString = attribute.Value;
		}
	}

	/// <summary>
	/// Represents a response for the acknowledgement command.
	/// </summary>
	public class SPRAckResponse : SPRResponse
	{
		/// <summary>
		/// Constructs and returns an <see cref="SPRAckResponse"/>.
		/// </summary>
		public SPRAckResponse()
		{
		}
	}

 
	/// <summary>
	/// Represents a response with XML node data.
	/// </summary>
	public class SPRNodeResponse : SPRResponse
	{
		/// <summary>
		/// Constructs and returns an <see cref="SPRNodeResponse"/>.
		/// </summary>
		public SPRNodeResponse()
		{
		}

		/// <summary>
		/// Constructs and returns an <see cref="SPRNodeResponse"/> from
		/// a byte array containing the node's data.
		/// </summary>
		/// <param name="data">Byte array containing the node's data.</param>
		public SPRNodeResponse(byte[] data)
			: base(data) { }

		/// <summary>
		/// Constructs and returns an <see cref="SPRNodeResponse"/> from
		/// a string containing the node's data.
		/// </summary>
		/// <param name="str">The string containing the node's data.</param>
		public SPRNodeResponse(string str)
			: base(str) { }

		/// <summary>
		/// Marks the response as OK with an empty response string.
		/// </summary>
		/// <param name="doc">The parsed response document.</param>
		protected override void CreateResults(XmlNode doc)
		{
			// Node responses carry data instead of a result element, so any XML that parses counts
			// as OK.
			ResponseCode = ResponseCode.OK;
			responseString = String.Empty;
		}
	}

	/// <summary>
	/// Represents a response to a built-in test request.
	/// </summary>
	public class SPRBitResponse : SPRNodeResponse
	{
		/// <summary>
		/// Constructs and returns an <see cref="SPRBitResponse"/>.
		/// </summary>
		public SPRBitResponse()
		{
		}

		/// <summary>
		/// Constructs and returns an <see cref="SPRBitResponse"/> from
		/// a byte array containing the response data.
		/// </summary>
		/// <param name="data">Byte array containing the response data.</param>
		public SPRBitResponse(byte[] data)
			: base(data) { }
	}
}
