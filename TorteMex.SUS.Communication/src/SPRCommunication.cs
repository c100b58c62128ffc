using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Ports;

using System.Threading;

using TorteMex.SUS.Configuration;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Interfaces.SA;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Communication.Properties;

namespace TorteMex.SUS.Communication
{
    /// <summary>
    /// Owns both SerialPort objects and the threads that read them; Dispose closes the ports and
    /// stops the threads the first time, and any later Dispose call does nothing.
    /// </summary>
    public class SPRCommunication : IDisposable
    {
        /// <summary>
        /// Payload length at or above which ProcessResponse treats a FILL or ROLE frame as a full
        /// segment with more to follow and reads the next frame before returning; together with
        /// HeaderBytes a full frame is 4088 + 8 = 4096 bytes.
        /// </summary>
        public const short MaxPayload = 4088;
        /// <summary>
        /// Size of the fixed frame header ProcessResponse reads first; Buffer.BlockCopy turns it
        /// into four Int16 values in the machine's byte order, of which only [0] (type code) and
        /// [1] (payload length) are used here.
        /// </summary>
        public const short HeaderBytes = 8;

        /// <summary>
        /// Default per-segment ACK/WAIT timeout and response timeout, in milliseconds, used by
        /// ProcessCommand(command); a WAIT frame from the radio can replace it for the rest of one
        /// segment.
        /// </summary>
        private const int MinCmdResponseTimeout = 10000;  //ten seconds
        /// <summary>
        /// Timeout the GPS polling thread passes to ProcessCommand for its status request.
        /// </summary>
        private const int STRQCmdResponseTimeout = 10000;  //ten seconds
        /// <summary>
        /// Shorter timeout used by ProcessImmediateStatusCommand.
        /// </summary>
        private const int MinImmdtStatusCmdResTimeout = 5000; //five seconds

        /// <summary>
        /// Milliseconds ClosePorts waits on each thread, once before any abort and once after; with
        /// four threads the worst case is 8 × 200 = 1600 ms.
        /// </summary>
        private const int JoinDelay = 200;
        /// <summary>
        /// Length of each wait round for the final response in WaitForMultiSegmentResponse,
        /// independent of the caller's timeout.
        /// </summary>
        private const int ResponseTimeout = 10000;
        /// <summary>
        /// Pause in DiscardAllPendingData before each check for more input, giving bytes still on
        /// the line time to arrive.
        /// </summary>
        private const int ThreadNapTime = 100;
        /// <summary>
        /// Poll interval after a valid GPS reply without a good fix, or after an invalid one; used
        /// when the preference is missing or not an integer.
        /// </summary>
        private const int DefaultGpsPollInterval1 = 3000;
        /// <summary>
        /// Poll interval after a valid GPS reply that reports a good fix; also the fallback for the
        /// second preference.
        /// </summary>
        private const int DefaultGpsPollInterval2 = 6000;
        /// <summary>
        /// Pause before the next GPS poll after a bad reply.
        /// </summary>
        private const int GpsRetryInterval = 3000;
        /// <summary>
        /// PollForGpsStatus sleeps in steps of GpsStartupStep while its counter is at most
        /// GpsStartupMaxDelay, so the counter runs 0, 250, …, 3000 and the start-up pause is 13
        /// steps, 3250 ms, unless communication stops first.
        /// </summary>
        private const int GpsStartupStep = 250;
        private const int GpsStartupMaxDelay = 3000;

        //This default baudrate must match the default rates in communication.config
        private const string DefaultBaudRate = "115200";

        /// <summary>
        /// Handler list behind RadioStatusUpdate; changed under radioStatusLock and raised from the
        /// async processing thread and the GPS thread.
        /// </summary>
        private EventHandler<RadioStatusEventArgs> radioStatusUpdate;
        /// <summary>
        /// Handler list behind FirmwareDownloadProgressUpdate; SendCommand raises it on the thread
        /// that is sending a FIRM command.
        /// </summary>
        private EventHandler<RadioFirmwareDownloadEventArgs> radioFirmwareDownloadUpdate = null;
        /// <summary>
        /// Handler list behind RadioSAUpdate, raised by ReadHostPort while it holds saUpdateLock.
        /// </summary>
        private EventHandler<RadioSAEventArgs> radioSAUpdate;
        /// <summary>
        /// Handler list behind CommsFailure, raised by FireCommsFailureEvent.
        /// </summary>
        private EventHandler           commsFailure;

        /// <summary>
        /// Shared reply with ResponseCode.Unknown, returned when no command was sent, when
        /// ProcessResponse meets an unknown frame type, and used as the start value of reader
        /// loops; ReadHostPort treats its code as an error.
        /// </summary>
        private SPRResponse            invalidResponse;
        /// <summary>
        /// Set by the first Dispose(true) so later calls do nothing.
        /// </summary>
        private Boolean disposed;
        /// <summary>
        /// Guards StartGPSStatus, because a Thread object can be started only once; OpenPorts
        /// clears it when it creates a new GPS thread.
        /// </summary>
        private bool gpsThreadRunning;
        /// <summary>
        /// When false, GPS status commands are not sent, SA frames are dropped and the GPS thread
        /// idles; starts true.
        /// </summary>
        private bool processGPSStatus = true;

        //We need two ports, (So we don't have blocking problem)
        //1) For Commands to and Responses from the radio.
        //2) For status received asynchronously from the radio
        private SerialPort hostControlPort;
        /// <summary>
        /// Port read only by ReadAsyncStatusPort; every frame the host writes, including replies to
        /// frames decoded from this port, goes to hostControlPort.
        /// </summary>
        private SerialPort asyncStatusPort;

        /// <summary>
        /// Loop condition for all four threads: set true in OpenPorts only when both ports opened,
        /// set false by ClosePorts and ShutdownCommunications.
        /// </summary>
        private Boolean communicationOK;
        /// <summary>
        /// Guards the CommsFailure handler list for subscription and raising.
        /// </summary>
        public readonly object commsFailureLock = new object();
        /// <summary>
        /// Makes the check-and-clear of communicationOK in ShutdownCommunications atomic, so only
        /// the first failing thread reports.
        /// </summary>
        private object commsOKLock;
        /// <summary>
        /// Serializes writes: the sending thread and the reader threads (which write ACK, NACK and
        /// OK frames from inside ProcessResponse) all write to hostControlPort.
        /// </summary>
        private object writeHostPortLock;

        /// <summary>
        /// Taken only by the add and remove accessors of FirmwareDownloadProgressUpdate.
        /// </summary>
        private readonly Object radioFirmwareDownloadLock;

        //Is this command sending an Ack payload back to the host app?
        private Boolean ackPayloadNeeded;

        //Used to read async status
        private Thread readAsyncStatusThread;
        private Thread processAsyncStatusThread;
        /// <summary>
        /// Queue of status frames filled by ReadAsyncStatusPort and emptied by
        /// ProcessAsyncStatusMessages; both sides take asyncMsgLock to change it.
        /// </summary>
        private List<RadioStatusEventArgs> asyncStatusMessages = new List<RadioStatusEventArgs>();

        //Used to read in new segments
        private Thread hostReadThread;
        /// <summary>
        /// Created but not started by OpenPorts; StartGPSStatus starts it.
        /// </summary>
        private Thread gpsPollingThread;

        //Private members, used to store the history.
        private SPRResponse response;
        /// <summary>
        /// Set by ReadHostPort: -1 after an ACK or an error or shutdown wake-up, otherwise the
        /// milliseconds from the latest WAIT frame; SendCommand reads it after waitEvent fires to
        /// decide whether to keep waiting.
        /// </summary>
        private int waitTime;

        //Locks
        private object processLock;
        /// <summary>
        /// Guards response, the last reply stored by ReadHostPort and read by GetResponse.
        /// </summary>
        private object responseLock;
        private object waitTimeLock;
        private object saUpdateLock;
        private object radioStatusLock;
        /// <summary>
        /// Guards asyncStatusMessages between the reading and processing threads.
        /// </summary>
        private object asyncMsgLock;

        //Thread Events
        private ManualResetEvent waitEvent;
        /// <summary>
        /// ManualResetEvents stay signalled until Reset, so SendCommand resets waitEvent and
        /// ackEvent before each write and ReadHostPort resets segmentEvent and responseEvent on
        /// each ACK; error and shutdown paths set all four to free any waiter.
        /// </summary>
        private ManualResetEvent ackEvent;
        private ManualResetEvent responseEvent;
        private ManualResetEvent segmentEvent;

        /// <summary>
        /// Subscription changes take radioStatusLock, the same lock ProcessAsyncStatusMessages
        /// holds while dispatching a batch, so the handler list cannot change in the middle of one.
        /// </summary>
        public event EventHandler<RadioStatusEventArgs> RadioStatusUpdate
        {
            add
            {
                // Monitor.Enter with Exit in finally behaves like a lock block; the accessors
                // below follow the same pattern.
                Monitor.Enter(radioStatusLock);
                try
                {
                    radioStatusUpdate += value;
                }
                finally
                {
                    Monitor.Exit(radioStatusLock);
                }
            }
            remove
            {
                Monitor.Enter(radioStatusLock);
                try
                {
                    radioStatusUpdate -= value;
                }
                finally
                {
                    Monitor.Exit(radioStatusLock);
                }
            }
        }

        /// <summary>
        /// Runs handlers synchronously on the caller's worker thread, either the async processing
        /// thread or the GPS thread; a slow handler delays that thread's next message or poll.
        /// </summary>
        protected virtual void OnRadioStatusUpdate(RadioStatusEventArgs e)
        {
            if (radioStatusUpdate != null)
            {
                radioStatusUpdate(this, e);
            }
        }

        /// <summary>
        /// Handlers run on the thread inside SendCommand, between segment writes and while
        /// processLock is held, so they delay the firmware transfer while they run.
        /// </summary>
        public event EventHandler<RadioFirmwareDownloadEventArgs> FirmwareDownloadProgressUpdate
        {
            add
            {
                Monitor.Enter(radioFirmwareDownloadLock);
                try
                {
                    radioFirmwareDownloadUpdate += value;
                }
                finally
                {
                    Monitor.Exit(radioFirmwareDownloadLock);
                }
            }
            remove
            {
                Monitor.Enter(radioFirmwareDownloadLock);
                try
                {
                    radioFirmwareDownloadUpdate -= value;
                }
                finally
                {
                    Monitor.Exit(radioFirmwareDownloadLock);
                }
            }
        }

