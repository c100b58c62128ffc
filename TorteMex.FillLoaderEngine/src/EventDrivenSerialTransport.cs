/*
 * Wraps a SerialPort as a fill transport. Writes go straight out. Incoming bytes are gathered into
 * a buffer and handed to the ITransportStatus client as one block once the line has stayed quiet
 * for an interval that depends on the baud rate. Open and Close come in a direct form and a queued
 * _A form, and they report through status-client callbacks rather than by throwing. The port, the
 * receive buffer and the idle timer are shared by the event thread, the timer thread and the
 * caller, under two locks, and the port lock is always taken before the buffer lock. The baud rate
 * sets both the idle interval and the response-timeout scale factor, which are computed at
 * construction and again on each bit-rate change.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using TorteMex.Utility.Log;
using TorteMex.Utility.Threading;

namespace TorteMex.FillLoaderEngine
{
    using System.IO;
    using System.IO.Ports;

    using TorteMex.Utility.Interop;

    public class EventDrivenSerialTransport : IFillTransport, IDisposable
    {
        #region protected Members

        /// <summary>
        /// Every port access takes this lock; where both locks are needed, as in
        /// OnSerialPortDataReceived, this one is taken first.
        /// </summary>
        protected SerialPort m_serialPort = null;
        protected object m_serialPortLockObject = new object();

        /// <summary>
        /// Receives ready, not-ready, data, shutdown and fatal-error notices; each notice is
        /// skipped while this is null.
        /// </summary>
        protected ITransportStatus m_statusClient = null;

        /// <summary>
        /// Runs the queued Open_A and Close_A calls, with ReportFatalError as its error callback.
        /// </summary>
        protected AsyncCaller m_asyncCaller = null;

        protected object m_receiveBufferLockObject = new object();
        /// <summary>
        /// Bytes collected since the last delivery; each delivery swaps in a new stream rather than
        /// clearing this one, always under the buffer lock.
        /// </summary>
        protected MemoryStream m_receiveBuffer = new MemoryStream();

        /// <summary>
        /// Exists only from a successful Open until Close or Dispose; it is rearmed after each
        /// burst and fires once no data has arrived for m_incomingTimerDuration ms.
        /// </summary>
        protected System.Threading.Timer m_incomingIdleTimer = null;
        /// <summary>
        /// Idle interval in milliseconds, derived from the baud rate by CalculateTimeoutFactors.
        /// </summary>
        protected int m_incomingTimerDuration = 0;

        /// <summary>
        /// Lets a baud change reschedule the timer only when it has been armed.
        /// </summary>
        protected bool m_incomingTimerRunning = false;

        protected ILogProvider m_applicationLog = LogProvider.LogProviderSingleton;

        /// <summary>
        /// Multiplier applied to response timeouts: 1 at 115200 baud and larger at slower rates.
        /// </summary>
        protected double m_timeoutScaleFactor = 1;

        #endregion

        #region public Constructors and Destructors

        /// <summary>
        /// Initializes the serial port through the Win32 API and the System.IO.Ports classes.
        /// </summary>
        /// <param name="portName">String containing COM port name, ex: "COM1"</param>
        /// <param name="baudRate">Baud rate to use for serial comms, ex: 115200</param>
        public EventDrivenSerialTransport(string portName, int baudRate) :
            this(portName, baudRate, Parity.None, 8, StopBits.One, Handshake.None)
        { 
        }

        public EventDrivenSerialTransport(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake) :
            this(portName, baudRate, parity, dataBits, stopBits, handshake, false, false)
        { 
        }

        /// <summary>
        /// Configures the port but does not open it; pending device errors are cleared first, and
        /// the timing values come from the initial baud rate.
        /// </summary>
        public EventDrivenSerialTransport(
            string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake,
            bool rtsEnabled, bool dtrEnabled)
        {
            this.m_asyncCaller = new AsyncCaller("EventDrivenSerialTransport", this.ReportFatalError);

            this.m_applicationLog.AppendLineToLog(
                "EventDrivenSerialTransport.EventDrivenSerialTransport(string = "
                + portName + ", int = " + baudRate + ", Parity = " + parity.ToString() + ", int = " + dataBits
                + ", StopBits = " + stopBits + ", Handshake = " + handshake.ToString() + ", bool = "
                + rtsEnabled.ToString() + ", bool = " + dtrEnabled.ToString() + ")");

            // Runs before the SerialPort object exists, so its short-lived Win32 handle never
            // overlaps one held by this object.
            this.ClearSerialPortErrors(portName);

            this.m_serialPort = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
            this.m_serialPort.Handshake = handshake;
            this.m_serialPort.RtsEnable = rtsEnabled;
            this.m_serialPort.DtrEnable = dtrEnabled;

            this.CalculateTimeoutFactors();
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Opens the port exclusively through Win32 just long enough to call ClearCommError, which
        /// resets the device's error state. If no handle is obtained, for example because the port
        /// is absent or in use, nothing is done and nothing is reported. The returned error flags
        /// are discarded.
        /// </summary>
        protected virtual void ClearSerialPortErrors(string portName)
        {
            this.m_applicationLog.AppendLineToLog("EventDrivenSerialTransport.ClearSerialPortErrors(string = " + portName + ")");

            IntPtr handle = IntPtr.Zero;

            handle = Win32.CreateFile(
                portName,
                Win32.GENERIC_READ | Win32.GENERIC_WRITE,
                0,
                IntPtr.Zero,
                Win32.OPEN_EXISTING,
                Win32.FILE_FLAG_OVERLAPPED,
                IntPtr.Zero);
            
            if ( handle != (IntPtr)Win32.INVALID_HANDLE_VALUE )
            {
                uint errorCode;
                Win32.ClearCommError(handle, out errorCode, IntPtr.Zero);

                Win32.CloseHandle(handle);
            }
        }

        public virtual void Open()
        {
            this.m_applicationLog.AppendLineToLog(
                "EventDrivenSerialTransport.Open(): " + this.m_serialPort.PortName);

            // Nothing is thrown from here: an open failure goes to TransportNotReady_A, and
            // success goes to TransportReady_A.
            lock ( this.m_serialPortLockObject )
            {
                if ( !this.m_serialPort.IsOpen )
                {
                    // we are not open 
                    // so open it
                    try
                    {
                        this.m_serialPort.Open();
                    }
                    catch ( Exception ex )
                    {
                        // notify caller
                        if ( this.m_statusClient != null )
                        {
                            this.m_statusClient.TransportNotReady_A(EngineInitFailure.ComPortOpenFailure, ex.Message);
                        }
                    }
                }

                // now verify that we are open
                if ( this.m_serialPort.IsOpen )
                {
                    // Bytes left over from before this open are dropped, so the first delivered
                    // block holds only new traffic.
                    this.m_serialPort.DiscardInBuffer();
                    this.m_serialPort.DiscardOutBuffer();

                    // Created stopped, with a due time of Infinite; OnSerialPortDataReceived
                    // starts it after each burst.
                    this.m_incomingIdleTimer = new System.Threading.Timer(
                        this.OnIncomingIdleTimerElapsed, 
                        null, 
                        Timeout.Infinite, 
                        this.m_incomingTimerDuration);

                    this.m_incomingTimerRunning = false;

                    // Attached only after the timer exists, because the handler drives the timer.
                    this.m_serialPort.DataReceived += this.SerialPort_DataReceived;
                    this.RaiseDataReceivedOnMono();

                    if ( this.m_statusClient != null )
                    {
                        this.m_statusClient.TransportReady_A(this.m_serialPort.PortName);
                    }
                }
            }            
        }
        
        /// <summary>
        /// Queues Open on the async caller and returns at once; the outcome arrives later through
        /// the status client.
        /// </summary>
        public void Open_A()
        {
            m_applicationLog.AppendLineToLog("EventDrivenSerialTransport.Open_A(): " + m_serialPort.PortName);
            AsyncCaller.AsyncDel async = new AsyncCaller.AsyncDel(this.Open);
            this.m_asyncCaller.AddInvocation(async, new AsyncInput());
        }
        /// <summary>
        /// Adapter matching the AsyncDel signature; the AsyncInput is not used.
        /// </summary>
        private void Open(AsyncInput ai)
        {
            m_applicationLog.AppendLineToLog("EventDrivenSerialTransport.Open_A(AsyncInput): " + m_serialPort.PortName);
            this.Open();
        }

        public virtual void Close()
        {
            m_applicationLog.AppendLineToLog("EventDrivenSerialTransport.Close(): " + m_serialPort.PortName);

            // The timer is disposed and the handler detached before the port closes, so no
            // delivery or drain runs against a closed port. Errors raised while closing are
            // swallowed.
            lock ( this.m_serialPortLockObject )
            {
                if ( this.m_serialPort.IsOpen )
                {
                    m_incomingIdleTimer.Dispose();
                    m_incomingIdleTimer = null;
                    m_incomingTimerRunning = false;

                    this.m_serialPort.DataReceived -= this.SerialPort_DataReceived;

                    try
                    {
                        m_serialPort.Close();
                    }
                    catch ( UnauthorizedAccessException )
                    {
                    }
                    catch ( IOException )
                    {
                    }
                }
            }

            // Sent even when the port was already closed, so the client always gets a shutdown
            // notice.
            if ( this.m_statusClient != null )
            {
                this.m_statusClient.ShutdownComplete_A();
            }
        }

        public void Close_A()
        {
            m_applicationLog.AppendLineToLog("EventDrivenSerialTransport.Close_A(): " + m_serialPort.PortName);
            AsyncCaller.AsyncDel async = new AsyncCaller.AsyncDel(this.Close);
            this.m_asyncCaller.AddInvocation(async, new AsyncInput());
        }
        private void Close(AsyncInput ai)
        {
            m_applicationLog.AppendLineToLog("EventDrivenSerialTransport.Close(AsyncInput): " + m_serialPort.PortName);
            this.Close();
        }


        /// <summary>
        /// Sends the first count bytes under the port lock, so a write waits while incoming data is
        /// being drained. IO and timeout errors are swallowed and the caller is not told.
        /// </summary>
        public virtual void Write(byte[] buffer, int count)
        {
            m_applicationLog.AppendLineToLog(
                "EventDrivenSerialTransport.Write(byte = [Length=" + buffer.Length + "], int = "
                + count + "): " + m_serialPort.PortName);

            lock ( this.m_serialPortLockObject )
            {
                try
                {
                    m_serialPort.Write(buffer, 0, count);
                }
                catch ( IOException )
                {

                }
                catch ( TimeoutException )
                {

                }
            }
        }

        public ITransportStatus StatusClient
        {
            get
            {
                return this.m_statusClient;
            }

            set
            {
                this.m_statusClient = value;
            }
        }

        /// <summary>
        /// The value must be boxed as the setting's own type: int for BitRate and DataBits, and the
        /// matching enum for the others. Otherwise the cast throws. A null value throws in the log
        /// line before anything changes. Unlisted parameters change nothing, and only BitRate
        /// recomputes the timing values.
        /// </summary>
        public virtual void ChangeCommParam(TransportParams paramater, object value)
        {
            m_applicationLog.AppendLineToLog(
                "EventDrivenSerialTransport.ChangeCommParam(TransportParams = " + paramater.ToString()
                + ", object = " + value.ToString() + "): " + m_serialPort.PortName);

            lock ( this.m_serialPortLockObject )
            {
                switch ( paramater )
                {
                    case TransportParams.BitRate:
                        this.m_serialPort.BaudRate = (int)value;
                        this.CalculateTimeoutFactors();
                        break;

                    case TransportParams.Parity:
                        this.m_serialPort.Parity = (Parity)value;
                        break;

                    case TransportParams.StopBits:
                        this.m_serialPort.StopBits = (StopBits)value;
                        break;

                    case TransportParams.DataBits:
                        this.m_serialPort.DataBits = (int)value;
                        break;

                    case TransportParams.Handshake:
                        this.m_serialPort.Handshake = (Handshake)value;
                        break;
                }
            }
        }

        /// <summary>
        /// Scales short timeouts in full and gives long ones a fixed scaled margin. At 9600 baud
        /// the factor is √12 ≈ 3.464, so 5000 becomes 17321 ms and 60000 becomes 60000 + 10392 =
        /// 70392 ms. At 115200 baud, 5000 stays 5000 and 60000 becomes 63000.
        /// </summary>
        public virtual long GetAdjustedTimeout(int initialTimeout)
        {
            this.m_applicationLog.AppendLineToLog(
                "EventDrivenSerialTransport.GetAdjustedTimeout(int = " + initialTimeout + ")");

            long adjustedTimeout = initialTimeout;

            // we only want to apply the timeout factor to the nominal responses.
            // The longer timeouts should not be applied to the timeout factor but to an absolute number.

            if ( initialTimeout < 30*1000 )
            {
                adjustedTimeout = Convert.ToInt64(this.m_timeoutScaleFactor * (double)initialTimeout);
            }
            else
            {
                // truly long response so add in an additional 3 seconds or whatever is found after the scale factor applied
                adjustedTimeout = initialTimeout + Convert.ToInt64(this.m_timeoutScaleFactor * (double)(3*1000));
            }
            return adjustedTimeout;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// SerialPort raises this on a secondary thread; all the work is in the overridable
        /// OnSerialPortDataReceived.
        /// </summary>
        protected void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            m_applicationLog.AppendLineToLog(
                "EventDrivenSerialTransport.SerialPort_DataReceived(object, SerialDataReceivedEventArgs): "
                + this.m_serialPort.PortName);

            this.OnSerialPortDataReceived();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Mono's SerialPort never raises DataReceived: there a thread watches the open port and
        /// takes the bytes in as the event would.
        /// </summary>
        protected void RaiseDataReceivedOnMono()
        {
            // Held in a local so the watcher keeps polling the port object it started with.
            SerialPort port = this.m_serialPort;
            // Outside Mono this type is absent, and the DataReceived event is relied on instead.
            if ( Type.GetType("Mono.Runtime") == null )
            {
                return;
            }
            Thread watcher = new Thread(() =>
            {
                try
                {
                    // Sleeps 5 ms between polls while no bytes wait, and drains through the same
                    // path as the event when bytes are present. The loop ends when the port closes
                    // or when an access throws.
                    while ( port.IsOpen )
                    {
                        if ( port.BytesToRead > 0 )
                        {
                            this.OnSerialPortDataReceived();
                        }
                        else
                        {
                            Thread.Sleep(5);
                        }
                    }
                }
                catch ( Exception )
                {
                    // the port was closed under the watcher
                }
            });
            // Background thread, so it does not keep the process alive.
            watcher.IsBackground = true;
            watcher.Start();
        }

        /// <summary>
        /// Stops the idle timer so no delivery fires mid-burst. It then drains every waiting byte
        /// into the receive buffer under both locks, port lock first, and rearms the timer. A block
        /// is delivered only after a full quiet interval with no further calls here.
        /// </summary>
        protected virtual void OnSerialPortDataReceived()
        {
            this.m_applicationLog.AppendLineToLog(
                "EventDrivenSerialTransport.OnSerialPortDataReceived(): " + this.m_serialPort.PortName);

            // make sure we are not giving data slowly to us
            // if we are, we need to stop the timer
            if ( this.m_incomingIdleTimer != null )
            {
                this.m_incomingIdleTimer.Change(Timeout.Infinite, this.m_incomingTimerDuration);
            }

            this.m_incomingTimerRunning = false;

            int numRead = 0;
            lock ( this.m_serialPortLockObject )
            {
                lock ( this.m_receiveBufferLockObject )
                {
                    try
                    {
                        // BytesToRead is read again on each pass, with a 1 ms pause between
                        // chunks, so bytes still arriving are taken in the same call. An IO or
                        // timeout error ends the drain but keeps the bytes already stored.
                        while ( (numRead = this.m_serialPort.BytesToRead) > 0 )
                        {
                            byte[] buffer = new byte[numRead];
                            int numActuallyRead = m_serialPort.Read(buffer, 0, buffer.Length);

                            // first copy what we just got into the buffer
                            m_receiveBuffer.Write(buffer, 0, numActuallyRead);
                            // and give the system some time in case it was cranking out a block of data
                            Thread.Sleep(1);
                        }
                    }
                    catch ( IOException )
                    {

                    }
                    catch ( TimeoutException )
                    {

                    }
                }
            }

            // restart the incoming timer since we received some data and the timer is not running
            lock ( this.m_serialPortLockObject )
            {
                if ( this.m_incomingIdleTimer != null )
                {
                    // Due time and period both equal the idle interval; later periodic ticks find
                    // an empty buffer and do nothing.
                    this.m_incomingIdleTimer.Change(this.m_incomingTimerDuration, this.m_incomingTimerDuration);
                    this.m_incomingTimerRunning = true;
                }
            }
            
        }

        /// <summary>
        /// Runs on a timer thread. It takes everything buffered, swaps in a fresh stream and calls
        /// ReceivedData_A while still holding the buffer lock, so a concurrent drain waits until
        /// that call returns.
        /// </summary>
        protected virtual void OnIncomingIdleTimerElapsed(object state)
        {
            lock ( this.m_receiveBufferLockObject )
            {
                if ( this.m_receiveBuffer.Length > 0 )
                {
                    // we have a set of data
                    byte[] array = this.m_receiveBuffer.ToArray();
                    this.m_receiveBuffer.Close();
                    this.m_receiveBuffer = new MemoryStream();

                    if ( this.m_statusClient != null )
                    {
                        this.m_statusClient.ReceivedData_A(array, array.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Calculate the timeout scaling factors.
        /// </summary>
        protected virtual void CalculateTimeoutFactors()
        {
            this.m_applicationLog.AppendLineToLog(
                "EventDrivenSerialTransport.CalculateTimeoutFactors(): " + this.m_serialPort.PortName);

            lock ( this.m_serialPortLockObject )
            {
                int baudRate = this.m_serialPort.BaudRate;
                // Integer milliseconds, truncated: 4 at 115200 baud, 48 at 9600 and 0 at 921600.
                this.m_incomingTimerDuration = (int)(460800.0 / baudRate);

                // A timer that is running is rescheduled at once, so the new interval takes effect
                // without waiting for the next burst.
                if ( (this.m_incomingIdleTimer != null) && this.m_incomingTimerRunning )
                {
                    this.m_incomingIdleTimer.Change(this.m_incomingTimerDuration, this.m_incomingTimerDuration);
                }

                // Square root of 115200 / baud: 1 at 115200, about 3.46 at 9600 and about 0.71 at
                // 230400.
                this.m_timeoutScaleFactor = Math.Sqrt(115200.0 / baudRate);
            }
        }

        
        /// <summary>
        /// Releases the serial port.
        /// </summary>
        public virtual void Dispose()
        {
            m_applicationLog.AppendLineToLog("EventDrivenSerialTransport.Dispose(): " + m_serialPort.PortName);
            
            // The async caller is closed first. The timer and handler are torn down only if Open
            // created them, and then the port is closed with close errors ignored.
            m_asyncCaller.Close();

            if ( this.m_incomingIdleTimer != null )
            {
                m_incomingIdleTimer.Dispose();
                m_incomingIdleTimer = null;
                m_incomingTimerRunning = false;
                this.m_serialPort.DataReceived -= this.SerialPort_DataReceived;
            }

            lock ( this.m_serialPortLockObject )
            {
                try
                {
                    this.m_serialPort.Close();
                }
                catch ( UnauthorizedAccessException )
                {
                }
                catch ( IOException )
                {
                }
            }
        }
        #endregion

        #region Event Handlers
        public ILogProvider ApplicationLog
        {
            get
            {
                return this.m_applicationLog;
            }

            set
            {
                // A null log falls back to the shared singleton, and the async caller is given the
                // same log.
                this.m_applicationLog = value == null ? LogProvider.LogProviderSingleton : value;
                this.m_asyncCaller.ApplicationLog = this.m_applicationLog;                
            }
        }

        /// <summary>
        /// Delegate for reporting async invocation fatal errors.
        /// </summary>
        /// <param name="message">Exception provided message about the error.</param>
        /// <param name="stack">Exception provided stack trace.</param>
        private void ReportFatalError(string message, string stack)
        {
            // Invoked by the async caller when a queued call fails; the message goes to the log
            // and to FatalError_A.
            this.m_applicationLog.AppendLineToLog(
                "EventDrivenSerialTransport.ReportFatalError(string = " + message + ", string = " + stack + ")");
            if ( this.m_statusClient != null )
            {
                this.m_statusClient.FatalError_A(message);
            }
        }

        #endregion
    }
}
