using System;
using System.Threading;
using System.IO.Ports;
using System.Runtime.InteropServices;
using TorteMex.Utility.Threading;
using TorteMex.Utility.Misc;
using TorteMex.Utility.Interop;
using TorteMex.Utility.Log;


namespace TorteMex.FillLoaderEngine
{
    /// <summary>
    /// This is the base for serial links. Subclasses supply Open, Close, Write, ReadPortProc and
    /// ChangeCommParam. This class holds the port, the growable receive buffer and the path for
    /// reporting fatal errors.
    /// </summary>
    public abstract class SerialTransport : IFillTransport, IDisposable
    {
        #region Member variables
        /// <summary>
        /// This is the starting size only. AppendIncomingData doubles portDataBuffer when needed,
        /// and nothing shrinks it again.
        /// </summary>
        protected const int incomingBufferSize = 1024;
        protected const int readBlockSize = 256;
        protected const int readTimeout = 500;
        protected const int millisecsToWaitForReadThreadClose = 15000;

        /// <summary>
        /// The thread on which I/O with the serial port is done.
        /// </summary>
        protected Thread portReaderThread;

        /// <summary>
        /// The serial port object used to do read/write and static I/O with
        /// a memory device, such as a cpld.
        /// </summary>
        protected SerialPort serialPort;

        /// <summary>
        /// The buffer we use to temporarily store data from the serial port read thread.
        /// </summary>
        protected byte[] portDataBuffer = new byte[incomingBufferSize];

        /// <summary>
        /// To access the port data buffer, must do so in a thread-safe manner.
        /// </summary>
        protected Mutex bufferMutex = new Mutex(false);

        protected int numBytesAccumulated;
        protected int incomingIdleTime;
        protected bool doReadCycle = true;

        protected double timeoutScaleFactor = 1.0;

        protected bool fatalErrorReported = false;

        protected object fatalErrorLockObject = new object();
        /// <summary>
        /// The object we lock to prevent closing the port during a read/write/control operation.
        /// </summary>
        protected object closeLockObject = new object();

        /// <summary>
        /// Will signal when read proc has started and will be ready to access the serial
        /// port inside port.NewDataAvailable callback
        /// </summary>
        protected AutoResetEvent readProcReadyEvent = new AutoResetEvent(false);

        #endregion


        /// <summary>
        /// Used to signal potentially fatal problems to the high level application.
        /// For example, our factory might have created this object to work with
        /// a particular hardware entity, but that entity is not responding to
        /// communication attempts.
        /// </summary>
        protected AsyncCaller asyncCaller;

        #region Accessors / Modifiers

        protected ILogProvider applicationLog = LogProvider.LogProviderSingleton;
        public ILogProvider ApplicationLog
        {
            get
            {
                return applicationLog;
            }

            set
            {
                // Null restores the shared singleton. The value is also handed to asyncCaller, so
                // it must be set before Dispose nulls asyncCaller.
                applicationLog = value == null ? LogProvider.LogProviderSingleton : value;
                asyncCaller.ApplicationLog = applicationLog;
            }
        }

        protected ILogProvider userLog = LogProvider.LogProviderSingleton;
        public ILogProvider UserLog
        {
            get
            {
                return userLog;
            }

            set
            {
                if (value == null)
                {
                    userLog = LogProvider.LogProviderSingleton;
                    return;
                }

                userLog = value;
            }
        }

        protected bool commsLossAllowed = false;
        public bool CommsLossAllowed
        {
            get
            {
                return commsLossAllowed;
            }

            set
            {
                commsLossAllowed = value;
            }
        }

        /// <summary>
        /// Indicates whether the OS we are running on is XP or later. To tell the difference between Windows CE4 and
        /// XP, check the major version (5 for ce4, 5.1 for XP, 6 for Vista)
        /// </summary>
        protected bool IsXpOrLater
        {
            get
            {
                int majorOs = System.Environment.OSVersion.Version.Major;
                int minorOs = System.Environment.OSVersion.Version.Minor;
                // Version 5.0 gives false. Versions 5.1, 5.2 and any 6.x give true.
                return ((majorOs > 5) || 
                        (majorOs == 5 && minorOs > 0));
            }
        }
        protected bool IsMobilePlatform
        {
            get
            {
                return System.Environment.OSVersion.Platform == PlatformID.WinCE;
            }
        }

        protected bool serialPortIoError;
        
        /// <summary>
        /// The bit rate the serial port was initialized with
        /// </summary>
        protected int serialPortBaudRate = 0;
        #endregion

