/*
 * Builds each radio command as an SPRCommand. XML commands load a fixed template, select its
 * single child element, set the request values as attributes on it, and pass the document on with
 * the command type and radio type. Audio and firmware commands carry bytes, and reset and zeroize
 * carry no payload. Status commands are returned as SPRStatusCommand, which also keeps the request
 * type. Each call parses its own XmlDocument, so calls share no state.
 */
using System;
using System.Xml;
using TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Builds this plug-in's SPRCommand for each request: XML commands from a small template with
    /// the values set as attributes, the others from their bytes.
    /// </summary>
    public static class CommandFactory
    {
        private const string AuthenticationXml = @"<auth><username /></auth>";
        private const string StatusRequestXml = @"<status><request/></status>";
        private const string UploadXml = @"<upload><file/></upload>";
        private const string ResponseXml = @"<response><result /></response>";

        public static SPRCommand CreateResetCmd(RadioType radioType)
        {
            // The cast to XmlNode picks the constructor overload that takes XML; the reset command
            // has no payload.
            return new SPRCommand(CommandTypes.Reset, radioType, (XmlNode)null);
        }

        public static SPRCommand CreateAuthenticateCmd(RadioType radioType, string username, string password)
        {
            XmlDocument nodeDoc = Template(AuthenticationXml);
            // The path always matches the fixed template, so the cast and the attribute calls that
            // follow cannot see null.
            XmlElement nodeElement = (XmlElement)nodeDoc.SelectSingleNode("/auth/username");
            nodeElement.SetAttribute("name", username);
            nodeElement.SetAttribute("pass", password);
            return new SPRCommand(CommandTypes.Authentication, radioType, nodeDoc);
        }

        public static SPRCommand CreateResponseCmd(RadioType radioType, ResponseCode code)
        {
            // The result code is written as its numeric value, not as the enum name.
            XmlDocument nodeDoc = Template(ResponseXml);
            ((XmlElement)nodeDoc.SelectSingleNode("/response/result")).SetAttribute("code", ((int)code).ToString());
            return new SPRCommand(CommandTypes.Response, radioType, nodeDoc);
        }

        public static SPRCommand CreateUploadCmd(RadioType radioType, string reqType)
        {
            XmlDocument nodeDoc = Template(UploadXml);
            ((XmlElement)nodeDoc.SelectSingleNode("/upload/file")).SetAttribute("type", reqType);
            return new SPRCommand(CommandTypes.UploadReq, radioType, nodeDoc);
        }

        public static SPRCommand CreateStatusCmd(RadioType radioType, string reportType, string reqType)
        {
            XmlDocument nodeDoc = Template(StatusRequestXml);
            XmlElement nodeElement = (XmlElement)nodeDoc.SelectSingleNode("/status/request");
            nodeElement.SetAttribute("type", reqType);
            nodeElement.SetAttribute("report", reportType);
            // The request type goes into the XML and is also passed to SPRStatusCommand by itself.
            return new SPRStatusCommand(CommandTypes.Status, radioType, reqType, nodeDoc);
        }

        /// <summary>
        /// Payload: the 2-byte sound type, the 2-byte data length, then the sound data with the
        /// bytes of each sample pair swapped (an odd last byte is dropped). Data of Int16.MaxValue
        /// bytes or more does not fit the length field.
        /// </summary>
        public static SPRCommand CreateSoundCmd(RadioType radioType, ushort type, byte[] soundData)
        {
            // The check is done before any copying. A length of 32766 passes and fits the signed
            // 16-bit length field; 32767 and more are rejected.
            if (soundData.Length >= Int16.MaxValue)
            {
                throw new RadioException(Severity.NONFATAL, Resources.SoundFileTooLargeMessage + type.ToString("D"));
            }
            // Clearing the low bit makes the length even, so 5 bytes give 4 and the last byte is
            // dropped. The header records this trimmed length.
            short soundDataLength = (short)(soundData.Length & ~1);
            byte[] unitSoundBytes = new byte[soundDataLength + 4];
            for (int i = 0; i < soundDataLength; i += 2)
            {
                // Input bytes A,B are stored as B,A from offset 4 onward, after the 4-byte header.
                unitSoundBytes[4 + i] = soundData[i + 1];
                unitSoundBytes[5 + i] = soundData[i];
            }
            // BitConverter uses the machine's byte order. The type fills bytes 0-1 and the length
            // fills bytes 2-3.
            Buffer.BlockCopy(BitConverter.GetBytes(type), 0, unitSoundBytes, 0, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(soundDataLength), 0, unitSoundBytes, 2, 2);
            return new SPRCommand(CommandTypes.Audio, radioType, unitSoundBytes);
        }

        public static SPRCommand CreateFirmwareCmd(RadioType radioType, byte[] firmwareBytes)
        {
            return new SPRCommand(CommandTypes.FirmwareUpdate, radioType, firmwareBytes);
        }

        public static SPRCommand CreateZeroizeCmd(RadioType radioType)
        {
            // The cast to byte[] picks the byte payload overload, with no data.
            return new SPRCommand(CommandTypes.Zeroize, radioType, (byte[])null);
        }

        private static XmlDocument Template(string xml)
        {
            // A new document on each call keeps the constant templates from being changed between
            // commands.
            XmlDocument nodeDoc = new XmlDocument();
            nodeDoc.LoadXml(xml);
            return nodeDoc;
        }
    }
}