        /// <summary>
        /// Handlers run on the ReadHostPort thread while saUpdateLock is held, so no further
        /// host-port frame, ACKs included, is read until they return.
        /// </summary>
        public event EventHandler<RadioSAEventArgs> RadioSAUpdate
        {
            add
            {
                Monitor.Enter(saUpdateLock);
                try
                {
                    radioSAUpdate += value;
                }
                finally
                {
                    Monitor.Exit(saUpdateLock);
                }
            }
            remove
            {
                Monitor.Enter(saUpdateLock);
                try
                {
                    radioSAUpdate -= value;
                }
                finally
                {
                    Monitor.Exit(saUpdateLock);
                }
            }
        }

        /// <summary>
        /// Raised at most once each time OpenPorts sets CommunicationOK to true, from whichever
        /// thread reaches ShutdownCommunications first.
        /// </summary>
        public event EventHandler CommsFailure
        {
            add
            {
                Monitor.Enter(commsFailureLock);
                try
                {
                    commsFailure += value;
                }
                finally
                {
                    Monitor.Exit(commsFailureLock);
                }
            }
            remove
            {
                Monitor.Enter(commsFailureLock);
                try
                {
                    commsFailure -= value;
                }
                finally
                {
                    Monitor.Exit(commsFailureLock);
                }
            }
        }

        /// <summary>
        /// Passes the WAIT time from the reader thread to the sender; the lock makes each write
        /// visible to the other thread.
        /// </summary>
        public int WaitTime
        {
            get
            {
                Monitor.Enter(waitTimeLock);
                try
                {
                    return waitTime;
                }
                finally
                {
                    Monitor.Exit(waitTimeLock);
                }
            }
            set
            {
                Monitor.Enter(waitTimeLock);
                try
                {
                    waitTime = value;
                }
                finally
                {
                    Monitor.Exit(waitTimeLock);
                }
            }
        }

        /// <summary>
        /// Only the latest reply is kept: a frame stored after the one a caller waited for can
        /// replace it before GetResponse reads it.
        /// </summary>
        public SPRResponse Response
        {
            get
            {
                Monitor.Enter(responseLock);
                try
                {
                    return response;
                }
                finally
                {
                    Monitor.Exit(responseLock);
                }
            }
            set
            {
                Monitor.Enter(responseLock);
                try
                {
                    response = value;
                }
                finally
                {
                    Monitor.Exit(responseLock);
                }
            }
        }

        /// <summary>
        /// Reads take no lock; the setter takes commsOKLock, which ShutdownCommunications already
        /// holds when it clears the flag, and this works because Monitor locks are re-entrant on
        /// the same thread.
        /// </summary>
        private bool CommunicationOK
        {
            get
            {
                return communicationOK;
            }
            set
            {
                Monitor.Enter(commsOKLock);
                try
                {
                    communicationOK = value;
                }
                finally
                {
                    Monitor.Exit(commsOKLock);
                }
            }
        }

        /// <summary>
        /// Checked by ProcessCommand, ReadHostPort and PollForGpsStatus; switching it off makes the
        /// GPS thread raise one invalid GPS status event and then idle.
        /// </summary>
        public bool ProcessGPSStatus
        {
            get
            {
                return processGPSStatus;
            }
            set
            {
                this.processGPSStatus = value;
            }
        }

        /// <summary>
        /// Creates every lock, both unopened ports and all four events in the non-signalled state;
        /// no thread exists until OpenPorts.
        /// </summary>
        public SPRCommunication()
        {
            //Initialize all of our variables
            disposed = false;
            gpsThreadRunning = false;

            processLock = new Object();
            waitTimeLock = new Object();
            saUpdateLock = new Object();
            radioStatusLock = new Object();
            responseLock = new Object();
            commsOKLock = new Object();
            asyncMsgLock = new Object();
            writeHostPortLock = new Object();
            radioFirmwareDownloadLock = new Object();

            hostControlPort = new SerialPort();
            asyncStatusPort = new SerialPort();
            communicationOK = false;
            ackPayloadNeeded = false;
            readAsyncStatusThread = null;
            processAsyncStatusThread = null;
            hostReadThread = null;
            gpsPollingThread = null;
            WaitTime = 0;

            waitEvent = new ManualResetEvent(false);
            ackEvent = new ManualResetEvent(false);
            responseEvent = new ManualResetEvent(false);
            segmentEvent = new ManualResetEvent(false);

            invalidResponse = new SPRResponse();
            invalidResponse.ResponseCode  = ResponseCode.Unknown;
        }

        /// <summary>
        /// Public disposal path; forwards with disposing set so ports are closed and threads
        /// stopped.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        //open the ports
        public bool OpenPorts(String newHostControlPortName, String newAsyncStatusPortName)
        {
            ConfigurationManager configManager;
            bool isHostPortValid;
            bool isAsyncPortValid;
            string[] AllPorts;
            string tempPort;

            configManager = ConfigurationManager.GetInstance();
            Logger.Log(LogLevel.DEBUG, "OpenPorts Host: " + newHostControlPortName + " Async: " + newAsyncStatusPortName);

            isHostPortValid = false;
            isAsyncPortValid = false;

            // Don't open port if doesn't exist, throws unauthorized exception
            try
            {
                // Both names must appear in GetPortNames, compared with case-sensitive Equals; if
                // either is missing, or listing the ports throws IOException, the ports are left
                // untouched and the current CommunicationOK is returned, which is false after
                // construction or ClosePorts.
                AllPorts = SerialPort.GetPortNames();
                foreach (string item in AllPorts)
                {
                    if (item == null)
                        continue;

                    tempPort = item;

                    if (tempPort.Equals(newHostControlPortName))
                    {
                        isHostPortValid = true;
                    }
                    if (tempPort.Equals(newAsyncStatusPortName))
                    {
                        isAsyncPortValid = true;
                    }
                }
            }
            catch (System.IO.IOException)
            {
                //ignore get port error
            }

            if (isHostPortValid && isAsyncPortValid)
            {
                hostControlPort.PortName = newHostControlPortName;
                // int.Parse runs outside the try below, so a non-numeric rate preference throws
                // FormatException to the caller with no port opened.
                hostControlPort.BaudRate = int.Parse(configManager.GetPreferenceString(UserPreferences.HOSTPORT_RATE, DefaultBaudRate));
                hostControlPort.Handshake = Handshake.None;
                hostControlPort.ReadBufferSize = 2044; //2KB - 4bytes
                hostControlPort.WriteBufferSize = 8192; //8KB

                asyncStatusPort.PortName = newAsyncStatusPortName;
                asyncStatusPort.BaudRate = int.Parse(configManager.GetPreferenceString(UserPreferences.ASYNCPORT_RATE, DefaultBaudRate));
                asyncStatusPort.Handshake = Handshake.None;
                asyncStatusPort.ReadBufferSize = 2044; //2KB - 4bytes
                asyncStatusPort.WriteBufferSize = 8192; //8KB

                // Records which port is being opened so an IOException log names the one that
                // failed.
                String portName = String.Empty;
                try
                {
                    portName = hostControlPort.PortName;
                    hostControlPort.Open();
                    // Input left over from before the open is flushed so the first ReadPort starts
                    // on a frame header.
                    DiscardAllPendingData(hostControlPort);

                    portName = asyncStatusPort.PortName;
                    asyncStatusPort.Open();
                    DiscardAllPendingData(asyncStatusPort);

                    // Must be true before the threads start, since each thread loop tests it on
                    // entry and would end at once otherwise.
                    CommunicationOK = (hostControlPort.IsOpen && asyncStatusPort.IsOpen);

                    // Background threads do not keep the process alive; only the two readers and
                    // the status processor start here, while the GPS thread waits for
                    // StartGPSStatus.
                    readAsyncStatusThread = new Thread(new ThreadStart(this.ReadAsyncStatusPort));
                    readAsyncStatusThread.IsBackground = true;
                    processAsyncStatusThread = new Thread(new ThreadStart(this.ProcessAsyncStatusMessages));
                    processAsyncStatusThread.IsBackground = true;
                    hostReadThread = new Thread(new ThreadStart(this.ReadHostPort));
                    hostReadThread.IsBackground = true;
                    gpsPollingThread = new Thread(new ThreadStart(this.PollForGpsStatus));
                    gpsPollingThread.IsBackground = true;
                    // Cleared so StartGPSStatus can start the newly created GPS thread.
                    gpsThreadRunning = false;


                    readAsyncStatusThread.Start();
                    processAsyncStatusThread.Start();
                    hostReadThread.Start();
                }
                catch (UnauthorizedAccessException unauthorizedEx)
                {
                    // These failures are only logged; if they happened before CommunicationOK was
                    // set, the finally block closes whatever opened and the method returns false.
                    Logger.Log(LogLevel.EXCEPTION, "OpenPort Unauthorized Access " + unauthorizedEx.Message);
                }
                catch (IOException ioEx)
                {
                    Logger.Log(LogLevel.EXCEPTION, "OpenPort IO Exception, portName: " + portName + " " + ioEx.Message);
                }
                catch (System.ArgumentOutOfRangeException rangeEx)
                {
                    Logger.Log(LogLevel.EXCEPTION, "OpenPort Out of Range Exception " + rangeEx.Message);
                }
                catch (System.ArgumentException argEx)
                {
                    Logger.Log(LogLevel.EXCEPTION, "OpenPort Argument Exception " + argEx.Message);
                }
                catch (System.InvalidOperationException invalidOpEx)
                {
                    Logger.Log(LogLevel.EXCEPTION, "OpenPort Invalid Operation " + invalidOpEx.Message);
                }
                catch (System.Exception generalEx)
                {
                    // Any other exception is wrapped as a FATAL RadioException; the finally block
                    // still runs first and closes the ports.
                    Logger.Log(LogLevel.EXCEPTION, "OpenPort General Exceptiopn " + generalEx.Message);
                    throw new RadioException(Severity.FATAL, Resources.OpeningPortsErrorMessage, generalEx);
                }
                finally
                {
                    // Undoes a partial open: one port may be open while the other failed, and
                    // ClosePorts closes it and joins any thread already started.
                    if (!CommunicationOK)
                    {
                        Logger.Log(LogLevel.EXCEPTION, Resources.OpeningPortsErrorMessage + " Closing ports Host: " + newHostControlPortName + " Async: " + newAsyncStatusPortName);
                        ClosePorts();
                    }
                }
            }

            return CommunicationOK;
        }


