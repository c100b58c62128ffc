/*
 * Drives a radio over two serial ports: a host control port that carries commands and their
 * replies, and an async status port on which the radio sends unsolicited status messages.
 * OpenPorts checks, configures and opens both ports and starts three background threads.
 * ReadHostPort parses every host frame and passes the result to the command sender through the
 * shared WaitTime and Response values and four ManualResetEvents; ReadAsyncStatusPort queues
 * status messages, and ProcessAsyncStatusMessages filters that queue and raises RadioStatusUpdate.
 * ProcessCommand runs one exchange at a time under processLock: SendCommand writes each segment
 * and waits for WAIT or ACK, then GetResponse waits for the reader thread to publish the reply. A
 * failure on a reader thread goes through ShutdownCommunications, which clears CommunicationOK,
 * releases every wait and raises CommsFailure; ClosePorts or Dispose then close the ports and stop
 * the threads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;
using TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties;


namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Each instance owns its two SerialPort objects and the three threads started by OpenPorts;
    /// Dispose closes and disposes them, and a second Dispose does nothing.
    /// </summary>
    public class SPRCommunication : IDisposable
    {
        /// <summary>
        /// Subscription takes radioStatusLock, the same lock ProcessAsyncStatusMessages holds while
        /// it walks a batch and raises the event, so adding or removing a handler waits for a batch
        /// in progress, and handlers raised by this class run on that processing thread.
        /// </summary>
        public event EventHandler<RadioStatusEventArgs> RadioStatusUpdate
        {
            add
            {
                lock (radioStatusLock)
                {
                    radioStatusUpdate += value;
                }
            }
            remove
            {
                lock (radioStatusLock)
                {
                    radioStatusUpdate -= value;
                }
            }
        }

        /// <summary>
        /// Reads the delegate field without taking radioStatusLock itself; its only caller in this
        /// class already holds that lock, so the null check and the invocation see the same handler
        /// list.
        /// </summary>
        protected virtual void OnRadioStatusUpdate(RadioStatusEventArgs e)
        {
            if (radioStatusUpdate != null) radioStatusUpdate(this, e);
        }

        /// <summary>
        /// Raised by ShutdownCommunications through FireCommsFailureEvent, on whichever thread
        /// called it; handlers receive empty EventArgs, as the error text is only logged.
        /// </summary>
        public event EventHandler CommsFailure
        {
            add
            {
                lock (commsFailureLock)
                {
                    commsFailure += value;
                }
            }
            remove
            {
                lock (commsFailureLock)
                {
                    commsFailure -= value;
                }
            }
        }

		//-----------------
		// Class constants
		public const Int16 MAXPAYLOAD = 4088;
        /// <summary>
        /// MAXPAYLOAD is the ROLE segment length at or above which ProcessResponse expects a
        /// further segment; HEADERBYTES is the size of every frame header, read as four Int16 words
        /// of which word 0 is the type code and word 1 the payload length.
        /// </summary>
        public const Int16 HEADERBYTES = 8;
        /// <summary>
        /// Minimum time in milliseconds that ProcessCommand(command) allows for the WAIT or ACK
        /// signal, for the ACK itself and for the reply; WaitForMultiSegmentResponse also uses it
        /// as the per-round wait for the final response.
        /// </summary>
        private const int MINCMDRESPONSETIMEOUT = 10000;
        /// <summary>
        /// Shorter minimum of 5 seconds used by ProcessImmediateStatusCommand for the same waits.
        /// </summary>
        private const int MINIMMDSTATUSCMDRESTIMEOUT = 5000;
        /// <summary>
        /// Fallback baud rate text when no preference is stored; OpenPorts parses whichever string
        /// it gets with int.Parse.
        /// </summary>
        private const string DEFAULTBAUDRATE = "115200";

        /// <summary>
        /// Shared between ReadHostPort and SendCommand: -1 means stop waiting (set on ACK, on a bad
        /// frame and on shutdown), any other value is the next timeout in milliseconds taken from a
        /// WAIT frame. Each access takes waitTimeLock.
        /// </summary>
        public int WaitTime
        {
            get { lock (waitTimeLock) { return waitTime; } }
            set { lock (waitTimeLock) { waitTime = value; } }
        }

        /// <summary>
        /// Last reply published by ReadHostPort, including a PARSEERROR or UNKNOWN result;
        /// GetResponse reads it once its wait ends. Access is guarded by responseLock.
        /// </summary>
        public SPRResponse Response
        {
            get { lock (responseLock) { return response; } }
            set { lock (responseLock) { response = value; } }
        }

	    //-----------------
	    // Methods
	    public SPRCommunication()
	    {
            // Every lock object is created before anything uses it; WaitTime is assigned below
            // through its property, which locks waitTimeLock, so that lock must already exist.
            disposed = false;
            gpsThreadRunning = false;
            processLock = new object();
            waitTimeLock = new object();
            saUpdateLock = new object();
            radioStatusLock = new object();
            responseLock = new object();
            commsOKLock = new object();
            asyncMsgLock = new object();
            writeHostPortLock = new object();
            radioFirmwareDownloadLock = new object();

            // The SerialPort objects exist from construction but stay unconfigured and closed
            // until OpenPorts.
            hostControlPort = new SerialPort();
            asyncStatusPort = new SerialPort();
            communicationOK = false;
            ackPayloadNeeded = false;
            readAsyncStatusThread = null;
            processAsyncStatusThread = null;
            hostReadThread = null;
            WaitTime = 0;

            // All four events start unsignaled and, being manual-reset, stay signaled until reset,
            // which is why SendCommand resets waitEvent and ackEvent before every write and
            // ReadHostPort resets the response and segment events on each ACK.
            waitEvent = new ManualResetEvent(false);
            ackEvent = new ManualResetEvent(false);
            responseEvent = new ManualResetEvent(false);
            segmentEvent = new ManualResetEvent(false);

            // A single shared sentinel with code UNKNOWN, returned wherever no real reply exists
            // so callers test ResponseCode instead of null; ReadHostPort treats UNKNOWN as a bad
            // frame.
            invalidResponse = new SPRResponse();
            invalidResponse.ResponseCode = ResponseCode.UNKNOWN;
	    }

        public void Dispose()
        {
            // Passes true so Dispose(bool) closes and disposes the ports; no finalizer is declared
            // in this class.
            Dispose(true);
        }

        /// <summary>
        /// Returns true only when both names appear in SerialPort.GetPortNames and both ports open;
        /// if either name is missing, nothing is configured or opened and the current
        /// CommunicationOK value is returned. The three threads start only after both Open calls
        /// succeed.
        /// </summary>
        public bool OpenPorts(string newHostControlPortName, string newAsyncStatusPortName)
        {
            ConfigurationManager cfgManager = ConfigurationManager.GetInstance();

            Logger.Log(LogLevel.Info_Critical, "OpenPorts Host: " + newHostControlPortName +
                                                " Async: " + newAsyncStatusPortName);

            //See if the ports we know about match the port names we want to open
            Boolean hostPortFound = false;
            Boolean asyncPortFound = false;
            try
            {
                // An IOException from the port enumeration is swallowed, leaving both flags false
                // so the method opens nothing.
                string[] ports = SerialPort.GetPortNames();
                foreach (string port in ports)
                {
                    if (port != null)
                    {
                        // string.Equals is an ordinal, case-sensitive match, so the names must
                        // match the system's spelling exactly.
                        if (port.Equals(newHostControlPortName))
                        {
                            hostPortFound = true;
                        }

                        if (port.Equals(newAsyncStatusPortName))
                        {
                            asyncPortFound = true;
                        }
                    }
                }
            }
            catch (System.IO.IOException)
            {
            }

            // Both names must be present; one missing port is enough to skip opening either.
            if (hostPortFound == true && asyncPortFound == true)
            {
                // Now configure our ports
                hostControlPort.PortName = newHostControlPortName;
                // The int.Parse calls run before the try below, so a non-numeric stored baud rate
                // throws FormatException straight to the caller.
                hostControlPort.BaudRate = int.Parse(cfgManager.GetPreferenceString(UserPreferences.HOSTCONTROLBAUDRATE, DEFAULTBAUDRATE));
                // RTS/CTS hardware flow control on both ports.
                hostControlPort.Handshake = Handshake.RequestToSend;
                hostControlPort.ReadBufferSize = 2044;
                hostControlPort.WriteBufferSize = 0x2000;

                asyncStatusPort.PortName = newAsyncStatusPortName;
                asyncStatusPort.BaudRate = int.Parse(cfgManager.GetPreferenceString(UserPreferences.ASYNCSTATUSBAUDRATE, DEFAULTBAUDRATE));
                asyncStatusPort.Handshake = Handshake.RequestToSend;
                asyncStatusPort.ReadBufferSize = 2044;
                asyncStatusPort.WriteBufferSize = 0x2000;

                // Tracks which port is being opened so the IOException log names the one that
                // failed.
                string portUsed = String.Empty;
                try
                {
                    portUsed = hostControlPort.PortName;
                    hostControlPort.Open();
                    // Stale bytes are drained right after opening so the reader threads' first
                    // header read starts on fresh data; DiscardAllPendingData waits at least 100
                    // ms each time.
                    DiscardAllPendingData(hostControlPort);

                    portUsed = asyncStatusPort.PortName;
                    asyncStatusPort.Open();
                    DiscardAllPendingData(asyncStatusPort);

                    // Must be true before the threads start, because each reader loop only runs
                    // while CommunicationOK holds; the finally below also uses it to decide
                    // whether to close the ports.
                    CommunicationOK = hostControlPort.IsOpen && asyncStatusPort.IsOpen;

                    // Background threads, so they don't keep the process alive after the
                    // foreground threads end.
                    readAsyncStatusThread = new Thread(ReadAsyncStatusPort);
                    readAsyncStatusThread.IsBackground = true;

                    processAsyncStatusThread = new Thread(ProcessAsyncStatusMessages);
                    processAsyncStatusThread.IsBackground = true;

                    hostReadThread = new Thread(ReadHostPort);
                    hostReadThread.IsBackground = true;

                    readAsyncStatusThread.Start();
                    processAsyncStatusThread.Start();
                    hostReadThread.Start();
                }
                catch(UnauthorizedAccessException uae)
                {
                    // These handlers only log; when an Open call fails, CommunicationOK stays
                    // false and the finally closes whichever port did open.
                    Logger.Log(LogLevel.Error, "OpenPort Unauthorized Access " + uae.Message);
                }
                catch(System.IO.IOException ioe)
                {
                    Logger.Log(LogLevel.Error, "OpenPort IO Exception, portName: " + portUsed + " " + ioe.Message);
                }
                catch(ArgumentOutOfRangeException aorEx)
                {
                    Logger.Log(LogLevel.Error, "OpenPort Out of Range Exception " + aorEx.Message);
                }
                catch(ArgumentException argEx)
                {
                    Logger.Log(LogLevel.Error, "OpenPort Argument Exception " + argEx.Message);
                }
                catch(InvalidOperationException ioEx)
                {
                    Logger.Log(LogLevel.Error, "OpenPort Invalid Operation " + ioEx.Message);
                }
                catch(Exception ex)
                {
                    Logger.Log(LogLevel.Error, "OpenPort General Exception " + ex.Message);
                    // Any other exception is logged and rethrown as a fatal RadioException; the
                    // finally below still runs first.
                    throw new RadioException(Severity.FATAL, Resources.OpeningPortsErrorMessage, ex);
                }
                finally
                {
                    // Runs on every path; when either port failed to open, ClosePorts closes
                    // whichever one did open.
                    if(!(CommunicationOK))
                    {
                        Logger.Log(LogLevel.Error, Resources.OpeningPortsErrorMessage + " Closing ports Host: " + newHostControlPortName + 
                                                    " Async: " + newAsyncStatusPortName);
                        ClosePorts();
                    }
                }
            }
            return CommunicationOK;
        }

        /// <summary>
        /// Writes only the first segment of a reset command built for the given radio type and
        /// returns without waiting for ACK, WAIT or a reply; processLock keeps the write from
        /// interleaving with a command exchange in progress.
        /// </summary>
        public void Reset(RadioType radioType)
        {
            Boolean firstPacket = true;
            Int32 totalBytes = 0;
            SPRCommand command = CommandFactory.CreateResetCmd(radioType);

            Logger.Log(LogLevel.Info_Critical, "SPRComms - Radio Reset Begin: " + command.Type);
            // GetNextSegment fills totalBytes with the count of bytes to write from the returned
            // buffer.
            byte[] nextMessage = command.GetNextSegment(ref firstPacket, ref totalBytes);
            lock (processLock)
            {
                WritePort(hostControlPort, nextMessage, 0, totalBytes);
            }
            Logger.Log(LogLevel.Info_Critical, "SPRComms - Radio Reset End");
        }

        /// <summary>
        /// Same exchange as ProcessCommand but with a 5-second minimum instead of 10 seconds.
        /// </summary>
        public SPRResponse ProcessImmediateStatusCommand(SPRCommand command)
        {
            return ProcessCommand(command, MINIMMDSTATUSCMDRESTIMEOUT);
        }

        public SPRResponse ProcessCommand(SPRCommand command)
        {
            return ProcessCommand(command, MINCMDRESPONSETIMEOUT);
        }

        /// <summary>
        /// One full exchange: throws a non-fatal RadioException if the host port is closed;
        /// otherwise, under processLock, sends every segment, waits for the reply and sleeps 200 ms
        /// before releasing the lock. Timeouts in SendCommand or GetResponse surface as fatal
        /// RadioException. The return value is whatever ReadHostPort stored in Response when the
        /// wait ended, which after a bad frame is the PARSEERROR or UNKNOWN result.
        /// </summary>
        public SPRResponse ProcessCommand(SPRCommand command, int minTimeout)
        {
            // Starts as the UNKNOWN sentinel; only GetResponse below replaces it.
            SPRResponse response = invalidResponse;

            if (hostControlPort.IsOpen)
            {
                // Holding processLock across send, receive and the pause keeps a second command,
                // Reset, ProcessSACommand or the host port close in ClosePorts from starting
                // mid-exchange.
                lock (processLock)
                {
                    String msg = String.Format("ProcessCommand {0} - Send Command Type:{1}, Source:{2}, Destination:{3}",
                                               hostControlPort.PortName, command.Type, command.Source, command.Destination);
                    Logger.Log(LogLevel.Info, msg);

                    // The ASCII rendering of the payload is used only for the log line.
                    String csvPayload = command.GetPayloadAsASCIIString(command);
                    Logger.Log(LogLevel.Info, "ProcessCommand " + hostControlPort.PortName + " - Command Payload: " + csvPayload);
                    
                    // Must come before GetResponse: SendCommand returns only after the final
                    // segment's ACK, and ReadHostPort resets responseEvent on that ACK, so
                    // GetResponse waits for a reply that arrives after it.
                    SendCommand(command, minTimeout);
                    response = GetResponse(command, minTimeout);

                    Logger.Log(LogLevel.Info, "ProcessCommand " + hostControlPort.PortName + " - Response Received: " + response.ResponseString);

                    //A brief delay may be needed here to allow the radio to enable the next serial port or
                    //process the task until we figure out how to determine when the radio is ready again.
                    int milliseconds = 200;
                    // The pause runs while processLock is still held, so the next command from any
                    // caller starts at least 200 ms after this reply.
                    Thread.Sleep(milliseconds);
                }
            }
            else
            {
                    Logger.Log(LogLevel.Warning, "ProcessCommand "+hostControlPort.PortName+" - " + Resources.PortClosedErrorMessage + " " + command.Type.ToString());
                    throw new RadioException(Severity.NONFATAL, Resources.PortClosedErrorMessage + " " + command.Type.ToString());
            }

            return response;
        }

        /// <summary>
        /// Like Reset, writes just the first segment of the command under processLock and does not
        /// wait; frames of the SA types coming back on the host port are logged and dropped by
        /// ReadHostPort.
        /// </summary>
        public void ProcessSACommand(SPRCommand command)
        {
            Boolean firstPacket = true;
            Int32 totalBytes = 0;
            byte[] nextMessage = command.GetNextSegment(ref firstPacket, ref totalBytes);
            lock (processLock)
            {
                WritePort(hostControlPort, nextMessage, 0, totalBytes);
            }
        }

	    /// <summary>
	    /// Clears CommunicationOK first so the reader loops stop at their next check, closes the
	    /// host port under processLock (waiting for any running exchange), closes the async port,
	    /// aborts the three threads and then joins each for up to 200 ms. Every step has its own
	    /// try so one failure doesn't skip the rest, and errors are only logged.
	    /// </summary>
	    public void ClosePorts()
	    {
            CommunicationOK = false;

            Logger.Log(LogLevel.Info_Critical, "ClosePorts() - Begin. Host: " + hostControlPort.PortName +
                                               " Async: " + asyncStatusPort.PortName + " Join_DELAY: " + 200);

            try
            {
                // Checked once outside the lock to avoid blocking when already closed, and again
                // inside because another caller may close it while this one waits for processLock.
                if(hostControlPort.IsOpen == true)
                {
                    lock(processLock)
                    {
                        if(hostControlPort.IsOpen == true)
                        {
                            hostControlPort.Close();
                            Logger.Log(LogLevel.Info_Critical, "ClosePorts() - Closed HostPort: " + hostControlPort.PortName);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "ClosePorts() - " + hostControlPort.PortName + " Close Error: " + e.Message);
            }

            try
            {
                if (asyncStatusPort.IsOpen == true)
                {
                    // The async port has no command lock to wait for, so it is closed directly.
                    asyncStatusPort.Close();
                    Logger.Log(LogLevel.Info_Critical, "ClosePorts() - Closed AsyncPort: " + asyncStatusPort.PortName);
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "ClosePorts() - " + asyncStatusPort.PortName + " Close Error: " + e.Message);
            }

            try
            {
                if (hostReadThread != null)
                {
                    // Aborts come before the joins so each join waits on a thread already told to
                    // stop.
                    hostReadThread.Abort();
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "ClosePorts - hostReadThread.Abort: " + e.Message);
            }

            try
            {
                if (readAsyncStatusThread != null)
                {
                    readAsyncStatusThread.Abort();
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "ClosePorts - readAsyncStatusThread.Abort: " + e.Message);
            }

            try
            {
                if (processAsyncStatusThread != null)
                {
                    processAsyncStatusThread.Abort();
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "ClosePorts - processAsyncStatusThread.Abort: " + e.Message);
            }


            try
            {
                if (hostReadThread != null)
                {
                    // Each join is capped at 200 ms, so the three joins add at most about 600 ms
                    // even if a thread does not stop.
                    hostReadThread.Join(200);
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "ClosePorts() -  hostReadThread.Join: " + e.Message);
            }

            try
            {
                if (readAsyncStatusThread != null)
                {
                    readAsyncStatusThread.Join(200);
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "ClosePorts() -  readAsyncStatusThread.Join: " + e.Message);
            }

            try
            {
                if (processAsyncStatusThread != null)
                {
                    processAsyncStatusThread.Join(200);
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "ClosePorts -  processAsyncStatusThread.Join: " + e.Message);
            }

            Logger.Log(LogLevel.Info_Critical, "ClosePorts() - Done.");
        }

        /// <summary>
        /// Acts only once and only when called with true; the port objects are disposed after
        /// ClosePorts and the thread references are dropped.
        /// </summary>
        protected void Dispose(Boolean disposing)
        {
            if (disposing && !disposed)
            {
                disposed = true;

                ClosePorts();

                hostControlPort.Dispose();
                asyncStatusPort.Dispose();
                
                readAsyncStatusThread = null;
                processAsyncStatusThread = null;
                hostReadThread = null;
            }
        }

        /// <summary>
        /// Host port reader thread: each pass parses one frame with ProcessResponse and routes it
        /// by kind, using the shared WaitTime and Response values and the four events to wake
        /// SendCommand and GetResponse. Any exception shuts communications down, which clears
        /// CommunicationOK and ends the loop; the finally logs termination.
        /// </summary>
        private void ReadHostPort()
        {
            try
            {
                Logger.Log(LogLevel.Info_Critical, "ReadHostPort - Started on " + hostControlPort.PortName);

                SPRResponse responseFromRadio = invalidResponse;
                while (hostControlPort.IsOpen && CommunicationOK)
                {
                    try
                    {
                        // Sequence number 0 means a ROLE frame is accepted only as segment 1.
                        responseFromRadio = ProcessResponse(hostControlPort, 0);
                        // A PARSEERROR or UNKNOWN result, which includes an unknown type code or
                        // an out-of-order ROLE segment, is published as the Response, pending
                        // input is dropped to resynchronise, and every wait is released.
                        if (responseFromRadio.ResponseCode == ResponseCode.PARSEERROR ||
                            responseFromRadio.ResponseCode == ResponseCode.UNKNOWN)
                        {
                            Response = responseFromRadio;
                            Logger.Log(LogLevel.Warning, "### ERROR ### ReadHostPort(" + hostControlPort.PortName + ") - Bad responseFromRadio: " + responseFromRadio.ResponseCode.ToString() + " " + responseFromRadio.ResponseString);
                            DiscardAllPendingData(hostControlPort);
                            //Close down any waits.
                            WaitTime = -1;
                            // WaitTime -1 ends SendCommand's WAIT loop, and the set events let it
                            // and GetResponse return at once with this bad Response instead of
                            // timing out.
                            waitEvent.Set();
                            ackEvent.Set();
                            responseEvent.Set();
                            segmentEvent.Set();
                        }
                        else if (responseFromRadio is SPRSAResponse)
                        {
                            Logger.Log(LogLevel.Info, "ReadHostPort - " + hostControlPort.PortName + " - SA Data Received");
                            Logger.Log(LogLevel.Info, "ReadHostPort - " + hostControlPort.PortName + " - SA Data Ignored");
                        }
                        else if (responseFromRadio is SPRAckResponse)
                        {
                            //Close out any waits.
                            WaitTime = -1;
                            // An ACK clears leftover response and segment signals so the reply
                            // wait in GetResponse, which follows the ACK, wakes only for a reply
                            // read after it; waitEvent with WaitTime -1 ends the WAIT loop and
                            // ackEvent passes the ACK check.
                            segmentEvent.Reset();
                            responseEvent.Reset();
                            waitEvent.Set();
                            ackEvent.Set();
                            Logger.Log(LogLevel.Info, "ReadHostPort - " + hostControlPort.PortName + " - ACK Read");
                        }
                        else if (responseFromRadio is SPRWaitResponse)
                        {
                            Logger.Log(LogLevel.Info_Critical, "ReadHostPort - " + hostControlPort.PortName + " - Wait Received " + ((SPRWaitResponse)responseFromRadio).WaitTime);
                            // The radio gives seconds; SendCommand uses the value in milliseconds
                            // as its next timeout, e.g. WAIT 3 becomes 3000 ms. Only waitEvent is
                            // set, so the ACK is still awaited.
                            WaitTime = ((SPRWaitResponse)responseFromRadio).WaitTime * 1000;
                            waitEvent.Set();
                        }
                        else
                        {
                            // Response is stored before responseEvent is set, so a waiter that
                            // wakes reads this reply.
                            Response = responseFromRadio;
                            responseEvent.Set();
                            Logger.Log(LogLevel.Info, "ReadHostPort - " + hostControlPort.PortName + " - Response Received, Type: " + responseFromRadio.GetType().ToString());
                        }
                    }
                    catch (Exception threadException)
                    {
                        // Any exception from parsing or from a reply write, such as the
                        // RadioException raised by ReadPort and WritePort, clears CommunicationOK
                        // here, so the loop ends.
                        ShutdownCommunications("ReadHostPort - " + hostControlPort.PortName + " - Thread Exiting, " + threadException.Message);
                    }
                } //while
            }
            finally
            {
                Logger.Log(LogLevel.Info_Critical, ">>> ReadHostPort Thread on " + hostControlPort.PortName + " Terminated.");
            }
        }

        /// <summary>
        /// Async port reader thread: blocks indefinitely for each frame, queues every valid STAT
        /// reply as RadioStatusEventArgs for ProcessAsyncStatusMessages, logs other kinds, and on a
        /// parse error drops pending input. Exceptions go to ShutdownCommunications, ending the
        /// loop.
        /// </summary>
        private void ReadAsyncStatusPort()
        {
            try
            {
                Logger.Log(LogLevel.Info_Critical, "ReadAsyncStatusPort - Started on " + asyncStatusPort.PortName);

                SPRResponse responseFromRadio = invalidResponse;
                //Timeout is unimportant - any information is good as status rates vary - set to infinity.
                asyncStatusPort.ReadTimeout = System.IO.Ports.SerialPort.InfiniteTimeout;

                while (asyncStatusPort.IsOpen && CommunicationOK)
                {
                    try
                    {
                        Logger.Log(LogLevel.Info, "ReadAsyncStatusPort - Waiting for Async Status on " + asyncStatusPort.PortName);

                        // Passing 0 means a ROLE frame here is accepted only as segment 1, and its
                        // ACK and reply still go out on the host port.
                        responseFromRadio = ProcessResponse(asyncStatusPort, 0);
                        if (!(responseFromRadio.ResponseOK()))
                        {
                            Logger.Log(LogLevel.Warning, "***>>> ReadAsyncStatusPort - " + asyncStatusPort.PortName + " - Response Error " + responseFromRadio.ResponseCode);
                            if (responseFromRadio.ResponseCode == ResponseCode.PARSEERROR)
                            {
                                Logger.Log(LogLevel.Warning, "***>>> ReadAsyncStatusPort - " + asyncStatusPort.PortName + " - ParseError, Response: " + responseFromRadio.ResponseString);
                                // Dropping what is buffered lets the next header read start on a
                                // later frame rather than inside the bad one.
                                DiscardAllPendingData(asyncStatusPort);
                            }
                        }
                        else if (responseFromRadio is SPRStatResponse)
                        {
                            // The event arguments carry the host control port's name, not the
                            // async port's, together with the status data and request type.
                            SPRStatResponse asyncStatusResponse = new SPRStatResponse(responseFromRadio as SPRStatResponse);
                            RadioStatusEventArgs evtArgs = new RadioStatusEventArgs(hostControlPort.PortName, asyncStatusResponse.Data, asyncStatusResponse.RequestType);

                            // Only the enqueue happens under asyncMsgLock; filtering and delivery
                            // happen on the processing thread.
                            lock (asyncMsgLock)
                            {
                                asyncStatusMessages.Add(evtArgs);
                            }

                            Logger.Log(LogLevel.Info, "ReadAsyncStatusPort - " + asyncStatusPort.PortName + " - Async " + evtArgs.StatusType + "received");
                        }
                        else
                        {
                            Logger.Log(LogLevel.Warning, ">>> ReadAsyncStatusPort - " + asyncStatusPort.PortName + " - Finished with bad response " + responseFromRadio.ResponseCode + ", " + responseFromRadio.ResponseString);
                        }
                    }
                    catch (Exception threadException)
                    {
                        ShutdownCommunications(">>> ReadAsyncStatusPort - " + asyncStatusPort.PortName + " - Thread Exiting, " + threadException.Message);
                    }
                } //while
            }
            finally
            {
                Logger.Log(LogLevel.Info_Critical, ">>> ReadAsyncStatusPort on " + asyncStatusPort.PortName + " Terminated.");
            }
        }

        /// <summary>
        /// Consumer thread for the status queue: when messages are waiting it moves them to a local
        /// list under asyncMsgLock, then, holding radioStatusLock, filters them and raises
        /// RadioStatusUpdate; otherwise it sleeps 200 ms. It keeps running after CommunicationOK
        /// clears until the queue is empty, so messages queued before a shutdown are still handled.
        /// </summary>
        private void ProcessAsyncStatusMessages()
        {
            // Battery throttle counter; starting at 60 lets the first BATTERY message pass the >=
            // 60 test.
            Int32 gpsRefreshDelay = 60;
            // Last battery level raised; starting at 101 makes the first valid reading raise the
            // event unless it also reports 101.
            Int32 batteryLevel = 101;
            // Last RX/TX state raised; both start false, so INFO messages are raised only once
            // either state becomes true or later changes.
            Boolean rxState = false;
            Boolean txState = false;
            List<RadioStatusEventArgs> localAsyncStatusMessages = new List<RadioStatusEventArgs>();

            Logger.Log(LogLevel.Info_Critical, "ProcessAsyncStatusMessages - " + hostControlPort.PortName + " - Started");

            try
            {
                while (CommunicationOK || asyncStatusMessages.Count > 0)
                {
                    try
                    {
                        if (asyncStatusMessages.Count > 0)
                        {
                            lock (asyncMsgLock)
                            {
                                // Copying and clearing under the lock lets ReadAsyncStatusPort
                                // keep queuing while handlers run.
                                localAsyncStatusMessages.AddRange(asyncStatusMessages);
                                asyncStatusMessages.Clear();
                            }

                            lock (radioStatusLock)
                            {
                                // With no subscriber the whole batch is discarded by the Clear
                                // below, and the throttle and last-value state are not updated.
                                if (radioStatusUpdate != null)
                                {
                                    foreach (RadioStatusEventArgs evtArgs in localAsyncStatusMessages)
                                    {
                                        if (evtArgs.StatusType.Equals(StatusRequestType.BATTERY))
                                        {
                                            // Only every 60th BATTERY message is examined: the
                                            // first gives 61 and resets the counter to 0, messages
                                            // 2 to 60 raise it to 59 and are skipped, and message
                                            // 61 reaches 60 and is examined.
                                            gpsRefreshDelay++;
                                            if (gpsRefreshDelay >= 60)
                                            {
                                                gpsRefreshDelay = 0;
                                                BatteryStatusResponse batteryStatus;
                                                batteryStatus = new BatteryStatusResponse(evtArgs.StatusResponse);
                                                // An invalid reading is logged only when status data
                                                // exists, and it never raises the event or changes
                                                // batteryLevel.
                                                if (!batteryStatus.IsValid() && evtArgs.StatusResponse != null)
                                                {
                                                    Logger.Log(LogLevel.Info_Important, "ProcessAsyncStatusMessages - " + hostControlPort.PortName + " - Invalid " + evtArgs.StatusType + " Response: " + evtArgs.StatusResponse.InnerXml);
                                                }

                                                // Raised only when a valid level differs from the
                                                // last raised level, so repeats are suppressed.
                                                if ((batteryStatus.IsValid()) && (batteryLevel != batteryStatus.GetBatteryLevel()))
                                                {
                                                    batteryLevel = batteryStatus.GetBatteryLevel();
                                                    OnRadioStatusUpdate(evtArgs);
                                                    Logger.Log(LogLevel.Info, "ProcessAsyncStatusMessages - " + hostControlPort.PortName + " - " + evtArgs.StatusType + " Processed");
                                                }
                                            }
                                        }
                                        else if (evtArgs.StatusType.Equals(StatusRequestType.INFO))
                                        {
                                            InfoStatusResponse infoStatus;
                                            infoStatus = new InfoStatusResponse(evtArgs.StatusResponse);
                                            if (!infoStatus.IsValid() && evtArgs.StatusResponse != null)
                                            {
                                                Logger.Log(LogLevel.Info_Important, "ProcessAsyncStatusMessages - " + hostControlPort.PortName + " - Invalid " + evtArgs.StatusType + " Response: " + evtArgs.StatusResponse.InnerXml);
                                            }

                                            // Raised only for valid INFO data whose RX or TX state
                                            // differs from the last raised state.
                                            if ((infoStatus.IsValid()) && (rxState != infoStatus.RxStatus || txState != infoStatus.TxStatus))
                                            {
                                                rxState = infoStatus.RxStatus;
                                                txState = infoStatus.TxStatus;
                                                OnRadioStatusUpdate(evtArgs);
                                                Logger.Log(LogLevel.Info, "ProcessAsyncStatusMessages - " + hostControlPort.PortName + " - RX/TX " + evtArgs.StatusType + " Processed");
                                            }
                                        }
                                        else
                                        {
                                            // All other status types are raised without filtering.
                                            OnRadioStatusUpdate(evtArgs);
                                            Logger.Log(LogLevel.Info, "ProcessAsyncStatusMessages - " + hostControlPort.PortName + " - " + evtArgs.StatusType + " Processed");
                                        }
                                    }
                                }

                                localAsyncStatusMessages.Clear();
                            }
                        }
                        else
                        {
                            Thread.Sleep(200);
                        }
                    }   // end of try in while loop
                    catch (ThreadAbortException exc)
                    {
                        // The runtime rethrows ThreadAbortException at the end of this catch, so
                        // an abort from ClosePorts still ends the loop and the finally logs it;
                        // other exceptions are logged and the loop continues.
                        Logger.Log(LogLevel.Info_Critical, ">>> ProcessAsyncStatusMessages - " + hostControlPort.PortName + " - Thread terminating due to exception: " + exc.Message);
                        // end thread
                    }
                    catch (Exception e)
                    {
                        Logger.Log(LogLevel.Info_Critical, "### ProcessAsyncStatusMessages - " + hostControlPort.PortName + " - exception: " + e.Message + " " + e.StackTrace);
                    }
                } //while
            }
            finally
            {
                Logger.Log(LogLevel.Info_Critical, ">>> ProcessAsyncStatusMessages - " + hostControlPort.PortName + " - Thread Terminated");
            }
        }
        /// <summary>
        /// Writes each segment of the command in turn and, for each, waits for the reader thread:
        /// first for a WAIT or ACK signal on waitEvent, extending the timeout with every WAIT, then
        /// for ackEvent. A missing signal throws a fatal RadioException. The loop ends when
        /// GetNextSegment sets its ref flag to true.
        /// </summary>
        private void SendCommand(SPRCommand command, int minTimeout)
        {
            byte[] message = null;
            Boolean moreSegments = false;
            while (!moreSegments)
            {
                Boolean retry = true;
                int currentWait = minTimeout;
                Int32 totalBytes = 0;
                message = command.GetNextSegment(ref moreSegments, ref totalBytes);
                // Published for ProcessResponse, which reads 4 extra bytes after an ACK header
                // when this is set.
                ackPayloadNeeded = command.AckPayloadNeeded;
                // Both events are reset before the write so signals left from an earlier segment
                // or command cannot satisfy the waits below.
                waitEvent.Reset();
                ackEvent.Reset();
                WritePort(hostControlPort, message, 0, totalBytes);
                message = null;

                Logger.Log(LogLevel.Info, "SendCommand " + hostControlPort.PortName + " - " + command.Type.ToString() + " waiting for Host port ACK/WAIT: " + currentWait);
                while (retry == true)
                {
                    // Example: with minTimeout 10000 the first wait is 10 s; a WAIT of 5 sets
                    // WaitTime to 5000, the next pass waits up to 5 s, and an ACK then sets
                    // WaitTime to -1 and ends the loop. A WAIT of 0 makes the next timeout zero,
                    // so that pass throws unless a signal is already pending.
                    if (!waitEvent.WaitOne(currentWait, false))
                    {
                        Logger.Log(LogLevel.Error, "***>>> " + hostControlPort.PortName + ": " + Resources.NoResponseErrorMessage + ", " + Resources.NoWaitErrorMessage + " waitTime: " + currentWait + " Command.Type: " + command.Type  );
                        throw new RadioException(Severity.FATAL, Resources.NoWaitErrorMessage);
                    }

                    // -1 comes from an ACK, a bad frame or a shutdown; any other value is a WAIT.
                    if (WaitTime < 0)
                    {
                        retry = false;
                    }
                    else
                    {
                        // Another WAIT received
                        Logger.Log(LogLevel.Info_Critical, "SendCommand " + hostControlPort.PortName + " - " + command.Type.ToString() + " WAIT received, currentWait " + currentWait + " newWait " + WaitTime);
                        currentWait = WaitTime;
                        // Reset so the next pass waits for a new WAIT or the ACK instead of
                        // returning on this signal.
                        waitEvent.Reset();
                    }
                }

                // All other commands wait for ack
                if (!ackEvent.WaitOne(minTimeout, false))
                {
                    Logger.Log(LogLevel.Error, Resources.NoAckErrorMessage);
                    throw new RadioException(Severity.FATAL, Resources.NoAckErrorMessage);
                }
            }
            Logger.Log(LogLevel.Info, "SendCommand " + hostControlPort.PortName + " - " + command.Type.ToString() + " ACK received");
        }

        /// <summary>
        /// Acknowledges a ROLE segment with its segment number; written on the host port even when
        /// the segment came from the async port.
        /// </summary>
        private void SendAck(RadioType radioType, TypeCodes typeCode, Int16 sequenceNum)
        {
            SPRAckCommand ackCmd = new SPRAckCommand(radioType, typeCode, sequenceNum);
            byte[] message = ackCmd.NextMessage();
            WritePort(hostControlPort, message, 0, message.Length);
        }

        /// <summary>
        /// Sends a response command carrying the given ResponseCode back to the radio; only the
        /// first segment is written and the ref flag is ignored. ProcessResponse uses it with OK
        /// after the last ROLE segment.
        /// </summary>
        private void SendResponse(RadioType radioType, SPRResponse response)
        {
            Boolean dummy = false;
            Int32 totalBytes = 0;
            SPRCommand respCmd = CommandFactory.CreateResponseCmd(radioType, response.ResponseCode);
            byte[] message = respCmd.GetNextSegment(ref dummy,ref totalBytes);
            WritePort(hostControlPort, message, 0, totalBytes);
        }

        /// <summary>
        /// UPLD commands expect a segmented ROLE reply and use the segment-aware wait; every other
        /// type waits for one responseEvent. Either wait throws a fatal RadioException on timeout,
        /// and the result is the current Response value.
        /// </summary>
        private SPRResponse GetResponse(SPRCommand command, int minTimeout)
        {
            SPRResponse response = invalidResponse;
            Logger.Log(LogLevel.Info, "GetResponse - " + hostControlPort.PortName + " - Waiting for response to " + command.Type.ToString());

            int timeToWait = minTimeout;
            if (command.Type == TypeCodes.UPLD)
            {
                WaitForMultiSegmentResponse(timeToWait);
            }
            else
            {
                WaitForSingleSegmentResponse(timeToWait);
            }
            Logger.Log(LogLevel.Info, "GetResponse - " + hostControlPort.PortName + " - " + command.Type.ToString() + " response returned");

            response = this.Response;
            return response;
        }

        /// <summary>
        /// Waits up to timeToWait for ProcessResponse to signal a ROLE segment, then up to 10 s for
        /// the reply. If no reply comes in that time it calls itself to wait for another segment
        /// with the full timeToWait, so each new segment extends the wait; it throws only when no
        /// segment signal arrives within timeToWait. Each extra round adds a level of recursion.
        /// </summary>
        private void WaitForMultiSegmentResponse(int timeToWait)
        {
            if (segmentEvent.WaitOne(timeToWait, false))
            {
                // Reset so the next round waits for a new segment rather than this one.
                segmentEvent.Reset();
                if (!responseEvent.WaitOne(MINCMDRESPONSETIMEOUT, false))
                {
                    Logger.Log(LogLevel.Info_Critical, ">>> WaitForMultiSegmentResponse - " + hostControlPort.PortName + " - responseEvent timed out. " + MINCMDRESPONSETIMEOUT + " calling recursively.... ");
                    WaitForMultiSegmentResponse(timeToWait);
                    return;
                }
            }
            else
            {
                Logger.Log(LogLevel.Error, "***>>> WaitForMultiSegmentResponse - " + hostControlPort.PortName + " - " + Resources.NoResponseErrorMessage + ", " + Resources.NoWaitErrorMessage + " waitTime: " + timeToWait);
                throw new RadioException(Severity.FATAL, Resources.NoResponseErrorMessage);
            }
        }

        /// <summary>
        /// One wait on responseEvent; a timeout throws a fatal RadioException.
        /// </summary>
        private void WaitForSingleSegmentResponse(int timeToWait)
        {
            if (!responseEvent.WaitOne(timeToWait, false))
            {
                Logger.Log(LogLevel.Error, "***>>> WaitForSingleSegmentResponse - " + hostControlPort.PortName + " - " + Resources.NoResponseErrorMessage + ", " + Resources.NoWaitErrorMessage + " waitTime: " + timeToWait);
                throw new RadioException(Severity.FATAL, Resources.NoResponseErrorMessage);
            }
        }

        /// <summary>
        /// Reads one frame from the given port and turns it into a response object by type code.
        /// currentSeqNum is the last ROLE segment number accepted, and a ROLE frame continues the
        /// chain only as currentSeqNum + 1. For a ROLE segment at the size limit it reads the next
        /// frame recursively and joins the text. Unknown types return the UNKNOWN sentinel without
        /// reading the payload.
        /// </summary>
        private SPRResponse ProcessResponse(SerialPort port, Int16 currentSeqNum)
        {
            byte[] buffer = new byte[HEADERBYTES];
            Int16[] packet = new Int16[4];
            byte[] payload = new byte[1];
            SPRResponse response = invalidResponse;

            // Replies sent from here, the ACK and the OK response, use this radio type.
            RadioType radioType = RadioType.TEAM;

            buffer = ReadPort(port, HEADERBYTES);
            // Block copy puts the 8 header bytes into four Int16 values in the machine's byte
            // order; only words 0 and 1 are used.
            Buffer.BlockCopy(buffer, 0, packet, 0, HEADERBYTES);
           
            
            Logger.Log(LogLevel.Info, "ProcessResponse - (" + port.PortName + ") - Received " + ((TypeCodes)packet[0]).ToString() + 
                                                            ", length " + packet[1]);
            switch (packet[0])
            {
                case 0:
                    // ackPayloadNeeded holds what SendCommand stored for the last command sent, so
                    // it also decides the framing of an ACK read on the async port.
                    if (ackPayloadNeeded)
                    {
                        // The 4 extra bytes are consumed and discarded.
                        buffer = ReadPort(port, 4);
                    }
                    response = new SPRAckResponse();
                    Logger.Log(LogLevel.Info, "ProcessResponse - " + port.PortName + " - ACK - " + response.ResponseCode);
                    break;
                case 2:
                    Int16 wait = 0;
                    // Reads 4 bytes; only the first two are used, as the wait in seconds, decoded
                    // by BitConverter in the machine's byte order.
                    buffer = ReadPort(port, 4);
                    byte[] waitBuffer = new byte[2];
                    Buffer.BlockCopy(buffer, 0, waitBuffer, 0, 2);
                    wait = BitConverter.ToInt16(waitBuffer, 0);
                    response = new SPRWaitResponse((int)wait);
                    Logger.Log(LogLevel.Info_Critical, "ProcessResponse - " + port.PortName + " - WAIT - WaitTime: " + ((SPRWaitResponse)response).WaitTime);
                    break;
                case 1:
                    Logger.Log(LogLevel.Info, "RESP - " + port.PortName + " - Size: " + packet[1]);
                    // packet[1] counts only the payload bytes after the header.
                    payload = ReadPort(port, packet[1]);
                    response = new SPRResponse(payload);
                    break;
                case 35:
                    Logger.Log(LogLevel.Info, "STAT - " + port.PortName + " - Size: " + packet[1]);
                    payload = ReadPort(port, packet[1]);
                    try
                    {
                        response = new SPRStatResponse(payload);
                        // On a parse error, a net_change status whose net_name exceeds 20
                        // characters is rebuilt with the name cut to 20 characters and parsed
                        // again. Example: a 25-character name gives lenNetName 25, so the text up
                        // to pos1 + tg.Length + 20 is kept and everything from the closing tag at
                        // pos2 onward is appended. The tag must be found after index 0 for the
                        // rewrite to run.
                        if (response.ResponseCode == ResponseCode.PARSEERROR)
                        {
                            string strResp = response.ResponseString;
                            string tg = "<status><request type=\"net_change\"/><net_name>";
                            int pos1 = strResp.IndexOf(tg);
                            int pos2 = strResp.IndexOf("</net_name>");
                            if ((pos1 > 0) && (pos2 > 0))
                            {
                                int lenNetName = pos2 - pos1 - tg.Length;
                                if (lenNetName > 20)
                                {
                                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                                    try
                                    {
                                        sb.Append(strResp.Substring(0, pos1 + tg.Length + 20));
                                        sb.Append(strResp.Substring(pos2, strResp.Length - pos2));
                                    }
                                    catch (FormatException asciiEx)
                                    {
                                        Logger.Log(LogLevel.Error, "@@@>>> ProcessResponse - " + port.PortName + " - FormatException on netChange ");
                                        Logger.Log(LogLevel.Error, "@@@>>> ProcessResponse - " + port.PortName + " - FormatException " + asciiEx.Message);
                                    }
                                    // The rebuilt text is encoded as UTF-8 and parsed as a fresh
                                    // STAT response; if it still fails, that PARSEERROR result is
                                    // returned.
                                    response = new SPRStatResponse(Encoding.UTF8.GetBytes(sb.ToString()));
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Log(LogLevel.Info_Critical, "ProcessResponse - " + port.PortName + " - STAT Exception while creating SPRStatResponse " + exc.Message);
                        throw exc;
                    }
                    Logger.Log(LogLevel.Info, "ProcessResponse - " + port.PortName + " - STAT ResponseCode: " + response.ResponseCode + ", " + response.ResponseString);
                    break;
                case 21:
                    Int16 segmentNum = 0;
                    // The first 2 payload bytes are the segment number, read in the machine's byte
                    // order; packet[1] includes them, hence packet[1] - 2 below.
                    buffer = ReadPort(port, 2);
                    byte[] segmentNumBuffer = new byte[2];
                    Buffer.BlockCopy(buffer, 0, segmentNumBuffer, 0, 2);
                    segmentNum = BitConverter.ToInt16(segmentNumBuffer, 0);
                    // An out-of-order number leaves the rest of the frame unread and returns the
                    // UNKNOWN sentinel, which ReadHostPort answers by discarding pending input.
                    if (segmentNum == currentSeqNum + 1)
                    {
                        payload = ReadPort(port, packet[1] - 2);

                        // Each accepted segment is acknowledged with its number before any further
                        // frame is read.
                        SendAck(radioType, TypeCodes.ROLE, segmentNum);
                        // A length field at or above MAXPAYLOAD means another segment follows.
                        // Example: segment 1 with length 4088 is decoded as UTF-8 text,
                        // segmentEvent is set and the next frame is read expecting segment 2; if
                        // that one has length 100 it is final, an OK response goes to the radio,
                        // and the two texts are joined into one SPRRoleResponse.
                        if (packet[1] >= MAXPAYLOAD)                            
                        {
                            System.Text.StringBuilder strDataBuilder = new System.Text.StringBuilder();
                            try
                            {
                                strDataBuilder.Append(Encoding.UTF8.GetChars(payload));
                            }
                            catch (FormatException asciiEx)
                            {
                                Logger.Log(LogLevel.Error, "@@@>>> ProcessResponse - " + port.PortName + " - FormatException on ROLE seqNum " + segmentNum);
                                Logger.Log(LogLevel.Error, "@@@>>> ProcessResponse - " + port.PortName + " - FormatException " + asciiEx.Message + " " + payload);
                            }
                            // Signalled before the blocking read of the next segment so
                            // WaitForMultiSegmentResponse restarts its timer for each segment.
                            segmentEvent.Set();
                            response = ProcessResponse(port, segmentNum);
                            Logger.Log(LogLevel.Info, "ProcessResponse - " + port.PortName + " - Retrieved ROLE response for seqNum " + segmentNum + " " + response.ResponseCode);
                            try
                            {
                                strDataBuilder.Append(response.ResponseString);
                            }
                            catch (FormatException asciiEx)
                            {
                                Logger.Log(LogLevel.Error, "@@@>>> ProcessResponse - " + port.PortName + " - FormatException on ROLE2 seqNum " + segmentNum);
                                Logger.Log(LogLevel.Error, "@@@>>> ProcessResponse - " + port.PortName + " - FormatException " + asciiEx.Message + " " + response.ResponseString);
                            }                            
                            // The combined text from this and all later segments becomes the
                            // result.
                            response = new SPRRoleResponse(strDataBuilder.ToString());
                            Logger.Log(LogLevel.Info, "ROLE - " + port.PortName + " - ResponseCode: " + response.ResponseCode + ", " + response.ResponseString);
                        }
                        else
                        {
                            // Final segment: signal the segment wait, build the ROLE response from
                            // the raw bytes and send an OK response, so only the last segment of a
                            // chain gets that reply.
                            segmentEvent.Set();
                            response = new SPRRoleResponse(payload);
                            SPRResponse okResp = new SPRResponse();
                            okResp.ResponseCode = ResponseCode.OK;
                            SendResponse(radioType, okResp);
                            if (segmentNum == 1)
                            {
                                Logger.Log(LogLevel.Info, "ROLE - " + port.PortName + " - ResponseCode:: " + response.ResponseCode + ", " + response.ResponseString);
                            }
                        }
                    }
                    break;
                // These two type codes produce SA responses, which neither reader thread passes
                // on.
                case 49:
                case 52:
                    TypeCodes TypeCode = (TypeCodes)packet[0];
                    payload = ReadPort(port, packet[1]);
                    response = new SPRSAResponse(payload);
                    Logger.Log(LogLevel.Info, TypeCode.ToString() + " - " + port.PortName + " - ResponseCode: " + response.ResponseCode + ", " + response.ResponseString);
                    break;
                default:
                    Logger.Log(LogLevel.Error, "??? ProcessResponse - " + port.PortName + " - Unknown Command from radio, OutOfSync: " + packet[0] + ", length " + packet[1]); 
                    
                    // The payload of an unknown frame is not read, so the next header read may
                    // land inside it; ReadHostPort discards pending input on UNKNOWN to recover.
                    response = invalidResponse;
                    break;
            }

            return response;
        }

        /// <summary>
        /// Loops until exactly numBytes bytes are read, since SerialPort.Read may return fewer than
        /// requested; a numBytes of 0 returns an empty array without reading. Any read failure,
        /// including a timeout or a closed port, becomes a fatal RadioException.
        /// </summary>
        private byte[] ReadPort(SerialPort port, int numBytes)
        {
            int bytesRead = 0;
            int bytesRemaining = numBytes;
            byte[] buffer = new byte[numBytes];

            Logger.Log(LogLevel.Info, "Reading " + numBytes + " bytes from " + port.PortName);
            while (bytesRemaining > 0)
            {
                try
                {
                    bytesRead = port.Read(buffer, numBytes - bytesRemaining, bytesRemaining);
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, "ReadPort - " + Resources.DataReadErrorMessage + " " + port.PortName + " numBytes: " + numBytes + " " + ex.Message);
                    throw new RadioException(Severity.FATAL, Resources.DataReadErrorMessage + " " + port.PortName, ex);
                }
                
                bytesRemaining -= bytesRead;
            }
            return buffer;
        }

        /// <summary>
        /// writeHostPortLock serialises writes from the command path and from the reader thread's
        /// ACKs and OK responses so frames never interleave on the wire. Unsent output is discarded
        /// before each write, and a failure becomes a fatal RadioException.
        /// </summary>
        private void WritePort(SerialPort port, byte[] buffer, int offset, int numBytes)
        {
            try
            {
                lock (writeHostPortLock)
                {
                    port.DiscardOutBuffer();
                    port.Write(buffer, offset, numBytes);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, Resources.DataWriteErrorMessage + " " + port.PortName + " numBytes: " + numBytes + " " + ex.Message);
                throw new RadioException(Severity.FATAL, Resources.DataWriteErrorMessage, ex);
            }
        }

        /// <summary>
        /// Waits 100 ms, then keeps reading and discarding until a 100 ms pause passes with nothing
        /// buffered, so it returns only after the line has been quiet that long; a radio that keeps
        /// sending keeps it looping.
        /// </summary>
        private void DiscardAllPendingData(SerialPort port)
        {
            Thread.Sleep(100);
            while (port.BytesToRead != 0)
            {
                int bytesToDelete = port.BytesToRead;
                port.ReadExisting();
                Logger.Log(LogLevel.Info_Critical, "DiscardingAllPendingData " + bytesToDelete + " bytes on port " + port.PortName);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The message parameter is not forwarded; handlers run while commsFailureLock is held, so
        /// a handler that waits on another thread subscribing or unsubscribing will block.
        /// </summary>
        private void FireCommsFailureEvent(string errorMessage)
        {
            lock (commsFailureLock)
            {
                if (commsFailure != null)
                {
                    commsFailure(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Check-and-clear under commsOKLock lets only the first caller after a failure log,
        /// release the waits and raise CommsFailure; later calls do nothing. The ports stay open;
        /// ClosePorts has to be called separately.
        /// </summary>
        public void ShutdownCommunications(string errorMsg)
        {
            if (CommunicationOK)
            {
                Boolean shutdownNecessary = false;
                lock (commsOKLock)
                {
                    if (CommunicationOK)
                    {
                        shutdownNecessary = true;
                        // The setter takes commsOKLock again, which is allowed because Monitor
                        // locks are reentrant.
                        CommunicationOK = false;
                    }
                }

                if (shutdownNecessary)
                {
                    Logger.Log(LogLevel.Error, ">>>* ShutdownCommunications " + errorMsg);

                    //Close down any waits.
                    WaitTime = -1;
                    // Releasing all four events with WaitTime -1 wakes any thread blocked in
                    // SendCommand or the response waits instead of leaving it until its timeout.
                    waitEvent.Set();
                    ackEvent.Set();
                    responseEvent.Set();
                    segmentEvent.Set();

                    FireCommsFailureEvent(errorMsg);
                }
            }
        }

	    //-----------------
	    // Instance Variables
        private Boolean processGPSStatus = true;
        private EventHandler<RadioStatusEventArgs> radioStatusUpdate;
        /// <summary>
        /// Queue from ReadAsyncStatusPort to ProcessAsyncStatusMessages; additions and the drain
        /// are done under asyncMsgLock.
        /// </summary>
        private List<RadioStatusEventArgs> asyncStatusMessages = new List<RadioStatusEventArgs>();
        private EventHandler commsFailure;
        /// <summary>
        /// Guards both the subscription list of CommsFailure and its invocation.
        /// </summary>
        public readonly Object commsFailureLock = new object();

        private SPRResponse invalidResponse;

        private Boolean disposed;
        private Boolean gpsThreadRunning;
        private SerialPort hostControlPort;
        private SerialPort asyncStatusPort;
        private Boolean communicationOK;

        /// <summary>
        /// Guards writes to communicationOK and the check-and-clear in ShutdownCommunications.
        /// </summary>
        private Object commsOKLock;
        /// <summary>
        /// Held for a whole command exchange in ProcessCommand and around single writes in Reset,
        /// ProcessSACommand and the host port close.
        /// </summary>
        private readonly Object processLock;
        private Object writeHostPortLock;

        private readonly Object radioFirmwareDownloadLock;
        
        /// <summary>
        /// Set by SendCommand and read by ProcessResponse on both reader threads; tells whether an
        /// ACK frame carries 4 extra bytes.
        /// </summary>
        private Boolean ackPayloadNeeded;
        private Thread readAsyncStatusThread;
        private Thread processAsyncStatusThread;
        private Thread hostReadThread;
        
        
        private SPRResponse response;
        private readonly Object responseLock;

        private readonly Object waitTimeLock;
        private int waitTime;

        private readonly Object saUpdateLock;
        private readonly Object radioStatusLock;
        private readonly Object asyncMsgLock;
        
        /// <summary>
        /// waitEvent wakes SendCommand on WAIT, ACK or release; ackEvent confirms the ACK;
        /// responseEvent marks a published reply; segmentEvent marks each accepted ROLE segment for
        /// WaitForMultiSegmentResponse.
        /// </summary>
        private ManualResetEvent waitEvent;
        private ManualResetEvent ackEvent;
        private ManualResetEvent responseEvent;
        private ManualResetEvent segmentEvent;


	    //-----------------
	    // Class Properties
	    private Boolean CommunicationOK
	    {
		    // Reads take no lock; writes take commsOKLock.
		    get {return communicationOK;}
		    set {lock(commsOKLock) {communicationOK = value;}}
	    }
    }
}
