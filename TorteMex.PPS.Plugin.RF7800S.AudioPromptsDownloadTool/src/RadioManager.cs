using System;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Schema;

using Microsoft.Win32;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// This class defines the implementation of the radio manager.
    /// </summary>
    public class RadioManager
    {
        #region fields
        /// <summary>
        /// Only manager we need
        /// </summary>
        private static RadioManager theManager;

        /// <summary>
        /// List of connected radios
        /// </summary>
        private RadioList connectedRadios;

        /// <summary>
        /// Lock object for synchronizing accesses to connectedRadio member.
        /// </summary>
        private object connectedRadiosLock;

        /// <summary>
        /// Radio detector
        /// </summary>
        private RadioDetector radioDetector;

        /// <summary>
        /// Authentication Request Event
        /// </summary>
        public event EventHandler<AuthenticationRequestEventArgs> AuthenticationRequest;
        #endregion

        #region Events
        /// <summary>
        /// The list change event.
        /// </summary>
        public event EventHandler<RadioListUpdateEventArgs> ListUpdate;

        /// <summary>
        /// Event that is throw when a radio state changes
        /// </summary>
        public event EventHandler<PortStateChangedEventArgs> radioPortChangeHandler;
        #endregion Events

        #region Properties
        /// <summary>
        /// Gets the most recently added radio in the list.
        /// </summary>
        public SPRRadio CurrentRadio
        {
            get
            {
                SPRRadio firstRadio;
                lock (this.connectedRadiosLock)
                {
                    if (this.connectedRadios.Count > 0)
                    {
                        // Returns the last added radio, not the first, despite the local's name.
                        firstRadio = this.connectedRadios[this.connectedRadios.Count - 1];
                    }
                    else
                    {
                        firstRadio = null;
                    }
                }
                return firstRadio;
            }
        }

        /// <summary>
        /// Gets the list of radio's connected to this client.
        /// </summary>
        public RadioList ConnectedRadios 
        { 
            get 
            {
                RadioList radios;
                lock (this.connectedRadiosLock)
                {
                    // Returns the live list, not a copy; the lock only guards reading the
                    // reference, so callers that iterate or change it need their own locking.
                    radios = this.connectedRadios;
                }
                return radios;
            }
        }

        /// <summary>
        /// Gets the maximum number of radios that can 
        /// be connected to this client.
        /// </summary>
        public int MaxRadiosAllowed { get { return this.ConnectedRadios.MaxRadiosAllowed; } }

        /// <summary>
        /// Gets a value indicating whether the number of connected radios is valid.
        /// </summary>
        public bool RadiosValid
        {
            get
            {
                bool isValid;
                lock (this.connectedRadiosLock)
                {
                    isValid = (this.connectedRadios.Validity == RadioListValidity.VALID);
                }
                return isValid;
            }
        }

        /// <summary>
        /// Gets the radio list validity.
        /// </summary>
        public RadioListValidity ListValidity
        {
            get
            {
                RadioListValidity validity;
                lock(this.connectedRadiosLock)
                {
                    validity = this.connectedRadios.Validity;
                }
                return validity;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creation of the singleton only creates our Radio Device Detector instance
        /// </summary>
        private RadioManager()
        {
            this.radioDetector = new RadioDetector(RadioDetector.CPA_CLIENT);
            this.connectedRadios = new RadioList();
            this.connectedRadiosLock = new object();
            // The handler is attached to this manager's own event, which Initialize then
            // subscribes to the detector's PortStateUpdate.
            this.radioPortChangeHandler += new EventHandler<PortStateChangedEventArgs>(ProcessMessage);
        }
        #endregion

        #region methods
        /// <summary>
        /// This is the factory method for getting the RadioManager singleton instance.
        /// </summary>
        /// <returns>The singleton instance.</returns>
        public static RadioManager GetInstance()
        {
            // Not thread-safe; two threads calling first at once can each build a manager.
            if (RadioManager.theManager == null)
            {
                RadioManager.theManager = new RadioManager();
            }

            return RadioManager.theManager;
        }

        /// <summary>
        /// Initializes the radio manager.
        /// </summary>
        /// <param name="windowHandle">Window handle from FormRFCDevState</param>
        public void Initialize(IntPtr windowHandle)
        {            
            // Subscribed before the first scan so radios already plugged in at startup are
            // reported.
            this.radioDetector.PortStateUpdate += this.radioPortChangeHandler;
            this.radioDetector.DetectSPRs(DeviceState.UNKNOWN);

            // Without a handle from the caller, a hidden window is created so device and power
            // broadcasts still arrive.
            if (windowHandle == IntPtr.Zero)
            {
                CreateParams aHandle = new CreateParams();

                /*
                 * A class name must be provided by CreateParams because CreateWindowEx throws
                 * an exception if the lpzClassName parameter is null. To get around this, we
                 * provide a caption name to be the window instance's caption. This way we may
                 * obtain a legal window handle without using a handle to an instance of an 
                 * interface component.
                 */

                aHandle.Caption = "CPARadioDetectorWindow";
                this.radioDetector.CreateHandle(aHandle);
            }
            else
            {
                // Borrowing the caller's handle subclasses that window; Dispose later releases it.
                this.radioDetector.AssignHandle(windowHandle);
            }
        }

        /// <summary>
        /// Force a rescan of the serial buses for SPRs.
        /// This will cause the RadioList update events to
        /// be thrown for any radios that remain.
        /// </summary>
        public void Rescan()
        {
            // Copied without the lock, because Disconnect may change the list while it is
            // enumerated.
            List<SPRRadio> radioListCopy = this.connectedRadios.ToList();

            foreach (SPRRadio radio in radioListCopy)
            {
                radio.Selected = false;
                radio.Disconnect();
            }

            //force a port detection.
            this.radioDetector.DetectSPRs(DeviceState.UNKNOWN);
        }

        /// <summary>
        /// RadioManager shutdown method.
        /// </summary>
        public void Shutdown()
        {
            //stop listening to the radio detector.
            this.radioDetector.PortStateUpdate -= this.radioPortChangeHandler;
            // Disposing releases the window, so no further device messages reach the manager
            // during shutdown.
            this.radioDetector.Dispose();

            //return all the radios to normal status.

            //make a quick copy of the connectedRadio member.
            List<SPRRadio> radioListCopy = new List<SPRRadio>();
            lock(this.connectedRadiosLock)
            {
                radioListCopy = new List<SPRRadio>(this.connectedRadios);
            }

            foreach (SPRRadio radio in radioListCopy)
            {
                try
                {
                    // A failure turning off async status is logged and the radio is still
                    // disconnected.
                    radio.AsyncStatus(false);
                }
                catch (RadioException rx)
                {
                    //logging is about the only thing you can do.
                    Logger.Log(LogLevel.Error, "Error while turning off async status: " + rx.Message);
                }
                radio.Disconnect();
            }
        }

        /// <summary>
        /// Removes a single radio from the RadioManager
        /// </summary>
        /// <param name="radioToRemove">Radio to be removed</param>
        public void RemoveSingleRadio(SPRRadio radioToRemove)
        {
            RemoveRadio(radioToRemove);
        }

        private void RequestAuthenication(SPRRadio radio)
        {
            Logger.Log(LogLevel.Info_Important, "RadioManager - RequestAuthenication " + radio.RoleID);
            if (this.AuthenticationRequest != null)
            {
                AuthenticationRequestEventArgs eventArgs = new AuthenticationRequestEventArgs(radio);
                this.AuthenticationRequest(this, eventArgs);
            }
        }
        /// <summary>
        /// Process the actions described in the message based on inter-device (or radio unit) communication.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Port state change received.</param>
        private void ProcessMessage(object sender, PortStateChangedEventArgs e)
        {
            
            //create copy under lock of the radio list
            //this is done mainly because enumerating a sequence
            //of items and changing the sequence at the same time
            //is considered a no-no .

            
            List < SPRRadio > connectedRadiosCopy = new List<SPRRadio>();

            lock (this.connectedRadiosLock)
            {                
                // Iterating a copy lets Disconnect remove radios from the real list during the
                // loop.
                connectedRadiosCopy = new List<SPRRadio>(this.connectedRadios);
            }

            

            if (e.DeviceState == DeviceState.DEVICEREMOVED)
            {
                //if either port contained within the disconnected radio's active radio list
                //matches the removed port's name, we need to disconnect that radio.
                foreach (SPRRadio radio in connectedRadiosCopy)
                {
                    // For a removal, PortNames is empty; only PortName identifies the radio.
                    if (e.PortName.Equals(radio.HostControlPortName) || e.PortName.Equals(radio.AsyncStatusPortName))
                    {
                        Logger.Log(LogLevel.Info_Critical, "RadioManager - Disconnecting Radio on " + e.PortName);
                        radio.Disconnect();
                    }
                }
            }
            else if (e.DeviceState == DeviceState.DEVICE_ENTER_SUSPENDED) 
            {
                foreach (SPRRadio radio in connectedRadiosCopy)
                {
                    radio.Disconnect();
                }
            }
            else if (e.DeviceState == DeviceState.DEVICEARRIVAL ||
                        e.DeviceState == DeviceState.DEVICE_RESUME_SUSPENDED ||
                        e.DeviceState == DeviceState.UNKNOWN)
            {
                // Only counts entries for the log messages.
                int i = 0;
                Logger.Log(LogLevel.Info_Important, "RadioManager - " + e.DeviceState + " PortName: " + e.PortName + " PortNameCount: " + e.PortNames.Count);
                foreach (List<string> portNames in e.PortNames)
                {
                    i++;
                    Logger.Log(LogLevel.Info_Important, "RadioManager - " + e.DeviceState + " PortNames[" + i + "] =  " + portNames[4] + " " + portNames[2]);
                    bool portInUse = false;
                    // Lock is held only for the in-use check, so another scan could connect the
                    // same ports before AddRadio runs.
                    lock (this.connectedRadiosLock)
                    {

                        foreach (SPRRadio radio in this.connectedRadios)
                        {
                            Logger.Log(LogLevel.Info_Important, "RadioManager - Checking Connected Radio " + radio.RoleID);
                            if (radio.IsUsingThesePorts(portNames))
                            {
                                portInUse = true;
                                Logger.Log(LogLevel.Info_Important, "RadioManager - Port in use by Radio " + radio.RoleID);
                            }
                        }
                    }

                    // Indexes match the layout DetectSPRs builds: 4 for host control, 2 for async
                    // status.
                    string hostControlPortName = portNames[4];
                    string asyncStausPortName = portNames[2];
                    Logger.Log(LogLevel.Info_Important, "RadioManager - " + e.DeviceState + " PortNames[" + i + "] =  " + hostControlPortName + " " + asyncStausPortName + " PortInUse: " + portInUse);
                    if (!portInUse)
                    {
                        SPRRadio newRadio = null;
                        newRadio = new SPRRadio();
                        try
                        {
                            // New radio, connect and add and emit notification signal
                            Logger.Log(LogLevel.Info_Critical, "RadioManager - Connecting Radio to " + hostControlPortName + " and " + asyncStausPortName);
                            // Connect runs outside the lock and may block on serial I/O.
                            newRadio.Connect(hostControlPortName, asyncStausPortName);
                        }
                        catch (RadioException)
                        {
                            // guess it really wasn't one of our radios, move on to next port
                        }
                        // A failed connect is detected through Connected, not the exception, since
                        // a RadioException is swallowed above.
                        if (newRadio.Connected)
                        {
                            this.AddRadio(newRadio);
                        }
                    }
                    else
                    {
                        Logger.Log(LogLevel.Info_Critical, "RadioManager - PortInUse: " + hostControlPortName + " " + asyncStausPortName);
                    }
                }
            }
        }

        /// <summary>
        /// Add new radio to the radio list
        /// </summary>
        /// <param name="newRadio">Radio object</param>
        private void AddRadio(SPRRadio newRadio)
        {
            Logger.Log(LogLevel.Info_Important, "RadioManager - AddRadio " + newRadio.RoleID);
            /*
             * For firing ListUpdate...
             */
            RadioListValidity oldValidity;
            RadioListValidity newValidity;

            /*
             * Acquire lock while we add the new radio to the list. Once the lock is released,
             * others may access this list. 
             */
            lock (this.connectedRadiosLock)
            {
                oldValidity = this.connectedRadios.Validity;
                this.connectedRadios.Add(newRadio);
                newValidity = this.connectedRadios.Validity;
            }

            // The schema is re-read on every add to refresh the shared schema version.
            ApplicationHelper.SchemaPath = ApplicationHelper.TeamRadioSchemaPath;
            XmlSchema schema = XmlSchema.Read(XmlReader.Create(new StringReader(Properties.Resources.sprdatatypes)), null);
            ApplicationHelper.SchemaVersion = schema.Version;
                        
            // Authentication is requested before ListUpdate fires, so listeners may see an
            // unauthenticated radio.
            EnsureRadiosAreAuthenticated(newRadio);

            this.FireRadioUpdateEvent(newRadio, RadioListUpdateType.ADDED, newValidity, oldValidity);
            Logger.Log(LogLevel.Info_Important, "RadioManager - AddRadio Done");
        }

        /// <summary>
        /// Remove radio from the radio list
        /// </summary>
        /// <param name="disconnectedRadio">Radio object</param>
        private void RemoveRadio(SPRRadio disconnectedRadio)
        {
            Logger.Log(LogLevel.Info_Important, "RadioManager - RemoveRadio " + disconnectedRadio.RoleID);
            /*
              * For firing ListUpdate...
              */
            RadioListValidity oldValidity;
            RadioListValidity newValidity;

            /*
             * Acquire lock while we remove the given radio from the list. Once the lock is released,
             * others may access this list. 
             */
            lock (this.connectedRadiosLock)
            {
                oldValidity = this.connectedRadios.Validity;
                this.connectedRadios.Remove(disconnectedRadio);
                newValidity = this.connectedRadios.Validity;

                
            }

            // Usually does nothing here because a removed radio is normally no longer connected.
            EnsureRadiosAreAuthenticated(disconnectedRadio);

            this.FireRadioUpdateEvent(disconnectedRadio, RadioListUpdateType.REMOVED, newValidity, oldValidity);
            Logger.Log(LogLevel.Info_Important, "RadioManager - RemoveRadio Done");
        }

        private void EnsureRadiosAreAuthenticated(SPRRadio radio)
        {
            //Authenticate the radio if it isn't already and we still have a connection.
            if(this.connectedRadios.Count > 0 && !radio.Authenticated && radio.Connected)
            {
                this.RequestAuthenication(radio);
            }
        }

        /// <summary>
        /// Helper method for firing the list update event
        /// </summary>
        /// <param name="modifiedRadio">Affected radio</param>
        /// <param name="radioUpdateType">How the radio was affected</param>
        public void FireRadioUpdateEvent(SPRRadio modifiedRadio, RadioListUpdateType radioUpdateType,
                                            RadioListValidity validity, RadioListValidity oldValidity)
        {
            if (this.ListUpdate != null)
            {
                this.ListUpdate(this, new RadioListUpdateEventArgs(modifiedRadio, radioUpdateType, validity, oldValidity));
            }
        }
        #endregion Methods
    }
}
