/*
 * Abstract base for fill transports over a serial port. It builds the SerialPort from the
 * constructor settings, scales timeouts to the baud rate and keeps a growable receive buffer that
 * AppendIncomingData fills under a mutex and ClearIncomingDataStore empties. Subclasses supply the
 * read loop, writing, opening, closing and parameter changes. Open_A and Close_A queue Open and
 * Close on an AsyncCaller built with ReportFatality, which forwards the first fatal error to the
 * status client.
 */
using System;
using System.Threading;
using System.IO.Ports;
using TorteMex.Utility.Threading;
using TorteMex.Utility.Log;

namespace TorteMex.FillLoaderEngine
{
    public abstract class SerialTransport : IFillTransport, IDisposable
    {
        protected AsyncCaller asyncCaller;
        protected SerialPort serialPort;
        protected ILogProvider applicationLog = LogProvider.LogProviderSingleton;
        protected ILogProvider userLog = LogProvider.LogProviderSingleton;

        protected ITransportStatus statusClient;

        protected Thread portReaderThread;
        protected bool doReadCycle = true;

        /// <summary>
        /// Count of valid bytes at the front of portDataBuffer; the rest of the array is spare
        /// capacity.
        /// </summary>
        protected int numBytesAccumulated;
        /// <summary>
        /// Derived from the baud rate in CalculateTimeoutFactors: 3 at 115200 baud, 32 at 9600.
        /// </summary>
        protected int incomingIdleTime;
        protected const int incomingBufferSize = 1024;
        /// <summary>
        /// Starts at 1024 bytes and doubles when an append would overflow it; it never shrinks,
        /// even when cleared.
        /// </summary>
        protected byte[] portDataBuffer = new byte[incomingBufferSize];
        /// <summary>
        /// A Mutex may be reacquired by the thread holding it, which AppendIncomingData relies on
        /// when it calls RedimReadBuffer while holding this lock.
        /// </summary>
        protected Mutex bufferMutex = new Mutex(false);

        protected const int readBlockSize = 256;
        protected const int readTimeout = 500;
        protected const int millisecsToWaitForReadThreadClose = 15000;
        /// <summary>
        /// Multiplier from CalculateTimeoutFactors: 1 at 115200 baud and larger for slower ports.
        /// </summary>
        protected double timeoutScaleFactor = 1;

        protected bool fatalErrorReported;
        protected object fatalErrorLockObject = new object();

        protected bool serialPortIoError;
        protected int serialPortBaudRate;

        protected object closeLockObject = new object();

        protected bool commsLossAllowed;

        protected AutoResetEvent readProcReadyEvent = new AutoResetEvent(false);

        public abstract void ReadPortProc();

        public abstract void Write(byte[] dataOut, int dataLength);

        public abstract void Open();

        public abstract void Close();

        public abstract void ChangeCommParam(TransportParams paramEnum, Object newValue);

        public SerialTransport(string portName, Int32 bitRate, Parity parity, Int32 dataBits, StopBits stopBits, Handshake handshake)
        {
            asyncCaller = new AsyncCaller("SerialTransport", ReportFatality);

            // On systems older than Windows XP that are not Windows CE, pending errors are cleared
            // through a separate Win32 handle before the SerialPort object is built.
            if (!IsXpOrLater && !IsMobilePlatform)
            {
                // Clear any pending serial port error on PortOpen on pre-XP, non-mobile platforms
                ClearSerialPortErrors(portName);
            }
            serialPort = new SerialPort(portName, bitRate, parity, dataBits, stopBits);

            serialPort.Handshake = handshake;

            // The baud rate must be stored first, as CalculateTimeoutFactors divides by it; a rate
            // of 0 gives infinity, and Convert.ToInt32 throws OverflowException.
            serialPortBaudRate = bitRate;
            CalculateTimeoutFactors();
        }

        private void ClearSerialPortErrors(string comPort)
        {
            IntPtr comHandle = IntPtr.Zero;

            comHandle = TorteMex.Utility.Interop.Win32.CreateFile(comPort,
                0xC0000000,     // GENERIC_READ | GENERIC_WRITE
                0,
                System.IntPtr.Zero,
                3,              // OPEN_EXISTING
                0x40000000,     // FILE_FLAG_OVERLAPPED
                System.IntPtr.Zero);
            // -1 is CreateFile's invalid-handle result; the port is touched only when it opened,
            // and the handle is closed right after clearing.
            if (comHandle != new IntPtr(-1))
            {
                UInt32 commErrors;
                TorteMex.Utility.Interop.Win32.ClearCommError(comHandle, out commErrors, IntPtr.Zero);
                TorteMex.Utility.Interop.Win32.CloseHandle(comHandle);
            }
        }

        public SerialTransport(string portName, Int32 bitRate, Parity parity, Int32 dataBits, StopBits stopBits, Handshake handshake, bool rtsEnabled, bool dtrEnabled)
            : this(portName, bitRate, parity, dataBits, stopBits, handshake)
        {
            // RTS and DTR are set after the main constructor has built the port, overriding the
            // SerialPort defaults.
            serialPort.RtsEnable = rtsEnabled;
            serialPort.DtrEnable = dtrEnabled;
        }

