/*
 * Builds SPRCommand objects for each kind of radio request. Reset, check-fill, SA resend and
 * zeroize carry an empty payload, while fill, key, role, SA and firmware wrap data supplied by the
 * caller. Bit test, authentication, response, upload and status each load a small XML template,
 * set attributes on one element found by XPath, and pass the document to SPRCommand, which sends
 * its InnerXml as ASCII. The audio command instead gets a binary payload with a four-byte header.
 * The class holds no state beyond its constants.
 */
using System;
using System.Text;
using System.Xml;

using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Communication
{
	public static class CommandFactory
	{

		/// <summary>
		/// The credentials become attributes of the username element, so user "u" with password "p"
		/// gives &lt;auth&gt;&lt;username name="u" pass="p" /&gt;&lt;/auth&gt;.
		/// </summary>
		private const string AuthenticationXml = @"<auth><username /></auth>";
		private const string AuthenticationUsernameNodeName = "name";
		private const string AuthenticationPasswordNodeName = "pass";
		private const string AuthenticationUsernameNode = "/auth/username";

		private const string StatusRequestXml = @"<status><request/></status>";
		private const string StatusRequestTypeAttributeName = "type";
		private const string StatusRequestReportAttributeName = "report";
		private const string StatusRequestNode = "/status/request";

		private const string UploadXml = @"<upload><file/></upload>";
		private const string UploadRequestTypeAttributeName = "type";
		private const string UploadFileNode = "/upload/file";
		
		private const string ResponseXml = @"<response><result /></response>";
		private const string ResponseCodeAttributeName = "code";
		private const string ResponseResultNode = "/response/result";
		
		private const string BitRequestXml = @"<user-bit><spr-self-test><test/></spr-self-test></user-bit>";
		private const string BitRequestTypeAttributeName = "type";
		private const string BitRequestTypeAttributeDefaultValue = "all";
		private const string BitRequestNode = "/user-bit/spr-self-test/test";


		#region Command Creation Routines

		/// <summary>
		/// A null node makes the SPRCommand constructor set an empty payload; type, source and
		/// destination come from SetHeaderValues.
		/// </summary>
		public static SPRCommand CreateResetCmd(RadioType radioType)
		{
			return new SPRCommand(CommandTypes.Reset, radioType, (XmlNode)null);
		}
		
		public static SPRCommand CreateCheckFillCmd(RadioType radioType)
		{
			return new SPRCommand(CommandTypes.CheckFill, radioType, (XmlNode)null);
		}

		public static SPRCommand CreateBitTestCmd(RadioType radioType)
		{
			XmlDocument nodeDoc = new XmlDocument();
			nodeDoc.LoadXml(BitRequestXml);

			// Each XPath constant must match its template; otherwise the as-cast yields null and
			// SetAttribute throws NullReferenceException.
			XmlElement nodeElement = nodeDoc.SelectSingleNode(BitRequestNode) as XmlElement;
			nodeElement.SetAttribute(BitRequestTypeAttributeName, BitRequestTypeAttributeDefaultValue);

			return new SPRCommand(CommandTypes.BitTest, radioType, nodeDoc);
		}

		/// <summary>
		/// The constructor casts the node to XmlDocument, so any other node type throws. If the
		/// document's last child has a signContents attribute, the payload is the signed file's
		/// bytes; otherwise it is InnerXml in ASCII.
		/// </summary>
		public static SPRCommand CreateFillDownloadCmd(RadioType radioType, XmlNode fillNode)
		{
			return new SPRCommand(CommandTypes.Fill, radioType, fillNode);
		}

		public static SPRCommand CreateKeysDownloadCmd(RadioType radioType, XmlNode keyNode)
		{
			return new SPRCommand(CommandTypes.Key, radioType, keyNode);
		}

		public static SPRCommand CreateRoleDownloadCmd(RadioType radioType, XmlNode roleNode)
		{
			return new SPRCommand(CommandTypes.Role, radioType, roleNode);
		}

		public static SPRCommand CreateAuthenticateCmd(RadioType radioType, string username, string password)
		{
			XmlDocument nodeDoc = new XmlDocument();
			nodeDoc.LoadXml(AuthenticationXml);

			XmlElement nodeElement = nodeDoc.SelectSingleNode(AuthenticationUsernameNode) as XmlElement;
			nodeElement.SetAttribute(AuthenticationUsernameNodeName, username);
			nodeElement.SetAttribute(AuthenticationPasswordNodeName, password);

			return new SPRCommand(CommandTypes.Authentication, radioType, nodeDoc);
		}

		public static SPRCommand CreateResponseCmd(RadioType radioType, ResponseCode code)
		{
			XmlDocument nodeDoc = new XmlDocument();
			nodeDoc.LoadXml(ResponseXml);

			XmlElement nodeElement = nodeDoc.SelectSingleNode(ResponseResultNode) as XmlElement;
			// The code is written as the decimal form of the enum's underlying value, so a value
			// of 3 gives code="3".
			nodeElement.SetAttribute(ResponseCodeAttributeName, ((int)code).ToString());

			return new SPRCommand(CommandTypes.Response, radioType, nodeDoc);
		}

		public static SPRCommand CreateSACmd(RadioType radioType, byte[] saData)
		{
			// The constructor keeps this array reference as the payload rather than copying it.
			return new SPRCommand(CommandTypes.SA, radioType, saData);
		}

		public static SPRCommand CreateSAResendCmd(RadioType radioType)
		{
			return new SPRCommand(CommandTypes.SAResend, radioType, (byte[])null);
		}

		public static SPRCommand CreateUploadCmd(RadioType radioType, string reqType)
		{
			XmlDocument nodeDoc = new XmlDocument();
			nodeDoc.LoadXml(UploadXml);

			XmlElement nodeElement = nodeDoc.SelectSingleNode(UploadFileNode) as XmlElement;
			nodeElement.SetAttribute(UploadRequestTypeAttributeName, reqType);

			return new SPRCommand(CommandTypes.UploadReq, radioType, nodeDoc);
		}

		public static SPRCommand CreateStatusCmd(RadioType radioType, string reportType, string reqType)
		{
			XmlDocument nodeDoc = new XmlDocument();
			nodeDoc.LoadXml(StatusRequestXml);

			XmlElement nodeElement = nodeDoc.SelectSingleNode(StatusRequestNode) as XmlElement;
			nodeElement.SetAttribute(StatusRequestTypeAttributeName, reqType);
			nodeElement.SetAttribute(StatusRequestReportAttributeName, reportType);

			// reqType goes both into the XML and to the SPRStatusCommand constructor.
			return new SPRStatusCommand(CommandTypes.Status, radioType, reqType, nodeDoc);
		}

		public static SPRCommand CreateSoundCmd(RadioType radioType, ushort type, byte[] soundData)
		{
			// Lengths of 32767 or more are rejected so the length fits the short written into the
			// header. The message ends with the sound type in decimal.
			if (soundData.Length >= Int16.MaxValue)
			{
				throw new RadioException(Severity.Sev1,
										 Properties.Resources.SoundFileTooLargeMessage + type.ToString("D"));
			}

			short soundDataLength = (short)soundData.Length;

			// An odd length is cut to even so the swap loop only sees whole byte pairs; for
			// example, 7 bytes become 6 and the last is dropped.
			if ((soundDataLength & 0x1) != 0) // Drop the last byte of an odd length.
			{
				--soundDataLength;
			}

			// Bytes 0-1 hold the type and bytes 2-3 the trimmed length, followed by the data. For
			// example, 6 data bytes give a 10-byte array.
			byte[] unitSoundBytes = new byte[soundDataLength + 4];

			// Copy the sound data previously retrieved from file.
			Array.Copy(soundData, 0, unitSoundBytes, 4, soundDataLength);

			// Each 16-bit pair is swapped, turning AB CD into BA DC. Starting at 4 leaves the
			// header slots out of the swap.
			for (int i = 4; i < unitSoundBytes.Length; i += 2)    // Swap bytes.
			{
				byte tempByte = unitSoundBytes[i];
				unitSoundBytes[i] = unitSoundBytes[i + 1];
				unitSoundBytes[i + 1] = tempByte;
			}

			// The header is written after the swap, in the machine byte order of BitConverter, so
			// it is not reversed.
			Buffer.BlockCopy(BitConverter.GetBytes(type), 0, unitSoundBytes, 0, 2);
			Buffer.BlockCopy(BitConverter.GetBytes(soundDataLength), 0, unitSoundBytes, 2, 2);

			return new SPRCommand(CommandTypes.Audio, radioType, unitSoundBytes);
		}

		public static SPRCommand CreateFirmwareCmd(RadioType radioType, byte[] firmwareBytes)
		{
			// A null array gives an empty payload through the byte-array constructor.
			return new SPRCommand(CommandTypes.FirmwareUpdate, radioType, firmwareBytes);
		}

		public static SPRCommand CreateZeroizeCmd(RadioType radioType)
		{
			return new SPRCommand(CommandTypes.Zeroize, radioType, (byte[])null);
		}

		#endregion Command Creation Routines
	}
}
