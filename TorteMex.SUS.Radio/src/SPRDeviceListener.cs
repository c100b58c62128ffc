/*
 * Watches for plug and unplug notifications of one USB device interface class through coredll.dll,
 * and raises SPRDevicePlugUnplugEvent for each matching notification.
 * StartSPRDevicePlugUnplugNotification creates a message queue named after the client, an
 * auto-reset terminate event, and a device notification registration that feeds the queue. It then
 * runs ntfy_cb on a background thread. That thread blocks on the queue and the event together,
 * decodes each message into a class GUID, an attach state and a device name, and logs messages of
 * other classes without raising the event. Dispose signals the event, waits briefly for the
 * thread, and then releases the three handles in Cleanup.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Radio
{
    internal class SPRDeviceListener : IDisposable
    {
        /// <summary>
        /// Device interface class this listener registers for and the only class whose
        /// notifications reach SPRDevicePlugUnplugEvent; the same value is passed as bytes to
        /// RequestDeviceNotifications.
        /// </summary>
        static Guid SPR_PDA_USB_INTERFACE_GUID = new Guid("{0xcc5195ac, 0xba49, 0x48a0, { 0xbe, 0x17, 0xdf, 0x6d, 0x1b, 0x01, 0x73, 0xdd}}");

        #region OS Level Calls
        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr CreateEvent(
            IntPtr lpEventAttributes, 
            [In, MarshalAs(UnmanagedType.Bool)]
                bool bManualReset, 
            [In, MarshalAs(UnmanagedType.Bool)]
                bool bIntialState, 
            [In, MarshalAs(UnmanagedType.BStr)]
                string lpName);


        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Marshalled by reference into CreateMsgQueue, so field order and the 32-bit widths must
        /// match the native layout, and dwSize has to be filled in before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)] 
        public struct MSGQUEUEOPTIONS  
        { 
            public UInt32 dwSize; 
            public UInt32 dwFlags; 
            public UInt32 dwMaxMessages; 
            public UInt32 cbMaxMessage; 
            public Int32 bReadAccess; 
        } 


        [DllImport("Coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]  
        public static extern bool ReadMsgQueue(  
	          IntPtr hMsgQ,  
	          byte[] lpBuffer,  
	          int cbBufferLen,  
	          ref int lpNumberOfBytesRead,  
	          int dwTimeout,  
	          ref int dwFlags  
	          ); 

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)] 
        public static extern Int32 CloseMsgQueue( 
	          IntPtr hMsgQ 
	          ); 

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int WaitForSingleObject(
                     IntPtr Handle,
                     Int32 Wait);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int WaitForMultipleObjects(
                     UInt32 nCount,
                     IntPtr[] lpHandles,
                     bool bWaitAll,
                     int dwMilliseconds);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int32 StopDeviceNotifications( 
	          IntPtr hDevice 
	          ); 

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool EventModify(
            IntPtr hEvent, 
            Int32 nEvent);

        /// <summary>
        /// A zero return means the registration failed; a non-zero handle is kept in dev_ntfy_h and
        /// is later handed to StopDeviceNotifications by Cleanup.
        /// </summary>
        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RequestDeviceNotifications(  
	          byte[] devclass,  
	          IntPtr hMsgQ,  
	          bool fAll  
	          );

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateMsgQueue(
            string lpName,
            ref MSGQUEUEOPTIONS mqOps);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern Int32 GetLastError();

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern void SetLastError(Int32 nErr);

        #endregion OS Level Calls

        /// <summary>
        /// Device notification event handler
        /// </summary>
        public event EventHandler<DeviceStateUpdateEventArgs> SPRDevicePlugUnplugEvent;

        /// <summary>
        /// Incremented on the notification thread after every ReadMsgQueue call that returns
        /// without throwing, failed reads included; log lines show it padded to at least four
        /// digits.
        /// </summary>
        private int deviceNotificationCounter = 0;
        public int DeviceNotificationCounter 
        {
            get 
            {
                return deviceNotificationCounter;
            }
            set
            {
                deviceNotificationCounter = value;
            }
        }

        /// <summary>
        /// Used both as the native message queue name and as the prefix of the thread start and
        /// stop log lines.
        /// </summary>
        String  clientName = String.Empty;
        /// <summary>
        /// Zero means the handle was never created or has already been released; Cleanup tests
        /// against zero, so each handle must be reset after it is closed.
        /// </summary>
        IntPtr  g_terminate_h = IntPtr.Zero;
        IntPtr  msg_queue_h = IntPtr.Zero;
        IntPtr  dev_ntfy_h = IntPtr.Zero;
        Thread  sprDetectThread = null;

        bool bDisposed = false;

#region constructors
        /// <summary>
        /// Only stores the name; nothing native exists until StartSPRDevicePlugUnplugNotification
        /// is called.
        /// </summary>
        public SPRDeviceListener(
            String client)
        {
            clientName = client;
        }
#endregion constructors

#region public methods
        /// <summary>
        /// Body of the detection thread: it loops until the wait reports anything other than data
        /// in the queue, and then logs its termination.
        /// </summary>
        public void ntfy_cb()
        {
            // Order matters: WaitForMultipleObjects returns the index of the signalled handle, and
            // the loop treats only index 0, the queue, as data.
            IntPtr[] handles = { msg_queue_h, g_terminate_h };
            int dwRet = 0; int dwRead = 0; int dwFlags = 0;
            String err_str = String.Empty;
            bool rSuccess = false;
            // Cleared before each read so that bytes left over from a longer earlier message
            // cannot leak into the next decode.
            byte[] bMsg = new byte[512];
            try
            {
                Logger.Log(LogLevel.All, clientName + " - SPR Detection Thread Started");
                while (true)
                {
                    // A timeout of -1 waits without limit; any return other than 0, whether the
                    // terminate event at index 1 or a failed wait, ends the loop.
                    dwRet = WaitForMultipleObjects(2, handles, false, -1);
                    if (dwRet != 0)
                    {
                        Logger.Log(LogLevel.All, "ntfy_cb Wait thread terminating");
                        break;
                    }

                    rSuccess = false;
                    Array.Clear(bMsg, 0, bMsg.Length);
                    try
                    {
                        // The timeout is 0 because the wait has already shown that the queue holds
                        // a message.
                        rSuccess = ReadMsgQueue(msg_queue_h, bMsg, 512, ref dwRead, 0, ref dwFlags);
                        deviceNotificationCounter++;
                    }
                    catch (NotSupportedException nex)
                    {
                        Logger.Log(LogLevel.All, "ntfy_cb ReadMsgQueue Device Not Supported " + nex.Message);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogLevel.All, "ntfy_cb ReadMsgQueue Failed: " + ex.Message);
                    }

                    // A failed read is logged with the native error code and the thread goes back
                    // to waiting instead of ending.
                    if (!rSuccess)
                    {
                        err_str = String.Format("Failed reading message queue - GetLastError(): {0}\n", GetLastError());
                        Logger.Log(LogLevel.All, err_str);
                        continue;
                    }
                    // Messages are only decoded when a handler is attached; with no subscriber
                    // they are read and dropped.
                    if (SPRDevicePlugUnplugEvent != null)
                    {
                        // The message is read as follows: bytes 0 to 15 are the class GUID, a
                        // non-zero byte 20 means attached, a 32-bit byte count sits at 24, and the
                        // UTF-16 name starts at 28. For example, a count of 10 covers bytes 28 to
                        // 37, which gives five characters.
                        byte[] bGuid = new byte[16];
                        Buffer.BlockCopy(bMsg, 0, bGuid, 0, 16);
                        Guid dev_class_id = new Guid(bGuid);
                        DeviceState dev_state = (Convert.ToBoolean(bMsg[20])) ? DeviceState.DeviceAttached : DeviceState.DeviceRemoved;
                        int device_name_length = BitConverter.ToInt32(bMsg, 24);
                        String device_name = System.Text.Encoding.Unicode.GetString(bMsg, 28, device_name_length);
                        // Only the registered class raises the event; any other GUID is just
                        // logged.
                        if (dev_class_id.Equals(SPR_PDA_USB_INTERFACE_GUID))
                        {
                            String strNow = System.DateTime.Now.Ticks.ToString();
                            String strMessage = String.Format("ntfy_cb({0:d4})- {1} \t {2} ticks: {3}",
                                                               deviceNotificationCounter, dev_state, device_name, strNow);
                            Logger.Log(LogLevel.Debug, strMessage);
                            DeviceStateUpdateEventArgs deviceEvent = new DeviceStateUpdateEventArgs(dev_state, device_name, dev_class_id);
                            // Raised on the detection thread, so handlers run there and not on the
                            // thread that started listening.
                            SPRDevicePlugUnplugEvent(this, deviceEvent);
                        }
                        else
                        {
                            String msg = String.Format("RadioDetector UNKNOWN Device notification({0}) Name:{1} State:{2} Guid:{3}",
                                                            deviceNotificationCounter, device_name, dev_state, dev_class_id.ToString());
                            Logger.Log(LogLevel.All, msg);
                        }
                    }
                }
            }
            finally
            {
                // Runs even if an exception escapes the loop, so the log always records the end of
                // the thread.
                Logger.Log(LogLevel.All, clientName + " - SPR Detection Thread Terminated");
            }
        }

        /// <summary>
        /// Returns 0 on success and -1 on any failure, in which case Cleanup releases whatever
        /// handles were already created. The queue must exist before the registration that feeds
        /// it, and the event must exist before the thread that waits on it.
        /// </summary>
        public int StartSPRDevicePlugUnplugNotification()
        {
            MSGQUEUEOPTIONS mqOpts;
            int nErr;
            int retVal = -1;
            try
            {
                Logger.Log(LogLevel.Info, "StartSPRDevicePlugUnplugNotification");
                mqOpts = new MSGQUEUEOPTIONS();
                // The struct has five 4-byte fields, so this gives 20.
                mqOpts.dwSize = (UInt32)Marshal.SizeOf(mqOpts);
                mqOpts.dwFlags = 0x00000001 | 0x00000002;
                mqOpts.dwMaxMessages = 0;
                mqOpts.cbMaxMessage = 1024;
                mqOpts.bReadAccess = 1;

                msg_queue_h = CreateMsgQueue(clientName, ref mqOpts);
                if (msg_queue_h == IntPtr.Zero)
                {
                    nErr = GetLastError();
                    Logger.Log(LogLevel.Error, String.Format("Failed creating a message queue - GetLastError {0}\n", nErr));
                    throw new Exception("Failed creating a message queue");
                }

                // Auto-reset and initially unsignalled, so the wait in ntfy_cb stays blocked until
                // the stop path modifies it.
                g_terminate_h = CreateEvent(IntPtr.Zero,false,false,String.Empty);
                if(g_terminate_h == IntPtr.Zero)
                {
                    Logger.Log(LogLevel.Error, "Failed creating an event");
                    throw new Exception("Failed creating an event");
                }

                Logger.Log(LogLevel.Info, "StartSPRDevicePlugUnplugNotification - RequestDeviceNotifications");
                // Passing true for fAll also asks for notifications about matching devices that
                // are already present.
                dev_ntfy_h = RequestDeviceNotifications(SPR_PDA_USB_INTERFACE_GUID.ToByteArray(), msg_queue_h, true);
                if (dev_ntfy_h == IntPtr.Zero)
                {
                    Logger.Log(LogLevel.Error, "Failed RequestDeviceNotifications");
                    throw new Exception("Failed RequestDeviceNotifications");
                }
                sprDetectThread = new Thread(new ThreadStart(this.ntfy_cb));
                // As a background thread it does not keep the process alive if Dispose is never
                // called.
                sprDetectThread.IsBackground = true;
                sprDetectThread.Start();
                Logger.Log(LogLevel.All, "Waiting for device notifications.");
                retVal = 0;
            }
            catch(Exception)
            {
                Cleanup();
            }
            return retVal;
        }

        /// <summary>
        /// The terminate event is modified first so that the wait in ntfy_cb can return a non-zero
        /// index and leave its loop. The join then waits at most 200 ms, and the thread reference
        /// is cleared once Join returns, whether or not the thread has finished.
        /// </summary>
        protected void StopSPRDevicePlugUnplugNotification()
        {
            EventModify(g_terminate_h, 3);

            try
            {
                sprDetectThread.Join(200);
                sprDetectThread = null;
            }
            catch (Exception ex)
            {
               Logger.Log(LogLevel.Error, "StopSPRDevicePlugUnplugNotification Join " + ex.Message);
            }
        }

        /// <summary>
        /// Stops the notifications before closing the queue they feed, then closes the event; each
        /// handle is zeroed, so a second call does nothing.
        /// </summary>
        protected void Cleanup()
        {
            if (dev_ntfy_h != IntPtr.Zero)
            {
                StopDeviceNotifications(dev_ntfy_h);
                dev_ntfy_h = IntPtr.Zero;
            }

            if (msg_queue_h != IntPtr.Zero)
            {
                CloseMsgQueue(msg_queue_h);
                msg_queue_h = IntPtr.Zero;
            }

            if (g_terminate_h != IntPtr.Zero)
            {
                CloseHandle(g_terminate_h);
                g_terminate_h = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Runs its work only once. With bDisposing true it stops the thread before Cleanup closes
        /// the handles that thread waits on; with false it only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if(!bDisposed)
            {
                if(bDisposing) 
                {
                    StopSPRDevicePlugUnplugNotification();
                    Cleanup();
                }
                bDisposed = true;
            }
        }

        /// <summary>
        /// Always takes the full path, stopping the thread and then releasing the handles.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

#endregion public methods
    }
}