        public void Reset(RadioType radioType)
        {
            Boolean lastSegment = true;
            int length = 0;

            // Writes only the first segment of the reset command and returns without waiting for
            // ACK or reply; processLock keeps it from landing inside another thread's command
            // exchange.
            SPRCommand command = CommandFactory.CreateResetCmd(radioType);
            Logger.Log(LogLevel.DEBUG, "SPRComms - Radio Reset Begin: " + command.Type);
            byte[] msg = command.GetNextSegment(ref lastSegment, ref length);
            lock (processLock)
            {
                WritePort(hostControlPort, msg, 0, length);
            }
            Logger.Log(LogLevel.DEBUG, "SPRComms - Radio Reset End");
        }

        /// <summary>
        /// Primes the GPS thread to start polling
        /// </summary>
        /// <returns></returns>
        public void StartGPSStatus()
        {
            // Does nothing before the first OpenPorts or after Dispose, when the thread field is
            // null; the flag stops a second Start on the same Thread, which would throw
            // ThreadStateException.
            if (gpsPollingThread != null)
            {
                if (!gpsThreadRunning)
                {
                    gpsPollingThread.Start();
                    gpsThreadRunning = true;
                }
            }
        }

        /// <summary>
        /// Send a command using SPR:
        ///   - First segment is sent,
        ///   - Reader thread is notified,
        ///   - Sender waits for wait/ack,
        ///   - Response is received,
        ///   - Ack is sent,
        ///   - Repeat for all segments
        ///   - Response is returned to parent.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public SPRResponse ProcessImmediateStatusCommand(SPRCommand command)
        {
            // Same exchange as ProcessCommand with the 5000 ms timeout in place of 10000 ms.
            return this.ProcessCommand(command, MinImmdtStatusCmdResTimeout);
        }

        public SPRResponse ProcessCommand(SPRCommand command)
        {
            return this.ProcessCommand(command, MinCmdResponseTimeout);
        }

        public SPRResponse ProcessCommand(SPRCommand command, int minTimeout)
        {
            // Returned unchanged when a GPS status command is skipped, so the caller sees
            // ResponseCode.Unknown.
            SPRResponse response = invalidResponse;

            // A closed host port is reported with a MINOR RadioException instead of a reply.
            if (hostControlPort.IsOpen)
            {
                String commandMsg, commandPayloadMsg;
                 
                // processLock covers the full exchange, every segment out and the reply back, so
                // commands from the application and the GPS thread do not interleave on the port.
                lock (processLock)
                {
                    // A GPS status request is dropped while ProcessGPSStatus is false, even when
                    // the GPS thread checked the flag just before it flipped.
                    if (!ProcessGPSStatus && command is SPRStatusCommand && ((SPRStatusCommand)command).StatusRequestType.Equals(StatusRequestType.GPSStatus))
                    {
                        Logger.Log(LogLevel.DEBUG, "ProcessCommand - Not Sending STRQ gps command because ProcessGPSStatus: " + ProcessGPSStatus + " " + command.Type);
                    }
                    else
                    {
                        commandMsg = String.Format("ProcessCommand - Send Command Type:{0}, Source:{1}, Destination:{2}", command.Type, command.Source, command.Destination);

                        Logger.Log(LogLevel.INFO, commandMsg);
                        commandPayloadMsg = command.GetPayloadAsASCIIString(command);
                        Logger.Log(LogLevel.INFO, "ProcessCommand - Command Payload: " + commandPayloadMsg);

                        // SendCommand and GetResponse throw RadioException on a timeout; the lock
                        // is released as the exception leaves the block.
                        SendCommand(command, minTimeout);

                        response = GetResponse(command, minTimeout);

                        Logger.Log(LogLevel.INFO, "ProcessCommand - Response Received: " + response.ResponseString);
                        // Sleeping inside the lock holds back the next command from any thread for
                        // at least 200 ms after a reply.
                        Thread.Sleep(200);
                    
                        
                    }
                }
            }
            else
            {
                Logger.Log(LogLevel.ERROR, "ProcessCommand - " + Resources.PortClosedErrorMessage + " " + command.Type + " " + hostControlPort.PortName);
                throw new RadioException(Severity.MINOR, Resources.PortClosedErrorMessage + " " + command.Type);
            }

            return response;
        }

        /// <summary>
        /// Sends only the first segment under processLock and does not wait; any ACK or reply the
        /// radio returns is handled by ReadHostPort like any other frame.
        /// </summary>
        public void ProcessSACommand(SPRCommand command)
        {
            Boolean lastSegment = true;
            int length = 0;

            //No need to acquire lock, since not expecting a response immediately
            byte[] msg = command.GetNextSegment(ref lastSegment, ref length);
            lock (processLock)
            {
                WritePort(hostControlPort, msg, 0, length);
            }
        }

        public void ClosePorts()
        {
            // Cleared first so every thread loop ends at its next check, and so failures caused by
            // closing reach ShutdownCommunications with the flag already false and raise no
            // CommsFailure.
            CommunicationOK = false;
            Logger.Log(LogLevel.DEBUG, "ClosePorts() - Begin. Host: " + hostControlPort.PortName + " Async: " + asyncStatusPort.PortName + " Join_DELAY: " + JoinDelay);

            //Close and terminate Host Control Port 
            String tempPortName;

            tempPortName = hostControlPort.PortName;
            try
            {
                // Taking processLock makes closing wait for a running ProcessCommand to return,
                // which can take up to its timeouts; the second IsOpen check covers the port
                // having been closed meanwhile.
                if (hostControlPort.IsOpen)
                {
                    //Lock the port before closing it, then double check to make sure I can actually lock it.
                    lock (processLock)
                    {
                        if (hostControlPort.IsOpen)
                        {
                            hostControlPort.Close();
                            Logger.Log(LogLevel.DEBUG, "ClosePorts() - Closed HostPort: " + tempPortName);
                        }
                    }
                }
            }
            catch (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts() - " + tempPortName + " Close Error: " + excep.Message);
            }

            //Close and terminate Async Status Port 
            tempPortName = asyncStatusPort.PortName;
            try
            {
                // The async port is closed without taking a lock; only its reader thread reads it.
                if (asyncStatusPort.IsOpen)
                {
                    asyncStatusPort.Close();
                    Logger.Log(LogLevel.DEBUG, "ClosePorts() - Closed AsyncPort: " + tempPortName);
                }
            }
            catch (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts() - " + tempPortName + " Close Error: " + excep.Message);
            }

            try
            {
                if (gpsPollingThread != null && !gpsPollingThread.Join(JoinDelay))
                {
                    // With the ports closed and CommunicationOK off the threads end by themselves, so
                    // each is given up to 200 ms first; only one still running is aborted and then
                    // joined for up to 200 ms more (on Mono, aborting a thread that is ending can leave
                    // a runtime lock held or stop the process). Threads that have not started are
                    // skipped by the catch blocks.
                    gpsPollingThread.Abort();
                }
            }
            catch  (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts() - gpsPollingThread.Abort: " + excep.Message);
            }

            try
            {
                if (hostReadThread != null && !hostReadThread.Join(JoinDelay))
                {
                    hostReadThread.Abort();
                }
            }
            catch  (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts - hostReadThread.Abort: " + excep.Message);
            }

            try
            {
                if (readAsyncStatusThread != null && !readAsyncStatusThread.Join(JoinDelay))
                {
                    readAsyncStatusThread.Abort();
                }
            }
            catch  (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts - readAsyncStatusThread.Abort: " + excep.Message);
            }

            try
            {
                if (processAsyncStatusThread != null && !processAsyncStatusThread.Join(JoinDelay))
                {
                    processAsyncStatusThread.Abort();
                }
            }
            catch  (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts - processAsyncStatusThread.Abort: " + excep.Message);
            }



            // Second round of joins waits up to 200 ms more for each thread; a thread that has
            // already ended returns from Join at once.
            try
            {
                if (gpsPollingThread != null)
                {
                    gpsPollingThread.Join(JoinDelay);
                }
            }
            catch  (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts -  gpsPollingThread.Join: " + excep.Message);
            }

            try
            {
                if (hostReadThread != null)
                {
                    hostReadThread.Join(JoinDelay);
                }
            }
            catch  (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts() -  hostReadThread.Join: " + excep.Message);
            }

            try
            {
                if (readAsyncStatusThread != null)
                {
                    readAsyncStatusThread.Join(JoinDelay);
                }
            }
            catch  (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts() -  readAsyncStatusThread.Join: " + excep.Message);
            }

            try
            {
                if (processAsyncStatusThread != null)
                {
                    processAsyncStatusThread.Join(JoinDelay);
                }
            }
            catch (Exception excep)
            {
                Logger.Log(LogLevel.DEBUG, "ClosePorts -  processAsyncStatusThread.Join: " + excep.Message);
            }

            Logger.Log(LogLevel.DEBUG, "ClosePorts() - Done.");
        }

        //cleanup, protected so that child classes can call it too.
        protected void Dispose(Boolean disposing)
        {
            // Only the disposing path does work; the disposed flag makes the second and later
            // calls do nothing.
            if (disposing)
            { 
                if (disposed == false)
                {
                    disposed = true;
                    // Ports are closed and the threads stopped before the SerialPort objects are
                    // disposed.
                    ClosePorts();

                    //dispose of the threading I created.
                    hostControlPort.Dispose();
                    asyncStatusPort.Dispose();

                    // Nulling the thread fields makes StartGPSStatus do nothing after disposal.
                    readAsyncStatusThread = null;
                    processAsyncStatusThread = null;
                    hostReadThread = null;
                    gpsPollingThread = null;
                }
            }
        }

