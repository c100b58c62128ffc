using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace GarleNex
{
    public class UDPPipeLine
    {
        public delegate void PacketReceivedCallBack(List<SAReport> report);
        public event PacketReceivedCallBack ReceivedPacket;

        #region Member Variables
        protected int m_iListeningPort;
        protected int m_iSendingPort;
        protected UdpClient m_receiveClient;
        protected UdpClient m_sendClient;
        protected IPEndPoint m_remoteEP;
        protected MemoryStream m_mStream;
        protected XmlSerializer m_xmlSerializer;
        protected XmlTextWriter m_xmlTextWriter;
        protected Thread m_ReceiveThread;
        #endregion

        /// <summary>
        /// UDP Pipeline Constructor
        /// </summary>
        /// <param name="listeningPort"></param>
        /// <param name="sendingPort"></param>
        /// <param name="callBack"></param>
        /// <param name="success"></param>
        public UDPPipeLine(int listeningPort, int sendingPort, PacketReceivedCallBack callBack, ref bool success)
        {
            m_iListeningPort = listeningPort;
            m_iSendingPort = sendingPort;

            // Assignment replaces any earlier handlers; with a null callBack, every received
            // packet throws, and the receive loop catches and drops it.
            ReceivedPacket = callBack;

            IPAddress ipAddr = IPAddress.Loopback;
            // Packets always go to the loopback address, never to a configured remote IP.
            m_remoteEP = new IPEndPoint(ipAddr, sendingPort);

            try
            {
                m_receiveClient = new UdpClient(m_iListeningPort);
            }
            catch (SocketException)
            {
                // success is only ever set to false; callers must set it to true before the call.
                success = false;
            }

            // The send client and receive thread are still created after a bind failure; the
            // thread then exits at once because m_receiveClient is null.
            m_sendClient = new UdpClient();

            m_mStream = new MemoryStream();
            m_xmlSerializer = new XmlSerializer(typeof(List<SAReport>));
            m_xmlTextWriter = new XmlTextWriter(m_mStream, System.Text.Encoding.UTF8);

            m_ReceiveThread = new Thread(ReceiveData);
            // Background, so the process can exit while the thread is blocked in Receive.
            m_ReceiveThread.IsBackground = true;
            m_ReceiveThread.Start();
        }

        /// <summary>
        /// This property returns the port that this pipeline is receiving data on.
        /// </summary>
        public int ReceivePort
        {
            get
            {
                return m_iListeningPort;
            }
        }

        /// <summary>
        /// This property returns the port that this pipeline is sending data to.
        /// </summary>
        public int SendPort
        {
            get
            {
                return m_iSendingPort;
            }
        }

        /// <summary>
        /// SendData method takes a SAReport object and writes it to a memory stream that is then sent to
        /// the associated remote client using udp.
        /// </summary>
        /// <param name="report"></param>
        public void SendData(List<SAReport> report)
        {
            // The report list is changed in place by the caller's call to TrimExcess.
            report.TrimExcess();

            try
            {
                // A new stream and writer are made for each send so earlier bytes are not sent
                // again.
                m_mStream = new MemoryStream();
                m_xmlTextWriter = new XmlTextWriter(m_mStream, System.Text.Encoding.UTF8);

                m_xmlSerializer.Serialize(m_xmlTextWriter, report);
                m_mStream = (MemoryStream)m_xmlTextWriter.BaseStream;

                // The whole list goes out as one datagram, so the serialized XML must fit within a
                // single UDP packet.
                Byte[] sendBytes = m_mStream.ToArray();
                m_sendClient.Send(sendBytes, sendBytes.Length, m_remoteEP);
            }
            catch (Exception e)
            {
                string message = e.Message;
            }
        }

        /// <summary>
        /// The ReceiveData method is a background thread class that waits for incoming upd packets and updates the pipeline data member so that it is current
        /// when a game state is being updated.
        /// </summary>
        private void ReceiveData()
        {
            IPEndPoint listenEP;
            Byte[] receiveBytes;
            MemoryStream mStream = new MemoryStream();
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SAReport>));

            // There is no socket to read when binding the listening port failed.
            if (m_receiveClient == null)
            {
                return;
            }

            while (true)
            {
                try
                {
                    listenEP = new IPEndPoint(IPAddress.Any, 0);
                    receiveBytes = m_receiveClient.Receive(ref listenEP);

                    UTF8Encoding utf8Decoder = new UTF8Encoding();
                    utf8Decoder.GetString(receiveBytes, 0, receiveBytes.Length);

                    // Each datagram is read as one complete XML List<SAReport>; a partial or
                    // malformed packet throws and is dropped.
                    mStream = new MemoryStream(receiveBytes);
                    List<SAReport> loadedReport = (List<SAReport>)xmlSerializer.Deserialize(mStream);

                    // The callback runs on the receive thread, so Windows Forms handlers must
                    // marshal to the UI thread before touching controls.
                    ReceivedPacket(loadedReport);
                }
                catch (Exception e)
                {
                    string message = e.Message;
                }
            }
        }

        /// <summary>
        /// This method should be called when the UDP Pipeline is to be stopped.
        /// </summary>
        public void ShutDown()
        {
            m_sendClient.Close();
            // Abort may not interrupt the blocking Receive call; closing the receive client
            // afterward makes Receive throw, which ends the wait.
            m_ReceiveThread.Abort();

            if (m_receiveClient != null)
            {
                m_receiveClient.Close();
            }
        }
    }
}
