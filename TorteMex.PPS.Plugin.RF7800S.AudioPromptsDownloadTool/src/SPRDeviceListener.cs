/*
 * Watches for plug and unplug of devices of one interface class. It asks the platform to post
 * device notifications into a named message queue, and a background thread reads that queue.
 * StartSPRDevicePlugUnplugNotification creates the queue, a terminate event and the notification
 * request, then starts ntfy_cb, which blocks on both handles until a message or the terminate
 * signal arrives. Each message is parsed into a class GUID, an attach flag and a device name;
 * matching messages raise SPRDevicePlugUnplugEvent on the listener thread, and other messages are
 * only logged. Dispose signals the event, waits briefly for the thread, then closes the three
 * handles through Cleanup.
 */
using System;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    internal class SPRDeviceListener : IDisposable
    {
        /// <summary>
        /// Passed by reference to CreateMsgQueue, so the five 4-byte fields must keep this order
        /// and width; the sequential struct layout makes dwSize 20 bytes.
        /// </summary>
        public struct MSGQUEUEOPTIONS
        {
            public uint dwSize;
            public uint dwFlags;
            public uint dwMaxMessages;
            public uint cbMaxMessage;
            public int bReadAccess;
        }

        private string clientName = string.Empty;
        /// <summary>
        /// Auto-reset event used only to wake ntfy_cb from its wait so the thread can exit; it is
        /// zero until Start creates it and zero again after Cleanup.
        /// </summary>
        private IntPtr g_terminate_h = IntPtr.Zero;
        /// <summary>
        /// Read handle of the queue the platform writes device notifications into; the detect
        /// thread waits on it and reads from it.
        /// </summary>
        private IntPtr msg_queue_h = IntPtr.Zero;
        /// <summary>
        /// Kept so that Cleanup can stop the notifications before the queue they write into is
        /// closed.
        /// </summary>
        private IntPtr dev_ntfy_h = IntPtr.Zero;
        
        /// <summary>
        /// Used both to register for notifications in Start and to filter incoming messages; only
        /// messages carrying this class raise the event.
        /// </summary>
        private static Guid SPR_PDA_USB_INTERFACE_GUID = new Guid("{0xcc5195ac, 0xba49, 0x48a0, { 0xbe, 0x17, 0xdf, 0x6d, 0x1b, 0x01, 0x73, 0xdd}}");
        
        #region PInvoke Method Declarations

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError=true)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, [In, MarshalAs(UnmanagedType.Bool)]bool bManualReset, [In, MarshalAs(UnmanagedType.Bool)]bool bIntialState, [In, MarshalAs(UnmanagedType.BStr)]string lpName);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError=true)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("Coredll.dll", CharSet = CharSet.Auto, SetLastError=true)]
        public static extern bool ReadMsgQueue(IntPtr hMsgQ, Byte[] lpBuffer, int cbBufferLen, ref int lpNumberOfBytesRead, int dwTimeout, ref int dwFlags);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int CloseMsgQueue(IntPtr hMsgQ);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int WaitForSingleObject(IntPtr Handle, int Wait);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int WaitForMultipleObjects(uint nCount, IntPtr[] lpHandles, bool bWaitAll, int dwMilliseconds);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int StopDeviceNotifications(IntPtr hDevice);
        
        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError=true)]
        public static extern bool EventModify(IntPtr hEvent, int nEvent);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RequestDeviceNotifications(Byte[] devclass, IntPtr hMsgQ, bool fAll);
        
        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateMsgQueue(String lpName, ref MSGQUEUEOPTIONS mqOps);

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetLastError();

        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern void SetLastError(int nErr);

        #endregion

        #region Public Members

        /// <summary>
        /// Incremented for every ReadMsgQueue call that returns without throwing, whether the read
        /// succeeded or not, and logged zero-padded to four digits (7 prints as 0007); the setter
        /// lets callers reset it.
        /// </summary>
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
        /// Raised on the background detect thread, so handlers that touch UI controls have to
        /// marshal the call to the UI thread themselves.
        /// </summary>
        public event EventHandler<DeviceStateUpdateEventArgs> SPRDevicePlugUnplugEvent;

        #endregion

        public SPRDeviceListener(string client)
        {
            clientName = client;
        }

        #region Device Notification Methods

        /// <summary>
        /// Copies both handles into the wait array once on entry, so they must already exist when
        /// the thread starts; the loop runs until the wait returns anything other than the queue's
        /// index.
        /// </summary>
        public void ntfy_cb()
        {
            IntPtr[] wait_handles = { msg_queue_h, g_terminate_h };
            int result = 0;
            int bytesRead = 0;
            int nFlags = 0;
            String szData = String.Empty;
            bool deviceNotificationSuccess = false;
            // Holds the fixed 28-byte header read below plus a name of up to 484 bytes, which is
            // 242 UTF-16 characters.
            Byte[] buf = new Byte[512];

            try
            {
                Logger.Log(LogLevel.Info_Critical, clientName + " - SPR Detection Thread Started");

                while (true)
                {
                    // Waits with no timeout for either handle. With bWaitAll false the result is
                    // the index of the signalled handle: 0 is a queue message and 1 is the
                    // terminate event.
                    result = WaitForMultipleObjects(2, wait_handles, false, -1);

                    #region NoData

                    // The terminate signal and any wait failure both end the loop.
                    if (result != 0)
                    {
                        Logger.Log(LogLevel.Info_Critical, "ntfy_cb Wait thread terminating");
                        break;
                    }

                    #endregion

                    #region NextDevice

                    deviceNotificationSuccess = false;
                    // Zeroing keeps leftover bytes of a longer earlier message from being read as
                    // part of this one.
                    Array.Clear(buf, 0, buf.Length);

                    try
                    {
                        // A timeout of 0 does not block, because the wait has already reported the
                        // queue as readable.
                        deviceNotificationSuccess = ReadMsgQueue(msg_queue_h, buf, 512, ref bytesRead, 0, ref nFlags);
                        deviceNotificationCounter++;
                    }
                    catch (NotSupportedException ex)
                    {
                        Logger.Log(LogLevel.Info_Critical, "ntfy_cb ReadMsgQueue Device Not Supported " + ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogLevel.Info_Critical, "ntfy_cb ReadMsgQueue Failed: " + ex.Message);
                    }
                    // A failed read is logged with the native error and skipped, and the thread
                    // goes back to waiting.
                    if (!deviceNotificationSuccess)
                    {
                        szData = String.Format("Failed reading message queue - GetLastError(): {0}\n", GetLastError());
                        Logger.Log(LogLevel.Info_Critical, szData);
                        continue;
                    }
                    else
                    {
                        // With no subscribers the message is already consumed from the queue, so
                        // it is dropped.
                        if (SPRDevicePlugUnplugEvent == null)
                            continue;
                        else
                        {
                            #region ProcessDeviceNotification
                            // The buffer is read as the platform's device-detail layout: bytes
                            // 0-15 are the class GUID, byte 20 is the attach flag (nonzero means
                            // attached, zero means removed), the int at 24 is the name length, and
                            // the UTF-16 name starts at 28.
                            byte[] guidBytes = new byte[16];
                            Buffer.BlockCopy(buf, 0, guidBytes, 0, 16);
                            
                            Guid newGuid = new Guid(guidBytes);
                            bool fRequest = Convert.ToBoolean(buf[20]);
                            DeviceState state = (fRequest ? DeviceState.Attached : DeviceState.Removed);
                            
                            int nameLen = BitConverter.ToInt32(buf, 24);
                            // nameLen counts bytes, not characters: a value of 12 decodes bytes
                            // 28-39 as six characters.
                            string deviceName = (Encoding.Unicode.GetString(buf, 28, nameLen));

                            if (newGuid.Equals(SPR_PDA_USB_INTERFACE_GUID))
                            {
                                long ticks = DateTime.Now.Ticks;
                                string strTicks = ticks.ToString();
                                string output = String.Format("ntfy_cb({0:d4})- {1} \t {2} ticks: {3}", DeviceNotificationCounter, state, deviceName, strTicks);
                                Logger.Log(LogLevel.Info, output);

                                DeviceStateUpdateEventArgs deviceEventArgs = new DeviceStateUpdateEventArgs(state, deviceName, newGuid);
                                SPRDevicePlugUnplugEvent(this, deviceEventArgs);
                            }
                            else
                            {
                                string UnknownOutput = String.Format("RadioDetector UNKNOWN Device notification({0}) Name:{1} State:{2} Guid:{3}",
                                    DeviceNotificationCounter, deviceName, state, newGuid.ToString());
                                Logger.Log(LogLevel.Info_Critical, UnknownOutput);
                            }
                            #endregion
                        }
                    }

                    #endregion
                }
            }
            finally
            {
                Logger.Log(LogLevel.Info_Critical, clientName + " - SPR Detection Thread Terminated");
            }

        }

        

        /// <summary>
        /// Creates the queue, the terminate event and the notification request in that order, then
        /// starts the thread, and returns 0. Any failure throws into the catch, which releases the
        /// handles created so far through Cleanup and returns -1.
        /// </summary>
        public int StartSPRDevicePlugUnplugNotification()
        {
            int nRet = -1;
            try
            {
                Logger.Log(LogLevel.Info_Important, "StartSPRDevicePlugUnplugNotification");
                // We want to receive added and removed device notifications.
                MSGQUEUEOPTIONS mqOps = new MSGQUEUEOPTIONS();
                mqOps.dwSize = (uint)Marshal.SizeOf(mqOps);
                mqOps.dwFlags = 3; // (MSGQUEUE_ALLOW_BROKEN | MSGQUEUE_NOPRECOMMIT);
                // A dwMaxMessages of 0 puts no limit on the number of queued messages.
                mqOps.dwMaxMessages = 0;
                mqOps.cbMaxMessage = 1024;
                mqOps.bReadAccess = 1;

                // clientname is the name of the detect thread
                msg_queue_h = CreateMsgQueue(clientName, ref mqOps);
                if (msg_queue_h == IntPtr.Zero)
                {
                    int err = GetLastError();
                    Logger.Log(LogLevel.Error, String.Format("Failed creating a message queue - GetLastError {0}\n", err));
                    throw (new Exception("Failed creating a message queue"));
                }

                // create event to set when shutdown
                g_terminate_h = CreateEvent(IntPtr.Zero, false, false, String.Empty);
                // The event is auto-reset and starts unsignalled, so the thread stays in its wait
                // until Stop signals it.
                if (g_terminate_h == IntPtr.Zero)
                {
                    Logger.Log(LogLevel.Error, "Failed creating an event");
                    throw (new Exception("Failed creating an event"));
                }

                Logger.Log(LogLevel.Info_Important, "StartSPRDevicePlugUnplugNotification - RequestDeviceNotifications");
                
                // With fAll true, devices of the class that are already present are also reported
                // as attach messages.
                dev_ntfy_h = RequestDeviceNotifications(SPR_PDA_USB_INTERFACE_GUID.ToByteArray(), msg_queue_h, true);
                if (dev_ntfy_h == IntPtr.Zero)
                {
                    Logger.Log(LogLevel.Error, "Failed RequestDeviceNotifications");
                    throw (new Exception("Failed RequestDeviceNotifications"));
                }
                sprDetectThread = new Thread(ntfy_cb);
                // As a background thread it does not keep the process alive if Dispose is never
                // called.
                sprDetectThread.IsBackground = true;

                sprDetectThread.Start();
                Logger.Log(LogLevel.Info_Critical, "Waiting for device notifications.");
                nRet = 0;
            }
            catch (Exception)
            {
                Cleanup();
            }

            return nRet;
        }


        /// <summary>
        /// Signals the terminate event and waits up to 200 ms for the thread; the reference is
        /// cleared even if the thread is still running. If Start never succeeded, Join on the null
        /// thread throws, and the exception is caught and logged.
        /// </summary>
        protected void StopSPRDevicePlugUnplugNotification()
        {
            // force wait to end
            EventModify(g_terminate_h, 3); // PULSE_EVENT

            try
            {

                // wait for our notification thread to end
                sprDetectThread.Join(200);
                sprDetectThread = null;
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Error, "StopSPRDevicePlugUnplugNotification Join " + e.Message);
            }
        }

        /// <summary>
        /// Notifications stop before their queue is closed, and each handle is zeroed so that a
        /// second call does nothing.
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

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Stop runs before Cleanup so the thread leaves its wait before the handles it waits on
        /// are closed. bDisposed turns repeated calls into no-ops, and with bDisposing false only
        /// the flag is set.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!bDisposed)
            {
                if (bDisposing)
                {
                    // Clean up resources here
                    StopSPRDevicePlugUnplugNotification();
                    Cleanup();
                }
                bDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        private int deviceNotificationCounter;
        private Thread sprDetectThread;
        private bool bDisposed;
    }
}
