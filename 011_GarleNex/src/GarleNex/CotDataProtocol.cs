/*
 * Converts between situational-awareness reports and Cursor on Target XML carried over UDP, in
 * both directions. Outgoing reports queued through UpdateHandler_A reach UpdateHandler, which
 * copies each active, timestamped report into shared fields (GenericToCoT), builds the event
 * document from them (CreateXMLDocument) and sends it as one datagram (SendCoTPacket). Incoming
 * traffic is read by a background thread that Initialize starts; each datagram goes to
 * CoTToGeneric, which parses the event, point and track elements into one SAReport and raises
 * Update for registered listeners. Both directions write the same string fields, so UpdateHandler
 * and CoTToGeneric each take m_FieldLock, and ce, hae and le values read from received points
 * carry into later outgoing events. SendCoTPacket relies on the send client and endpoint that
 * Initialize creates, and Uninitialize stops the thread and closes both clients so Initialize can
 * run again.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

using Jalvelin.Utility.Config;

using TorteMex.Utility.Threading;

namespace GarleNex
{
    /// <summary>
    /// Implements ISAHandler interface
    /// </summary>
    public class CoTDataProtocol : IRawSADataConsumer, IRawSADataSource, ISAHandler
    {

        //Constants
        protected const string VERSION = "0.1";
        /// <summary>
        /// HOW, QUALITY_OF_SERVICE and TYPE are written unchanged into every outgoing event;
        /// incoming events are not checked against them.
        /// </summary>
        protected const string HOW = "m-g";
        protected const string QUALITY_OF_SERVICE = "1-r-c";
        protected const string TYPE = "a-f-G";
        /// <summary>
        /// "s" is the invariant sortable pattern yyyy-MM-ddTHH:mm:ss; END_DATE_STRING is appended
        /// after formatting, giving for example 2008-02-22T16:35:21Z, and incoming times are cut
        /// back to the "s" pattern before parsing.
        /// </summary>
        protected const string FORMAT_STRING = "s";
        protected const string END_DATE_STRING = "Z";
        /// <summary>
        /// Minutes added to the fix time to get the outgoing stale time.
        /// </summary>
        protected const int TIMEOUT = 30;
        /// <summary>
        /// Named property whose value, if present, is put in front of the unit identifier to form
        /// the outgoing uid.
        /// </summary>
        protected const string ECHELON_ID = "EchelonId";
        public const string PROTOCOL_IDENTIFIER = "COT";

        //Default Receive port
        protected const string DEFAULT_COT_RECEIVE_PORT = "18999";
        protected const string RECEIVE_PORT_ATTR_TAG = "UDPReceivePort";

        //Default Transmit Port
        protected const string DEFAULT_COT_TRANSMIT_PORT = "18000";

        //XML Tags
        protected const string EVENT_XML_TAG = "event";
        protected const string UID_XML_TAG = "uid";
        protected const string TYPE_XML_TAG = "type";
        protected const string TIME_XML_TAG = "time";
        protected const string START_XML_TAG = "start";
        protected const string STALE_XML_TAG = "stale";
        protected const string HOW_XML_TAG = "how";
        protected const string QOS_XML_TAG = "qos";
        protected const string POINT_XML_TAG = "point";
        protected const string LAT_XML_TAG = "lat";
        protected const string LON_XML_TAG = "lon";
        protected const string CE_XML_TAG = "ce";
        protected const string HAE_XML_TAG = "hae";
        protected const string LE_XML_TAG = "le";
        protected const string DETAIL_XML_TAG = "detail";
        protected const string TRACK_XML_TAG = "track";
        protected const string COURSE_XML_TAG = "course";
        protected const string SPEED_XML_TAG = "speed";
        protected const string FLOW_TAGS_XML_TAG = "_flow-tags_";
        protected const string VERSION_XML_TAG = "version";
        /// <summary>
        /// Attribute name on the uid element inside detail; it carries the radio identifier.
        /// </summary>
        protected const string SPR_XML_TAG = "SPRRadio";
        /// <summary>
        /// Attribute name on _flow-tags_; its value is the event's own time stamp.
        /// </summary>
        protected const string SOLBENIA = "SOLBENIA";
        protected const string FRACTION_SECOND_SEPERATOR = ".";
        //Cursor on Target Namespace
        protected const string CURSOR_ON_TARGET_NAMESPACE = "CoT";

        //Udp Client Objects
        protected UdpClient m_ucReceiveClient;

        /// <summary>
        /// Destination address and ports are set by Initialize; m_IPEndPoint and m_ucSendClient
        /// must exist before SendCoTPacket runs.
        /// </summary>
        private string m_sDestinationIP;
        private int m_iTransmitPort;
        /// <summary>
        /// A receive port of 0 leaves reception off: no receive client and no thread.
        /// </summary>
        private int m_iReceivePort;
        private IPEndPoint m_IPEndPoint;
        private UdpClient m_ucSendClient;
        private Thread m_tReceiveThread;

        /// <summary>
        /// Scratch values shared by both directions: GenericToCoT fills them for CreateXMLDocument,
        /// and CoTToGeneric overwrites them while parsing, which is why both paths run under
        /// m_FieldLock.
        /// </summary>
        private string m_Time;
        private string m_Start;
        private string m_Stale;
        private string m_Latitude;
        private string m_Longitude;
        private string m_UID;
        private string m_Course;
        private string m_Speed;
        private string m_RadioUID;

        /// <summary>
        /// Set only by a failed Initialize and read through LastError; a later success does not
        /// clear it.
        /// </summary>
        protected string m_lastError = String.Empty;

        /// <summary>
        /// Queue for the work handed in by the _A methods; ReportFatality is passed to it as its
        /// fatality callback.
        /// </summary>
        protected AsyncCaller m_ASCaller;
        /// <summary>
        /// Holds the last built outgoing event; CreateXMLDocument rebuilds it in place and
        /// SendCoTPacket serializes it.
        /// </summary>
        private XmlDocument m_CoTDocument;
        private readonly object m_FieldLock = new object();
        /// <summary>
        /// Defaults for outgoing points. CoTToGeneric replaces them with the ce, hae and le of each
        /// received point, so later outgoing events repeat the last received values.
        /// </summary>
        private string m_CE = "50";
        private string m_HAE = "200";
        private string m_LE = "50";

        /// <summary>
        /// Creates the protocol handler and its receive thread
        /// </summary>
        public CoTDataProtocol()
        {
            m_ASCaller = new AsyncCaller("CoTDataProtocol", new AsyncCaller.FatalityDel(ReportFatality));
            m_CoTDocument = new XmlDocument();
            // The thread is created here; Initialize creates a fresh one whenever it starts
            // reception, since a Thread cannot be started twice. Background status keeps it from
            // holding the process open.
            m_tReceiveThread = new Thread(new ThreadStart(this.ReceiveThreadProcessor));
            m_tReceiveThread.IsBackground = true;

        }

        /// <summary>
        /// GenericToCoT
        /// </summary>
        /// <param name="saReport"></param>
        public void GenericToCoT(SAReport saReport)
        {
            // Takes no lock itself; UpdateHandler calls it while holding m_FieldLock. Any
            // exception is logged and not rethrown.
            try
            {
                m_RadioUID = saReport.UnitIdentifier;
                m_UID = String.Empty;
                // The loop does not stop at a match, so with duplicate EchelonId entries the last
                // one wins; with none, the uid is the unit identifier alone.
                foreach (KeyValuePair<string, string> item in saReport.NamedProperties)
                {                    
                    if (item.Key.Equals(ECHELON_ID, StringComparison.Ordinal))
                    {
                        m_UID = item.Value;
                    }
                }
            
                // Example: EchelonId "B2" and unit identifier "R17" give uid "B2R17".
                m_UID += m_RadioUID;


                NmeaRmcPacket nmeaRMCPacket = saReport.NmeaRmc;

                // Invariant culture keeps "." as the decimal separator whatever the machine's
                // locale, matching how CoTToGeneric parses these values.
                m_Latitude = nmeaRMCPacket.Latitude.ToString(CultureInfo.InvariantCulture);
                m_Longitude = nmeaRMCPacket.Longitude.ToString(CultureInfo.InvariantCulture);
                m_Course = nmeaRMCPacket.TrueCourseDegrees.ToString(CultureInfo.InvariantCulture);
                m_Speed = nmeaRMCPacket.SpeedKnots.ToString(CultureInfo.InvariantCulture);

                // time is when the packet is built, while start and stale come from the fix time
                // in the report.
                DateTime currentTime = DateTime.UtcNow;
                m_Time = currentTime.ToString(FORMAT_STRING, DateTimeFormatInfo.InvariantInfo) + END_DATE_STRING;                

                m_Start = nmeaRMCPacket.Timestamp.ToString(FORMAT_STRING, DateTimeFormatInfo.InvariantInfo) + END_DATE_STRING;

                // Example: a fix at 16:35:21 gives start ...T16:35:21Z and stale ...T17:05:21Z.
                // The "Z" is appended without converting the fix time's kind.
                DateTime staleTime = nmeaRMCPacket.Timestamp;
                //CoT events go stale once the TIMEOUT in minutes expires
                staleTime = staleTime.AddMinutes(TIMEOUT);
                m_Stale = staleTime.ToString(FORMAT_STRING, DateTimeFormatInfo.InvariantInfo) + END_DATE_STRING;


                //Create XmlFile
                CreateXMLDocument();
            }
            catch (Exception x)
            {
                SOLBENIAPlugIn.Log.AppendLineToLog("GenericToCoT Exception: " + x.Message);
            }
        }

        /// <summary>
        /// Take the CoT Packet and translate it into a generic SA report
        /// </summary>
        /// <param name="data"></param>
        public void CoTToGeneric(byte[] data, int dataLength)
        {
            // The lock is held for the whole parse and for the listener callbacks, so outgoing
            // UpdateHandler work waits until listeners return; finally releases it even when an
            // exception escapes.
            Monitor.Enter(m_FieldLock);
            try
            {
                UTF8Encoding utf8 = new UTF8Encoding();
                // The payload is decoded as UTF-8 over exactly dataLength bytes.
                String messageXml = utf8.GetString(data, 0, dataLength);

                SAReport saReport = new SAReport();

                NameTable nt = new NameTable();
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
                // Binding the default namespace lets unprefixed CoT elements parse as a fragment;
                // the checks below compare xtr.Name, the name as written, so the namespace does
                // not change which tags are recognised.
                nsmgr.AddNamespace(string.Empty, CURSOR_ON_TARGET_NAMESPACE);
                XmlParserContext  context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
                // XmlNodeType.Element parses the string as element content, so the text need not
                // be a complete document.
                XmlTextReader xtr = new XmlTextReader(messageXml, XmlNodeType.Element, context);
                // DTDs are skipped, and with no resolver no external resource is fetched.
                xtr.DtdProcessing = DtdProcessing.Ignore;
                xtr.XmlResolver = null;

                // Becomes true once any node is read, so an empty payload produces no report; an
                // event element is not required.
                bool parsing = false;

                try
                {
                    while (xtr.Read())
                    {
                        parsing = true;

                        XmlNodeType nType = xtr.NodeType;
                        string name = xtr.Name;

                        if (nType == XmlNodeType.Element)
                        {
                            if (name.Equals(EVENT_XML_TAG, StringComparison.Ordinal))
                            {
                                // An event element without attributes leaves the report's time and
                                // Active flag untouched.
                                if (xtr.HasAttributes)
                                {

                                    /*For CoT the times look like the following
                                     * 2008-02-22T16:35:21.077Z
                                     * 2008-02-22T16:51:21.077Z
                                    */
                                    m_Time = xtr.GetAttribute(TIME_XML_TAG);
                                    if (m_Time == null)
                                    {
                                        throw new FormatException("Missing " + TIME_XML_TAG + " attribute");
                                    }
                                    // The time may carry fractional seconds. Without a "." only
                                    // the trailing "Z" is cut off.
                                    int indexOfFractionSeperator = m_Time.IndexOf(".");
                                    if (indexOfFractionSeperator < 0)
                                    {
                                        indexOfFractionSeperator = m_Time.TrimEnd('Z').Length;
                                    }
                                    m_Time = m_Time.Substring(0, indexOfFractionSeperator);
                                   
                                    saReport.NmeaRmc.Timestamp = DateTime.ParseExact(m_Time, FORMAT_STRING, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);

                                    // A missing uid gives null for both UnitIdentifier and RoleID.
                                    m_UID = xtr.GetAttribute(UID_XML_TAG);

                                    saReport.UnitIdentifier = m_UID;
                                    saReport.RoleID = m_UID;
                                    // stale and start are kept only in the shared fields and are
                                    // not copied into the report.
                                    m_Stale = xtr.GetAttribute(STALE_XML_TAG);
                                    m_Start = xtr.GetAttribute(START_XML_TAG);
                                    saReport.NmeaRmc.Active = true;
                                }
                            }
                            else if (name.Equals(POINT_XML_TAG, StringComparison.Ordinal))
                            {
                                if (xtr.HasAttributes)
                                {
                                    m_Latitude = xtr.GetAttribute(LAT_XML_TAG);
                                    saReport.NmeaRmc.Latitude = Convert.ToDouble(m_Latitude, CultureInfo.InvariantCulture);
                                    m_Longitude = xtr.GetAttribute(LON_XML_TAG);
                                    saReport.NmeaRmc.Longitude = Convert.ToDouble(m_Longitude, CultureInfo.InvariantCulture);
                                    // These overwrite the defaults used for outgoing points, and
                                    // become null when the attribute is missing.
                                    m_CE = xtr.GetAttribute(CE_XML_TAG);
                                    m_HAE = xtr.GetAttribute(HAE_XML_TAG);
                                    m_LE = xtr.GetAttribute(LE_XML_TAG);
                                }
                            }
                            else if (name.Equals(TRACK_XML_TAG, StringComparison.Ordinal))
                            {
                                // Unlike event and point, track is read without a HasAttributes
                                // check; a missing course or speed also becomes 0.
                                m_Course = xtr.GetAttribute(COURSE_XML_TAG);
                                saReport.NmeaRmc.TrueCourseDegrees = Convert.ToDouble(m_Course, CultureInfo.InvariantCulture);
                                m_Speed = xtr.GetAttribute(SPEED_XML_TAG);
                                saReport.NmeaRmc.SpeedKnots = Convert.ToDouble(m_Speed, CultureInfo.InvariantCulture);
                            }
                        }
                    }

                    xtr.Close();

                    if (parsing) //only if parsing worked, make it so.
                    {
                        List<SAReport> SAReports = new List<SAReport>();
                        SAReports.Add(saReport);


                        SOLBENIAPlugIn.Log.AppendLineToLog("SA Report: [" + saReport.NmeaRmcString + "]");
            
                        // Listeners are invoked synchronously on the receive thread. If none are
                        // registered, nothing is invoked.
                        UpdateDelegate update = Update;
                        if (update != null)
                        {
                            update.Invoke(SAReports);
                        }
                    }
                }
                catch (ArgumentException x)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog("CoTToGeneric exception " + x.Message);
                    SOLBENIAPlugIn.Log.AppendLineToLog(x.StackTrace);

                    xtr.Close();
                }
                catch (FormatException x)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog("CoTToGeneric exception " + x.Message);
                    SOLBENIAPlugIn.Log.AppendLineToLog(x.StackTrace);

                    xtr.Close();
                }
                catch (OverflowException x)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog("CoTToGeneric exception " + x.Message);
                    SOLBENIAPlugIn.Log.AppendLineToLog(x.StackTrace);

                    xtr.Close();
                }
                catch (XmlException x)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog("CoTToGeneric exception " + x.Message);
                    SOLBENIAPlugIn.Log.AppendLineToLog(x.StackTrace);

                    xtr.Close();
                }
            }
            catch (ArgumentException x)
            {
                SOLBENIAPlugIn.Log.AppendLineToLog("CoTToGeneric exception " + x.Message);
                SOLBENIAPlugIn.Log.AppendLineToLog(x.StackTrace);
            }
            finally
            {
                Monitor.Exit(m_FieldLock);
            }
        }

        /// <summary>
        /// Take the Xml Document and convert it to COT Packet
        /// </summary>
        public void SendCoTPacket()
        {

            // Uses m_ucSendClient and m_IPEndPoint from Initialize; UpdateHandler calls it under
            // m_FieldLock, so the document is not rebuilt mid-send. InnerXml holds the declaration
            // and the event with no indentation.
            string sXML = m_CoTDocument.InnerXml.ToString();
            int XMLLength = m_CoTDocument.InnerXml.ToString().Length;
            byte[] Data = new byte[XMLLength];
            int i = 0;
            byte convertedMessage;
            string tempData = sXML;
            // Each UTF-16 char becomes one byte by a plain cast, so the byte count equals the
            // string length; for ASCII text this matches UTF-8.
            foreach (char c in tempData)
            {
                convertedMessage = (byte)c;
                Data[i] = convertedMessage;
                i++;
            }

            // Before the first CreateXMLDocument the document is empty and nothing is sent.
            if (Data.Length > 0)
            {
                m_ucSendClient.Send(Data, XMLLength, m_IPEndPoint);
                
            }
        }


        /// <summary>
        /// Take the Generic XML Format
        /// And Translate It into A CoT Document
        /// </summary>
        private void CreateXMLDocument()
        {
            // first remove everything in the Document object
            m_CoTDocument.RemoveAll();

            // Output shape: <?xml version="1.0" encoding="utf-8"?><event version uid type time
            // start stale how qos><point lat lon ce hae le/><detail><uid SPRRadio/><_flow-tags_
            // SOLBENIA/><track course speed/></detail></event>, with attributes in the order
            // appended here.
            XmlDeclaration newXmlDeclaration = m_CoTDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            m_CoTDocument.AppendChild(newXmlDeclaration);

            // Elements are created with an empty namespace URI, so the output carries no xmlns
            // even though incoming packets are parsed with the CoT namespace bound.
            XmlNode event_type = m_CoTDocument.CreateNode(XmlNodeType.Element, EVENT_XML_TAG, String.Empty);
            XmlAttribute Vers = m_CoTDocument.CreateAttribute(VERSION_XML_TAG);
            Vers.Value = VERSION;
            event_type.Attributes.Append(Vers);

            XmlAttribute Uid = m_CoTDocument.CreateAttribute(UID_XML_TAG);
            Uid.Value = m_UID;
            event_type.Attributes.Append(Uid);

            XmlAttribute Typ = m_CoTDocument.CreateAttribute(TYPE_XML_TAG);
            Typ.Value = TYPE;
            event_type.Attributes.Append(Typ);
            XmlAttribute Tim = m_CoTDocument.CreateAttribute(TIME_XML_TAG);
            Tim.Value = m_Time;
            event_type.Attributes.Append(Tim);

            XmlAttribute Sta = m_CoTDocument.CreateAttribute(START_XML_TAG);
            Sta.Value = m_Start;
            event_type.Attributes.Append(Sta);
            XmlAttribute Stal = m_CoTDocument.CreateAttribute(STALE_XML_TAG);
            Stal.Value = m_Stale;
            event_type.Attributes.Append(Stal);
            XmlAttribute Hw = m_CoTDocument.CreateAttribute(HOW_XML_TAG);
            Hw.Value = HOW;
            event_type.Attributes.Append(Hw);

            XmlAttribute Qos = m_CoTDocument.CreateAttribute(QOS_XML_TAG);
            Qos.Value = QUALITY_OF_SERVICE;
            event_type.Attributes.Append(Qos);

            //Beginning the Point Element
            XmlNode point = m_CoTDocument.CreateNode(XmlNodeType.Element, POINT_XML_TAG, String.Empty);
            XmlAttribute Lat = m_CoTDocument.CreateAttribute(LAT_XML_TAG);
            Lat.Value = m_Latitude;
            point.Attributes.Append(Lat);

            XmlAttribute Lon = m_CoTDocument.CreateAttribute(LON_XML_TAG);
            Lon.Value = m_Longitude;
            point.Attributes.Append(Lon);

            XmlAttribute Cee = m_CoTDocument.CreateAttribute(CE_XML_TAG);
            Cee.Value = m_CE;
            point.Attributes.Append(Cee);

            XmlAttribute Hae = m_CoTDocument.CreateAttribute(HAE_XML_TAG);
            Hae.Value = m_HAE;
            point.Attributes.Append(Hae);

            XmlAttribute Le = m_CoTDocument.CreateAttribute(LE_XML_TAG);
            Le.Value = m_LE;
            point.Attributes.Append(Le);
            event_type.AppendChild(point);

            //Beginning the detail Element
            XmlNode detail = m_CoTDocument.CreateNode(XmlNodeType.Element, DETAIL_XML_TAG, String.Empty);
            // This element, named uid, sits inside detail and holds the radio identifier alone,
            // unlike the event's uid attribute, which also carries the EchelonId prefix.
            XmlNode spr = m_CoTDocument.CreateNode(XmlNodeType.Element, UID_XML_TAG, String.Empty);
            XmlAttribute sprTag = m_CoTDocument.CreateAttribute(SPR_XML_TAG);
            sprTag.Value = m_RadioUID;
            spr.Attributes.Append(sprTag);
            detail.AppendChild(spr);

            XmlNode flowTags = m_CoTDocument.CreateNode(XmlNodeType.Element, FLOW_TAGS_XML_TAG, String.Empty);
            XmlAttribute solbenia = m_CoTDocument.CreateAttribute(SOLBENIA);
            solbenia.Value = m_Time;
            flowTags.Attributes.Append(solbenia);
            detail.AppendChild(flowTags);

            XmlNode track = m_CoTDocument.CreateNode(XmlNodeType.Element, TRACK_XML_TAG, String.Empty);

            XmlAttribute course = m_CoTDocument.CreateAttribute(COURSE_XML_TAG);
            course.Value = m_Course;
            track.Attributes.Append(course);

            XmlAttribute speed = m_CoTDocument.CreateAttribute(SPEED_XML_TAG);
            speed.Value = m_Speed;
            track.Attributes.Append(speed);
            detail.AppendChild(track);
            event_type.AppendChild(detail);

            m_CoTDocument.AppendChild(event_type);

        }

        /// <summary>
        /// Outgoing entry point: queues the list on m_ASCaller and returns; the conversion and send
        /// happen later in UpdateHandler(AsyncInput).
        /// </summary>
        public void UpdateHandler_A(List<SAReport> Reports)
        {
            AsyncCaller.AsyncDel ad = new AsyncCaller.AsyncDel(UpdateHandler);
            m_ASCaller.AddInvocation(ad, new AsyncInput(Reports));
        }

        /// <summary>
        /// Queues Uninitialize on m_ASCaller through the adapter below instead of running it
        /// directly.
        /// </summary>
        public void Uninitialize_A()
        {
            AsyncCaller.AsyncDel ad = new AsyncCaller.AsyncDel(Uninitialize);
            m_ASCaller.AddInvocation(ad, new AsyncInput());
        }
        private void Uninitialize(AsyncInput ai)
        {
            Uninitialize();
        }

        /// <summary>
        /// Aborts the receive thread first, which ends its loop through ThreadAbortException, then
        /// closes both clients. Nulling m_ucReceiveClient clears the guard in Initialize so it can
        /// run again.
        /// </summary>
        public void Uninitialize()
        {
            m_tReceiveThread.Abort();
            if (m_ucReceiveClient != null)
            {
                m_ucReceiveClient.Close();
                m_ucReceiveClient = null;
            }

            if (m_ucSendClient != null)
            {
                m_ucSendClient.Close();
                m_ucSendClient = null;
            }
        }

        public void Dump_A()
        {

        }

        /// <summary>
        /// Initialize the protocol
        /// </summary>
        /// <returns>Whether initialization was successful or not</returns>
        public bool Initialize(object objInit)
        {
            // Returns false with LastError set when a receive client already exists or a
            // SocketException occurs; the guard tests only the receive client, so with a receive
            // port of 0 repeated calls are not refused.
            bool returnValue = false;
            RouterConfigItem configItem = objInit as RouterConfigItem;

            if (m_ucReceiveClient != null)
            {
                if (configItem != null)
                {
                    m_lastError = String.Format(SOLBENIAPlugIn.RM.GetString("ProtocolAlreadyInitializedWithName"), configItem.Name, m_iReceivePort);
                }
                else
                {
                    m_lastError = String.Format(SOLBENIAPlugIn.RM.GetString("ProtocolAlreadyInitialized"), m_iReceivePort);
                }

            }
            else
            {
                try
                {
                    if (configItem != null)
                    {
                        m_sDestinationIP = configItem.IpAddress;
                        m_iTransmitPort = configItem.TransmitPort;
                        m_iReceivePort = configItem.ReceivePort;
                    }
                    else
                    {
                        // Without a config item it sends to loopback, with the transmit port from
                        // COTTransmitPort (default 18999) and the receive port from COTReceivePort
                        // (default 18000).
                        m_sDestinationIP = RouterManager.LOOP_BACK_IP_ADDRESS_STRING;
                        m_iTransmitPort = AppConfig.GetIntegerVal(ConfigKeys.COT_RECEIVE_PORT, Convert.ToInt32(DEFAULT_COT_RECEIVE_PORT));
                        m_iReceivePort = AppConfig.GetIntegerVal(ConfigKeys.COT_TRANSMIT_PORT, Convert.ToInt32(DEFAULT_COT_TRANSMIT_PORT));
                    }


                    // IPAddress.Parse throws FormatException for text that is not an address; only
                    // SocketException is caught here.
                    IPAddress destIp = IPAddress.Parse(m_sDestinationIP);
                    m_IPEndPoint = new IPEndPoint(destIp, m_iTransmitPort);

                    m_ucSendClient = new UdpClient();

                    // A receive port of 0 gives a send-only handler with no thread.
                    if (m_iReceivePort != 0)
                    {
                        m_ucReceiveClient = new UdpClient(m_iReceivePort);
                        m_tReceiveThread = new Thread(new ThreadStart(this.ReceiveThreadProcessor));
                        m_tReceiveThread.IsBackground = true;
                        m_tReceiveThread.Start();
                    }

                    returnValue = true;
                }
                catch (SocketException)
                {
                    // Raised when a UdpClient cannot be created or bound, for example when the
                    // receive port is in use; a send client created before the failure is kept.
                    m_lastError = String.Format(SOLBENIAPlugIn.RM.GetString("SocketExceptionOnInit"), m_iReceivePort, SOLBENIAPlugIn.RM.GetString("CoTFriendlyName"));
                }
            }

            return returnValue;

        }

        /// <summary>
        /// Continous running function in receive thread
        /// </summary>
        private void ReceiveThreadProcessor()
        {
            // Receive blocks until a datagram arrives and returns exactly its bytes, so
            // data.Length is the payload length; the endpoint is filled with the sender's address
            // but not used. The loop ends only when an exception leaves it, and
            // ThreadAbortException from Uninitialize is swallowed.
            try
            {
                IPEndPoint processedIPEndpoint = new IPEndPoint(IPAddress.Any, 0);

                //Run forever
                while (true)
                {
                    byte[] data = m_ucReceiveClient.Receive(ref processedIPEndpoint);

                    CoTToGeneric(data, data.Length);
                }
            }
            catch (ThreadAbortException)
            {
                //Thread was aborted
            }
        }
        /// <summary>
        /// Registering the same callback twice invokes it twice per report batch; removing one that
        /// was never added does nothing.
        /// </summary>
        public void RegisterListener(UpdateDelegate callback)
        {
            Update += callback;
        }
        public void UnRegisterListener(UpdateDelegate callback)
        {
            Update -= callback;
        }

        #region IRawSADataSource Members

        /// <summary>
        /// Raised from CoTToGeneric on the receive thread with a one-element list.
        /// </summary>
        public event UpdateDelegate Update;

        #endregion

        /// <summary>
        /// Given to m_ASCaller as its fatality callback; forwards message and stack unchanged.
        /// </summary>
        public void ReportFatality(string msg, string stack)
        {
            SOLBENIAPlugIn.ReportFatality(msg, stack);
        }

        private void UpdateHandler(List<SAReport> Reports)
        {

            // Skips reports with no timestamp (DateTime.MinValue) or not marked Active. The lock
            // stops CoTToGeneric from changing the shared fields and document between building and
            // sending, and the per-report catch lets the rest of the list go on after one fails.
            foreach (SAReport saReport in Reports)
            {
                try
                {
                    if (saReport.NmeaRmc.Timestamp != DateTime.MinValue && saReport.NmeaRmc.Active)
                    {
                        lock (m_FieldLock)
                        {
                            GenericToCoT(saReport);
                            SendCoTPacket();
                        }
                    }
                }
                catch (Exception x)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog("CoTDataProtocol.UpdateHandler Exception: " + x.Message);
                }
            }
        }//UpdateHandler
        private void UpdateHandler(AsyncInput ai)
        {
            // Element 0 of the AsyncInput is the list queued by UpdateHandler_A.
            UpdateHandler((List<SAReport>)ai[0]);
        }

        /// <summary>
        /// Message from the last failed Initialize, or empty if none has failed.
        /// </summary>
        public string LastError
        {
            get { return m_lastError; }
        }
    }
}
