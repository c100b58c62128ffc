using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace GarleNex
{
    /// <summary>
    /// Class to handle the sending and recieving of UDP packets between SOLBENIA and other Falcon 
    /// simulation clients that are hosted in different processes. This implementation of the
    /// interface is custom to SOLBENIA through its use of SAReport objects peer to peer. This
    /// could be expanded in the future to use more generic serialization, but SOLBENIA is currently
    /// going to stick to SA report.
    /// 
    /// This is a two way pipeline and requires both two sockets. The Receive socket
    /// for listening and the TransmitSocket for sending. When you instantiate this
    /// object you specify both the return port, and the transmit port you want.
    /// 
    /// The object will then take care of listening on the receive port, and sending to the 
    /// TransmitPort
    /// </summary>
    public class UDPPipeLine
    {
        #region Event Handler
        public delegate void PacketReceivedCallBack(List<SAReport> report);
        public event PacketReceivedCallBack ReceivedPacket;
        #endregion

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

        #region Constructor

        /// <summary>
        /// Both ends use the loopback address. If the listening port cannot be bound, success is
        /// set to false and the receive client stays null, but the receive thread is still started.
        /// </summary>
        public UDPPipeLine(int listeningPort, int sendingPort, PacketReceivedCallBack callBack, ref bool success)
        {
            m_iListeningPort = listeningPort;
            m_iSendingPort = sendingPort;

            ReceivedPacket = callBack;

            IPAddress ipa = IPAddress.Loopback;
            m_remoteEP = new IPEndPoint(ipa, sendingPort);

            try
            {
                m_receiveClient = new UdpClient(m_iListeningPort);
            }
            catch (SocketException)
            {
                success = false;
                //success is now false
            }

            m_sendClient = new UdpClient();

            m_mStream = new MemoryStream();
            m_xmlSerializer = new XmlSerializer(typeof(List<SAReport>));

            m_xmlTextWriter = new XmlTextWriter(m_mStream, System.Text.Encoding.UTF8);

            // The receive thread is a background thread so that it does not keep the process alive
            // after the main thread ends.
            m_ReceiveThread = new Thread(new ThreadStart(ReceiveData));
            m_ReceiveThread.IsBackground = true;
            m_ReceiveThread.Start();
        }


        #endregion

        #region Public Members

        public int ReceivePort
        {
            get
            {
                return m_iListeningPort;
            }
        }

        public int SendPort
        {
            get
            {
                return m_iSendingPort;
            }
        }

        public void SendData(List<SAReport> report)
        {
            report.TrimExcess();

            try
            {
                // We need to replace the memory stream every time we write to an xml file,
                // otherwise, we will keep appending to the same xml file.  Since this is
                // such a lightweight object, it shouldn't have a noticable effect on system
                // resources
                m_mStream = new MemoryStream();
                m_xmlTextWriter = new XmlTextWriter(m_mStream, System.Text.Encoding.UTF8);

                m_xmlSerializer.Serialize(m_xmlTextWriter, report);
                m_mStream = (MemoryStream)m_xmlTextWriter.BaseStream;

                byte[] bytes = m_mStream.ToArray();
                m_sendClient.Send(bytes, bytes.Length, m_remoteEP);
                
            }
            catch (Exception e)
            {
                string stack = e.Message;
            }
        }


        #endregion

        /// <summary>
        /// Blocks on Receive in an endless loop; a packet that does not deserialize is dropped and
        /// the loop continues.
        /// </summary>
        private void ReceiveData()
        {
            IPEndPoint ep;
            Byte[] bytes;
            MemoryStream mStream = new MemoryStream();
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SAReport>));

            if (m_receiveClient == null)
            {
                return;
            }

            while (true)
            {
                try
                {
                    ep = new IPEndPoint(IPAddress.Any, 0);
                    bytes = m_receiveClient.Receive(ref ep);
                    
                    UTF8Encoding enc = new UTF8Encoding();
                    enc.GetString(bytes, 0, bytes.Length);

                    mStream = new MemoryStream(bytes);

                    List<SAReport> report = (List<SAReport>)xmlSerializer.Deserialize(mStream);
                    // Runs on the receive thread, not the UI thread, so handlers that touch
                    // controls must marshal the call to the UI thread.
                    ReceivedPacket(report);
                }
                catch (Exception e)
                {
                    string stack = e.Message;
                }
            }
        }

        /// <summary>
        /// Aborting the thread unblocks it from Receive. The receive client can be null if binding
        /// failed in the constructor.
        /// </summary>
        public void ShutDown()
        {
            m_sendClient.Close();
            m_ReceiveThread.Abort();

            if (m_receiveClient != null)
            {
                m_receiveClient.Close();
            }
        }
    }
}