        #region Constructors / Destructors
        /// <summary>
        /// Returns a new instance of a serial transport layer.
        /// </summary>
        /// <param name="portName">A .NET serial port name, like "COM1".</param>
        /// <param name="bitRate">The bit rate the serial port should run at.</param>
        public SerialTransport(string portName, int bitRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake)
        {
            // This is created first because ApplicationLog's setter and Open_A both use
            // asyncCaller.
            asyncCaller = new AsyncCaller("SerialTransport", new AsyncCaller.FatalityDel(ReportFatality));

            //On XP, we have an issue with the possibility of buffer overflows
            //Windows Mobile will emit a ClearCommError on any port opening operation
            //NET CF does not give user access to the ClearCommError or SetupComm kernel functions

            //try to clear system errors on this port
            //but only if earlier than XP and not on a mobile platform
            if (!IsXpOrLater && !IsMobilePlatform)
            {
                // CreateFile below opens the port itself, so this must run before serialPort is
                // created and opened.
                ClearSerialPortErrors(portName);
            }

            // The port is only configured here. Opening it is left to the subclass's Open.
            serialPort = new SerialPort(portName, bitRate, parity, dataBits, stopBits);
            serialPort.Handshake = handshake;
            // The rate is stored before CalculateTimeoutFactors, which divides by it. bitRate must
            // be positive, or Convert.ToInt32 throws on the infinite quotient.
            serialPortBaudRate = bitRate;
            CalculateTimeoutFactors();
        }

        /// <summary>
        /// Allows you to specify per-messenger values for
        /// 
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="bitRate"></param>
        /// <param name="parity"></param>
        /// <param name="dataBits"></param>
        /// <param name="stopBits"></param>
        /// <param name="handshake"></param>
        /// <param name="rtsEnabled"></param>
        /// <param name="dtrEnabled"></param>
        public SerialTransport(string portName, int bitRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake, 
            bool rtsEnabled, bool dtrEnabled)
            :this(portName, bitRate, parity, dataBits, stopBits, handshake)
        {
            // These are set before the port is opened, and SerialPort applies them when it opens.
            serialPort.RtsEnable = rtsEnabled;
            serialPort.DtrEnable = dtrEnabled;
        }

        /// <summary>
        /// In 16550 UARTS and above, the UART maintains a FIFO for transmission and receive.
        /// Any corresponding errors in the FIFO pipe are set persist until acknowledged by the OS. Th
        ///  outstanding errors create memory leaks.
        ///
        /// According to http://www.microsoft.com/mspress/books/sampchap/1996.asp
        /// and knowledge base article 128215,
        ///  you must call ClearCommError. Excerpt:
        /// In 32-bit applications, you should call ClearCommError when you start communications.
        /// If there were errors when the port was last closed, the driver will remain in an error state.
        /// Before starting I/O operations on the port. Call ClearCommError and check its return value. 
        /// If ClearCommError indicates the port is in an error state, the port was left in that state 
        /// when the last application closed it. Any call to ClearCommError will reset the error state
        /// internally, but also save the mask of the previous error state.
        /// </summary>
        /// <param name="comPort"></param>
        private void ClearSerialPortErrors(string comPort)
        {
            IntPtr hPort = IntPtr.Zero;
            // Share mode 0 asks for exclusive access. If another handle holds the port, the result
            // is invalid and the method returns without clearing anything.
            hPort=Win32.CreateFile(
                comPort, 
                Win32.GENERIC_READ | Win32.GENERIC_WRITE,
                0,
                IntPtr.Zero,
                Win32.OPEN_EXISTING,
                0x40000000u,
                IntPtr.Zero);
            if (hPort == Win32.INVALID_HANDLE_VALUE)
            {
                return;
            }

            uint dwErrors;
            //clear comm errors
            Win32.ClearCommError(hPort, out dwErrors, IntPtr.Zero);
            // The handle is closed at once so the SerialPort can open the same port afterwards.
            Win32.CloseHandle(hPort);
        }
        #endregion

        /// <summary>
        /// Adds incoming data from the serial port onto the back of the accumulated port data buffer.
        /// </summary>
        protected virtual void AppendIncomingData(byte[] bufferData, int numBytes)
        {
            // A Mutex can be re-entered by its owning thread, so RedimReadBuffer's own WaitOne
            // does not block here.
            bufferMutex.WaitOne();

            // One doubling covers any numBytes no larger than the current buffer length. Example:
            // with 1000 of 1024 bytes held, 256 arriving bytes make 1256, so the buffer grows to
            // 2048.
            if (numBytesAccumulated + numBytes > portDataBuffer.Length)
            {
                RedimReadBuffer();
            }

            Array.Copy(bufferData, 0, portDataBuffer, numBytesAccumulated, numBytes);
            numBytesAccumulated += numBytes;

            bufferMutex.ReleaseMutex();
        }

