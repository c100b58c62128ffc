/*
 * Tests how TorteMex.SUS.Communication builds radio frames and reads radio replies. NextSegment
 * takes one segment from a command and trims it to the length the command reports. Field reads the
 * segment's little-endian 16-bit words: 0 holds the type, 1 the length, 2 the destination, 3 the
 * source and 4 the sequence number. The tests cover a fill split into several segments, a status
 * request, sound data, ack and nack frames, reading responses, and a keys document sent with a DSA
 * signature.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using TorteMex.SUS.Communication;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.Status;
using Xunit;

namespace TorteMex.Tests.SUS.Communication
{
    public class CommunicationTests
    {
        /// <summary>
        /// GetNextSegment returns a buffer that may be longer than the segment, and sets last and
        /// length by ref; the bytes past length are dropped.
        /// </summary>
        private static byte[] NextSegment(SPRCommand command, out bool last)
        {
            last = false;
            int length = 0;
            byte[] buffer = command.GetNextSegment(ref last, ref length);
            byte[] segment = new byte[length];
            Array.Copy(buffer, segment, length);
            return segment;
        }

        private static ushort Field(byte[] segment, int index)
        {
            // Word index times two gives the byte offset, so Field(segment, 4) reads bytes 8 and
            // 9.
            return BitConverter.ToUInt16(segment, index * 2);
        }

        [Fact]
        public void FillIsFramedInSequencedSegmentsOfAtMost4096Bytes()
        {
            XmlDocument fill = new XmlDocument();
            // A 5000-character name makes the fill too long for one 4096-byte segment, so it is
            // sent as two.
            fill.LoadXml("<fill><net name=\"" + new string('n', 5000) + "\" /></fill>");
            byte[] expectedPayload = Encoding.ASCII.GetBytes(fill.InnerXml);

            SPRCommand command = CommandFactory.CreateFillDownloadCmd(RadioType.TeamRadio, fill);
            bool last;
            byte[] first = NextSegment(command, out last);
            Assert.False(last);
            Assert.Equal(4096, first.Length);
            // The length word is 4088, that is 4096 minus the eight bytes of the first four words:
            // it counts the sequence word and the payload after it.
            Assert.Equal(new ushort[] { (ushort)TypeCodes.FILL, 4088, (ushort)DestinationLocations.FillMgr, (ushort)SourceLocations.HostControl, 1 },
                         new[] { Field(first, 0), Field(first, 1), Field(first, 2), Field(first, 3), Field(first, 4) });

            byte[] second = NextSegment(command, out last);
            Assert.True(last);
            // Sequence numbers start at 1, so the second segment carries 2.
            Assert.Equal(2, Field(second, 4));
            Assert.Equal(second.Length - 8, Field(second, 1));

            byte[] payload = new byte[expectedPayload.Length];
            // The payload starts at byte 10, after the sequence word, so a full segment carries
            // 4096 - 10 = 4086 bytes of it.
            Array.Copy(first, 10, payload, 0, 4086);
            Array.Copy(second, 10, payload, 4086, second.Length - 10);
            Assert.Equal(expectedPayload, payload);
            // A fill is a command whose answer must carry a payload.
            Assert.True(command.AckPayloadNeeded);
        }

        [Fact]
        public void StatusRequestIsOneUnsequencedSegmentThatKeepsItsType()
        {
            SPRCommand command = CommandFactory.CreateStatusCmd(RadioType.TeamRadio, "now", "gps");
            bool last;
            byte[] segment = NextSegment(command, out last);

            Assert.True(last);
            Assert.Equal((ushort)TypeCodes.STRQ, Field(segment, 0));
            Assert.Equal((ushort)DestinationLocations.RadioStatusMgr, Field(segment, 2));
            // A status request has no sequence word: its XML starts at byte 8, and the length word
            // equals the XML's length.
            Assert.Equal("<status><request type=\"gps\" report=\"now\" /></status>", Encoding.ASCII.GetString(segment, 8, Field(segment, 1)));
            // The request type is taken from the "gps" argument, not from the bytes that are sent.
            Assert.Equal(StatusRequestType.GPSStatus, ((SPRStatusCommand)command).StatusRequestType);
        }

        [Fact]
        public void SoundIsSentWithTypeLengthAndSwappedSampleBytes()
        {
            SPRCommand command = CommandFactory.CreateSoundCmd(RadioType.TeamRadio, 7, new byte[] { 1, 2, 3, 4, 5 });
            bool last;
            byte[] segment = NextSegment(command, out last);

            Assert.Equal((ushort)TypeCodes.AUDO, Field(segment, 0));
            // type 7, length 4 (odd last byte dropped), then the byte pairs swapped
            Assert.Equal(new byte[] { 7, 0, 4, 0, 2, 1, 4, 3 }, new ArraySegment<byte>(segment, 10, 8));
            // Int16.MaxValue bytes of sound is more than CreateSoundCmd accepts, and it throws
            // RadioException.
            Assert.Throws<RadioException>(() => CommandFactory.CreateSoundCmd(RadioType.TeamRadio, 1, new byte[Int16.MaxValue]));
        }

        [Fact]
        public void AckAndNackFramesNameTheCommandTheyAnswer()
        {
            // An ack for sequence 3 is four bytes longer than one for sequence -1, and only the
            // longer one carries the sequence.
            Assert.Equal(new byte[] { 0, 0, 4, 0, 3, 0, 0, 2, 16, 0, 3, 0 }, new SPRAckCommand(RadioType.TeamRadio, TypeCodes.FILL, 3).NextMessage());
            // A sequence of -1 gives the shorter eight-byte frame with nothing after the header.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 3, 0, 0, 2 }, new SPRAckCommand(RadioType.TeamRadio, TypeCodes.FILL, -1).NextMessage());
            Assert.Equal(new byte[] { 3, 0, 2, 0, 3, 0, 0, 2, 21, 0 }, new SPRNackCommand(RadioType.TeamRadio, TypeCodes.ROLE).NextMessage());
        }

        [Fact]
        public void ResponsesAreReadFromTheRadiosXml()
        {
            SPRResponse ok = new SPRResponse(Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?>\r\n<response><result code=\"0\" string=\"done\"/></response>"));
            Assert.True(ok.ResponseOK());
            Assert.Equal("done", ok.ResponseString);

            // Code 1 maps to AuthenticationError and the unlisted code 42 to Unknown; XML that
            // cannot be parsed gives ParseError rather than an exception.
            Assert.Equal(ResponseCode.AuthenticationError, new SPRResponse("<response><result code=\"1\" string=\"\"/></response>").ResponseCode);
            Assert.Equal(ResponseCode.Unknown, new SPRResponse("<response><result code=\"42\" string=\"\"/></response>").ResponseCode);
            Assert.Equal(ResponseCode.ParseError, new SPRResponse("<response><result").ResponseCode);

            // A status reply takes its request type from the type attribute of its request
            // element.
            SPRStatResponse battery = new SPRStatResponse(Encoding.UTF8.GetBytes("<status><request type=\"battery\"/><level>3</level></status>"));
            Assert.True(battery.ResponseOK());
            Assert.Equal(StatusRequestType.Battery, battery.RequestType);
        }

        [Fact]
        public void DocumentMarkedSignContentsIsSentSignedBySfspr()
        {
            XmlDocument keys = new XmlDocument();
            keys.LoadXml("<keys signContents=\"True\"><key tag=\"1\" /></keys>");

            SPRCommand command = CommandFactory.CreateKeysDownloadCmd(RadioType.TeamRadio, keys);
            bool last;
            byte[] segment = NextSegment(command, out last);
            // The ASCII text starts at byte 10, and its length is the length word minus the two
            // bytes of the sequence word.
            string sent = Encoding.ASCII.GetString(segment, 10, Field(segment, 1) - 2);
            int trailer = sent.IndexOf("<!--DSS-SHA1:");
            Assert.True(trailer > 0);

            byte[] signedBytes = new byte[trailer];
            Array.Copy(segment, 10, signedBytes, 0, trailer);
            XmlDocument signedDocument = new XmlDocument();
            signedDocument.Load(new MemoryStream(signedBytes));
            // The signContents attribute that asked for the signature is removed from the document
            // that is sent.
            Assert.Equal("<keys><key tag=\"1\" /></keys>", signedDocument.DocumentElement.OuterXml);

            string assemblyDirectory = Path.GetDirectoryName(new Uri(typeof(DssController).Assembly.CodeBase).LocalPath);
            using (DSACryptoServiceProvider publicKey = new DSACryptoServiceProvider())
            {
                publicKey.FromXmlString(File.ReadAllText(Path.Combine(assemblyDirectory, "FillFileDSSPublicTF.pkey")));
                // The signature starts after the 13 characters of "<!--DSS-SHA1:"; the last three
                // characters, the comment's closing "-->", are left out.
                string signature = sent.Substring(trailer + 13, sent.Length - trailer - 16);
                // The signature is checked against the public key file next to the assembly, over
                // exactly the bytes before the trailer.
                Assert.True(publicKey.VerifyData(signedBytes, Convert.FromBase64String(signature)));
            }
        }
    }
}
