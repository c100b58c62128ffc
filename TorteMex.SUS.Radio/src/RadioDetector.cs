/*
 * Finds attached radios that each appear as a pair of serial ports and reports changes through the
 * PortStateUpdate event. On Windows the detector is a NativeWindow, so WndProc receives
 * device-change and power broadcasts once a window handle is assigned to it. On Unix, WatchPorts
 * instead polls the port names every two seconds and compares them with the last snapshot. Every
 * route ends in DetectSPRs, which reads the usbcdcacm registry tree, pairs MI_02 and MI_06
 * instances by a shared name token, and keeps the pairs whose two ports both exist now. Resume
 * messages are debounced through a one-shot timer.
 */
namespace TorteMex.SUS.Radio
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.Win32;

    public class RadioDetector : NativeWindow, IDisposable
    {
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_PORT = 3;
        private const int WM_CLOSE = 0x0010;
        /// <summary>
        /// WM_DEVICECHANGE carries a DBT_ code in WParam and, for arrival and removal, a pointer to
        /// a broadcast header in LParam.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVED = 0x8004;
        private const int DBT_DEVNODES_CHANGED = 0x0007;

        /// <summary>
        /// WM_POWERBROADCAST carries a PBT_ code in WParam; WndProc acts only on the suspend,
        /// standby and resume codes.
        /// </summary>
        private const int WM_POWERBROADCAST = 0x218;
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

	    public const string SUS_CLIENT = "SUS";
        /// <summary>
        /// Number of port arrival notifications WndProc collects before it runs one arrival scan.
        /// </summary>
        private const int NUMBER_OF_SPR_PORTS = 5;

        /// <summary>
        /// Counts port-type arrivals since the last arrival scan and is reset to 0 when it reaches
        /// NUMBER_OF_SPR_PORTS.
        /// </summary>
        private int deviceArrivedCounter = 0;
        private string clientName = string.Empty;

        public event EventHandler<PortStateChangedEventArgs> PortStateUpdate;

        private bool disposed;
        /// <summary>
        /// One-shot timer that delays the resume scan by two seconds.
        /// </summary>
        private Timer systemHardwareResumeSuspendTimer;
        private Timer portWatchTimer;
        /// <summary>
        /// Port names seen at the last poll, used to find what came or went.
        /// </summary>
        private List<string> knownPorts;
       
        public RadioDetector(string client)
        {
            this.clientName = client;

            // The timer starts disabled and only runs after a resume message.
            this.systemHardwareResumeSuspendTimer = new Timer();
            this.systemHardwareResumeSuspendTimer.Enabled = false;
            this.systemHardwareResumeSuspendTimer.Interval = 2000;
            this.systemHardwareResumeSuspendTimer.Tick += new System.EventHandler(this.systemHardwareResumeSuspendTimerTick);

            this.disposed = false;
        }

        /// <summary>
        /// Mono raises no WM_DEVICECHANGE: while the detector is on the application's window, serial ports that
        /// come or go are reported as Windows reports them.
        /// </summary>
        internal void WatchPorts()
        {
            // Creates the polling timer only once, and only on Unix.
            if (Environment.OSVersion.Platform == PlatformID.Unix && this.portWatchTimer == null)
            {
                // The starting snapshot keeps ports that are already present from being reported
                // as arrivals on the first tick.
                this.knownPorts = new List<string>(SerialPort.GetPortNames());
                this.portWatchTimer = new Timer();
                this.portWatchTimer.Interval = 2000;
                this.portWatchTimer.Tick += new System.EventHandler(this.portWatchTimerTick);
                this.portWatchTimer.Enabled = true;
            }
        }

        private void portWatchTimerTick(object sender, EventArgs e)
        {
            // Polling reports nothing until the detector has a window handle.
            if (this.Handle == IntPtr.Zero)
            {
                return;
            }
            List<string> ports = new List<string>(SerialPort.GetPortNames());
            // Each vanished port is reported separately by name; for example, known {COM1, COM3}
            // and current {COM1} give one removal for COM3.
            foreach (string removedPort in this.knownPorts.FindAll(port => !ports.Contains(port)))
            {
                this.DetectSPRs(DeviceState.DeviceRemoved, removedPort);
            }
            // Arrivals are collapsed into one scan without a port name, because the scan finds
            // every radio at once.
            bool arrived = ports.Exists(port => !this.knownPorts.Contains(port));
            // The snapshot is replaced before the arrival scan runs.
            this.knownPorts = ports;
            if (arrived)
            {
                this.DetectSPRs(DeviceState.DeviceArrival);
            }
        }

        public string ClientName
        {
            get { return this.clientName; }
        }

        public void DetectSPRs(DeviceState deviceState)
        {
            this.DetectSPRs(deviceState, string.Empty);
        }

        /// <summary>
        /// Removal skips the registry scan and reports an empty result together with the port name;
        /// every other state scans first. A missing registry key returns without raising the event.
        /// </summary>
        public void DetectSPRs(DeviceState deviceState, string portName)
        {
	        Utility.Logger.Log(Utility.LogLevel.DEBUG, "RadioDetector- DetectSPRs " + deviceState + " " + portName);
			List<List<string>> result = new List<List<string>>();
				
            try
			{
				if (deviceState != DeviceState.DeviceRemoved)
				{
					// Registry entries can outlive the device, so matches are checked against the
					// ports that exist now.
					List<string> deviceList = new List<string>(SerialPort.GetPortNames());

					RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\usbcdcacm");
					if (deviceKey == null)
					{
						return;
					}

					RegistryKey deviceMIOne = deviceKey.OpenSubKey("Vid_19a5&Pid_0012&MI_02");
					RegistryKey deviceMISix = deviceKey.OpenSubKey("Vid_19a5&Pid_0012&MI_06");
					if (deviceMIOne == null || deviceMISix == null)
					{
						return;
					}

					string[] miOneKey = deviceMIOne.GetSubKeyNames();
					string[] miSixKey = deviceMISix.GetSubKeyNames();

					for (int miOnekeyCount = 0; miOnekeyCount < deviceMIOne.SubKeyCount; miOnekeyCount++)
					{
						// Five slots, of which this scan fills only 4 (MI_02 port) and 2 (MI_06
						// port); the others stay empty.
						List<string> listOfRadio = new List<string> { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
						RegistryKey miOneDeviceKey = deviceMIOne.OpenSubKey(miOneKey[miOnekeyCount]);

						RegistryKey miSixDeviceKey = null;

						// The pairing token is the text between the first and second underscore,
						// so "a_b_c" gives "b"; a name without an underscore throws, and the catch
						// below ends the whole scan.
						string assetNumber = miOneKey[miOnekeyCount].Split('_')[1];

						// The first MI_06 instance whose token matches is used.
						foreach (string serialNumber in miSixKey)
						{
							string serialAssetNo = serialNumber.Split('_')[1];

							if (serialAssetNo.Equals(assetNumber))
							{
								miSixDeviceKey = deviceMISix.OpenSubKey(serialNumber);
								break;
							}
						}

						if (miOneDeviceKey == null || miSixDeviceKey == null)
						{
							continue;
						}

						RegistryKey miOnedeviceNameKey = miOneDeviceKey.OpenSubKey("Device Parameters");
						RegistryKey miSixdeviceNameKey = miSixDeviceKey.OpenSubKey("Device Parameters");

						if (miOnedeviceNameKey == null || miSixdeviceNameKey == null)
						{
							continue;
						}

						listOfRadio[4] = (string)miOnedeviceNameKey.GetValue("PortName");
						listOfRadio[2] = (string)miSixdeviceNameKey.GetValue("PortName");

						// A pair is kept only if both of its ports currently exist.
						if (deviceList.Contains(listOfRadio[4]) && deviceList.Contains(listOfRadio[2]))
						{
							result.Add(listOfRadio);
						}
					}
				}
					
				// Raised even when the result is empty, so listeners still learn the device state.
				if (this.PortStateUpdate != null)
				{
					this.PortStateUpdate(this, new PortStateChangedEventArgs(result, deviceState, portName, clientName));
				}
			} 
            catch (Exception ex)
			{
				// Any failure is logged and the event is not raised.
				Utility.Logger.Log(Utility.LogLevel.ERROR, "RadioDetector DetectSPRs error " + ex.Message);
			}
        }

        #region Overridden Methods

        /// <summary>
        /// Every message is passed on to the base class after it is handled here.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_POWERBROADCAST:
	                Utility.Logger.Log(Utility.LogLevel.DEBUG, "RadioDetector - WM_POWERBROADCAST " + m.WParam.ToInt32());

                    // Suspend and standby are reported at once, without the timer.
                    if (m.WParam.ToInt32() == PBT_APMSUSPEND || m.WParam.ToInt32() == PBT_APMSTANDBY)
                    {
                        this.DetectSPRs(DeviceState.DeviceEnterSuspend);
                    }

                    // Resume goes through the timer so that repeated resume messages produce one
                    // scan.
                    if (m.WParam.ToInt32() == PBT_APMRESUMESUSPEND || m.WParam.ToInt32() == PBT_APMRESUMESTANDBY)
                    {
                        this.OnDeviceResumeSuspendMessageReceived();
                    }

                    break;

                    case WM_DEVICECHANGE:
                    if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL || m.WParam.ToInt32() == DBT_DEVICEREMOVED)
                    {
                        string portName = string.Empty;
                        DEV_BROADCAST_PORT dbp;

                        // Offset 4 skips the 4-byte size field to read the device type field of
                        // the header.
                        int intParam = Marshal.ReadInt32(m.LParam, 4);

                        if (intParam == DBT_DEVTYP_PORT)
                        {
                            dbp = (DEV_BROADCAST_PORT)Marshal.PtrToStructure(
                                m.LParam, typeof(DEV_BROADCAST_PORT));
                            // The port name is a null-terminated UTF-16 string that follows the
                            // 12-byte header, so it starts at LParam plus 12.
                            portName = Marshal.PtrToStringUni((System.IntPtr)(m.LParam.ToInt64()
                                + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT))));

                        }

                        // Only port-type arrivals are counted; the first four only log, and the
                        // fifth triggers one scan and resets the count.
                        if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL && intParam == DBT_DEVTYP_PORT)
                        {
                            this.deviceArrivedCounter++;
	                        Utility.Logger.Log(Utility.LogLevel.DEBUG, "RadioDetector - DBT_DEVICEARRIVAL " + portName + " " + this.clientName + " " + this.deviceArrivedCounter);
                            if (this.deviceArrivedCounter >= NUMBER_OF_SPR_PORTS)
                            {
                                this.deviceArrivedCounter = 0;
                                this.DetectSPRs(DeviceState.DeviceArrival);
                            }

                        }
                        else
                        {
							// Removal is reported for any device type; the port name stays empty
							// when the broadcast is not a port.
							if (m.WParam.ToInt32() == DBT_DEVICEREMOVED)
							{
								this.DetectSPRs(DeviceState.DeviceRemoved, portName);
							}
                        }
                        
                    }

                    break;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops; ReleaseHandle detaches the detector
        /// from its window before the timers are stopped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.ReleaseHandle();

                    this.systemHardwareResumeSuspendTimer.Enabled = false;
                    this.systemHardwareResumeSuspendTimer.Dispose();
                    // The polling timer exists only if WatchPorts created it.
                    if (this.portWatchTimer != null)
                    {
                        this.portWatchTimer.Dispose();
                    }
                }

                this.disposed = true;
            }
        }

        #endregion

        private void OnDeviceResumeSuspendMessageReceived()
        {
            // Disabling and then enabling restarts the two-second interval, so several resumes
            // within two seconds lead to a single scan.
            this.systemHardwareResumeSuspendTimer.Enabled = false;
            this.systemHardwareResumeSuspendTimer.Enabled = true;
        }

        private void systemHardwareResumeSuspendTimerTick(object sender, EventArgs e)
        {
            // Disabling first makes the timer fire once per resume.
            this.systemHardwareResumeSuspendTimer.Enabled = false;
	        Utility.Logger.Log(Utility.LogLevel.ERROR, "RadioDetector systemHardwareResumeSuspendTimerTick");
            this.DetectSPRs(DeviceState.DeviceResumeSuspend);
        }

        /// <summary>
        /// Mirrors the three int fields of the broadcast header; its size gives the offset of the
        /// port name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_PORT
        {
            private int dbcp_size;
            private int dbcp_devicetype;
            private int dbcv_reserved;
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