        /// <summary>
        /// Doubles the size of the port data buffer.
        /// </summary>
        protected void RedimReadBuffer()
        {
            bufferMutex.WaitOne();

            int newLength = portDataBuffer.Length * 2;
            Type type = portDataBuffer.GetType().GetElementType();
            Array newArray = Array.CreateInstance(type, newLength);
            // The new array is always twice the old one, so the Min is the old length and every
            // held byte is kept.
            Array.Copy(portDataBuffer, 0, newArray, 0, Math.Min(portDataBuffer.Length, newLength));
            portDataBuffer = (byte[])newArray;

            bufferMutex.ReleaseMutex();
        }



        #region IMessenger Members

        protected ITransportStatus statusClient;
        public ITransportStatus StatusClient
        {
            get
            {
                return statusClient;
            }

            set
            {
                statusClient = value;
            }
        }

        public void Open_A()
        {
            // Open runs through asyncCaller, so Open_A returns without waiting for the port to
            // open.
            AsyncCaller.AsyncDel asyncDel = new AsyncCaller.AsyncDel(Open);
            asyncCaller.AddInvocation(asyncDel, new AsyncInput());
        }

        private void Open(AsyncInput ai)
        {
            Open();
        }

        public abstract void ReadPortProc();

        public abstract void Write(byte[] dataOut, int dataLength);
        
        public abstract void Open();
        
        public virtual void Close_A()
        {
            // Dispose nulls asyncCaller, and after that Close_A does nothing.
            if (asyncCaller != null)
            {
                AsyncCaller.AsyncDel asyncDel = new AsyncCaller.AsyncDel(Close);
                asyncCaller.AddInvocation(asyncDel, new AsyncInput());
            }
        }

        protected virtual void Close(AsyncInput ai)
        {
            Close();
        }

        public abstract void Close();
        #endregion

        public long GetAdjustedTimeout(int initialTimeout)
        {
            long returnValue = initialTimeout;

            return returnValue;
        }

        /// <summary>
        /// For certain platforms/versions, we need to multiply the timeouts by a certain factor
        /// to get behavior we expect (original version, aka 2^0, or nothing).
        /// This behavior was determined empirically.
        /// </summary>
        protected void CalculateTimeoutFactors()
        {
            // Example: 9600 baud gives 32.4, stored as 32. 115200 baud gives 2.7, stored as 3.
            incomingIdleTime = Convert.ToInt32(311040d / serialPortBaudRate);

            // time between successful calls to NewDataAvailable changes, based on baud rate, fit to experimental data 
            // which was collected for CE 5.0 - b/c of this the scale factor was changed and the source code does not 
            // reflect the math function required to fit to the data which was collected
            // to maintain the appropriate scale of UI feedback the scale factor for CE should be sqrt(2) times the 
            // scale factor for desktop
            timeoutScaleFactor = System.Math.Sqrt(115200d / (double)serialPortBaudRate);
        }

        /// <summary>
        /// Removes any data which may exist in the port data buffer.
        /// </summary>
        protected void ClearIncomingDataStore()
        {
            // The whole allocated buffer is zeroed, including space gained by doubling, which is
            // kept.
            Array.Clear(portDataBuffer, 0, portDataBuffer.Length);
            numBytesAccumulated = 0;
        }

        public void ReportFatality(string msg, string stack)
        {
            // The stack is logged on every call, but the status client hears only of the first
            // fatality for this instance.
            applicationLog.AppendLineToLog(stack);
            
            if (statusClient != null)
            {
                // The lock makes the check and the set one step when fatalities arrive from
                // several threads. With no client set, the flag stays clear, so a client set later
                // still receives a report.
                lock (fatalErrorLockObject)
                {
                    if (!fatalErrorReported)
                    {
                        fatalErrorReported = true;
                        statusClient.FatalError_A(msg);
                    }
                }
            }
        }

        public abstract void ChangeCommParam(TransportParams paramEnum, object newValue);

        #region IDisposable Members

        public void Dispose()
        {
            applicationLog.AppendLineToLog("CSerialXport.Dispose()");

            if(asyncCaller != null)
            {
                asyncCaller.Close();
                asyncCaller = null;
            }
        }

        #endregion
    }
}
