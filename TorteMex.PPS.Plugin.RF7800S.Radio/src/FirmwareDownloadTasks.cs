using System;
using System.IO;
using System.Xml.Serialization;
using Properties = TorteMex.PPS.Plugin.RF7800S.BatteryLevel.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    /// <summary>
    /// Base class for firmware download tasks.
    /// </summary>
    public class FirmwareDownloadTask
    {
        /// <summary>
        /// Definition of possible firmware download
        /// operations.
        /// </summary>
        public enum TaskType
        {
            OpenSerialPort,
            Authenticate,
            TransferFirmware,
            Reset,
            Delay,
            Reconnect,
            // the names the firmware loader (019) uses
            Open = OpenSerialPort,
            ResetRadio = Reset,
            ReconnectRadio = Reconnect
        }

        /// <summary>
        /// Task type for downloading firmware
        /// </summary>
        protected TaskType m_type;

        /// <summary>
        /// The username for the authentication task
        /// </summary>
        protected string m_username = string.Empty;

        /// <summary>
        /// The password for the authentication task
        /// </summary>
        protected string m_password = string.Empty;

        /// <summary>
        /// Path for the firmware file to be written;
        /// only applicable for file download tasks
        /// </summary>
        protected string m_firmwareFilePath = string.Empty;

        /// <summary>
        /// Optional file buffer; use this buffer for file
        /// download tasks in favor of the file path if it
        /// is present
        /// </summary>
        protected byte[] m_firmwareBuffer;

        /// <summary>
        /// Expected time that the download task should take
        /// </summary>
        protected TimeSpan m_expectedDuration;

        /// <summary>
        /// Bytes to be transferred in a file download task
        /// </summary>
        protected long m_bytesToTransfer;
        
        /// <summary>
        /// Amount of time to delay executing the task after
        /// the prior task has completed
        /// </summary>
        protected TimeSpan m_delayTime = new TimeSpan (0, 0, 0);

        /// <summary>
        /// Number of seconds to delay after calling SerialPort.Close()
        /// or ComPort.Close() before the first attempt to reconnect the
        /// serial or Thd connection
        /// </summary>
        protected int m_reconnectInitialDelaySeconds = 10;

        /// <summary>
        /// Maximum number of seconds to wait with retries after the
        /// initial delay before giving up when a Reconnect or Reset
        /// command is executed; the Reconnect will fail if the connection
        /// is not reestablished in this amount of time
        /// </summary>
        protected int m_reconnectMaxWaitSeconds = 50;

        /// <summary>
        /// The type of tasks to perform in firmware 
        /// download.
        /// </summary>
        public TaskType Type
        {
            get { return m_type; }
        }
        
        /// <summary>
        /// Username used for authentication task
        /// </summary>
        public string Username
        {
            get { return m_username; }
        }

        /// <summary>
        /// User password used for authentication task.
        /// </summary>
        public string Password
        {
            get { return m_password; }
        }

        /// <summary>
        /// File path on host... populated in constructor.
        /// </summary>
        public string FirmwareFilePath
        {
            get { return m_firmwareFilePath; }
        }

        /// <summary>
        /// Firmware file buffer; can pass this in lieu
        /// of or in addition to FirmwareFilePath
        /// </summary>
        public byte[] FirmwareBuffer
        {
            get { return m_firmwareBuffer; }
            // The setter refuses null, so once a buffer is set it can only be replaced, never
            // cleared.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FirmwareBuffer");
                }
                m_firmwareBuffer = value;
            }
        }

        /// <summary>
        /// Bytes to transfer in the firmware file transfer
        /// </summary>
        public long BytesToTransfer
        {
            get { return m_bytesToTransfer; }
            set
            {
                // Zero is allowed; only negative counts are rejected.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BytesToTransfer");
                }
                m_bytesToTransfer = value;
            }
        }

        /// <summary>
        /// Expected duration... populated in contructor.
        /// </summary>
        public TimeSpan ExpectedDuration
        {
            get { return m_expectedDuration; }
            set { m_expectedDuration = value; }
        }

        /// <summary>
        /// The amount of time to sleep before executing the next task
        /// </summary>
        public TimeSpan DelayTime
        {
            get { return m_delayTime; }
            set { m_delayTime = value; }
        }

        /// <summary>
        /// The number of seconds to delay after calling SerialPort.Close()
        /// or ComPort.Close() before ther first attempt to reconnect the
        /// serial or ComPort connection
        /// </summary>
        public int ReconnectInitialDelaySeconds
        {
            get { return m_reconnectInitialDelaySeconds; }
            set
            {
                // Zero means the first reconnect attempt is made with no initial wait.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("ReconnectInitialDelaySeconds");
                }
                m_reconnectInitialDelaySeconds = value;
            }
        }

        /// <summary>
        /// Maximum number of seconds to wait with retries after the
        /// initial delay before giving up when a Reconnect or Reset
        /// command is executed; the Reconnect will fail if the connection
        /// is not reestablished in this amount of time
        /// </summary>
        public int ReconnectMaxWaitSeconds
        {
            get { return m_reconnectMaxWaitSeconds; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("ReconnectMaxWaitSeconds");
                }
                m_reconnectMaxWaitSeconds = value;
            }
        }
    }

    /// <summary>
    /// Task to open the serial port for firmware transfer; configured
    /// through the constructor and has no extra properties
    /// for configuration
    /// </summary>
    public class OpenSerialPortTask : FirmwareDownloadTask
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public OpenSerialPortTask()
        {
            m_type = TaskType.OpenSerialPort;
            m_expectedDuration = new TimeSpan(0, 0, 10);
        }


        /// <summary>
        /// Constructor initializing expected duration.
        /// </summary>
        /// <param name="expectedDuration">Duration of the task.</param>
        public OpenSerialPortTask(TimeSpan expectedDuration)
            : this()
        {
            m_expectedDuration = expectedDuration;
        }
    }

    /// <summary>
    /// Task to authenticate the connection for firmware transfer; 
    /// configured through the constructor and has no extra properties
    /// for configuration
    /// </summary>
    public class AuthenticateTask : FirmwareDownloadTask
    {
        /// <summary>
        /// Constructor initializes task and username and password.
        /// </summary>
        /// <param name="username">login credentials.</param>
        /// <param name="password">password to authenticate.</param>
        public AuthenticateTask(string username, string password)
        {
            m_type = TaskType.Authenticate;
            m_username = username;
            m_password = password;
            m_expectedDuration = new TimeSpan(0, 0, 10);
        }

        /// <summary>
        /// Constructor initializing task, user name, password and expected duration.
        /// </summary>
        /// <param name="username">login credentials.</param>
        /// <param name="password">password to authenticate.</param>
        /// <param name="expectedDuration">expected duration of the task.</param>
        public AuthenticateTask(string username, string password, TimeSpan expectedDuration)
            : this(username, password)
        {
            m_expectedDuration = expectedDuration;
        }
    }

    /// <summary>
    /// Task to ransfer firmware at the LR1; configured through the
    /// constructor and has no extra properties
    /// for configuration
    /// </summary>
    public class TransferFirmwareTask : FirmwareDownloadTask
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        /// <param name="firmwareFilePath">Path to file; used to initialize
        /// expected duration</param>
        public TransferFirmwareTask(string firmwareFilePath)
        {
            // validate path
            if (String.IsNullOrEmpty(firmwareFilePath))
            {
                string msg = Properties.Resources.EmptyFirmwareFilePath;
                throw new ArgumentException(msg);
            }
            m_type = TaskType.TransferFirmware;
            m_firmwareFilePath = firmwareFilePath;
            FileInfo fileInfo = new FileInfo(m_firmwareFilePath);
            // FileInfo.Length throws if the file does not exist, so the path must point to a
            // readable file at construction time.
            m_bytesToTransfer = fileInfo.Length;
            // First calculate time based on flash row transfer rate
            m_expectedDuration = new TimeSpan(0, 0, 
                (int)(m_bytesToTransfer / BYTES_PER_SECOND));
            // add extra duration for initialization and programming time for LR1 flash
            if (m_firmwareFilePath.Contains("-C"))
            {
                m_expectedDuration += InitializationTimeFast;
            }
            else
            {
                m_expectedDuration += InitializationTime;
            }
            // The whole file is read into memory here, so every constructor overload loads the
            // file even when it is later given its own buffer.
            m_firmwareBuffer = File.ReadAllBytes(m_firmwareFilePath);
        }
        /// <summary>
        /// This rate is the divisor for the expected-duration estimate above.
        /// </summary>
        private const int BYTES_PER_SECOND = 28800;

        private TimeSpan InitializationTime = new TimeSpan(0, 7, 0);
        private TimeSpan InitializationTimeFast = new TimeSpan(0, 4, 10);

      /// <summary>
      /// Constructor similar to the ordinary...
      /// </summary>
      /// <param name="firmwareFilePath">The file path for firmware.</param>
      /// <param name="firmwareBuffer">Our loaded firmware buffer.</param>
      public TransferFirmwareTask(string firmwareFilePath, byte[] firmwareBuffer)
            : this(firmwareFilePath)
      {
         // The chained constructor has already read the file; a non-null buffer passed in replaces
         // that data.
         if (firmwareBuffer == null)
         {
            throw new ArgumentNullException("firmwareBuffer");
         }
         else
         {
            m_firmwareBuffer = firmwareBuffer;
         }
      }

        /// <summary>
        /// Constructor initializing task, firmware file path, and expected duration.
        /// </summary>
        /// <param name="firmwareFilePath">Path to the firmware file.</param>
        /// <param name="expectedDuration">expected duration of the task.</param>
        public TransferFirmwareTask(string firmwareFilePath, TimeSpan expectedDuration)
            : this(firmwareFilePath)
        {
            // The computed estimate is overwritten, but the file is still measured and read by the
            // chained constructor.
            m_expectedDuration = expectedDuration;
      }

      /// <summary>
      /// Overload or firmware file transfer task.
      /// </summary>
      /// <param name="firmwareFilePath">Firmware file path.</param>
      /// <param name="firmwareBuffer">Firmware file byte buffer.</param>
      /// <param name="expectedDuration">Expected transfer duration.</param>
      public TransferFirmwareTask(string firmwareFilePath, byte[] firmwareBuffer,
         TimeSpan expectedDuration)
         : this(firmwareFilePath, expectedDuration)
      {
         m_firmwareBuffer = firmwareBuffer;
      }
    }

    /// <summary>
    /// Reset task to perform a soft reset.
    /// </summary>
    public class ResetTask : FirmwareDownloadTask
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public ResetTask()
        {
            m_type = TaskType.Reset;
            m_expectedDuration = new TimeSpan(0, 0, 10);
        }


        /// <summary>
        /// Constructor initializing expected duration.
        /// </summary>
        /// <param name="expectedDuration">Duration of the task.</param>
        public ResetTask(TimeSpan expectedDuration)
            : this()
        {
            m_expectedDuration = expectedDuration;
        }
    }

    /// <summary>
    /// Task for a fixed delay; used after the firmware transfer
    /// has finished (after the writing of flash) so that reconnection
    /// to HCU doesn't occur until the radio has flashed the firmware.
    /// </summary>
    public class DelayTask : FirmwareDownloadTask
    {
        public DelayTask(TimeSpan delayTime)
        {
            m_type = TaskType.Delay;
            m_delayTime = delayTime;
            // The expected duration equals the sleep time, so progress estimates count the full
            // delay.
            m_expectedDuration = delayTime;
        }
    }

    /// <summary>
    /// Task for reconnects with retries; used rather than the
    /// built-in mechanism so that initial sleep time can be specified.
    /// Necessary to perform a reconnect with the LR1 to ensure firmware
    /// is written to flash in non-crypto firmware transfers.
    /// </summary>
    public class ReconnectTask : FirmwareDownloadTask
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public ReconnectTask()
        {
            m_type = TaskType.Reconnect;
            // Defaults give an expected duration of 10 + 50 = 60 seconds: the initial delay plus
            // the longest retry window.
            m_reconnectInitialDelaySeconds = 10;
            m_reconnectMaxWaitSeconds = 50;
            m_expectedDuration = new TimeSpan(0, 0, m_reconnectInitialDelaySeconds
                + m_reconnectMaxWaitSeconds);
        }


        /// <summary>
        /// Constructor initializes base classes.
        /// </summary>
        public ReconnectTask(int initialDelaySeconds, 
            int maxReconnectWaitSeconds)
            : this()
        {
            // Both values are checked before any field is changed, so a rejected call leaves the
            // 60-second defaults from the chained constructor in place.
            if (initialDelaySeconds < 0)
            {
                throw new ArgumentOutOfRangeException("initialDelaySeconds");
            }
            if (maxReconnectWaitSeconds < 0)
            {
                throw new ArgumentOutOfRangeException("maxReconnectWaitSeconds");
            }
            m_reconnectInitialDelaySeconds = initialDelaySeconds;
            m_reconnectMaxWaitSeconds = maxReconnectWaitSeconds;
            // The expected duration is the worst case: for example, an initial delay of 5 and a
            // wait of 30 give 35 seconds.
            m_expectedDuration = new TimeSpan(0, 0, m_reconnectInitialDelaySeconds 
                + m_reconnectMaxWaitSeconds);
        }
    }
}
