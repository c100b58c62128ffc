/*
 * Drives a firmware download to one radio over one serial port by running an ordered list of tasks
 * on a worker thread: open the port, authenticate, transfer the image, reset, delay and reconnect.
 * RunTasks walks the list, stops at the first task that reports failure, closes the port and
 * signals ThreadFinishedEvent. Each step builds a binary command in a shared buffer, sends it with
 * WritePort and waits for replies through ExpectedResponseReceived, which reads headers and
 * payloads with ReadPort. Progress, error, cancel and cancellability notices go to the manager
 * asynchronously. Other threads steer a running download through Canceled and ReconnectEvent.
 */
using System.IO.Ports;
using System.Threading;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Xml;
using TorteMex.Utility.Log;

namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{    
    /// <summary>
    /// One instance serves one port. The command buffer, stopwatch, timing fields and flags are
    /// reused from task to task, and only m_canceled is locked, so RunTasks is meant to run once at
    /// a time per instance.
    /// </summary>
    public class RadioFirmwareLoader
    {
        /// <summary>
        /// Both control lines are left low when InitializeSerialPort configures the port.
        /// </summary>
        public const bool RTS_ENABLE = false;
        public const bool DTR_ENABLE = false;
        /// <summary>
        /// Largest firmware chunk per FIRM packet. Adding the 10-byte header (8-byte command header
        /// plus a 2-byte packet number) makes a full packet 4096 bytes, exactly the length of
        /// m_cmdBuffer and within the 8192-byte write buffer.
        /// </summary>
        public const int PAYLOAD_LENGTH = 4086;

        /// <summary>
        /// RunTasks sets this at its end after both success and failure. A waiter learns the worker
        /// is done but not whether it succeeded; success is reported separately through the
        /// completed event.
        /// </summary>
        protected AutoResetEvent m_threadFinishedEvent;
        /// <summary>
        /// Reconnect waits on this and code outside this class sets it. Because it auto-resets, a
        /// Set that arrives before the wait stays pending and releases exactly one later WaitOne.
        /// </summary>
        protected AutoResetEvent m_reconnectEvent;
        protected FirmwareDownloadManager m_manager;
        protected SerialPort m_port;
        /// <summary>
        /// Used as the port name, as the key in every event sent to the manager and as the path for
        /// the exclusive-open probe.
        /// </summary>
        protected string m_portName = String.Empty;        
        private List<TorteMex.PPS.Plugin.RF7800S.Radio.FirmwareDownloadTask> m_taskList;
        /// <summary>
        /// Shared frame buffer for every outgoing command. Authenticate and TransferFirmware clear
        /// it before framing; ResetRadio only overwrites its first 8 bytes.
        /// </summary>
        protected byte[] m_cmdBuffer = new byte[4096]; 
               
        /// <summary>
        /// A cancel request from another thread is stored in m_canceled, which the worker reads
        /// through Canceled at fixed points between protocol steps.
        /// </summary>
        protected bool m_canBeCanceled;
        protected bool m_canceled;
        /// <summary>
        /// Starts as the sum of the task estimates. Once RunTasks begins, each progress report
        /// reuses it to hold the time left until m_expectedCompletionTime.
        /// </summary>
        protected TimeSpan m_expectedDuration;
        /// <summary>
        /// This target moves later as the run goes on. ReadPort and WritePort each add HostDelay,
        /// and ExpectedResponseReceived adds 90-second pads during long WAIT phases.
        /// </summary>
        protected DateTime m_expectedCompletionTime;
        protected DateTime m_startTime;
        protected TimeSpan m_elapsedTime;
        /// <summary>
        /// Byte totals across all tasks. m_totalBytesTransferred grows per acknowledged packet (the
        /// last packet counts when it is sent) and is not reset between transfer tasks.
        /// </summary>
        protected long m_totalBytesToTransfer;
        protected long m_totalBytesTransferred;
        protected TorteMex.PPS.Plugin.RF7800S.Radio.FirmwareDownloadTask m_currentTask;

        /// <summary>
        /// Shared by per-packet pacing in TransferFirmware and by the reconnect wait timing in
        /// Reconnect. Tasks run one after another, so the two uses never overlap.
        /// </summary>
        private Stopwatch m_stopWatch = new Stopwatch();

        /// <summary>
        /// Guards m_canceled only; every other field is read and written without locking.
        /// </summary>
        private Object m_syncObj = new Object();

        /// <summary>
        /// TransferFirmware sets this while the final chunk is in flight. ExpectedResponseReceived
        /// reads it to report initialization progress and to treat a vanished port as the radio
        /// restarting rather than as an error.
        /// </summary>
        protected bool m_lastPacket;
        /// <summary>
        /// ExpectedResponseReceived sets this when the port disappears after the last packet.
        /// TransferFirmware then skips waiting for RESP, and ResetRadio accepts a failed RST write
        /// as success.
        /// </summary>
        protected bool m_radioDisconnectedAfterLastPacket;

        /// <summary>
        /// Static, so every loader and port shares it. It holds the milliseconds slept before each
        /// ReadPort and WritePort call, and the same amount is added to the expected completion
        /// time.
        /// </summary>
        public static int HostDelay { get; set; }
        /// <summary>
        /// Static target duration, in milliseconds, of one packet round trip. TransferFirmware
        /// sleeps for whatever part of it the packet did not use.
        /// </summary>
        public static int PacketTime { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RadioFirmwareLoader(FirmwareDownloadManager manager, string portName, List<TorteMex.PPS.Plugin.RF7800S.Radio.FirmwareDownloadTask> taskList)
        {
            // The task list is kept by reference and iterated later by RunTasks. An empty list
            // gives a zero duration and zero bytes.
            m_threadFinishedEvent = new AutoResetEvent(false);
            m_reconnectEvent = new AutoResetEvent(false);
            m_manager = manager;
            m_portName = portName;
            m_taskList = taskList;

            //Update the estimated loading time
            m_expectedDuration = new TimeSpan(0, 0, 0);
            m_totalBytesToTransfer = 0;
            // Summing up front lets every progress event report overall bytes and remaining time
            // across all tasks. For example, tasks estimated at 30 s and 90 s, carrying 0 and
            // 500000 bytes, give 2 minutes and 500000 bytes.
            foreach (TorteMex.PPS.Plugin.RF7800S.Radio.FirmwareDownloadTask firmwareTask in m_taskList)
            {
                m_expectedDuration += firmwareTask.ExpectedDuration;
                m_totalBytesToTransfer += firmwareTask.BytesToTransfer;
            }
            m_totalBytesTransferred = 0;

            m_lastPacket = false;
        }

        /// <summary>
        /// This read-only property gets a system event (token) to indicate that the thread has finished the download.
        /// </summary>
        /// <remarks>
        /// WaitHandle is the abstract base class of several token classes that control access to shared resources in a multi-threaded application.
        /// </remarks>
        public WaitHandle ThreadFinishedEvent
        {
            get { return m_threadFinishedEvent; }
        }

        /// <summary>
        /// This read-only property gets a system event (token) to indicate that radio has reconnect as a result of spontaneous reset.
        /// </summary>
        public AutoResetEvent ReconnectEvent
        {
            get { return m_reconnectEvent; }
        }

        /// <summary>
        /// This read-only property gets the COM port name.
        /// </summary>
        public string PortName
        { 
            get { return m_portName; } 
        }
        
        /// <summary>
        /// This read-only property returns the serial port object.
        /// </summary>
        public SerialPort Port
        {
            get { return m_port; }
        }

        /// <summary>
        /// Releases the SerialPort and nulls the field, so the null checks in Authenticate,
        /// TransferFirmware and ResetRadio see no port afterwards. A second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_port != null)
            {
                m_port.Dispose();
                m_port = null;
            }
        }

        /// <summary>
        /// Compares the configured name, ignoring case, against the ports the system currently
        /// lists. It turns false as soon as the device drops out of that list.
        /// </summary>
        public bool IsPortAvailable()
        {
            bool isAvailable = true;
            isAvailable = SerialPort.GetPortNames().Any(x => string.Compare(x, m_portName, true) == 0);
            
            return isAvailable;
        }

        /// <summary>
        /// Tries an exclusive open of the device through the Win32 CreateFile call. A true result
        /// means that open failed, which is read as the port being held, whether by this object's
        /// own SerialPort or by anything else. A port that does not exist also gives true, which is
        /// why callers pair this with IsPortAvailable.
        /// </summary>
        public bool IsPortReallyOpen()
        {
            // GENERIC_READ | GENERIC_WRITE, no sharing, OPEN_EXISTING, FILE_FLAG_OVERLAPPED
            Microsoft.Win32.SafeHandles.SafeFileHandle handle = Radio.Win32.CreateFile(@"\\.\" + m_portName, 0xC0000000u, 0u, IntPtr.Zero, 3u, 0x40000000u, IntPtr.Zero); 
            bool rv = handle.IsInvalid;
            // The probe handle is closed at once so that the check itself never keeps the port
            // occupied.
            handle.Close(); 
            return rv;
        }
 
        /// <summary>
        /// This method processes the firmware download tasks in the firmware file.
        /// </summary>
        public void RunTasks()
        {
            // Cancellation is enabled for the whole run. Tasks announce it again, and
            // TransferFirmware switches it off while the final packet is handled.
            CanBeCanceled(true);

            //Initialize the estimated completion time and last error time
            m_startTime = DateTime.Now;
            // All later progress figures are measured from this start time and this completion
            // target. For example, a 5-minute estimate sets the target 5 minutes after start, and
            // host delays and WAIT pads push it later.
            m_expectedCompletionTime = m_startTime + m_expectedDuration;
            bool result = true;

            // Tasks run strictly in list order. Authenticate, TransferFirmware and ResetRadio
            // check for an open port first, so an Open task has to come before them.
            foreach (Radio.FirmwareDownloadTask task in m_taskList)
            {
                // Progress events raised by the task use this task's firmware file path.
                m_currentTask = task;
                switch (task.Type)
                {
                    case Radio.FirmwareDownloadTask.TaskType.Open:
                        result = OpenSerialPort();
                        break;

                    case Radio.FirmwareDownloadTask.TaskType.Authenticate:
                        result = Authenticate(task.Username, task.Password);
                        break;

                    case Radio.FirmwareDownloadTask.TaskType.TransferFirmware:
                        // The log line is written before the transfer starts, so the file path
                        // appears in the log even when the port check inside TransferFirmware
                        // fails.
                        StringBuilder strBld = new StringBuilder();
                        strBld.Append(m_portName);
                        strBld.Append(": Start transferring firmware file ");
                        strBld.Append(task.FirmwareFilePath);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                        // A failed transfer is followed by a reset attempt whose result is
                        // ignored. result stays false, so the loop stops after this task.
                        result = TransferFirmware(task.FirmwareBuffer);
                        if (result == false)
                        {
                            ResetRadio();
                        }
                        break;

                    case Radio.FirmwareDownloadTask.TaskType.ResetRadio:
                        // ResetRadio closes the port after sending RST, so a following task that
                        // talks to the radio needs a Reconnect or Open first.
                        result = ResetRadio();
                        break;

                    case Radio.FirmwareDownloadTask.TaskType.Delay:
                        result = Delay(task.DelayTime);
                        break;

                    case Radio.FirmwareDownloadTask.TaskType.ReconnectRadio:
                        // Reconnect also ends with the port closed; it only confirms that the port
                        // can be opened again.
                        result = Reconnect(task.ReconnectInitialDelaySeconds, task.ReconnectMaxWaitSeconds);
                        break;

                    // Unknown task types do nothing and keep the previous result. That result is
                    // still true here, because any false would already have ended the loop.
                    default:
                        break;                    
                }

                // The first failure ends the run and the remaining tasks are skipped.
                if (result == false)
                {
                    break;
                }
            }

            // From here on the run cannot be canceled. The port is closed only if it is still
            // listed and held. Close errors are swallowed because the device can vanish between
            // the check and the call.
            CanBeCanceled(false);
            if (IsPortAvailable() && IsPortReallyOpen())
            {
                try
                {
                    m_port.Close();
                }
                catch (UnauthorizedAccessException e)
                {
                }
                catch (System.IO.IOException e)
                {
                }
            }

            // Completion is announced only when no task failed, with the elapsed time counted from
            // m_startTime.
            if (result == true)
            {
                m_elapsedTime = DateTime.Now - m_startTime;

                // The completed event is raised asynchronously and can reach the manager after
                // ThreadFinishedEvent has been set below.
                FWLoadCompletedEventArgs eventArg = new FWLoadCompletedEventArgs(m_portName, m_elapsedTime);

                FWLoadCompletedEventHandler eventHandler = new FWLoadCompletedEventHandler(m_manager.RaiseDownloadCompletedEvent);
                eventHandler.BeginInvoke(eventArg, null, null);
            }

            // Set after both success and failure, so a thread waiting on ThreadFinishedEvent is
            // released once the task loop ends.
            m_threadFinishedEvent.Set();
        }

        /// <summary>
        /// This method notifies the manager whether the download can currently be canceled.
        /// </summary>
        protected void CanBeCanceled (bool enable)
        {
            // BeginInvoke runs the manager handler on a thread-pool thread. This method returns at
            // once, and notices from calls made close together may reach the manager out of order.
            FWLoadCanBeCanceledEventArgs eventArg = new FWLoadCanBeCanceledEventArgs(m_portName, enable);
            FWLoadCanBeCanceledEventHandler eventHandler = new FWLoadCanBeCanceledEventHandler(m_manager.RaiseCanBeCanceledEvent);
            eventHandler.BeginInvoke(eventArg, null, null);
        }

        /// <summary>
        /// This method records an user cancellation request.
        /// </summary>
        public bool Canceled
        {
            // Locked because the manager thread sets this while the worker polls it. A cancel
            // takes effect only at those polls, not in the middle of a blocking read, write or
            // sleep.
            get
            {
                bool rv;

                lock (m_syncObj)
                {
                    rv = m_canceled;
                }

                return rv;
            }
            set
            {
                lock (m_syncObj)
                {
                    m_canceled = value;
                }
            }
        }

        /// <summary>
        /// Builds a fresh, unopened SerialPort at 115200 baud, 8 data bits, no parity, one stop bit
        /// and no handshake. The 500 ms timeouts let each Read or Write give up quickly, so
        /// ReadPort can poll again and WritePort can report failure.
        /// </summary>
        protected void InitializeSerialPort()
        {
            m_port = new SerialPort();
            m_port.PortName = m_portName;
            m_port.BaudRate = 115200;
            m_port.Handshake = Handshake.None;
            m_port.Parity = Parity.None;
            m_port.StopBits = StopBits.One;
            m_port.RtsEnable = RTS_ENABLE;
            m_port.DtrEnable = DTR_ENABLE;
            m_port.DataBits = 8;
            m_port.ReadBufferSize = 2048;
            m_port.WriteBufferSize = 8192;
            m_port.ReadTimeout = 500;
            m_port.WriteTimeout = 500;
        }

        /// <summary>
        /// This method opens the serial port.
        /// </summary>
        protected bool OpenSerialPort()
        {
            LogProvider.LogProviderSingleton.AppendLineToLog("Creating serial port " + m_portName);
            // This task can be canceled while the port is being opened.
            CanBeCanceled(true);

            InitializeSerialPort();
            bool error = false;
            // Opens only when the exclusive-open probe succeeds. If the port already looks held,
            // nothing is opened and the method still reports success.
            if (!IsPortReallyOpen())
            {
                try
                {
                    m_port.Open();
                    // Discarding both buffers drops any bytes left over from earlier traffic, so
                    // the first header read starts on a fresh reply.
                    m_port.DiscardInBuffer();
                    m_port.DiscardOutBuffer();
                }
                catch (Exception e)
                {
                    // Any exception from Open, such as access denied or a missing device, becomes
                    // a SerialPortOpenError notice and a false return.
                    FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.SerialPortOpenError);
                    FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                    eventHandler.BeginInvoke(eventArg, null, null);
                    error = true;
                }
            }

            if (!error)
            {
                // Elapsed time runs from the run start, remaining time runs to the moving
                // completion target, and total time is the target minus the start. Every progress
                // report below uses the same calculation.
                DateTime now = DateTime.Now;
                m_elapsedTime = now - m_startTime;
                m_expectedDuration = m_expectedCompletionTime - now;

                FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.OpeningSerialPort, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                eventHandler.BeginInvoke(eventArg, null, null);
            }

            return (!error);
        }

        /// <summary>
        /// Sends the credentials as XML and needs two replies in order: an ACK with no payload,
        /// then a RESP whose result code equals RC_SUCCESS. Each failure point raises its own error
        /// event, and a cancel found between steps raises the cancel event. The method returns true
        /// only when every step passed and no cancel was seen.
        /// </summary>
        protected bool Authenticate(string username, string password)
        {
            StringBuilder strBld = new StringBuilder();
            strBld.Append("Start authenticating radio port ");
            strBld.Append(m_portName);
            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

            // IsPortReallyOpen returning true means the port is held, which after an Open task is
            // taken to mean this loader holds it.
            bool rv = (m_port != null && IsPortReallyOpen());
            if (rv)
            {
                CanBeCanceled(true);

                // The credentials become attributes of one element, so SetAttribute escapes quotes
                // and angle brackets in them. The ASCII encoding below turns any non-ASCII
                // character into '?'.
                XmlDocument xmlReq = new XmlDocument();
                xmlReq.LoadXml("<auth><username /></auth>");

                XmlElement elem = xmlReq.SelectSingleNode("/auth/username") as XmlElement;
                elem.SetAttribute("name", username);
                elem.SetAttribute("pass", password);

                byte[] cmdData = Encoding.ASCII.GetBytes(xmlReq.InnerXml);

                Array.Clear(m_cmdBuffer, 0, m_cmdBuffer.Length);

                // Format command
                Buffer.BlockCopy(BitConverter.GetBytes((short)Radio.Command.CommandType.AuthenticateX), 0, m_cmdBuffer, 0, 2);
                // Frame layout is four 16-bit fields in machine byte order followed by the XML:
                // command type, payload length, request type 16 and reply content format. For a
                // 60-byte XML string the length field holds 60 and 68 bytes are written. The XML
                // must fit in the 4088 bytes after the header.
                Buffer.BlockCopy(BitConverter.GetBytes((short)cmdData.Count<byte>()), 0, m_cmdBuffer, 2, 2);    // payload size
                Buffer.BlockCopy(BitConverter.GetBytes((short)16), 0, m_cmdBuffer, 4, 2);    // request type
                Buffer.BlockCopy(BitConverter.GetBytes((short)Radio.Response.ContentFormat.XML), 0, m_cmdBuffer, 6, 2);  // ack content format
                Buffer.BlockCopy(cmdData, 0, m_cmdBuffer, 8, cmdData.Count<byte>());

                rv = WritePort(m_cmdBuffer, 0, cmdData.Count<byte>() + 8);
                if (rv)
                {
                    strBld.Length = 0;
                    strBld.Append("Sent AUTH to ");
                    strBld.Append(m_portName);
                    LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                    // Cancel is checked only after the write, so a request already being sent when
                    // cancel arrives still goes out.
                    rv = (!Canceled);
                    if (rv)
                    {
                        //Expect an ACK from the radio
                        rv = ExpectedResponseReceived(Radio.ResponseType.ACK, false);
                        if (rv)
                        {
                            strBld.Length = 0;
                            strBld.Append("Got ACK for AUTH command from ");
                            strBld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                            rv = (!Canceled);
                            if (rv)
                            {
                                //Expect a RESP for success or failure from the radio
                                rv = ExpectedResponseReceived(Radio.ResponseType.RESP, false);
                                if (rv)
                                {
                                    //Authenticated
                                    strBld.Length = 0;
                                    strBld.Append("Got RESP for AUTH command from ");
                                    strBld.Append(m_portName);
                                    LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());
                        
                                    DateTime now = DateTime.Now;
                                    m_elapsedTime = now - m_startTime;
                                    m_expectedDuration = m_expectedCompletionTime - now;

                                    FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.Authenticating, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                                    FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                                    eventHandler.BeginInvoke(eventArg, null, null);

                                    // A cancel that arrives after a successful login still fails
                                    // the task, so the run stops before any firmware is sent.
                                    rv = (!Canceled);
                                    if (!rv)
                                    {
                                        FWLoadCanceledEventArgs e = new FWLoadCanceledEventArgs(m_portName);
                                        FWLoadCanceledEventHandler handler = new FWLoadCanceledEventHandler(m_manager.RaiseCanceledEvent);
                                        handler.BeginInvoke(e, null, null);
                                    }
                                }
                                else
                                {
                                    strBld.Length = 0;
                                    strBld.Append("Failed to get RESP for AUTH command from ");
                                    strBld.Append(m_portName);
                                    LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                                    // A missing or non-success RESP is the only path reported as
                                    // an authentication failure.
                                    FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.AuthenticationError);
                                    FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                                    eventHandler.BeginInvoke(eventArg, null, null);
                                }
                            }
                            else
                            {
                                FWLoadCanceledEventArgs eventArg = new FWLoadCanceledEventArgs(m_portName);
                                FWLoadCanceledEventHandler eventHandler = new FWLoadCanceledEventHandler(m_manager.RaiseCanceledEvent);
                                eventHandler.BeginInvoke(eventArg, null, null);
                            }
                        }
                        else
                        {
                            strBld.Length = 0;
                            strBld.Append("Failed to get ACK for AUTH command from ");
                            strBld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                            // A missing ACK is reported as lost communication rather than as an
                            // authentication failure.
                            FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.LostCommunicationError);
                            FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                            eventHandler.BeginInvoke(eventArg, null, null);
                        }
                    }
                    else
                    {
                        FWLoadCanceledEventArgs eventArg = new FWLoadCanceledEventArgs(m_portName);
                        FWLoadCanceledEventHandler eventHandler = new FWLoadCanceledEventHandler(m_manager.RaiseCanceledEvent);
                        eventHandler.BeginInvoke(eventArg, null, null);
                    }
                }
                else
                {
                    strBld.Length = 0;
                    strBld.Append("Failed to send AUTH to ");
                    strBld.Append(m_portName);
                    LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                    FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.LostCommunicationError);
                    FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                    eventHandler.BeginInvoke(eventArg, null, null);
                }
            }
            else
            {
                FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.SerialPortOpenError);
                FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                eventHandler.BeginInvoke(eventArg, null, null);
            }

            return rv;
        }

        /// <summary>
        /// Splits the image into numbered chunks and sends each one as a FIRM command, waiting
        /// after each for an ACK with a 4-byte payload. After the last chunk it waits for a RESP
        /// confirming the whole download, unless the port vanished first. The loop ends on the last
        /// chunk or at the first write failure, missing ACK or cancel, each with its own event.
        /// </summary>
        protected bool TransferFirmware(byte[] firmwareBuffer)
        {           
            StringBuilder strBld = new StringBuilder();
            strBld.Append("Starting firmware file transfer on ");
            strBld.Append(m_portName);
            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

            bool rv = (m_port != null && IsPortReallyOpen());
            if (rv)
            {
                // Cancellation is allowed for every chunk except the last, where it is switched
                // off again.
                CanBeCanceled(true);

                //Prepare for overlaps: using dataOffset to keep track of the current position in firmware image while sending it.
                int totalCount = firmwareBuffer.Length;
                int dataOffset = 0;
                int bytesLeft = 0;
                int payloadLength = 0;
                int packetCount = 0;

                m_lastPacket = false;
                // Cleared so that a disconnect seen during an earlier transfer does not skip this
                // transfer's final RESP wait.
                m_radioDisconnectedAfterLastPacket = false;
                while (!m_lastPacket)
                {
                    // Each packet's round trip is timed so that the pause at the end of the loop
                    // can pad it to PacketTime.
                    m_stopWatch.Reset();
                    m_stopWatch.Start();

                    // Packet numbers start at 1 and go into the frame as a 16-bit value right
                    // after the header.
                    packetCount++;
                    bytesLeft = totalCount - dataOffset;
                    if (bytesLeft > PAYLOAD_LENGTH)
                    {
                        payloadLength = PAYLOAD_LENGTH;
                        m_lastPacket = false;
                    }
                    else
                    {
                        payloadLength = bytesLeft;
                        m_lastPacket = true;
                    }
                    
                    Array.Clear(m_cmdBuffer, 0, m_cmdBuffer.Length);

                    // Format command
                    Buffer.BlockCopy(BitConverter.GetBytes((short)Radio.Command.CommandType.Firmware), 0, m_cmdBuffer, 0, 2);
                    // The length field counts the packet number plus the data, so a full chunk
                    // gives 4088. The write covers 8 header bytes, 2 number bytes and the data:
                    // 4096 for a full chunk and 1838 for the 1828-byte tail above.
                    Buffer.BlockCopy(BitConverter.GetBytes((short)(payloadLength + 2)), 0, m_cmdBuffer, 2, 2);    // payload size
                    Buffer.BlockCopy(BitConverter.GetBytes((short)3), 0, m_cmdBuffer, 4, 2);    // request type
                    Buffer.BlockCopy(BitConverter.GetBytes((short)Radio.Response.ContentFormat.XML), 0, m_cmdBuffer, 6, 2);  // ack content format
                    Buffer.BlockCopy(BitConverter.GetBytes((short)packetCount), 0, m_cmdBuffer, 8, 2);

                    Buffer.BlockCopy(firmwareBuffer, dataOffset, m_cmdBuffer, 10, payloadLength);
                    // The offset advances before the write result is known. A failed write ends
                    // the loop, so the advanced offset is not reused.
                    dataOffset += payloadLength;


                    rv = WritePort(m_cmdBuffer, 0, payloadLength + 2 + 8);
                    if (rv)
                    {                       
                        strBld.Length = 0;
                        strBld.Append("Sent FIRM command to ");
                        strBld.Append(m_portName);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                        // The final chunk is counted as transferred, and cancellation is switched
                        // off, before its ACK is awaited. From here the wait can run long through
                        // WAIT replies, which ExpectedResponseReceived reports as
                        // InitializingFirmware progress.
                        if (m_lastPacket)
                        {
                            strBld.Length = 0;
                            strBld.Append(DateTime.Now.ToString("T"));
                            strBld.Append(" | ");
                            strBld.Append("Sent last firmware file packet to ");
                            strBld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                            CanBeCanceled(false);

                            DateTime now = DateTime.Now;
                            m_elapsedTime = now - m_startTime;
                            m_expectedDuration = m_expectedCompletionTime - now;
                            m_totalBytesTransferred += payloadLength;
                            
                            FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.InitializingFirmware, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                            FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                            eventHandler.BeginInvoke(eventArg, null, null);
                            
                        }

                        //Expect an ACK from the radio
                        rv = ExpectedResponseReceived(Radio.ResponseType.ACK, true);
                        if (rv)
                        {
                            // Cancel is honored only after the chunk was acknowledged. On the last
                            // chunk this check still runs even though the manager was told it
                            // cannot cancel.
                            rv = (!Canceled);
                            if (rv)
                            {
                                if (!m_lastPacket)
                                {
                                    // Chunks other than the last are counted only once
                                    // acknowledged; the final one was counted before its ACK was
                                    // awaited.
                                    m_totalBytesTransferred += payloadLength;
                                }

                                // Progress is reported only for packets 1, 3, 26, 51, 76 and every
                                // 25th after that.
                                if ((packetCount % 25 == 1) || (packetCount == 3))
                                {
                                    DateTime now = DateTime.Now;
                                    m_elapsedTime = now - m_startTime;
                                    m_expectedDuration = m_expectedCompletionTime - now;

                                    FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.LoadingFirmware, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                                    FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                                    eventHandler.BeginInvoke(eventArg, null, null);
                                }

                                // Skipped when ExpectedResponseReceived found the port gone after
                                // the last packet and treated that as the radio restarting. In
                                // that case the ACK wait has already returned true without any
                                // RESP.
                                if (m_lastPacket && (!m_radioDisconnectedAfterLastPacket))
                                {
                                    //Expect a RESP response to the FIRM command
                                    rv = ExpectedResponseReceived(Radio.ResponseType.RESP, false);
                                    if (rv)
                                    {
                                        strBld.Length = 0;
                                        strBld.Append("Got RESP response for entire download from ");
                                        strBld.Append(m_portName);
                                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                                        DateTime now = DateTime.Now;
                                        m_elapsedTime = now - m_startTime;
                                        m_expectedDuration = m_expectedCompletionTime - now;

                                        FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.InitializingFirmware, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                                        FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                                        eventHandler.BeginInvoke(eventArg, null, null);
                                    }
                                    else
                                    {
                                        strBld.Length = 0;
                                        strBld.Append("Failed to get the RESP response for entire download from ");
                                        strBld.Append(m_portName);
                                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                                        // A missing final RESP leaves rv false. The loop still
                                        // ends because m_lastPacket is set, and RunTasks then
                                        // tries a reset.
                                        FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.FirmwareTransferError);
                                        FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                                        eventHandler.BeginInvoke(eventArg, null, null);
                                    }
                                }

                                m_stopWatch.Stop();
                                // Pads each packet to PacketTime. With PacketTime 500 and a 320 ms
                                // round trip the thread sleeps 180 ms; a 700 ms round trip gives
                                // 0, never a negative sleep.
                                long intervalDelay = Math.Max(PacketTime - m_stopWatch.ElapsedMilliseconds, 0);

                                strBld.Length = 0;
                                strBld.Append(m_portName);
                                strBld.Append(": Elapsed ");
                                strBld.Append(m_stopWatch.ElapsedMilliseconds);
                                strBld.Append(" ms.  Delay ");
                                strBld.Append(intervalDelay);
                                strBld.Append(" ms.");
                                LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                                // The pause also runs after the last packet and its RESP, before
                                // the method returns.
                                Thread.Sleep((int)intervalDelay);
                            }
                            else
                            {
                                FWLoadCanceledEventArgs eventArg = new FWLoadCanceledEventArgs(m_portName);
                                FWLoadCanceledEventHandler eventHandler = new FWLoadCanceledEventHandler(m_manager.RaiseCanceledEvent);
                                eventHandler.BeginInvoke(eventArg, null, null);
                                // A cancel between packets stops the transfer with rv false, and
                                // RunTasks then attempts a reset.
                                break;
                            }
                        }
                        else
                        {
                            strBld.Length = 0;
                            strBld.Append("Failed to get ACK for packet from ");
                            strBld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                            FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.FirmwareTransferError);
                            FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                            eventHandler.BeginInvoke(eventArg, null, null);
                            break;
                        }
                    }
                    else
                    {  
                        strBld.Length = 0;
                        strBld.Append("Failed to send FIRM command to ");
                        strBld.Append(m_portName);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                        FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.LostCommunicationError);
                        FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                        eventHandler.BeginInvoke(eventArg, null, null);
                        break;
                    }
                }
            }
            else
            {
                FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.SerialPortOpenError);
                FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                eventHandler.BeginInvoke(eventArg, null, null);
            }

            return rv;
        }

        /// <summary>
        /// Sends an 8-byte RST header with payload length 0 and request type 2, then closes the
        /// port. It succeeds when the write goes through and no cancel follows, or when the write
        /// fails but the radio seems to have restarted already. That is shown by the disconnect
        /// flag or by the port no longer being listed and held. If the port is not listed and held
        /// at the start, it returns false after only logging, with no error event.
        /// </summary>
        protected bool ResetRadio()
        {
            StringBuilder strBld = new StringBuilder();
            strBld.Append("Starting to reset radio ");
            strBld.Append(m_portName);
            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

            // A port that has dropped out of the system list fails this check, which the else
            // branch logs as a radio that already reset on its own.
            bool rv = (m_port != null && IsPortAvailable() && IsPortReallyOpen());
            if (rv)
            {
                CanBeCanceled(true);

                // The buffer is not cleared here. Only the first 8 bytes are rewritten, and only
                // those are sent.
                Buffer.BlockCopy(BitConverter.GetBytes((short)Radio.Command.CommandType.Reset), 0, m_cmdBuffer, 0, 2);
                Buffer.BlockCopy(BitConverter.GetBytes((short)0), 0, m_cmdBuffer, 2, 2);    // payload size
                Buffer.BlockCopy(BitConverter.GetBytes((short)2), 0, m_cmdBuffer, 4, 2);    // request type
                Buffer.BlockCopy(BitConverter.GetBytes((short)Radio.Response.ContentFormat.XML), 0, m_cmdBuffer, 6, 2);  // ack content format

                // Cancel is checked before the write, unlike Authenticate, so a canceled run does
                // not send RST from this task.
                rv = (!Canceled);
                if (rv)
                {
                    rv = WritePort(m_cmdBuffer, 0, 8);
                    if (rv)
                    {

                        DateTime now = DateTime.Now;
                        m_elapsedTime = now - m_startTime;
                        m_expectedDuration = m_expectedCompletionTime - now;

                        FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.ResettingRadio, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                        FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                        eventHandler.BeginInvoke(eventArg, null, null);


                        strBld.Length = 0;
                        strBld.Append("Sent RST command to ");
                        strBld.Append(m_portName);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());
                        
                        // Closed straight after RST so the handle is released. A later Reconnect
                        // task tests whether the port can be opened again.
                        if (IsPortAvailable() && IsPortReallyOpen())
                        {
                            try
                            {
                                m_port.Close();
                            }
                            catch (UnauthorizedAccessException)
                            {
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }

                        // Even with a successful write, a cancel seen now fails the task.
                        rv = (!Canceled);
                        if (!rv)
                        {
                            FWLoadCanceledEventArgs e = new FWLoadCanceledEventArgs(m_portName);
                            FWLoadCanceledEventHandler handler = new FWLoadCanceledEventHandler(m_manager.RaiseCanceledEvent);
                            handler.BeginInvoke(e, null, null);
                        }
                    }
                    else
                    {
                        strBld.Length = 0;
                        strBld.Append("Failed to send RST command to ");
                        strBld.Append(m_portName);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                        strBld.Length = 0;
                        strBld.Append("Is radio disconnected after last packet? : ");
                        strBld.Append(m_radioDisconnectedAfterLastPacket);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                        // An error is raised only when the port is still listed and held and no
                        // disconnect was seen after the last packet. Otherwise the failed write is
                        // taken as the radio having reset on its own, and rv becomes true.
                        if (!m_radioDisconnectedAfterLastPacket && (IsPortAvailable() && IsPortReallyOpen()))
                        {
                            FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.LostCommunicationError);
                            FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                            eventHandler.BeginInvoke(eventArg, null, null);
                        }
                        else
                        {
                            strBld.Length = 0;
                            strBld.Append("Most likely spontaneous radio reset already occurred after last packet sent to ");
                            strBld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());
                            rv = true;
                        }
                    }
                }
                else
                {
                    FWLoadCanceledEventArgs eventArg = new FWLoadCanceledEventArgs(m_portName);
                    FWLoadCanceledEventHandler eventHandler = new FWLoadCanceledEventHandler(m_manager.RaiseCanceledEvent);
                    eventHandler.BeginInvoke(eventArg, null, null);
                }
            }
            else
            { 
                strBld.Length = 0;
                strBld.Append("Is radio disconnected after last packet? : ");
                strBld.Append(m_radioDisconnectedAfterLastPacket);
                LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                strBld.Length = 0;
                strBld.Append("Most likely spontaneous radio reset already occurred before RST command can be sent to ");
                strBld.Append(m_portName);
                LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());
            }

            return rv;
        }

        /// <summary>
        /// Waits in whole seconds only: 2.7 s gives two one-second passes, and a zero or negative
        /// delay returns true at once. Each pass sends a WaitingForRadio progress report before
        /// sleeping and checks for cancel afterwards, so a cancel is noticed within about a second.
        /// </summary>
        protected bool Delay(TimeSpan delayTime)
        {
            bool rv = true;

            CanBeCanceled(true);

            StringBuilder strBld = new StringBuilder();
            strBld.Append("Starting delay on ");
            strBld.Append(m_portName);
            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

            // Truncation drops any fraction of a second rather than rounding it.
            int totalSeconds = (int)delayTime.TotalSeconds;
            while (totalSeconds > 0)
            {
                DateTime now = DateTime.Now;
                m_elapsedTime = now - m_startTime;
                m_expectedDuration = m_expectedCompletionTime - now;

                FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.WaitingForRadio, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                eventHandler.BeginInvoke(eventArg, null, null);

                Thread.Sleep(1000);
                totalSeconds--;

                rv = (!Canceled);
                if (!rv)
                {
                    FWLoadCanceledEventArgs e = new FWLoadCanceledEventArgs(m_portName);
                    FWLoadCanceledEventHandler handler = new FWLoadCanceledEventHandler(m_manager.RaiseCanceledEvent);
                    handler.BeginInvoke(e, null, null);
                    break;
                }
            }

            if (rv)
            {
                strBld.Length = 0;
                strBld.Append("Ending delay on ");
                strBld.Append(m_portName);
                LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());
            }

            return rv;
        }

        /// <summary>
        /// Runs in three phases. First comes a countdown of initialDelay seconds with progress and
        /// cancel checks. Next is a wait of up to maxReconnectWait seconds for ReconnectEvent,
        /// whose result is only logged. Last, unless canceled, come up to maxReconnectWait rounds
        /// of trying to open a fresh SerialPort. Returns true only when the port could be opened,
        /// and leaves it closed again afterwards.
        /// </summary>
        protected bool Reconnect(int initialDelay, int maxReconnectWait)
        {
            bool rv = true;

            CanBeCanceled(true);

            StringBuilder strBld = new StringBuilder();
            strBld.Append("Starting reconnect ");
            strBld.Append(m_portName);
            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

            DateTime start = DateTime.Now;
            // The countdown uses whole seconds; zero or negative values skip it.
            int totalSeconds = initialDelay;
            while (totalSeconds > 0)
            {
                DateTime now = DateTime.Now;
                m_elapsedTime = now - m_startTime;
                m_expectedDuration = m_expectedCompletionTime - now;

                FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.WaitingForRadio, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                eventHandler.BeginInvoke(eventArg, null, null);

                Thread.Sleep(1000);
                totalSeconds--;

                rv = (!Canceled);
                if (!rv)
                {
                    FWLoadCanceledEventArgs e = new FWLoadCanceledEventArgs(m_portName);
                    FWLoadCanceledEventHandler handler = new FWLoadCanceledEventHandler(m_manager.RaiseCanceledEvent);
                    handler.BeginInvoke(e, null, null);
                    break;
                }
            }

            // The event wait runs even after a cancel in the countdown, so a canceled reconnect
            // can still block for up to maxReconnectWait seconds before returning false.
            TimeSpan timeSpan = new TimeSpan(0, 0, maxReconnectWait);
            strBld.Length = 0;
            strBld.Append("Waiting up to ");
            strBld.Append(timeSpan.TotalSeconds);
            strBld.Append(" seconds to reconnect ");
            strBld.Append(m_portName);
            strBld.Append(".");
            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

            m_stopWatch.Reset();
            m_stopWatch.Start();
            // A signal and a timeout lead to the same next steps; the signal only ends the wait
            // early.
            if (m_reconnectEvent.WaitOne(timeSpan))
            {
                strBld.Length = 0;
                strBld.Append("Reconnecting ");
                strBld.Append(m_portName);
                strBld.Append(" signaled.");
                LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());
            }
            else
            {
                strBld.Length = 0;
                strBld.Append("Reconnecting ");
                strBld.Append(m_portName);
                strBld.Append(" timed out in ");
                strBld.Append(timeSpan.TotalSeconds);
                strBld.Append(".");
                LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());
            }

            m_stopWatch.Stop();
            strBld.Length = 0;
            strBld.Append("Reconnecting ");
            strBld.Append(m_portName);
            strBld.Append(": Waited ");
            strBld.Append(m_stopWatch.ElapsedMilliseconds);
            strBld.Append(" ms.");
            LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

            if (rv)
            {
                // Verify that file handle is really closed by seeing if we can open it, the OS can take a while to do this.
                InitializeSerialPort();                
                totalSeconds = maxReconnectWait;

                bool opened = false;
                // Each outer round lasts about one second: ten attempts 100 ms apart. After a
                // successful Open, the next attempt's probe sees the port held by this object and
                // sets opened, which ends both loops. For example, maxReconnectWait 30 allows
                // about 30 seconds of attempts.
                while (totalSeconds > 0)
                {
                    // A spontaneous radio reset will cause the port to be regained very quickly and returned immediately, otherwise sit
                    // here for up to 1 second, checking every 100 ms
                    for (int i = 0; (i < 10) && (!opened); i++)
                    {
                        opened = IsPortReallyOpen();
                        if (!opened)
                        {
                            try
                            {
                                // Open fails while the device is still absent or held elsewhere,
                                // and those exceptions are ignored so the attempts continue.
                                m_port.Open();
                                m_port.DiscardInBuffer();
                                m_port.DiscardOutBuffer();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        if (!opened && (i < 10))
                        {
                            Thread.Sleep(100);
                        }
                    }

                    // No need to sit here for the full time checking every second if it was already opened.
                    if (opened)
                    {
                        // Leaves as soon as the port is confirmed held, without a progress report
                        // for this round.
                        break;
                    }

                    // A progress report is sent once per failed round, then cancel is checked.
                    DateTime now = DateTime.Now;
                    m_elapsedTime = now - m_startTime;
                    m_expectedDuration = m_expectedCompletionTime - now;

                    FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.ReconnectingRadio, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                    FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                    eventHandler.BeginInvoke(eventArg, null, null);

                    totalSeconds--;

                    rv = (!Canceled);
                    if (!rv)
                    {
                        FWLoadCanceledEventArgs e = new FWLoadCanceledEventArgs(m_portName);
                        FWLoadCanceledEventHandler handler = new FWLoadCanceledEventHandler(m_manager.RaiseCanceledEvent);
                        handler.BeginInvoke(e, null, null);
                        break;
                    }
                }
                

                if (rv)
                {
                    // Success requires the port to have opened. It is then closed again, so any
                    // later task that talks to the radio needs an Open task first.
                    rv = opened;
                    if (rv)
                    {
                        strBld.Length = 0;
                        strBld.Append("Opened serial port ");
                        strBld.Append(m_portName);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());
                        if (IsPortReallyOpen())
                        {
                            try
                            {
                                m_port.Close();
                            }
                            catch (UnauthorizedAccessException e)
                            {
                            }
                            catch (System.IO.IOException e)
                            {
                            }
                        }

                        strBld.Length = 0;
                        strBld.Append("Closed port ");
                        strBld.Append(m_portName);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                        DateTime now = DateTime.Now;
                        // Measured from the start of this method, so it covers the countdown, the
                        // event wait and the open attempts.
                        TimeSpan spendTime = now - start;
                        strBld.Length = 0;
                        strBld.Append("Reconnect time for ");
                        strBld.Append(m_portName);
                        strBld.Append(" = ");
                        strBld.Append(spendTime.ToString());
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());
                    }
                    else //Failed to open the serial port
                    {
                        strBld.Length = 0;
                        strBld.Append("Failed to open serial port ");
                        strBld.Append(m_portName);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strBld.ToString());

                        // Running out of rounds without opening the port is reported as lost
                        // communication.
                        FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.LostCommunicationError);
                        FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                        eventHandler.BeginInvoke(eventArg, null, null);
                    }
                }
            }

            return rv;
        }

        /// <summary>
        /// Reads radio replies until one matches expectedResponse, giving up after 10 ordinary
        /// header reads of up to 10 attempts each. ACK, RESP, WAIT, SA and EXT_SA are consumed with
        /// their payloads; other types consume only the 8-byte header. A WAIT switches to short
        /// polls that do not count toward the 10 tries. During those polls the port is probed on
        /// every pass, so a lost port is reported as an error, or after the last packet accepted as
        /// the radio restarting.
        /// </summary>
        protected bool ExpectedResponseReceived(Radio.ResponseType expectedResponse, bool ackPayloadExpected)
        {
            bool receivedResponse = false;
            byte[] rdBuffer = null;
            short[] responseData = new short[4];
            byte[] payloadData = null;
            // Holds the last RESP result code; only its comparison with RC_SUCCESS matters.
            int waitingForReset = 1;
            // Number of waiting passes left after a WAIT reply. It drops by one per loop pass, not
            // per second.
            int waitInterval = 0;
            bool readStatus = false;
            int tries = 0;

            StringBuilder strbld = new StringBuilder();
            while (!receivedResponse && tries < 10)
            {
                // Each waiting pass extends the deadline if needed, reports progress on the final
                // chunk and probes the port before reading.
                if (waitInterval > 0) //Expect the radio to be busy waiting for a reset during this process
                {
                    waitInterval--;

                    //Each time we see the timeout happening, extend the reset timeout to 1.5 minutes until
                    //30 seconds prior to the previously expected completion time
                    //After that, no more 1.5 minutes pads are added
                    if (m_expectedCompletionTime < DateTime.Now + new TimeSpan(0, 0, 30))
                    {
                        // For example, with the target 20 s away, waitInterval gains 90 passes and
                        // the target moves 90 s later. With the target 5 minutes away, nothing is
                        // added.
                        TimeSpan extra = new TimeSpan(0, 1, 30);
                        waitInterval += (int)extra.TotalSeconds;
                        m_expectedCompletionTime += extra;
                    }

                    DateTime now = DateTime.Now;
                    m_elapsedTime = now - m_startTime;
                    m_expectedDuration = m_expectedCompletionTime - now;


                    // Progress is reported while waiting only for the final chunk, as
                    // InitializingFirmware.
                    if (m_lastPacket)
                    {
                        
                        FWLoadProgressEventArgs eventArg = new FWLoadProgressEventArgs(m_portName, FWLoadProgressEventArgs.OperationType.InitializingFirmware, m_currentTask.FirmwareFilePath, m_totalBytesTransferred, m_totalBytesToTransfer, m_elapsedTime, m_expectedDuration, m_expectedCompletionTime - m_startTime);
                        FWLoadProgressEventHandler eventHandler = new FWLoadProgressEventHandler(m_manager.RaiseDownloadProgressEvent);
                        eventHandler.BeginInvoke(eventArg, null, null);
                    }

                    try
                    {
                        // Reading BytesToRead serves as a liveness probe: it throws once the port
                        // is no longer usable, and the value itself is not used.
                        int bytesAvailable = m_port.BytesToRead;
                    }
                    catch (Exception e)
                    {
                        strbld.Length = 0;
                        strbld.Append("Lost connection to ");
                        strbld.Append(m_portName);
                        strbld.Append(" : ");
                        strbld.Append(e.Message);
                        LogProvider.LogProviderSingleton.AppendLineToLog(strbld.ToString());
                        
                        // Before the last packet a vanished port is an error. After it, the loss
                        // is recorded and counted as the awaited response, so TransferFirmware
                        // moves on without a RESP.
                        if (!m_lastPacket)
                        {
                            FWLoadErrorEventArgs eventArg = new FWLoadErrorEventArgs(m_portName, FWLoadErrorEventArgs.ErrorType.LostCommunicationError);
                            FWLoadErrorEventHandler eventHandler = new FWLoadErrorEventHandler(m_manager.RaiseDownloadErrorEvent);
                            eventHandler.BeginInvoke(eventArg, null, null);
                        }
                        else
                        {
                            m_radioDisconnectedAfterLastPacket = true;
                            strbld.Length = 0;
                            strbld.Append("Most likely spontaneous radio reset occurred after last packet sent to ");
                            strbld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strbld.ToString());
                            receivedResponse = true;
                        }
                        // Leaves the loop at once in both cases, and receivedResponse decides the
                        // return value.
                        break;
                    }
                }

                //Read the header of the command response
                if (waitInterval > 0)
                {
                    //Since it's waiting, reduce the timeout to up to 2 seconds
                    readStatus = ReadPort(out rdBuffer, 8, 2);
                }
                else
                {
                    // A normal header read with up to 10 attempts. Only these reads count toward
                    // the 10 tries, so WAIT passes can stretch the total wait well past that
                    // limit.
                    readStatus = ReadPort(out rdBuffer, 8, 10);
                    tries++;
                }

                if (readStatus)
                {
                    // The header is read as four 16-bit values in machine byte order: [0] is the
                    // reply type and [1] the payload length. The other two are not used here.
                    Buffer.BlockCopy(rdBuffer, 0, responseData, 0, 8);

                    switch (responseData[0])
                    {	// responseType
                        case (short)Radio.ResponseType.ACK:
                            strbld.Length = 0;
                            strbld.Append("Received ACK from ");
                            strbld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strbld.ToString());

                            readStatus = true;
                            if (ackPayloadExpected)
                            {
                                // The 4-byte ACK payload is read and discarded; only whether it
                                // fully arrived matters.
                                readStatus = ReadPort(out payloadData, 4, 10); 
                            }
                            // An ACK that arrives while RESP is expected is consumed, and the loop
                            // keeps reading.
                            receivedResponse = (readStatus && (expectedResponse == Radio.ResponseType.ACK));
                            break;

                        case (short)Radio.ResponseType.RESP:
                            strbld.Length = 0;
                            strbld.Append("Received RESP from ");
                            strbld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strbld.ToString());

                            // Read the resp payload
                            readStatus = ReadPort(out payloadData, responseData[1], 10); 
                            if (readStatus)
                            {
                                // The RESP payload is the XML result. The reply counts only when
                                // RESP was expected and its code is RC_SUCCESS, so a failure code
                                // keeps the loop reading until the tries run out.
                                waitingForReset = ProcessResponse(payloadData);
                                receivedResponse = (((expectedResponse == Radio.ResponseType.RESP) && (waitingForReset == (int)Radio.Response.ResultCode.RC_SUCCESS)));
                            }
                            break;

                        case (short)Radio.ResponseType.WAIT:
                            readStatus = ReadPort(out payloadData, 4, 10); //WAIT = 1 Int16
                            if (readStatus)
                            {
                                //Only look at the first 2 bytes for the time.
                                byte[] waitTime = new byte[2];
                                Buffer.BlockCopy(payloadData, 0, waitTime, 0, 2);

                                // Only the first two bytes of the four-byte WAIT payload are used,
                                // read as an unsigned 16-bit count in machine byte order.
                                waitInterval = BitConverter.ToUInt16(waitTime, 0);

                                strbld.Length = 0;
                                strbld.Append("Received WAIT from ");
                                strbld.Append(m_portName);
                                strbld.Append(": ");
                                strbld.Append(waitInterval.ToString());
                                LogProvider.LogProviderSingleton.AppendLineToLog(strbld.ToString());

                                //In the case where the radio sends a 0xFFFF value or potentially 
                                //something invalid, replace it with the maximum short value of "10 minutes"
                                if (waitInterval > 600)
                                {
                                    waitInterval = 600;
                                }
                            }
                            break;

                        case (short)Radio.ResponseType.EXT_SA:
                            strbld.Length = 0;
                            strbld.Append("Received Ext SA from ");
                            strbld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strbld.ToString());

                            // SA and EXT_SA payloads are read only to keep the stream aligned,
                            // then discarded; they never end the wait.
                            readStatus = ReadPort(out payloadData, responseData[1], 10);
                            break;

                        case (short)Radio.ResponseType.SA:
                            strbld.Length = 0;
                            strbld.Append("Received SA from ");
                            strbld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strbld.ToString());

                            readStatus = ReadPort(out payloadData, responseData[1], 10);
                            break;

                        // Unknown types read no payload, so any bytes that follow them are taken
                        // as the next header.
                        default:
                            strbld.Length = 0;
                            strbld.Append("Unexpectedly received ");
                            strbld.Append(responseData[0]);
                            strbld.Append(" from ");
                            strbld.Append(m_portName);
                            LogProvider.LogProviderSingleton.AppendLineToLog(strbld.ToString());
                            break;
                    }
                }
            }

            return receivedResponse;
        }

        /// <summary>
        /// Fills exactly numBytes bytes, calling Read up to maxRetries times. Each call blocks for
        /// up to the 500 ms read timeout, and timeouts or other read errors count as zero bytes.
        /// With maxRetries 10, a silent radio costs about 10 × (500 + 100) ms plus HostDelay.
        /// Returns true only when every byte arrived; numBytes 0 returns true without reading.
        /// </summary>
        protected bool ReadPort(out byte[] data, int numBytes, int maxRetries)
        {
            Thread.Sleep(HostDelay);
            TimeSpan lag = new TimeSpan(0, 0, 0, 0, HostDelay);
            // Each host delay moves the completion target later by the same amount, so the
            // remaining-time figure accounts for it.
            m_expectedCompletionTime += lag;

            int read = 0;
            int total = numBytes;
            data = new byte[numBytes];

            int retries = 0;

            while (total > 0 && (retries < maxRetries))
            {
                read = 0;
                try
                {
                    // Reads into the unfilled tail, starting at offset numBytes - total with
                    // length total.
                    read = m_port.Read(data, numBytes - total, total);
                }
                catch (Exception e)
                {
                    // do nothing, is ok to timeout here as is polling for arrival of data
                }

                total -= read;
                // Every call counts as an attempt, whether it returned data or not.
                retries++;

                if (total > 0)
                {
                    Thread.Sleep(100);
                }
            }

            StringBuilder strbld = new StringBuilder();
            strbld.Append(DateTime.Now.ToString("T"));
            strbld.Append(" | ");
            strbld.Append("Read ");
            strbld.Append(m_portName);
            strbld.Append(": ");
            // Logs the whole buffer as hex, including zero bytes that were never filled when the
            // read fell short.
            strbld.Append(BitConverter.ToString(data));
            LogProvider.LogProviderSingleton.AppendLineToLog(strbld.ToString());

            return (total == 0);
        }

        /// <summary>
        /// Writes the whole range in one call under the 500 ms write timeout. Any exception gives
        /// false, which each caller handles on its failure path.
        /// </summary>
        protected bool WritePort(byte[] data, int offset, int count)
        {
            Thread.Sleep(HostDelay);
            TimeSpan lag = new TimeSpan(0, 0, 0, 0, HostDelay);
            m_expectedCompletionTime += lag;

            bool rv = true;

            try
            {
                m_port.Write(data, offset, count);
            }
            catch (Exception e)
            {
                rv = false;
            }

            return rv;
        }


        // Parses the XML response, and returns the response code
        protected int ProcessResponse(byte[] responseData)
        {
            // The reply is decoded as UTF-8 and stripped of leading spaces, tabs and newlines
            // before parsing.
            string rs = new string(Encoding.UTF8.GetChars(responseData));

            XmlDocument xmlReq = new XmlDocument();
            // With no resolver, DTDs or external entities referenced by the reply are not fetched.
            xmlReq.XmlResolver = null;

            int code;
            try
            {
                xmlReq.LoadXml(rs.TrimStart(new char[] { ' ', '\t', '\n' }));

                // The expected shape is <response><result code="n"/></response>. A missing node or
                // attribute throws NullReferenceException, and a non-numeric code throws
                // FormatException. Both map to RC_FAILURE, as does malformed XML.
                XmlNode node = xmlReq.SelectSingleNode("/response/result");
                XmlNode attr = node.Attributes.GetNamedItem("code");
                code = Convert.ToInt32(attr.Value);
            }
            catch (XmlException exc)
            {
                code = (int)Radio.Response.ResultCode.RC_FAILURE;
            }
            catch (NullReferenceException exc)
            {
                code = (int)Radio.Response.ResultCode.RC_FAILURE;
            }
            catch (FormatException exc)
            {
                code = (int)Radio.Response.ResultCode.RC_FAILURE;
            }

            return code;
        }
    }
}
