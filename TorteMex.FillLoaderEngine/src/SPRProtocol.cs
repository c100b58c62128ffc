using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using TorteMex.Utility.Log;

namespace TorteMex.FillLoaderEngine
{
    /// <summary>
    /// The RF-7800S radio's protocol. A request's command is the ProtocolInfo envelope
    /// (MessageTypeCode, Source, Destination, Payload) that the programming plug-in builds; it goes
    /// out as the radio's message: an 8-byte header of type code, payload length, destination and
    /// source (16-bit little-endian words), then the payload. Downloads of files (fill, keys,
    /// sounds, role, firmware, CAM) go in numbered segments, each acknowledged by the radio before
    /// the next is sent. Of the radio's messages, ACK, WAIT and NACK pace the sending; the payload
    /// of any other message to the address the requests are sent from is handed to the status
    /// client as reply text (the radio's SA reports to the host's SA address are no replies). A
    /// payload document whose root asks for signContents goes out signed by DssController, without
    /// that attribute.
    /// </summary>
    public class SPRProtocol : IFillProtocol, ITransportStatus
    {
        private const ushort ACK = 0, WAIT = 2, NACK = 3;
        private const int HEADER_LENGTH = 8;
        private const int SEGMENT_DATA_LENGTH = 4086;
        private const string SIGN_CONTENTS = "signContents";
        private const string PUBLIC_KEY_FILE = "FillFileDSSPublicTF.pkey";
        private static readonly ushort[] SEGMENTED_TYPES = { 16, 17, 19, 21, 23, 53 };

        private readonly IFillTransport m_transport;
        private readonly MemoryStream m_received = new MemoryStream();
        private readonly AutoResetEvent m_paceEvent = new AutoResetEvent(false);
        private ushort m_paceType;
        private ushort m_source;
        private ILogProvider m_applicationLog = LogProvider.LogProviderSingleton;

        public SPRProtocol(IFillTransport transport)
        {
            m_transport = transport;
            m_transport.StatusClient = this;
        }

        public ITransportStatus StatusClient { get; set; }

        public void Open_A()
        {
            m_transport.Open_A();
        }

        public void Close_A()
        {
            m_transport.Close_A();
        }

        public long GetAdjustedTimeout(int initialTimeout)
        {
            return m_transport.GetAdjustedTimeout(initialTimeout);
        }

        public bool Send(string command, int timeout)
        {
            XmlDocument envelope = new XmlDocument();
            envelope.LoadXml(command);
            ushort type = ushort.Parse(envelope.SelectSingleNode("/ProtocolInfo/MessageTypeCode").InnerText);
            ushort source = ushort.Parse(envelope.SelectSingleNode("/ProtocolInfo/Source").InnerText);
            ushort destination = ushort.Parse(envelope.SelectSingleNode("/ProtocolInfo/Destination").InnerText);
            byte[] payload = PayloadBytes(envelope.SelectSingleNode("/ProtocolInfo/Payload").InnerText);

            m_source = source;
            m_paceEvent.Reset();
            if (Array.IndexOf(SEGMENTED_TYPES, type) < 0)
            {
                Write(type, destination, source, payload, 0, payload.Length, null);
                return true;
            }

            // A segment shorter than a full one is the last; a full last segment is known by the silence after it.
            ushort sequence = 0;
            int offset = 0;
            do
            {
                int length = Math.Min(SEGMENT_DATA_LENGTH, payload.Length - offset);
                Write(type, destination, source, payload, offset, length, ++sequence);
                offset += length;
                if (!AwaitAcknowledge(timeout))
                {
                    return false;
                }
            }
            while (offset < payload.Length);
            return true;
        }

