using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Class that detects the devices plugged in on the USB ports.
    /// </summary>
    public class RadioDetector : NativeWindow, IDisposable
    {
        #region Defines (copied from dbt.h)
        /// <summary>
        /// Same value as DBT_DEVICEREMOVED below, so WndProc checks one code for both names.
        /// </summary>
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004; // device is gone
        /// <summary>
        /// Only port-type broadcasts carry a port name after the header, so other device types
        /// leave the name empty.
        /// </summary>
        private const int DBT_DEVTYP_PORT = 3; // serial, parallel
        #endregion

        #region DBT Constants for WM_POWERBROADCAST message wParam
        private const int WM_CLOSE = 0x10;
        private const int WM_DEVICECHANGE = 0x219;
        private const int DBT_DEVICEARRIVAL = 0x8000; // system detected a new device
        private const int DBT_DEVICEREMOVED = 0x8004; // device is gone
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private const int WM_POWERBROADCAST = 0x0218;
        private const int PBT_APMQUERYSUSPEND = 0x0000;
        private const int PBT_APMQUERYSTANDBY = 0x0001;
        private const int PBT_APMQUERYSUSPENDFAILED = 0x0002;
        private const int PBT_APMQUERYSTANDBYFAILED = 0x0003;
        private const int PBT_APMSUSPEND = 0x0004;
        private const int PBT_APMSTANDBY = 0x0005;
        private const int PBT_APMRESUMECRITICAL = 0x0006;
        private const int PBT_APMRESUMESUSPEND = 0x0007;
        private const int PBT_APMRESUMESTANDBY = 0x0008;
        private const int PBT_APMBATTERYLOW = 0x0009;
        private const int PBT_APMPOWERSTATUSCHANGE = 0x000A;
        private const int PBT_APMOEMEVENT = 0x000B;
        private const int PBT_APMRESUMEAUTOMATIC = 0x0012;
        #endregion

        #region Fields
        /// <summary>
        /// Raised from DetectSPRs on whatever thread delivered the window message or timer tick;
        /// handlers run synchronously before WndProc returns.
        /// </summary>
        public event EventHandler<PortStateChangedEventArgs> PortStateUpdate;
        public const string CPA_CLIENT = "CPA";
        /// <summary>
        /// Number of SPR ports to keep track of.  This includes 
        /// host ports, async status ports and config ports
        /// </summary>
        private const int NUMBER_OF_SPR_PORTS = 5;

        private string clientName = string.Empty;
        private bool disposed;

        private Timer systemHardwareResumeSuspendTimer;

        /// <summary>
        /// Counts arrival broadcasts so one radio plug-in, which raises several, triggers a single
        /// registry scan.
        /// </summary>
        private int deviceArrivedCounter = 0;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// RadioDetector constructor. Creates a Radio Detector to be used by a client
        /// </summary>
        /// <param name="client">String indicating which client is using this radio detector </param>
        public RadioDetector(string client)
        {
            clientName = client;
            // A Windows Forms timer ticks on the thread that owns the message loop, so the resume
            // scan runs on the same thread as WndProc.
            systemHardwareResumeSuspendTimer = new Timer();
            systemHardwareResumeSuspendTimer.Enabled = false;
            // Gives the USB stack time to re-enumerate after a resume before the registry and port
            // list are read.
            systemHardwareResumeSuspendTimer.Interval = 2000; // 2 second wait after resume message received
            systemHardwareResumeSuspendTimer.Tick += systemHardwareResumeSuspendTimerTick;
            this.disposed = false;
        }

        #endregion Constructor

        #region Properties
        /// <summary>
        /// Name of the client using this type
        /// </summary>
        public string ClientName
        {
            get { return clientName; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Function that calls a method to get all the comport names from the registry
        /// </summary>
        /// <param name="deviceState">Device State</param>
        public void DetectSPRs(DeviceState deviceState)
        {
            DetectSPRs(deviceState, string.Empty);
        }

        /// <summary>
        /// Function that calls a method to get all the comport names from the registry
        /// </summary>
        /// <param name="deviceState">Device Change Type</param>
        /// <param name="portName">Port Name</param>
        public void DetectSPRs(DeviceState deviceState, string portName)
        {
            // Removal skips the registry scan and sends an empty port list, so handlers must use
            // the port name for that state.
            Logger.Log(LogLevel.Info_Important, "RadioDetector- DetectSPRs " + deviceState + " " + portName);
            List<List<string>> allPortNames = new List<List<string>>();

            try
            {
                // A removed device may still be listed in the registry, so no scan is done and
                // only the removed port name is passed on.
                if (deviceState != DeviceState.DEVICEREMOVED)
                {
                    //get iterator for list of active com ports
                    List<string> activePorts = new List<string>(SerialPort.GetPortNames());
                    

                    //list of all subkeys under the entry in the registry matching the vid & pid
                    string[] hostSubkeys;
                    string[] asyncSubkeys;

                    //query registry for VID & PID of Sierra device                
                    RegistryKey parentKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\usbcdcacm");

                    // No CDC ACM devices have ever been enumerated on this machine, so nothing is
                    // reported and no event fires.
                    if (parentKey == null)
                    {
                        return;
                    }

                    // MI_02 holds the host control interface and MI_06 the async status interface
                    // of the same device; both are needed to form a radio.
                    RegistryKey hostKey = parentKey.OpenSubKey("Vid_19a5&Pid_0012&MI_02");
                    RegistryKey asyncKey = parentKey.OpenSubKey("Vid_19a5&Pid_0012&MI_06");
                    //leave if either key was not found..not jalvelin cpa device
                    if (hostKey == null || asyncKey == null)
                    {
                        return;
                    }

                    // Registry keys opened here are not closed; each scan leaves handles for the
                    // garbage collector.
                    hostSubkeys = hostKey.GetSubKeyNames();
                    asyncSubkeys = asyncKey.GetSubKeyNames();

                    //loop through all sub-keys found
                    for (int i = 0; i < hostKey.SubKeyCount; i++)
                    {
                        //create a string list to enter comport names into
                        List<string> sprPortNames = new List<string>(
                            new string[] { string.Empty,
                                       string.Empty,
                                       string.Empty,
                                       string.Empty,
                                       string.Empty});

                        /* for every instance subkey under MI_02 there is an
                         * instance subkey under MI_06 with the same identifier
                         * after the "_"
                         */

                        //get the registry sub-keys found
                        RegistryKey subkeyInstance = hostKey.OpenSubKey(hostSubkeys[i]);
                        // Stays null when no MI_06 instance shares the identifier, which skips
                        // this host instance.
                        RegistryKey subkeyNum4 = null;

                        //extract identifier from main instance subkey
                        string identifier = hostSubkeys[i].Split('_')[1];
                        // Instance names are expected to contain an underscore; one without it
                        // makes Split return a single element and index 1 throws, which aborts the
                        // whole scan through the catch below.
                        string temp;

                        //loop through the other instance sub-keys to find the one matching the identifier just found
                        foreach (string subkey in asyncSubkeys)
                        {
                            temp = subkey.Split('_')[1];
                            if (temp.Equals(identifier))
                            {
                                subkeyNum4 = asyncKey.OpenSubKey(subkey);
                                break;
                            }
                        }

                        //get the files for the sub-keys found
                        if (subkeyInstance != null && subkeyNum4 != null)
                        {
                            RegistryKey keyInstance = subkeyInstance.OpenSubKey("Device Parameters");
                            RegistryKey keyNum4 = subkeyNum4.OpenSubKey("Device Parameters");

                            //add matching port name values to list
                            if (keyInstance != null && keyNum4 != null)
                            {
                                // Slot 4 is the host control port and slot 2 the async status
                                // port; RadioManager reads the same slots, so both files must
                                // agree on these indexes.
                                sprPortNames[4] = (string)keyInstance.GetValue("PortName");
                                sprPortNames[2] = (string)keyNum4.GetValue("PortName");
                                //only use port if the com port is active
                                if (activePorts.Contains(sprPortNames[4]) && activePorts.Contains(sprPortNames[2]))
                                {
                                    // A stale registry entry for an unplugged radio names ports
                                    // missing from GetPortNames, so it is left out here.
                                    allPortNames.Add(sprPortNames);
                                }
                            }
                        }
                    }
                }

                //send a port state changed event.
                if (PortStateUpdate != null)
                {
                    // Fires even with an empty list, so listeners hear of every scan, including
                    // one that found no radios.
                    PortStateUpdate(this, new PortStateChangedEventArgs(allPortNames, deviceState, portName, clientName));
                }

            }
            catch (Exception ex)
            {
                // Any failure, registry access or a handler throwing, is only logged; the event is
                // not retried.
                Logger.Log(LogLevel.Info_Critical, "RadioDetector DetectSPRs error " + ex.Message);
            }
        }

        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="m">Windows Message</param>
        protected override void WndProc(ref Message m)
        {
            string portName;
            int devType;
            switch (m.Msg)
            {
                case WM_POWERBROADCAST:
                    {
                        // Power messages also reach the base window procedure after this switch.
                        Logger.Log(LogLevel.Info_Important, "RadioDetector - WM_POWERBROADCAST " + m.WParam.ToInt32());
                        switch (m.WParam.ToInt32())
                        {
                            case PBT_APMSUSPEND:
                            case PBT_APMSTANDBY:
                                // Suspend is reported at once so radios are disconnected before
                                // the ports vanish.
                                DetectSPRs(DeviceState.DEVICE_ENTER_SUSPENDED);
                                break;
                            case PBT_APMRESUMESUSPEND:
                            case PBT_APMRESUMESTANDBY:
                                // Resume is delayed through the timer instead of scanning here,
                                // since ports may not be back yet.
                                OnDeviceResumeSuspendMessageReceived();
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case WM_DEVICECHANGE:
                    {
                        if(m.WParam.ToInt32() == DBT_DEVICEARRIVAL || m.WParam.ToInt32() == DBT_DEVICEREMOVED)
                        {
                            portName = "";
                            // Offset 4 is dbch_devicetype in the DEV_BROADCAST_HDR that starts
                            // every device broadcast.
                            devType = Marshal.ReadInt32(m.LParam, 4);
                            if (devType == DBT_DEVTYP_PORT)
                            {
                                DEV_BROADCAST_PORT port;
                                port = (DEV_BROADCAST_PORT)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_PORT));
                                // The port name follows the 12-byte header in place; the pointer
                                // is offset as a 64-bit value so it stays whole in any process.
                                portName = Marshal.PtrToStringUni(new IntPtr(m.LParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT))));
                            }
                            if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL && devType == DBT_DEVTYP_PORT)
                            {
                                // Only port arrivals count. The counter is never cleared on removal,
                                // so ports of separate devices also add up toward the threshold.
                                deviceArrivedCounter++;
                                Logger.Log(LogLevel.Info_Important, "RadioDetector - DBT_DEVICEARRIVAL " + portName + " " + this.clientName + " " + deviceArrivedCounter);
                                // Example: the fifth arrival message triggers a scan and resets
                                // the count to zero, so the next scan needs five more.
                                if(deviceArrivedCounter >= NUMBER_OF_SPR_PORTS)
                                {
                                    deviceArrivedCounter = 0;
                                    Logger.Log(LogLevel.Info_Important, "Delay 2 seconds to allow firmware time to finish initialization.");
                                    // Blocks the message loop for the delay; no other window
                                    // messages are handled meanwhile.
                                    System.Threading.Thread.Sleep(2000);
                                    DetectSPRs(DeviceState.DEVICEARRIVAL, string.Empty);
                                }
                                
                            }
                            else if(m.WParam.ToInt32() == DBT_DEVICEREMOVED)
                            {
                                DetectSPRs(DeviceState.DEVICEREMOVED, portName);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            // Every message, handled or not, is passed on so the default processing still occurs.
            base.WndProc(ref m);
        }

        protected virtual void Dispose(bool disposing) 
        { 
            if (!disposed) 
            { 
                if (disposing) 
                { 
                    // Detaches from the window handle so no messages are dispatched to a disposed
                    // detector.
                    ReleaseHandle();
                    systemHardwareResumeSuspendTimer.Tick -= systemHardwareResumeSuspendTimerTick;
                    systemHardwareResumeSuspendTimer.Enabled = false;
                    systemHardwareResumeSuspendTimer.Dispose();

                } 

                disposed = true;         
            }

        }

        /// <summary>
        /// Restarts the 2-second delay, so repeated resume messages give one scan 2 seconds after
        /// the last.
        /// </summary>
        private void OnDeviceResumeSuspendMessageReceived()
        {
            /*
             * First disable any running timer in case an earlier suspend/resume was ignored.
             * And then enable the timer to start counting to 2000 before calling
             * systemHardwareResumeHandler.
             * When timer counts to 2000 the the systemHardwareResumeTimer method will run.
             */
            systemHardwareResumeSuspendTimer.Enabled = false;
            systemHardwareResumeSuspendTimer.Enabled = true; // Will be disabled when 2000 transpires 
        }

        private void systemHardwareResumeSuspendTimerTick(object sender, EventArgs e)
        {
            // One-shot: disabled first so a slow scan cannot be followed by another tick.
            systemHardwareResumeSuspendTimer.Enabled = false;
            Logger.Log(LogLevel.Info_Critical, "RadioDetector systemHardwareResumeSuspendTimerTick");
            DetectSPRs(DeviceState.DEVICE_RESUME_SUSPENDED);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// USB Device broadcast port 
        /// </summary>
        private struct DEV_BROADCAST_PORT
        {
            /// <summary>
            /// Field layout must match DEV_BROADCAST_PORT's fixed header; its size is used to find
            /// the name after it.
            /// </summary>
            private int dbcp_size;
            private int dbcp_devicetype;
            private int dbcv_reserved;
        };
        #endregion Methods
    }
}