        /// <summary>
        /// Attempts to continually read a host port for responses. 
        ///   - All responses are processed as if part of a series of commands, EXCEPT:
        ///   - Stats read on the host port are sent back to parent through a callback.
        /// </summary>
        private void ReadHostPort()
        {
            // Name captured up front because the final log runs after the port may have been
            // closed.
            String thisHPortName = hostControlPort.PortName;

            try
            {
                Logger.Log(LogLevel.DEBUG, "ReadHostPort - Started on " + hostControlPort.PortName); 

                SPRResponse rsp = invalidResponse;

                // One frame per pass; ProcessResponse blocks inside ReadPort until a full header
                // arrives, and sequence number 0 means the first FILL or ROLE segment accepted
                // must be numbered 1.
                while (hostControlPort.IsOpen && CommunicationOK)
                {
                    try
                    {
                        rsp = ProcessResponse(hostControlPort, 0);

                        #region Handle Errors, SA, Acks, Nacks, Waits and Responses
                        //check for errors
                        if ((rsp.ResponseCode == ResponseCode.ParseError) ||
                            (rsp.ResponseCode == ResponseCode.Unknown))
                        {
                            // ParseError and Unknown (unknown frame types included) mean the
                            // stream position is not reliable: the reply is stored, the input is
                            // flushed and every event is set with WaitTime -1, so a waiting
                            // SendCommand leaves its WAIT loop, passes its ACK wait, and
                            // GetResponse returns this error reply instead of timing out.
                            Response = rsp;
                            Logger.Log(LogLevel.ERROR, "### ERROR ### ReadHostPort(" + hostControlPort.PortName + ") - Bad responseFromRadio: " + rsp.ResponseCode + " " + rsp.ResponseString);

                            //Get back in sync after a bad response from the radio
                            DiscardAllPendingData(hostControlPort);

                            //Don't leave blocking threads open!
                            WaitTime = -1;
                            waitEvent.Set();
                            ackEvent.Set();
                            responseEvent.Set();
                            segmentEvent.Set();
                        }
                        else if (rsp is SPRSAResponse)
                        {
                            Logger.Log(LogLevel.INFO, "ReadHostPort - SAData Received");
                            // SA frames are decoded and forwarded only while ProcessGPSStatus is
                            // true.
                            if (this.ProcessGPSStatus == false)
                            {
                                Logger.Log(LogLevel.INFO, "ReadHostPort - SA Data Ignored");
                            }
                            else
                            {
                                SPRSAResponse sprSARsp = rsp as SPRSAResponse;
                                RadioSAEventArgs radioSAEventArgs = new SADataEventArgs(sprSARsp.SaData);

                                string sprSARspData = System.BitConverter.ToString(sprSARsp.SaData);
                                Logger.Log(LogLevel.INFO, "ReadHostPort - SAData Hex  :" + sprSARspData);

                                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
                                string sprSARspDataStr = asciiEncoding.GetString(sprSARsp.SaData, 0, sprSARsp.SaData.Length);
                                Logger.Log(LogLevel.INFO, "ReadHostPort - SAData ASCII: " + sprSARspDataStr);

                                // GetString from offset 27 needs at least 27 bytes of SaData; with
                                // fewer it throws ArgumentOutOfRangeException, which reaches the
                                // catch below and shuts communication down.
                                string sprNMEARspDataStr = asciiEncoding.GetString(sprSARsp.SaData, 27, sprSARsp.SaData.Length - 27);
                                Logger.Log(LogLevel.INFO, "ReadHostPort - SAData NMEA : " + sprNMEARspDataStr);

                                //Fire off SA event AP/GUI can pick it up.
                                lock (saUpdateLock)
                                {
                                    if (radioSAUpdate != null) radioSAUpdate(this, radioSAEventArgs);
                                }

                                Logger.Log(LogLevel.INFO, "ReadHostPort - SA Data Processed");
                            }
                        }
                        else if (rsp is SPRAckResponse)
                        {
                            // WaitTime is set to -1 before waitEvent is set, so SendCommand sees
                            // the end of its WAIT loop when it wakes; the segment and response
                            // events are cleared so a signal left from an earlier exchange cannot
                            // satisfy GetResponse for this one.
                            WaitTime = -1;

                            segmentEvent.Reset();
                            responseEvent.Reset();

                            waitEvent.Set();
                            ackEvent.Set();
                            Logger.Log(LogLevel.INFO, "ReadHostPort - ACK Read");
                        }
                        else if (rsp is SPRNackResponse)
                        {
                            // Only logged: no event is set, so a waiting SendCommand keeps waiting
                            // and times out unless another frame arrives.
                            Logger.Log(LogLevel.EXCEPTION, "ReadHostPort - NACK Received");
                            // no way to let app layer know about this

                        }
                        else if (rsp is SPRWaitResponse)
                        {
                            Logger.Log(LogLevel.DEBUG, "ReadHostPort - Wait Received " + ((SPRWaitResponse)rsp).WaitTime);
                            // The WAIT value is multiplied by 1000 and becomes SendCommand's next
                            // timeout, so WAIT 5 gives 5000 ms; waitEvent is set without ackEvent.
                            WaitTime = ((SPRWaitResponse)rsp).WaitTime * 1000;
                            waitEvent.Set();
                        }
                        else
                        {
                            // Every other frame type (RESPONSE, FILL, ROLE, STAT, BIT) is handed
                            // over as the reply; for a segmented FILL or ROLE this is normally the
                            // combined result of all segments.
                            Response = rsp;
                            responseEvent.Set();

                            Logger.Log(LogLevel.INFO, "ReadHostPort - Response Received, Type: " + rsp.GetType().ToString());
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Any exception, such as the RadioException ReadPort throws once the port
                        // closes, turns into a shutdown, and the cleared flag ends the loop.
                        ShutdownCommunications("ReadHostPort - Thread Exiting, " + ex.Message);
                    }
                } // while isOpen
            } // try
            finally
            {
                Logger.Log(LogLevel.DEBUG, ">>> ReadHostPort Thread on " + thisHPortName + " Terminated.");
            }
        }

        /// <summary>
        /// Attempts to continually read the Radio Status port for responses from the radio.
        ///   - Only handles stat responses (async status messages) that are sent by the radio
        /// </summary>
        private void ReadAsyncStatusPort()
        {
            String thisAPortName = asyncStatusPort.PortName;

            try
            {
                Logger.Log(LogLevel.DEBUG, "ReadAsyncStatusPort - Started on " + asyncStatusPort.PortName);
                SPRResponse rsp = invalidResponse;

                // An infinite read timeout lets the thread wait any length of time between status
                // frames; it leaves the read only when data arrives or the read fails.
                asyncStatusPort.ReadTimeout = Timeout.Infinite;
                while (asyncStatusPort.IsOpen && CommunicationOK)
                {
                    try
                    {
                        Logger.Log(LogLevel.INFO, "ReadAsyncStatusPort - Waiting for Async Status on " + asyncStatusPort.PortName);
                        // Frames from this port go through the same decoder; any ACK, NACK or OK
                        // it sends in reply is written to the host port.
                        rsp = ProcessResponse(asyncStatusPort, 0);
                        // Failed frames are only logged; the port is flushed only for ParseError,
                        // to realign on the next header.
                        if (rsp.ResponseOK() == false)
                        {
                            Logger.Log(LogLevel.ERROR, "***>>> ReadAsyncStatusPort - Response Error " + rsp.ResponseCode);
                            if (rsp.ResponseCode == ResponseCode.ParseError)
                            {
                                Logger.Log(LogLevel.ERROR, "***>>> ReadAsyncStatusPort - ParseError, Response: " + rsp.ResponseString);
                                //Get back in sync after a bad response from the radio
                                this.DiscardAllPendingData(asyncStatusPort);
                            }
                        }
                        else if (rsp is SPRStatResponse)
                        {
                            // The frame is copied and wrapped with its data and request type, then
                            // queued under asyncMsgLock; events are raised later by
                            // ProcessAsyncStatusMessages, so this thread returns to reading at
                            // once.
                            SPRStatResponse statRsp = new SPRStatResponse(rsp as SPRStatResponse);
                            RadioStatusEventArgs statusResponse = new RadioStatusEventArgs(statRsp.Data, statRsp.RequestType);
                            lock (asyncMsgLock)
                            {
                                asyncStatusMessages.Add(statusResponse);
                            }
                            Logger.Log(LogLevel.INFO, "ReadAsyncStatusPort - Async " + statusResponse.StatusType + "received");

                        }
                        else if (rsp is SPRNackResponse)
                        {
                            // A NACK on this port ends communication and raises CommsFailure.
                            ShutdownCommunications(">>> ReadAsyncStatusPort Thread Exiting, Nack sent by radio");
                        }
                        else
                        {
                            // Other OK frames are logged and dropped.
                            Logger.Log(LogLevel.ERROR, ">>> ReadAsyncStatusPort - Finished with bad response " + rsp.ResponseCode + ", " + rsp.ResponseString);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions end the loop through ShutdownCommunications, as in
                        // ReadHostPort.
                        ShutdownCommunications(">>> ReadAsyncStatusPort Thread Exiting, " + ex.Message);
                    }
                } //while port is open
            } //try
            finally
            {
                Logger.Log(LogLevel.DEBUG, ">>> ReadAsyncStatusPort on " + thisAPortName + " Terminated.");
            }
        }



        /// <summary>
        /// Pulls a received message out of the list that gets populated by the ReadAsyncStatusPort.
        /// Checks certain Stat Messages with a history, so we can eat some of them since they don't 
        /// represent a change in radio status.
        /// </summary>
        private void ProcessAsyncStatusMessages()
        {
            //Get around WBSProblemReport - SWRS Issue #DM20113
            //every 60th radio status update of battery status we don't send it event listers
            int battFreq = 60;
            // With the counter starting at 60, the first battery frame is checked and the counter
            // reset to 0, so frames 1, 61, 121 and so on are checked; a checked frame is forwarded
            // only if valid and its level differs from currBatt, which starts at 101, so the first
            // valid reading is forwarded unless it equals 101.
            int currBatt = 101;

            // Last forwarded RX/TX states; an info frame is forwarded only when either differs, so
            // a first info frame reporting both false is not forwarded.
            bool gpsRxStatus = false;
            bool gpsTxStatus = false;

            //Lists for storing and copying messages
            List<RadioStatusEventArgs> msgs = new List<RadioStatusEventArgs>();

            Logger.Log(LogLevel.DEBUG, "ProcessAsyncStatusMessages - Started");

            try
            {
                // The loop outlives CommunicationOK while messages remain queued, so frames read
                // before a shutdown are still handled.
                while ((CommunicationOK == true) || (asyncStatusMessages.Count > 0))
                {
                    try
                    {
                        if (asyncStatusMessages.Count > 0)
                        {
                            //Swap out the locks as quickly as possible and process messages outside of locked block
                            lock (asyncMsgLock)
                            {
                                // Copying and clearing under asyncMsgLock keeps the lock short;
                                // handlers run on the private copy while the reader keeps queuing.
                                msgs.AddRange(asyncStatusMessages);
                                asyncStatusMessages.Clear();
                            }
                            // Holding radioStatusLock during dispatch blocks subscription changes
                            // until the batch is done; when nobody is subscribed the batch is
                            // cleared without being sent.
                            lock (radioStatusLock)
                            {
                                // only send off messages to GUI if event handlers have been registered
                                if (radioStatusUpdate != null)
                                {
                                    foreach(RadioStatusEventArgs statusResp in msgs)
                                    {
                                        //intercept battery status responses and based on the new frequency rule.
                                        if(statusResp.StatusType.Equals(StatusRequestType.BatteryStatus))
                                        {
                                            battFreq++;

                                            //once every 60 battery updates we check the battery level
                                            if( battFreq >= 60)
                                            {
                                                battFreq = 0;

                                                BatteryStatusResponse batStatus = new BatteryStatusResponse(statusResp.StatusResponse);
                                                if (!batStatus.IsValid() && statusResp.StatusResponse != null) Logger.Log(LogLevel.WARNING, "ProcessAsyncStatusMessages - Invalid " + statusResp.StatusType + " Response: " + statusResp.StatusResponse.InnerXml);

                                                if(batStatus.IsValid() && currBatt != (batStatus.GetBatteryLevel()))
                                                {
                                                    currBatt = batStatus.GetBatteryLevel();
                                                    
                                                    //Fire message
                                                    this.OnRadioStatusUpdate(statusResp);
                                                    Logger.Log(LogLevel.INFO, "ProcessAsyncStatusMessages - " + statusResp.StatusType + " Processed");
                                                }
                                            }
                                        }
                                        //intercept info status responses and check for duplicates
                                        else if (statusResp.StatusType.Equals(StatusRequestType.InfoStatus))
                                        {
                                            InfoStatusResponse infoStatus = new InfoStatusResponse(statusResp.StatusResponse);
                                            if (!infoStatus.IsValid() && statusResp.StatusResponse != null) Logger.Log(LogLevel.WARNING, "ProcessAsyncStatusMessages - Invalid " + statusResp.StatusType + " Response: " + statusResp.StatusResponse.InnerXml);

                                            if ((infoStatus.IsValid() && (gpsRxStatus != infoStatus.RxStatus || gpsTxStatus != infoStatus.TxStatus)))
                                            {
                                                gpsRxStatus = infoStatus.RxStatus;
                                                gpsTxStatus = infoStatus.TxStatus;

                                                //Fire message
                                                this.OnRadioStatusUpdate(statusResp);
                                                Logger.Log(LogLevel.INFO, "ProcessAsyncStatusMessages - RX/TX " + statusResp.StatusType + " Processed");
                                            }
                                        }
                                        else
                                        {
                                            //Fire message
                                            this.OnRadioStatusUpdate(statusResp);
                                            Logger.Log(LogLevel.INFO, "ProcessAsyncStatusMessages - " + statusResp.StatusType + " Processed");
                                        }
                                    }//foreach()
                                }//if
                                msgs.Clear();
                            } 
                        }
                        else
                        {
                            // Polls the queue every 200 ms while it is empty.
                            Thread.Sleep(200);
                        }
                    }
                    catch (ThreadAbortException tae)
                    {
                        // The runtime raises ThreadAbortException again at the end of this catch,
                        // so an abort from ClosePorts still ends the thread after logging.
                        Logger.Log(LogLevel.DEBUG, ">>> ProcessAsyncStatusMessages Thread terminating due to exception: " + tae.Message);
                    }
                    catch (Exception exc)
                    {
                        // Other exceptions are logged and the loop keeps running.
                        Logger.Log(LogLevel.DEBUG, "### ProcessAsyncStatusMessages exception: " + exc.Message + " " + exc.StackTrace);
                    }
                }
            }
            finally
            {
                Logger.Log(LogLevel.DEBUG, ">>> ProcessAsyncStatusMessages Thread Terminated");
            }
        }

        /// <summary>
        /// Handles multiple segmented responses, but is not called recursively even if many segments are returned from the radio.
        /// </summary>
        /// <param name="command"></param>
        private void SendCommand(SPRCommand command, int minTimeout)
        {
            Byte[] msg = null;
            Boolean lastSegment = false;
            int wait, length, dlProgress;
            string tDisplay;

            while (!lastSegment)
            {
                bool moreWaitsToCome = true;
                // Every segment starts with the caller's minimum timeout; WAIT frames may change
                // it for that segment only.
                wait = minTimeout;

                length = 0;
                msg = command.GetNextSegment(ref lastSegment, ref length);
                // Published for the reader thread, which needs it to know whether an ACK frame
                // carries four extra bytes.
                ackPayloadNeeded = command.AckPayloadNeeded;
  
                //Download Progress event
                if ((command.Type == TypeCodes.FIRM) && (radioFirmwareDownloadUpdate != null) && ((command.SequenceNumber == 3) || (command.SequenceNumber % 25 == 1)))
                {
                    // Progress goes out for sequence 3 and each sequence with remainder 1 mod 25
                    // (1, 26, 51, …); the percent uses long arithmetic, so position × 100 does not
                    // overflow Int32 for payloads above about 21 MB: position 50,000 of 200,000
                    // gives 25.
                    dlProgress = Convert.ToInt32((command.PayloadPosition * 100L) / command.PayloadLength);
                    tDisplay =  String.Format("{0}", dlProgress);
                    // Raised synchronously on the sending thread while processLock is held.
                    radioFirmwareDownloadUpdate(this, new RadioFirmwareDownloadEventArgs(tDisplay, ProgressReportType.percentComplete));
                }

                //Data to be sent
                waitEvent.Reset();
                // Both events, waitEvent just above included, are cleared before the write;
                // cleared after it, an ACK that arrived quickly would be erased and the wait would
                // time out.
                ackEvent.Reset();

                //Lock the writting of the host port so only one write can happen at a time!
                WritePort(hostControlPort, msg, 0, length);
                if (command.Type == TypeCodes.FIRM) Logger.Log(LogLevel.DEBUG, "Sent packet # " + command.SequenceNumber);
                     
                msg = null;
                Logger.Log(LogLevel.INFO, "SendCommand - " + command.Type.ToString() + " waiting for Host port ACK/WAIT: " + wait);
                // Each WAIT frame restarts the wait with the radio's time, e.g. minTimeout 10000
                // then WAIT 30 gives 30000 ms; a WAIT of 0 leaves a zero timeout that fails at
                // once unless another frame has already arrived; WaitTime below zero (ACK, error
                // or shutdown) ends the loop.
                while (moreWaitsToCome) //We might receive multiple waits before we get an ack!
                {
                    if (!waitEvent.WaitOne(wait, false))
                    {
                        Logger.Log(LogLevel.EXCEPTION, "***>>> "+ Resources.NoResponseErrorMessage + ", " + Resources.NoWaitErrorMessage + " waitTime: " + wait + " Command.Type: " + command.Type);
                        // PollForGpsStatus recognises a timeout it can skip by this message text,
                        // together with the NoAck and NoResponse messages.
                        throw new RadioException(Severity.FATAL, Resources.NoWaitErrorMessage);
                    }
                    else
                    {
                        if (WaitTime < 0)
                        {
                            moreWaitsToCome = false;
                        }
                        else
                        {
                            Logger.Log(LogLevel.DEBUG, "SendCommand - " + command.Type.ToString() + " WAIT received, currentWait " + wait + " newWait " + WaitTime);
                            wait = WaitTime;
                            // Cleared after reading WaitTime so the next WAIT or ACK must signal
                            // again.
                            waitEvent.Reset();

                            //Download Progress event
                            if ((command.Type == TypeCodes.FIRM) && (radioFirmwareDownloadUpdate != null))
                            {
                                tDisplay = String.Format("{0} ", wait);
                                // During a WAIT the progress event carries the new wait in
                                // milliseconds.
                                radioFirmwareDownloadUpdate(this, new RadioFirmwareDownloadEventArgs(tDisplay, ProgressReportType.waiting));
                            }
                        }
                    }
                }

                //And ACK!
                if (!ackEvent.WaitOne(minTimeout, false))
                {
                    // Reached only when the ACK wait times out; that wait usually returns at once
                    // because the ACK that ended the WAIT loop also set ackEvent, and error and
                    // shutdown paths set it too, sending the command on to GetResponse.
                    Logger.Log(LogLevel.EXCEPTION, Resources.NoAckErrorMessage);
                    throw new RadioException(Severity.FATAL, Resources.NoAckErrorMessage);
                }
            }

            //Here without Errors!?
            Logger.Log(LogLevel.INFO, "SendCommand - " + command.Type.ToString() + " ACK received");

            //Download Progress event
            if ((command.Type == TypeCodes.FIRM) && (radioFirmwareDownloadUpdate != null))
            {
                // The completion event carries the time of day in the long time pattern, not a
                // percentage.
                tDisplay = String.Format("{0} ", DateTime.Now.ToString("T"));
                radioFirmwareDownloadUpdate(this, new RadioFirmwareDownloadEventArgs(tDisplay, ProgressReportType.complete));
                Logger.Log(LogLevel.WARNING, "SendCommand - " + command.Type.ToString() + " DONE");
            }
        }

        /// <summary>
        /// Sends an ACK back to the radio
        /// </summary>
        private void SendAck(RadioType radioType, TypeCodes typeCode, short sequenceNum)
        {
            // Writes a complete ACK frame for the given type and sequence to the host port without
            // waiting; called from inside ProcessResponse on whichever reader thread received the
            // segment.
            SPRAckCommand ack = new SPRAckCommand(radioType, typeCode, sequenceNum);
            byte[] msg = ack.NextMessage();
            WritePort(hostControlPort, msg, 0, msg.Length);
        }

        /// <summary>
        /// Sends a Nack back to the radio
        /// </summary>
        private void SendNack(RadioType radioType, TypeCodes typeCode)
        {
            // The NACK frame carries no sequence number; ProcessResponse passes the type code of
            // the rejected frame.
            SPRNackCommand nack = new SPRNackCommand(radioType, typeCode);
            byte[] msg = nack.NextMessage();
            WritePort(hostControlPort, msg, 0, msg.Length);
        }

        private void SendResponse(RadioType radioType, SPRResponse response)
        {
            Boolean lastSegment = false;
            int length = 0;
            // Builds a response-type command with the given code and writes its first segment
            // only; used to confirm the last segment of a FILL or ROLE reply with OK.
            SPRCommand cmd = CommandFactory.CreateResponseCmd(radioType, response.ResponseCode);
            byte[] msg = cmd.GetNextSegment(ref lastSegment, ref length);
            WritePort(hostControlPort, msg, 0, length);
        }

        private SPRResponse GetResponse(SPRCommand command, int minTimeout)
        {
            SPRResponse response = invalidResponse;
            Logger.Log(LogLevel.INFO, "GetResponse - Waiting for response to " + command.Type.ToString());
            int timeWaited = minTimeout;

            // UPLD replies arrive in segments, so it needs segment progress before the final
            // response; other commands wait for one response signal.
            if (command.Type == TypeCodes.UPLD)
                WaitForMultiSegmentResponse(timeWaited);
            else
                WaitForSingleSegmentResponse(timeWaited);

            Logger.Log(LogLevel.INFO, "GetResponse - " + command.Type.ToString() + " response returned");
            // The reply is read from Response after the event, not passed through the wait;
            // responseEvent is not cleared here but by the next ACK in ReadHostPort.
            response = Response;

            return response;
        }

        private void WaitForMultiSegmentResponse(int timeToWait)
        {
            // The first segment must arrive within timeToWait; segmentEvent is then cleared so
            // each later round needs a fresh segment.
            if (!segmentEvent.WaitOne(timeToWait, false))
            {
                Logger.Log(LogLevel.EXCEPTION, "***>>> WaitForMultiSegmentResponse " + Resources.NoResponseErrorMessage + ", " + Resources.NoWaitErrorMessage + " waitTime: " + timeToWait);
                throw new RadioException(Severity.FATAL, Resources.NoResponseErrorMessage);
            }
            segmentEvent.Reset();
            // After the first segment, this waits in 10-second rounds, each needing a further
            // segment, until the whole reply is signalled.
            if (!responseEvent.WaitOne(ResponseTimeout, false))
            {
                Logger.Log(LogLevel.DEBUG, ">>> WaitForMultiSegmentResponse - responseEvent timed out. " + ResponseTimeout + " calling recursively.... ");
                // Each round without a final response adds one recursion level, so a long reply
                // deepens the call stack by one frame per 10 s round; error and shutdown paths set
                // both events and end it.
                this.WaitForMultiSegmentResponse(timeToWait);
            }
        }

        private void WaitForSingleSegmentResponse(int timeToWait)
        {
            // Throws a FATAL RadioException with NoResponseErrorMessage, which PollForGpsStatus
            // treats as a skipped poll.
            if (!responseEvent.WaitOne(timeToWait, false))
            {
                Logger.Log(LogLevel.EXCEPTION,"***>>> WaitForSingleSegmentResponse "+ Resources.NoResponseErrorMessage + ", " + Resources.NoWaitErrorMessage + " waitTime: " + timeToWait);
                throw new RadioException(Severity.FATAL, Resources.NoResponseErrorMessage);
            }
        }

        /// <summary>
        /// Handles multiple segmented responses, but is recursively called with segmented responses.
        /// Normalized to handle the logging on different devices
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        private SPRResponse ProcessResponse(SerialPort port, short currentSeqNum)
        {
            Byte[] msg = new Byte[8]; 
            Int16[] header = new Int16[4]; 
            Byte[] respBuffer = new Byte[1];
            SPRResponse response = invalidResponse;
            SPRResponse ackResponse;

            RadioType currentRadioType;

            // The radio type used in frames sent back depends on the port: on a leader-radio
            // platform a port named exactly COM3 gets LeaderRadio, any other port TeamRadio.
            if (PlatformDetector.IsLeaderRadioPlatform)
            {
                if (port.PortName == "COM3")
                {
                    currentRadioType = RadioType.LeaderRadio;
                }
                else
                {
                    currentRadioType = RadioType.TeamRadio;
                }
            }
            else
            {
                currentRadioType = RadioType.TeamRadio;
            }

            
            // Blocks until all eight header bytes arrive; a read failure throws a FATAL
            // RadioException to the reader loop.
            msg = ReadPort(port, HeaderBytes); 
            System.Buffer.BlockCopy(msg, 0, header, 0, HeaderBytes);

            Logger.Log(LogLevel.DEBUG, "ProcessResponse - ("+port.PortName+") - Received " + ((TypeCodes)header[0]).ToString() + ", length " + header[1]); 

            // Each case must consume exactly its frame's remaining bytes, or the next header is
            // read from the middle of a payload.
            switch( header[0] )
            {
                case 0: //ACK
                    // The shared flag set by SendCommand decides whether this ACK carries four
                    // more bytes; the sequence number in the last two is only logged.
                    if( this.ackPayloadNeeded )
                    {
                        msg = this.ReadPort(port, 4); //Need two more bytes, Arg! - STILL?
                        int ackSeq = System.BitConverter.ToUInt16(msg, 2);
                        Logger.Log(LogLevel.DEBUG, "ACK received, sequence number = " + ackSeq);
                    }

                    response = new SPRAckResponse();
                    Logger.Log(LogLevel.INFO, "ProcessResponse - ACK - " + response.ResponseCode);

                    break;
               
                case 1: //RESPONSE, single message, not segmented
                    
                    Logger.Log(LogLevel.INFO, "RESP - Size: " + header[1]);
                    // header[1] is the payload length; SPRResponse parses the bytes itself.
                    msg = ReadPort(port, header[1]);
                    response = new SPRResponse(msg);

                    break;

                case 2: //WAIT
                    
                    Int16 sprWaitTime = 0;
                    Byte[] sprWaitBytes = new Byte[2]; 
                    // WAIT reads four bytes whatever header[1] says; the first two hold the Int16
                    // wait value and the others are ignored.
                    msg = ReadPort(port, 4); //Need two more bytes, Arg!
                    System.Buffer.BlockCopy(msg, 0, sprWaitBytes, 0, 2);
                    sprWaitTime = System.BitConverter.ToInt16(sprWaitBytes, 0);
                    response = new SPRWaitResponse(sprWaitTime);

                    Logger.Log(LogLevel.DEBUG, "ProcessResponse - WAIT - WaitTime: " + ((SPRWaitResponse)response).WaitTime);

                    break;

                case 3: //NACK
                    // A NACK is the header alone; nothing more is read.
                    response = new SPRNackResponse();
                    Logger.Log(LogLevel.DEBUG, "NACK -");
                    break;

                case 16://FILL
                    
                    Int16 sprSeqNum = 0;
                    msg = ReadPort(port, 2); //Sequence number
                    Byte[] sprSeqBytes = new Byte[2]; 
                    System.Buffer.BlockCopy(msg, 0, sprSeqBytes, 0, 2);
                    sprSeqNum = System.BitConverter.ToInt16(sprSeqBytes, 0);
                    Logger.Log(LogLevel.INFO, "ProcessResponse - FILL seqNum " + sprSeqNum);
                    // A FILL segment is accepted only if its number is one above the previous one:
                    // 1 at top level, then 2, 3 and so on as the recursion passes the last
                    // accepted number down.
                    if( sprSeqNum == (currentSeqNum+1) )
                    {
                        // The length field counts the two sequence bytes, so header[1] = 100 gives
                        // 98 bytes of data.
                        int fillLength = header[1] - 2; //minus two bytes for seq
                        Logger.Log(LogLevel.INFO, "ProcessResponse - FILL Reading data for seqNum " + sprSeqNum + " length: " + fillLength);

                        msg = ReadPort(port, fillLength);
                        //We need to ACK this ASAP so we can let the radio know we're ready for another packet!
                        this.SendAck(currentRadioType, TypeCodes.FILL, sprSeqNum);

                        // A full-size segment (header[1] of 4088 or more) means more follow: its
                        // data is kept as text, segmentEvent tells WaitForMultiSegmentResponse
                        // that progress was made, and the next frame is read recursively; a
                        // shorter one ends the chain.
                        if( header[1] >= MaxPayload )
                        {
                            //We can gather the resonse and return it up the chain
                            StringBuilder sprStrBuilder = new StringBuilder();
                            try 
                            {
                                sprStrBuilder.Append(System.Text.Encoding.UTF8.GetChars(msg));
                            }
                            catch( System.FormatException fex )
                            {
                                Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException on FILL(1) seqNum " + sprSeqNum);
                                Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException " + fex.Message + " " + msg);
                            }
                            // This is for the response waiting thread
                            this.segmentEvent.Set();

                            //Discard responses that aren't next in line and resend frames until I get the correct one
                            Logger.Log(LogLevel.INFO, "ProcessResponse - Get next FILL sequence ");
                            bool foundIt = false;
                            int retryCount = 0;
                            int maxRetries = 3;
                            // Frames other than FILL or NACK arriving in between are dropped,
                            // three in all: retryCount reaches 1 and 2 with retries, the third
                            // stops the loop and that unrelated frame is returned; a NACK is
                            // returned as is.
                            while(!foundIt)
                            {
                                response = this.ProcessResponse( port, sprSeqNum );
                                Logger.Log(LogLevel.INFO, "ProcessResponse - Returned with next FILL sequence "+response.GetType());

                                // NACK
                                if( response is SPRNackResponse )
                                {
                                    foundIt = true;
                                    Logger.Log(LogLevel.ERROR, "ProcessResponse - ERROR, FILL received NACK"+response.ResponseCode+", "+response.ResponseString);
                                }
                                // FILL RESPONSE
                                else if( response is SPRFillResponse)
                                {
                                    foundIt = true;
                                    currentSeqNum = sprSeqNum;

                                    try
                                    {
                                        // The recursive call already combined every later segment,
                                        // so appending it completes the text from this segment to
                                        // the last.
                                        sprStrBuilder.Append(response.ResponseString);
                                    }
                                    catch( System.FormatException fex )
                                    {
                                        Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException on FILL(2) seqNum " + sprSeqNum);
                                        Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException " + fex.Message + " " + response.ResponseString);
                                    }
                                    // The combined text becomes one SPRFillResponse, which is what
                                    // ReadHostPort stores for GetResponse.
                                    response = new SPRFillResponse(sprStrBuilder.ToString());
                                    Logger.Log(LogLevel.INFO, "ProcessResponse - Retrieved FILL response for seqNum " + sprSeqNum + " " + response.ResponseCode);
                                }
                                else
                                {
                                    //we got the wrong response, next seq
                                    if( ++retryCount < maxRetries )
                                    {
                                        Logger.Log(LogLevel.DEBUG, "ProcessResponse.Fll - Retry other response next seq " + sprSeqNum + ", current seq " + currentSeqNum + " , retry count " + retryCount + " " + response.GetType());
                                        foundIt = false;
                                    }
                                    else
                                    {
                                        Logger.Log(LogLevel.DEBUG, "ProcessResponse.Fill - Retry failed other response next seqnum " + sprSeqNum + ", current seq " + currentSeqNum + ", retry count " + retryCount);
                                        foundIt = true;
                                        //fail out
                                    }
                                }
                            } // foundIt
                        }
                        else // We don't need to segment!
                        {
                            // Let the other thread know about the response
                            this.segmentEvent.Set();
                            // Only the final segment gets an OK response frame in addition to its
                            // ACK; full segments get the ACK alone.
                            response = new SPRFillResponse(msg);

                            SPRResponse ok = new SPRResponse();
                            ok.ResponseCode = ResponseCode.OK;
                            this.SendResponse(currentRadioType, ok);

                            Logger.Log(LogLevel.INFO, "ProcessResponse - FILL processed next seqNum " + sprSeqNum);
                        }
                    } // if seq matches
                    else //We discard the data to get past this bad packet
                    {
                        // An out-of-order segment's data is read and dropped to keep the stream
                        // aligned; both events are set so a waiting GetResponse returns, and a
                        // NACK goes back with the FILL type code.
                        Logger.Log(LogLevel.DEBUG, "Fill - next sequencenumber is BAD " + sprSeqNum + ", current seqnumber " + currentSeqNum + " throwing away bytes: " + (header[1] - 2));
                        //discard rest of payload
                        ReadPort(port, header[1] - 2);

                        //Cross your fingers and hope for the best: incase responseRecieved event is waiting
                        this.segmentEvent.Set();
                        this.responseEvent.Set();

                        this.SendNack(currentRadioType, (TypeCodes)header[0]);

                        //Return bad response
                        response = new SPRNackResponse();
                        Logger.Log(LogLevel.DEBUG, "FILL NACK processed " + response.ResponseCode + ", " + response.ResponseString);
                    }
                    break;

                case 21: //ROLE RESPONSE, Segmented, but only app-layer knows to look at port listening

                    short roleSeqNum = 0;
                    msg = ReadPort(port, 2); //Sequence number
                    Byte[] roleSeqBytes = new Byte[2]; 
                    System.Buffer.BlockCopy(msg, 0, roleSeqBytes, 0, 2);
                    roleSeqNum = System.BitConverter.ToInt16(roleSeqBytes, 0);
                    // ROLE uses the same numbering and length rule as FILL.
                    if( roleSeqNum == (currentSeqNum+1) )
                    {
                        // Read payload as bytes
                        msg = ReadPort(port, header[1]-2);
                        SendAck(currentRadioType, TypeCodes.ROLE, roleSeqNum);

                        // A full ROLE segment reads the next frame once, with no retry loop; any
                        // result other than NACK has its ResponseString appended to the text so
                        // far.
                        if( header[1] >= MaxPayload )
                        {
                            //We can gather the resonse and return it up the chain
                            StringBuilder roleReceived = new StringBuilder();
                            try
                            {
                                //Convert from bytes to characters and then convert back to a string when done
                                roleReceived.Append(System.Text.Encoding.UTF8.GetChars(msg));
                            }
                            catch( System.FormatException fex )
                            {
                                Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException on ROLE seqNum " + roleSeqNum);
                                Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException " + fex.Message + " " + msg);
                            }
                            this.segmentEvent.Set();

                            // process response
                            response = ProcessResponse(port, roleSeqNum);
                            Logger.Log(LogLevel.INFO, "ProcessResponse - Retrieved ROLE response for seqNum " + roleSeqNum + " " + response.ResponseCode);
                            if( response is SPRNackResponse)
                            {
                                Logger.Log(LogLevel.EXCEPTION, "ROLE - ERROR, NACK received"+response.ResponseCode+", "+response.ResponseString);
                            }
                            else
                            {
                                try
                                {
                                    //Append message payload string onto string builder
                                    roleReceived.Append(response.ResponseString);
                                }
                                catch( System.FormatException fex )
                                {
                                    Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException on ROLE2 seqNum " + roleSeqNum);
                                    Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException " + fex.Message + " " + response.ResponseString);
                                }
                                response = new SPRRoleResponse(roleReceived.ToString());
                                Logger.Log(LogLevel.INFO, "ROLE - ResponseCode: " + response.ResponseCode + ", " + response.ResponseString);
                            }
                        }
                        else // We don't need to segment!
                        {
                            //Let the other thread know about the response
                            this.segmentEvent.Set();

                            // The final segment is confirmed with an OK response frame after its
                            // ACK.
                            response = new SPRRoleResponse(msg);

                            ackResponse = new SPRResponse();
                            ackResponse.ResponseCode = ResponseCode.OK;
                            this.SendResponse(currentRadioType, ackResponse);

                            if(roleSeqNum == 1)
                            {
                                Logger.Log(LogLevel.INFO, "ROLE - ResponseCode:: " + response.ResponseCode + ", " + response.ResponseString);
                            }
                        }
                    } // if seq matches
                    else //We discard the data to get past this bad packet
                    {
                        // Unlike FILL, a bad ROLE sequence sets no events; the data is drained and
                        // a NACK sent back.
                        Logger.Log(LogLevel.DEBUG, "ProcessResponse - ROLE - seqNum is BAD " + roleSeqNum + " throwing away bytes: " + (header[1] - 2));
                        //discard rest of payload
                        ReadPort(port, header[1] - 2);

                        //Send nack
                        SendNack(currentRadioType, (TypeCodes)header[0]);

                        //Return bad response
                        response = new SPRNackResponse();
                        Logger.Log(LogLevel.EXCEPTION, ">>> ProcessResponse - ROLE - Bad Response: " + response.ResponseCode );

                    }
                    break;

                case 35: //STAT
                    Logger.Log(LogLevel.INFO, "STAT - Size: " + header[1]);
                    msg = ReadPort(port, header[1]);

                    try
                    {
                        // When the status payload fails to parse, a net_change status whose
                        // net_name text is longer than 20 characters is cut to its first 20 and
                        // parsed again.
                        response = new SPRStatResponse(msg);

                        if (response.ResponseCode == ResponseCode.ParseError)
                        {
                            String respString = response.ResponseString;
                            
                            int i = respString.IndexOf("<status><request type=\"net_change\"/><net_name>");
                            int j = respString.IndexOf("</net_name>");

                            if (i > 0 && j > 0)
                            {
                                // k is the name length: with the 46-character marker at i = 10 and
                                // the closing tag at j = 100, k = 100 − 10 − 46 = 44, so the text
                                // keeps everything up to the marker plus 20 name characters, then
                                // everything from the closing tag on.
                                int k = j - i - "<status><request type=\"net_change\"/><net_name>".Length;
                                if (k > 20)
                                {
                                    StringBuilder sb = new StringBuilder();

                                    try
                                    {
                                        sb.Append(respString.Substring(0, i + "<status><request type=\"net_change\"/><net_name>".Length + 20));
                                        sb.Append(respString.Substring(j, respString.Length - j));
                                    }
                                    catch (System.FormatException fex)
                                    {
                                        Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException on netChange ");
                                        Logger.Log(LogLevel.EXCEPTION, "@@@>>> ProcessResponse - FormatException " + fex.Message);
                                    }

                                    // The trimmed text is encoded back to UTF-8 bytes and parsed
                                    // into a new SPRStatResponse; if the name was 20 characters or
                                    // shorter, the ParseError result stands.
                                    response = new SPRStatResponse(System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Log(LogLevel.DEBUG, "ProcessResponse - STAT Exception while creating SPRStatResponse " + e.Message);
                        // Logs and rethrows, so the reader thread's catch shuts communication
                        // down.
                        throw e;
                    }

                        Logger.Log(LogLevel.INFO, "ProcessResponse - STAT ResponseCode: " + response.ResponseCode + ", " + port.PortName + ", "   + response.ResponseString);

                    break;

                case 37: //BIT
                    msg = ReadPort(port, header[1]);
                    // BIT frames are parsed from their full payload and returned as the reply.
                    response = new SPRBitResponse(msg);
                    Logger.Log(LogLevel.INFO, "BIT  - ResponseCode: " + response.ResponseCode + ", " + response.ResponseString);
                    break;

                case 49: //SA
                case 52: //EXT_SA

                    msg = ReadPort(port, header[1]);
                    // SA and EXT_SA frames share one response type.
                    response = new SPRSAResponse(msg);
                    Logger.Log(LogLevel.INFO, "SA/EXT_SA - ResponseCode: " + response.ResponseCode + ", " + response.ResponseString);

                    break;

                // HSTAT and unknown types leave their payload unread and return invalidResponse;
                // on the host port, ReadHostPort then flushes the input to realign.
                case 36: //HSTAT
                default:

                    Logger.Log(LogLevel.EXCEPTION, "??? ProcessResponse - Unknown Command from radio, OutOfSync: " + header[0] + ", length " + header[1] );
                    response = invalidResponse;

                    break;
            }

            return response;
        }

        /// <summary>
        /// Read all the data at the port that is available, or timeout.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        private byte[] ReadPort(SerialPort port, int numBytes)
        {
            // Loops because SerialPort.Read may return fewer bytes than asked; each pass reads
            // into the unfilled tail, e.g. 8 asked, 5 then 3 read.
            int bytesRead = 0;
            int bytesleft = numBytes;
            // A count of 0 returns an empty array without reading; a negative count makes this
            // allocation throw OverflowException before any read.
            byte[] buffer = new byte[numBytes];
            Logger.Log(LogLevel.DEBUG, "Read buffer size = "+port.ReadBufferSize);
            // KEEP READING UNTIL WE'VE READ ALL NUM BYTES!!

            while(bytesleft > 0)
            {
                try
                {
                    // Read blocks until at least one byte is available or throws on timeout or a
                    // closed port; any failure becomes a FATAL RadioException naming the port.
                    bytesRead = port.Read(buffer, numBytes-bytesleft, bytesleft);
                    Logger.Log(LogLevel.DEBUG, "Bytes read = " + bytesRead + " data = " + BitConverter.ToString(buffer));
                }
                catch (Exception excep)
                {
                    Logger.Log(LogLevel.EXCEPTION, "ReadPort - " + Resources.DataReadErrorMessage + " " + port.PortName + " numBytes: " + numBytes + " " + excep.Message);
                    throw new RadioException(Severity.FATAL, Resources.DataReadErrorMessage+" "+port.PortName, excep);
                }

                bytesleft -= bytesRead;
            }

            return buffer;
        }

        private void WritePort(SerialPort port, Byte[] buffer, int offset, int numBytes)
        {
            try
            {
                // Every caller passes hostControlPort, so this lock serializes all host writes
                // from the sending and reader threads.
                lock (writeHostPortLock)
                {
                    //Discard all currently buffered data so we are starting over!
                    port.DiscardOutBuffer();
                    port.Write(buffer, offset, numBytes);
                }
            }
            catch (Exception excep)
            {
                // Write failures are logged and wrapped as a FATAL RadioException; inside
                // ProcessResponse this reaches the reader loop, which shuts communication down.
                Logger.Log(LogLevel.EXCEPTION, Resources.DataWriteErrorMessage + " " + port.PortName + " numBytes: " + numBytes + " " + excep.Message);
                throw new RadioException(Severity.FATAL, Resources.DataWriteErrorMessage, excep);
            }
        }

        /// <summary>
        /// This thread polls for the radio's GPS status every 3-6 seconds. 
        /// Updates for the GPS are passed up to other software via events.
        /// </summary>
        private void PollForGpsStatus()
        {
            int gpsDiscardCounter = 0;
            int delayCounter = 0;
            String hPortName = hostControlPort.PortName;
            RadioType currentRadioType;

            // Same port-name rule as ProcessResponse for choosing the radio type of the status
            // request.
            if (PlatformDetector.IsLeaderRadioPlatform)
            {
                if (hPortName == "COM3")
                {
                    currentRadioType = RadioType.LeaderRadio;
                }
                else
                {
                    currentRadioType = RadioType.TeamRadio;
                }
            }
            else
            {
                currentRadioType = RadioType.TeamRadio;
            }

            try
            {
                Logger.Log(LogLevel.DEBUG, "PollForGpsStatus - Started on " + hostControlPort.PortName);

                ConfigurationManager preferences = ConfigurationManager.GetInstance();

                string gpsRequestPolingInterval1 = preferences.GetPreferenceString(UserPreferences.GPS_REQUEST_POLLING_INTERVAL1, DefaultGpsPollInterval1.ToString());
                string gpsRequestPolingInterval2 = preferences.GetPreferenceString(UserPreferences.GPS_REQUEST_POLLING_INTERVAL2, DefaultGpsPollInterval2.ToString());

                int gpsPollInterval1 = DefaultGpsPollInterval1;
                int gpsPollInterval2 = DefaultGpsPollInterval2;

                // A preference that does not parse as an integer leaves the default in place.
                try
                {
                    gpsPollInterval1 = int.Parse(gpsRequestPolingInterval1);
                }
                catch (Exception)
                {
                    //Don't care
                }

                try
                {
                    gpsPollInterval2 = int.Parse(gpsRequestPolingInterval2);
                }
                catch (Exception)
                {
                    //Don't care
                }

                // One command object is reused for every poll; ResetCommand is called on it only
                // after a good reply.
                SPRCommand command = CommandFactory.CreateStatusCmd(currentRadioType, "now", "gps");

                //Give the application layer time to subscribe to our events before polling starts
                while (CommunicationOK == true && delayCounter <= GpsStartupMaxDelay)
                {
                    Thread.Sleep(GpsStartupStep);
                    delayCounter += GpsStartupStep;
                }

                Logger.Log(LogLevel.DEBUG, "PollForGpsStatus - Ready to ProcessCommand on " + hostControlPort.PortName + " " + hostControlPort.IsOpen + " " + CommunicationOK + " " + delayCounter);
                // Makes the invalid GPS event fire once per stretch with ProcessGPSStatus off; it
                // is cleared as soon as polling resumes.
                bool flag = false;
                // attempt to read
                while (hostControlPort.IsOpen == true && CommunicationOK == true)
                {
                    try
                    {
                        if (ProcessGPSStatus == false)
                        {
                            if (!flag)
                            {
                                flag = true;
                                Logger.Log(LogLevel.INFO, "PollForGpsStatus - ProcessGPSStatus:" + ProcessGPSStatus);

                                //Fire an event to app-layer to update the GPS UI data widgets
                                this.OnRadioStatusUpdate(new RadioStatusEventArgs(invalidResponse.Data, StatusRequestType.GPSStatus));
                            }                        
                            
                            // While disabled, the flag is rechecked every 500 ms.
                            Thread.Sleep(500);
                        }
                        else
                        {
                            flag = false;
                            Logger.Log(LogLevel.INFO, "PollForGpsStatus - gpsDiscardCounter " + gpsDiscardCounter);

                            // Goes through the same lock and timeouts as application commands, so
                            // a poll waits behind any command in progress.
                            SPRResponse response = ProcessCommand(command, STRQCmdResponseTimeout);

                            // A good reply resets the bad-reply count; with default intervals the
                            // next poll follows after 6000 ms with a good fix or 3000 ms
                            // otherwise.
                            if (response is SPRStatResponse && response.ResponseOK())
                            {    
                                gpsDiscardCounter = 0;
                                command.ResetCommand();             

                                GpsStatusResponse gpsResponse = new GpsStatusResponse(response.Data);

                                if (gpsResponse.IsValid())
                                {
                                    lock (radioStatusLock)
                                    {
                                        // Rechecked under the lock so no GPS event is raised once
                                        // communication has been shut down.
                                        if (CommunicationOK == true)
                                        {
                                            OnRadioStatusUpdate(new RadioStatusEventArgs(response.Data, StatusRequestType.GPSStatus));
                                            Logger.Log(LogLevel.INFO, "PollForGpsStatus - " + response.Data.InnerXml.ToString());
                                        }
                                    }                      

                                    Logger.Log(LogLevel.INFO, "PollForGpsStatus - GPS Status Processed");

                                    if (gpsResponse.IsGpsFixGood)
                                    {
                                        Thread.Sleep(gpsPollInterval2);
                                    }
                                    else
                                    {
                                        Thread.Sleep(gpsPollInterval1);
                                    }
                                }
                                else
                                {
                                    Thread.Sleep(gpsPollInterval1);
                                }
                            }//if (response is SPRStatResponse && response.ResponseOK())
                            else
                            {
                                //Update our counters checking for bad responses
                                if (gpsDiscardCounter++ >= 20)
                                {
                                    // The post-increment check sees 0 through 19 for the first 20
                                    // consecutive bad replies, and the 21st (count 20) shuts
                                    // communication down.
                                    ShutdownCommunications("### PollForGpsStatus - Too Many Bad GPS Responses received: " + response.ResponseCode);
                                }
                                else
                                {
                                    // Same realignment as ReadHostPort for a ParseError or Unknown
                                    // reply, including the invalidResponse returned when the flag
                                    // flipped to false mid-poll.
                                    if ((response.ResponseCode == ResponseCode.ParseError) || (response.ResponseCode == ResponseCode.Unknown))
                                    {
                                        Logger.Log(LogLevel.ERROR, "### ERROR ### PollForGpsStatus(" + hostControlPort.PortName + ") - Bad Response: " + response.ResponseString);
                                        //Get back in sync after a bad response from the radio
                                        DiscardAllPendingData(hostControlPort);

                                        //Don't leave blocking threads open!
                                        WaitTime = -1;
                                        waitEvent.Set();
                                        ackEvent.Set();
                                        responseEvent.Set();
                                        segmentEvent.Set();
                                    }
                                    Logger.Log(LogLevel.DEBUG, "### WARNING ### PollForGpsStatus - Discarding bad GPS status response " + gpsDiscardCounter);
                                    // The port is flushed again before the 3000 ms pause.
                                    DiscardAllPendingData(hostControlPort);
                                    Thread.Sleep(GpsRetryInterval);
                                }
                            }
                        }
                    }
                    catch (RadioException rex)
                    {
                        // Timeouts are matched by message text: the poll is skipped, an invalid
                        // GPS event is raised, the bad-reply count is unchanged and the next poll
                        // starts without a pause.
                        if (rex.Message == Resources.NoWaitErrorMessage ||
                            rex.Message == Resources.NoAckErrorMessage ||
                            rex.Message == Resources.NoResponseErrorMessage)
                        {
                            //we took too long, so let this one go.
                            Logger.Log(LogLevel.DEBUG, "### WARNING ### PollForGpsStatus - Did not receive STRQ GPS status response " + rex.Message);

                            //Fire an event to app-layer to update the GPS UI data widgets
                            this.OnRadioStatusUpdate(new RadioStatusEventArgs(invalidResponse.Data, StatusRequestType.GPSStatus));
                        }
                        else
                        {
                            // Any other RadioException, such as a read or write failure or a
                            // closed port, ends communication.
                            ShutdownCommunications("### PollForGpsStatus - RadioException, " + rex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        ShutdownCommunications("### ERROR ### PollForGpsStatus - Thread exception , " + ex.Message);
                    }
                } // while
            } // try
            finally
            {
                Logger.Log(LogLevel.DEBUG, ">>> PollForGpsStatus - " + hPortName + " Terminated, commOK:" + CommunicationOK + " DelayCounter:" + delayCounter + " ProcessGPSStatus:" + ProcessGPSStatus);
            }
        }

        /// <summary>
        /// Stupid, Stupid but necessary hardware and driver issue where the port doesn't clear
        /// when you open it. Particulary bad on the laptop where it has to be called on both
        /// ReadPort and WritePort functions to keep from corrupting data.
        /// </summary>
        /// <param name="port"></param>
        private void DiscardAllPendingData(SerialPort port)
        {
            // Takes at least 100 ms: one pause first, then ReadExisting and another pause for each
            // check that still finds bytes, so a line that keeps sending keeps it looping.
            Thread.Sleep(ThreadNapTime);
            while (port.BytesToRead != 0)
            {
                int bytes = port.BytesToRead;
                port.ReadExisting();
                Logger.Log(LogLevel.DEBUG, "DiscardingAllPendingData " + bytes + " bytes on port " + port.PortName);
                Thread.Sleep(ThreadNapTime);
            }
        }

        private void FireCommsFailureEvent(String errorMessage)
        {
            // Handlers run on the thread that detected the failure while commsFailureLock is held,
            // so subscription changes from other threads wait until they return.
            lock (commsFailureLock)
            {
                if (commsFailure != null) commsFailure(this, new EventArgs());
            }
        }

        /// <summary>
        /// this should be locked since multiple rcive threads can get this error in a SSPR situation.  
        /// 
        /// </summary>
        /// <param name="errorMsg"></param>
        public void ShutdownCommunications(String errorMsg)
        {
            // The unlocked check skips the lock once communication is already off; the second
            // check under commsOKLock lets exactly one caller clear the flag, so concurrent
            // failures on several threads report once.
            if (CommunicationOK)
            {
                bool shutdownNow = false;
                lock (commsOKLock)
                {
                    if (CommunicationOK)
                    {
                        shutdownNow = true;
                        CommunicationOK = false;
                    }
                }

                if (shutdownNow)
                {
                    Logger.Log(LogLevel.EXCEPTION, ">>>* ShutdownCommunications " + errorMsg);
                    //Don't leave blocking threads open!
                    WaitTime = -1;
                    // WaitTime -1 with all events set releases a thread blocked in ProcessCommand
                    // at once: its WAIT loop ends, the ACK wait passes and GetResponse returns the
                    // stored Response instead of a timeout.
                    waitEvent.Set();
                    ackEvent.Set();
                    responseEvent.Set();
                    segmentEvent.Set();
                    
                    // This method does not close the ports; ClosePorts does that.
                    FireCommsFailureEvent(errorMsg);
                }
            }
        }
    }
}