        private static byte[] PayloadBytes(string payloadText)
        {
            if (payloadText.IndexOf(SIGN_CONTENTS, StringComparison.Ordinal) < 0)
            {
                return Encoding.UTF8.GetBytes(payloadText);
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(payloadText);
            XmlAttribute signContents = document.DocumentElement.Attributes[SIGN_CONTENTS];
            if (signContents == null)
            {
                return Encoding.UTF8.GetBytes(payloadText);
            }
            document.DocumentElement.Attributes.Remove(signContents);

            string sourceFile = Path.GetTempFileName();
            string signedFile = Path.GetTempFileName();
            string keyFile = Path.GetTempFileName();
            try
            {
                File.Delete(signedFile);
                document.Save(sourceFile);
                File.WriteAllText(keyFile, global::FillLoaderEngine.Properties.Resources.PrivateKeyContents);
                DssController.SignFile(sourceFile, signedFile, keyFile, PUBLIC_KEY_FILE);
                return File.ReadAllBytes(signedFile);
            }
            finally
            {
                File.Delete(sourceFile);
                File.Delete(signedFile);
                File.Delete(keyFile);
            }
        }

        /// <summary>
        /// WAIT from the radio restarts the wait; NACK, a lost link or silence fail it.
        /// </summary>
        private bool AwaitAcknowledge(int timeout)
        {
            while (m_paceEvent.WaitOne(timeout))
            {
                if (m_paceType != WAIT)
                {
                    return m_paceType == ACK;
                }
            }
            return false;
        }

        private void Write(ushort type, ushort destination, ushort source, byte[] payload, int offset, int length, ushort? sequence)
        {
            int sequenceLength = sequence.HasValue ? 2 : 0;
            byte[] message = new byte[HEADER_LENGTH + sequenceLength + length];
            Buffer.BlockCopy(BitConverter.GetBytes(type), 0, message, 0, 2);
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)(sequenceLength + length)), 0, message, 2, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(destination), 0, message, 4, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(source), 0, message, 6, 2);
            if (sequence.HasValue)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(sequence.Value), 0, message, HEADER_LENGTH, 2);
            }
            Buffer.BlockCopy(payload, offset, message, HEADER_LENGTH + sequenceLength, length);
            m_applicationLog.AppendLineToLog(string.Format("SPRProtocol.Write type {0}, {1} bytes", type, message.Length));
            m_transport.Write(message, message.Length);
        }

        #region ITransportStatus Members

        public void TransportReady(string remoteAddr)
        {
            StatusClient.TransportReady_A(remoteAddr);
        }

        public void TransportNotReady(EngineInitFailure reason, string infoText)
        {
            StatusClient.TransportNotReady_A(reason, infoText);
        }

        public void FatalError(string infoText)
        {
            m_paceType = NACK;
            m_paceEvent.Set();
            StatusClient.FatalError_A(infoText);
        }

        /// <summary>
        /// Collects the bytes until whole messages stand in them, then takes each message in turn.
        /// </summary>
        public void ReceivedData(byte[] dataIn, int dataLength)
        {
            lock (m_received)
            {
                m_received.Write(dataIn, 0, dataLength);
                byte[] data = m_received.ToArray();
                int offset = 0;
                while (data.Length - offset >= HEADER_LENGTH
                    && data.Length - offset >= HEADER_LENGTH + BitConverter.ToUInt16(data, offset + 2))
                {
                    ushort type = BitConverter.ToUInt16(data, offset);
                    ushort destination = BitConverter.ToUInt16(data, offset + 4);
                    ushort source = BitConverter.ToUInt16(data, offset + 6);
                    byte[] payload = new byte[BitConverter.ToUInt16(data, offset + 2)];
                    Buffer.BlockCopy(data, offset + HEADER_LENGTH, payload, 0, payload.Length);
                    offset += HEADER_LENGTH + payload.Length;
                    m_applicationLog.AppendLineToLog(string.Format("SPRProtocol.ReceivedData type {0}, {1} bytes", type, payload.Length));

                    if (type == ACK || type == WAIT || type == NACK)
                    {
                        m_paceType = type;
                        m_paceEvent.Set();
                    }
                    else if (destination != m_source)
                    {
                        m_applicationLog.AppendLineToLog(string.Format("SPRProtocol.ReceivedData type {0} to {1} is no reply: dropped", type, destination));
                    }
                    else if (Array.IndexOf(SEGMENTED_TYPES, type) >= 0 && payload.Length >= 2)
                    {
                        // A file the radio uploads comes in numbered segments too: each is acknowledged
                        // (type and sequence number) and its data goes on without the number.
                        byte[] acknowledge = new byte[4];
                        Buffer.BlockCopy(BitConverter.GetBytes(type), 0, acknowledge, 0, 2);
                        Buffer.BlockCopy(payload, 0, acknowledge, 2, 2);
                        Write(ACK, source, destination, acknowledge, 0, acknowledge.Length, null);
                        StatusClient.ReceivedData_A(payload.Skip(2).ToArray(), payload.Length - 2);
                    }
                    else
                    {
                        StatusClient.ReceivedData_A(payload, payload.Length);
                    }
                }
                m_received.SetLength(0);
                m_received.Write(data, offset, data.Length - offset);
            }
        }

        public void ShutdownComplete()
        {
            StatusClient.ShutdownComplete_A();
        }

        public void TransportReady_A(string remoteAddr)
        {
            TransportReady(remoteAddr);
        }

        public void TransportNotReady_A(EngineInitFailure reason, string infoText)
        {
            TransportNotReady(reason, infoText);
        }

        public void FatalError_A(string infoText)
        {
            FatalError(infoText);
        }

        public void ReceivedData_A(byte[] dataIn, int dataLength)
        {
            ReceivedData(dataIn, dataLength);
        }

        public void ShutdownComplete_A()
        {
            ShutdownComplete();
        }

        #endregion

        /// <summary>
        /// The transport stops reporting here.
        /// </summary>
        public void Dispose()
        {
            m_transport.StatusClient = null;
        }
    }
}