        protected void AppendIncomingData(byte[] bufferData, int numBytes)
        {
            bufferMutex.WaitOne();

            // Example: 1000 bytes held plus 100 incoming exceeds 1024, so the buffer grows to 2048
            // before the copy.
            if (numBytesAccumulated + numBytes > portDataBuffer.Length)
            {
                RedimReadBuffer();
            }

            Array.Copy(bufferData, 0, portDataBuffer, numBytesAccumulated, numBytes);
            numBytesAccumulated = numBytesAccumulated + numBytes;

            bufferMutex.ReleaseMutex();
        }

        protected void RedimReadBuffer()
        {
            bufferMutex.WaitOne();

            // Doubles the capacity and copies the whole old array, so accumulated bytes keep their
            // offsets.
            int desiredLength = portDataBuffer.Length * 2;
            Type elementType = portDataBuffer.GetType().GetElementType();
            Array newBuffer = Array.CreateInstance(elementType, desiredLength);

            Array.Copy(portDataBuffer, 0, newBuffer, 0, Math.Min(portDataBuffer.Length, desiredLength));
            portDataBuffer = (byte[])newBuffer;

            bufferMutex.ReleaseMutex();
        }

        #region IFillTransport Members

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

		public TorteMex.Utility.Log.ILogProvider ApplicationLog
		{
			get
			{
				return applicationLog;
			}
			set
			{
                applicationLog = (value == null ? LogProvider.LogProviderSingleton : value);
				asyncCaller.ApplicationLog = applicationLog;
			}
		}

		public TorteMex.Utility.Log.ILogProvider UserLog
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
                }
                else
                {
                    userLog = value;
                }

			}
		}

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
        #endregion

        /// <summary>
        /// Queues Open on the async caller, which was built with ReportFatality as its failure
        /// handler.
        /// </summary>
        public void Open_A()
        {
            AsyncCaller.AsyncDel del = new AsyncCaller.AsyncDel(this.Open);

            asyncCaller.AddInvocation(del, new AsyncInput());
        }

        private void Open(AsyncInput ai)
        {
            Open();
        }

        public virtual void Close_A()
        {
            // After Dispose the async caller is null, and the request is dropped.
            if (asyncCaller != null)
            {
                AsyncCaller.AsyncDel del = new AsyncCaller.AsyncDel(this.Close);
                asyncCaller.AddInvocation(del, new AsyncInput());
            }
        }

        protected virtual void Close(AsyncInput ai)
        {
            Close();
        }

        /// <summary>
        /// Below 30000 ms the whole timeout is scaled; from 30000 up, only a fixed 3000 ms is
        /// scaled and added. At 9600 baud (factor about 3.464), 1000 becomes 3464 and 30000 becomes
        /// 30000 + 10392 = 40392.
        /// </summary>
        public long GetAdjustedTimeout(int initialTimeout)
        {
            long adjustedTimeout = (long)initialTimeout;

            if (initialTimeout < 30000)
            {
                // adjusted timeout is based on initialTimeout with the given timeoutScaleFactor
                adjustedTimeout = Convert.ToInt64(timeoutScaleFactor * initialTimeout);
            }
            else
            {
                // adjusted timeout is based on a constant initialTimeout with the given timeoutScaleFactor
                adjustedTimeout = initialTimeout + Convert.ToInt64(timeoutScaleFactor * 3000);
            }
            return adjustedTimeout;
        }

        protected void CalculateTimeoutFactors()
        {
            // Worked values: at 9600 baud, 311040/9600 = 32.4 rounds to 32 and the factor is
            // sqrt(12), about 3.464; at 115200 baud they are 3 and 1.
            incomingIdleTime = Convert.ToInt32(311040d/serialPortBaudRate);
				
            // increase timeout factor by square root of ratio of 115200 baud
            // to this serial port bitrate
            timeoutScaleFactor = Math.Sqrt(115200 / ((double)serialPortBaudRate));
        }

        /// <summary>
        /// Zeroes the whole buffer at its current size and resets the count; a grown buffer keeps
        /// its size.
        /// </summary>
        protected void ClearIncomingDataStore()
        {
            Array.Clear(portDataBuffer, 0, portDataBuffer.Length);
            numBytesAccumulated = 0;
        }

		public void ReportFatality(string msg, string stack)
		{
            // Only the stack is logged here; the message goes to the client.
            applicationLog.AppendLineToLog(stack);
			if(statusClient != null)
			{
				// ensure there are no re-entry problems here
				lock(fatalErrorLockObject)
				{
					// Only the first fatal error reaches the client; later ones are only logged,
					// since this class never clears the flag.
					if (!fatalErrorReported)
					{
						fatalErrorReported = true;
						statusClient.FatalError_A(msg);
					}
				}
			}
		}

        #region IDisposable Members

        public void Dispose()
        {
            applicationLog.AppendLineToLog("CSerialXport.Dispose()");

            // Releases only the async caller; later Close_A calls are then skipped by their null
            // check.
            if (asyncCaller != null)
            {
                asyncCaller.Close();
                asyncCaller = null;
            }
        }

        #endregion

        protected bool IsXpOrLater
        {
            get
            {
                int MajorVersion = Environment.OSVersion.Version.Major;
                int MinorVersion = Environment.OSVersion.Version.Minor;
                // True for Windows version 5.1 and above; version 5.0 and earlier count as pre-XP.
                bool result = (MajorVersion > 5 || (MajorVersion == 5 && MinorVersion > 0));

                return result;
            }
        }

        protected bool IsMobilePlatform
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.WinCE;
            }
        }

	}
}
