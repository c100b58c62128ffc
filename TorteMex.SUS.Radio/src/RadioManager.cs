/*
 * Keeps one list of connected radios, guarded by a lock, in step with serial-port events from a
 * RadioDetector. Initialize subscribes ProcessMessage to the detector's port updates, runs a first
 * scan and ties the detector to a window's messages. Shutdown unhooks and disposes the detector,
 * then disconnects every listed radio. ProcessMessage disconnects radios whose ports vanish or
 * when the system suspends. On arrival, resume or unknown states it tries port pairs not already
 * in use. Each add or remove records the list validity before and after, requests authentication
 * of the first radio if needed, and raises ListUpdate with both values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml;
using System.Xml.Schema;

using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Communication;
using TorteMex.SUS.Utility;

using TorteMex.SUS.Radio.Properties;

namespace TorteMex.SUS.Radio
{
    /// <summary>
    /// Clients reach the single instance through GetInstance and learn about list changes and
    /// needed authentication through the AuthenticationRequest and ListUpdate events.
    /// </summary>
    public class RadioManager
    {
        #region Member Variables
        private static RadioManager theManager = null;
        /// <summary>
        /// Created in the constructor; its PortStateUpdate notifications are routed to
        /// ProcessMessage once Initialize subscribes.
        /// </summary>
        RadioDetector radioDetector = null;

        // The currently connected radio
        private RadioList connectedRadios = null;
        /// <summary>
        /// Guards connectedRadios; loops that call into radios first copy the list under this lock
        /// so the slow radio calls run without holding it.
        /// </summary>
        private object connectedRadiosLock = null;
        /// <summary>
        /// Assigned only when the onboard leader radio is created and never reset, so it keeps the
        /// most recently created one.
        /// </summary>
        private static SPRLeaderRadio onboardLeaderRadio = null;

        #endregion // Member Variables
        #region Events
        /// <summary>
        /// Raised by RequestAuthenication when the first listed radio is connected but not yet
        /// authenticated; the args carry that radio.
        /// </summary>
        public event EventHandler<AuthenticationRequestEventArgs> AuthenticationRequest;
        /// <summary>
        /// Raised after every add or remove with the list validity after and before the change.
        /// </summary>
        public event EventHandler<RadioListUpdateEventArgs> ListUpdate;
        /// <summary>
        /// The constructor assigns ProcessMessage here, and the same delegate is added to the
        /// detector in Initialize and removed in Shutdown.
        /// </summary>
        public event EventHandler<PortStateChangedEventArgs> radioPortChangeHandler;
        #endregion // Events
        #region Properties
        /// <summary>
        /// The first list entry is the host radio; the getter returns null when the list is empty.
        /// </summary>
        public SPRRadio CurrentRadio
        {
            get
            {
                lock (connectedRadiosLock)
                {
                    if (connectedRadios.Count > 0)
                    {
                        return connectedRadios[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        public SPRLeaderRadio OnboardLeaderRadio
        {
            get { return onboardLeaderRadio; }
        }

        public bool RadiosValid
        {
            get
            {
                lock (connectedRadiosLock)
                {
                    // True only for Valid; any other validity, such as TooFew, gives false.
                    return (connectedRadios.Validity == RadioListValidity.Valid);
                }
            }
        }

        public RadioListValidity ListValidity
        {
            get
            {
                lock (connectedRadiosLock)
                {
                    return connectedRadios.Validity;
                }
            }
        }
        #endregion // Properties
        #region Constructors
        // create instance for implementation of singleton class
        public static RadioManager GetInstance()
        {
            // Built on the first call; every later call returns that same object.
            if (theManager == null)
            {
                theManager = new RadioManager();
            }

            return theManager;
        }

        // private default constructor for singleton class
        private RadioManager()
        {
            radioDetector = new RadioDetector("SUS");
            connectedRadios = new RadioList();
            // The lock object exists before any caller can reach the properties, which all lock on
            // it.
            connectedRadiosLock = new object();

            // Make a handler for message processing
            radioPortChangeHandler = new EventHandler<PortStateChangedEventArgs>(ProcessMessage);
        }
        #endregion // Constructors

        #region SetupMethods
        // Gives the PortDetector access to the application's window handle.
        public void Initialize(IntPtr windowHandle)
        {
            // Start the radio detector.
            // Make sure PortDetector is listening to the Application's window message loop.
            radioDetector.PortStateUpdate += radioPortChangeHandler;
            // This first scan runs before any window handle is set up, so radios already plugged
            // in arrive with state Unknown, which ProcessMessage treats like an arrival.
            radioDetector.DetectSPRs(DeviceState.Unknown, string.Empty);
            
            // Link the PortDetector to our main window message processing
            if (windowHandle == IntPtr.Zero)
            {
                // With no window supplied, the detector creates its own window with this caption
                // so it still has a handle to receive messages on.
                CreateParams GetWmmMessagesFromWindow = new CreateParams();
                GetWmmMessagesFromWindow.Caption = "SUSRadioDetectorWindow";
                radioDetector.CreateHandle(GetWmmMessagesFromWindow);
            }
            else
            {
                // With a real window, the detector takes over that handle, and WatchPorts is then
                // called on it.
                radioDetector.AssignHandle(windowHandle);
                radioDetector.WatchPorts();
            }
        }

        public void Shutdown()
        {
            // Close the threads
            radioDetector.PortStateUpdate -= radioPortChangeHandler;
            // The handler is removed before disposal so no port event reaches ProcessMessage while
            // the radios below are being disconnected.
            radioDetector.Dispose();

            // Disconnect all radios
            List<SPRRadio> temporaryRadioList = new List<SPRRadio>();
            lock (connectedRadiosLock)
            {
                // A copy taken under the lock lets the loop call into each radio without holding
                // connectedRadiosLock.
                temporaryRadioList = new List<SPRRadio>(connectedRadios);
            }

            foreach (SPRRadio radio in temporaryRadioList)
            {
                try
                {
                    // A RadioException here is only logged, so the radio is still disconnected and
                    // the loop moves on to the next one.
                    radio.AsyncStatus(false);
                }
                catch (RadioException e)
                {
                    Logger.Log(LogLevel.Error, "Error while turning off async status: " + e.Message);
                }
                radio.Disconnect();
            }
        }

        /// <summary>
        /// Mono raises no device-change message when a reset radio comes back on its ports, so they are
        /// scanned again as Windows' arrival message would have them scanned.
        /// </summary>
        internal void DetectRadiosAfterReset()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // This call passes no port name, unlike the startup scan in Initialize.
                radioDetector.DetectSPRs(DeviceState.DeviceArrival);
            }
        }

        public void RemoveSingleRadio(SPRRadio radioToRemove)
        {
            // Goes through RemoveRadio, so the radio leaves the list, authentication is rechecked
            // and ListUpdate fires with Removed; it does not disconnect the radio.
            RemoveRadio(radioToRemove);
        }
        #endregion // SetupMethods

        #region EventHandlers
        #endregion // EventHandlers

        #region HelperMethods
        void RequestAuthenication(SPRRadio radio)
        {
            // The status handler is subscribed before AuthenticationRequest is raised, so a status
            // event raised while those handlers run still reaches it.
            Logger.Log(LogLevel.Debug, "RadioManager - RequestAuthenication " + radio.RoleID);
            // Subscribe to the authentication response
            radio.RadioAuthenticationStatusEvent += new EventHandler(RadioAuthenticationStatusEventHandler);

            if (AuthenticationRequest != null)
            {
                AuthenticationRequestEventArgs args = new AuthenticationRequestEventArgs(radio);
                AuthenticationRequest(this, args);
            }
        }

        void RadioAuthenticationStatusEventHandler(Object sender, EventArgs e)
        {
            SPRRadio radio = sender as SPRRadio;
        }

        /// <summary>
        /// Runs for every detector port event; removal and suspend act on a snapshot of the list,
        /// while the arrival branch checks the live list under the lock.
        /// </summary>
        void ProcessMessage(object sender, PortStateChangedEventArgs e)
        {
            // Make a copy of the current radio list in case of changes
            List<SPRRadio> tempDeletedList = new List<SPRRadio>();
            lock (connectedRadiosLock)
            {
                // The snapshot lets Disconnect run on each radio outside the lock.
                tempDeletedList = new List<SPRRadio>(connectedRadios);
            }

            // Clean up by removing a radio from the list - This covers unexpected disconnects as well
            if (e.DeviceState == DeviceState.DeviceRemoved)
            {
                foreach (SPRRadio radio in tempDeletedList)
                {
                    // Losing either the host-control port or the async-status port counts as
                    // losing the whole radio.
                    if (e.PortName.Equals(radio.HostControlPortName) ||
                        (e.PortName.Equals(radio.AsyncStatusPortName)))
                    {  // Radio is removing

                        Logger.Log(LogLevel.Critical, "RadioManager - Disconnecting Radio on " + e.PortName);
                        radio.Disconnect();

                        // If this is a leader radio, recreate the onboard leader object
                        if (PlatformDetector.IsLeaderRadioPlatform)
                        {
                            if (radio != null)
                            {
                                // Polls every 100 ms on this thread until the list reports TooFew,
                                // so the rescan below starts only after the list has shrunk.
                                while (connectedRadios.Validity != RadioListValidity.TooFew)
                                {
                                    System.Threading.Thread.Sleep(100);
                                }

                                // only called when the radio is plugged in
                                this.radioDetector.DetectSPRs(DeviceState.DeviceArrival, "DCENUM_-LeaderRadio_2_COM3:\0");
                                // Together with the call above, this asks for a fresh arrival
                                // scan, one call per fixed device name.
                                this.radioDetector.DetectSPRs(DeviceState.DeviceArrival, "DCENUM_-LeaderRadio_6_COM4:\0");
                            }
                        }
                    }
                }
            }
            else if (e.DeviceState == DeviceState.DeviceEnterSuspend)
            {   // Disconnect all radios
                // Suspend disconnects every radio in the snapshot; on resume they come back
                // through the arrival branch below.
                foreach (SPRRadio radio in tempDeletedList)
                {
                    radio.Disconnect();
                }
            }
            // We have a change to the list of perhaps available radios.
            else if ((e.DeviceState == DeviceState.DeviceArrival) ||
                     (e.DeviceState == DeviceState.DeviceResumeSuspend) ||
                     (e.DeviceState == DeviceState.Unknown))
            {// NOTE: A Device Removed is handled differently than a detected radio
                // Try to connect to this radio or ignore this action if the ports are already in use
                Logger.Log(LogLevel.Debug, "RadioManager - " + e.DeviceState + " PortName: " + e.PortName + " PortNameCount: " + e.PortNames.Count);
                int count = 0;
                // Each entry describes one device as a list of strings; elements 4 and 2 are used
                // as its two ports, so every entry needs at least five elements.
                foreach (List<string> portNames in e.PortNames)
                {
                    count++;
                    Logger.Log(LogLevel.Debug, "RadioManager - " + e.DeviceState + " PortNames[" + count + "] =  " + portNames[4] + " " + portNames[2]);

                    bool portInUse = false;
                    lock (connectedRadiosLock)
                    {
                        foreach (SPRRadio connectedRadio in connectedRadios)
                        {
                            Logger.Log(LogLevel.Debug, "RadioManager - Checking Connected Radio " + connectedRadio.RoleID);
                            // Every connected radio is checked, and portInUse stays true once any
                            // of them claims these ports.
                            if (connectedRadio.IsUsingThesePorts(portNames))
                            {
                                portInUse = true;
                                Logger.Log(LogLevel.Debug, "RadioManager - Port in use by Radio " + connectedRadio.RoleID);
                            }
                        }
                    }

                     // port1 is passed first to Connect and port2 second. For example, an entry
                     // with element 4 "COM3" and element 2 "COM4" on a leader platform becomes the
                     // onboard leader radio.
                     string port1 = (portNames[4]);
                    string port2 = (portNames[2]);
                    Logger.Log(LogLevel.Debug, "RadioManager - " + e.DeviceState + " PortNames[" + count + "] =  " + port1 + " " + port2 + " PortInUse: " + portInUse);

                    if (portInUse == false)
                    {
                        SPRRadio newRadio = null;
                        if (PlatformDetector.IsLeaderRadioPlatform)
                        {
                            // The order matters: COM4 first and COM3 second does not match and
                            // creates a plain radio instead.
                            if ((port1 == "COM3") && (port2 == "COM4"))
                            {
                                newRadio = onboardLeaderRadio = new SPRLeaderRadio();
                            }
                            else
                            {
                                newRadio = new SPRRadio();
                                // A plain radio arriving on a leader platform causes a leader
                                // radio at the front of the list to be disconnected.
                                if (CurrentRadio is SPRLeaderRadio)
                                {
                                    CurrentRadio.Disconnect();
                                    Logger.Log(LogLevel.Critical, "LEADER RADIO DISCONNECTED");
                                }
                            }
                        }
                        else
                        {
                            newRadio = new SPRRadio();
                        }

                        try
                        {
                            Logger.Log(LogLevel.Critical, "RadioManager - Connecting Radio to " + port1 + " and " + port2);
                            // A RadioException is swallowed; whether the attempt worked is judged
                            // by Connected below.
                            newRadio.Connect(port1, port2);
                        }
                        catch (RadioException)
                        {
                        }
                        if (newRadio.Connected)
                        {
                            AddRadio(newRadio);
                            // The first radio that connects ends the loop, so later entries of the
                            // same event are not tried.
                            break;  // Done with this radio
                        }
                    }
                    else
                    {
                        Logger.Log(LogLevel.Critical, "RadioManager - PortInUse: " + port1 + " " + port2);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the radio, picks the schema for the platform and radio type, then checks
        /// authentication before telling listeners.
        /// </summary>
        private void AddRadio(SPRRadio newRadio)
        {
            Logger.Log(LogLevel.Debug, "RadioManager - AddRadio " + newRadio.RoleID);
            RadioListValidity oldValidity, updatedValidity;

            lock (connectedRadiosLock)
            {
                oldValidity = connectedRadios.Validity;
                connectedRadios.Add(newRadio);
                // Both validities are read under the same lock as the Add, so the pair describes
                // exactly this change.
                updatedValidity = connectedRadios.Validity;
            }

            // Determine which SPR schema to use based on the platform IF the newly added SPR radio is not a Leader radio
            if (PlatformDetector.IsLeaderRadioPlatform)
            {
                // On a leader platform the radio type picks the schema; on any other platform the
                // team radio schema is always used.
                if (newRadio.RadioType == RadioType.TeamRadio)
                {
                    ApplicationHelper.SchemaPath = ApplicationHelper.TeamRadioSchemaPath;
                }
                else
                {
                    ApplicationHelper.SchemaPath = ApplicationHelper.LeaderRadioSchemaPath;
                }
            }
            else
            {
                ApplicationHelper.SchemaPath = ApplicationHelper.TeamRadioSchemaPath;
            }

            // Set the schema version for the platform
            XmlSchema schema = XmlSchema.Read(XmlReader.Create(ApplicationHelper.SchemaPath + ApplicationHelper.DataTypesSchemaName), null);
            // The version is read from the data types schema under the chosen path; if that file
            // cannot be read, the exception leaves AddRadio after the radio is already listed.
            ApplicationHelper.SchemaVersion = schema.Version;

            // Authentication is requested before ListUpdate fires, so AuthenticationRequest
            // handlers run first.
            EnsureRadiosAreAuthenticated();
            FireRadioUpdateEvent(newRadio, RadioListUpdateType.Added, updatedValidity, oldValidity);

            if (!PlatformDetector.IsLeaderRadioPlatform)
            {
                // On a non-leader platform a leader-type radio is still added and announced, then
                // the user sees its firmware version in a warning and the radio is disconnected.
                if (newRadio.RadioType == RadioType.LeaderRadio)
                {
                    string message = String.Format(Resources.IncompatibleFWVersionMessage, newRadio.FirmwareVersion);
                    // The message box blocks this thread until the user dismisses it.
                    MessageBox.Show(message, Resources.GenericMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    newRadio.Disconnect();
                }
            }
            Logger.Log(LogLevel.Debug, "RadioManager - AddRadio Done");
        }

        /// <summary>
        /// Mirrors AddRadio without the schema step; removing a radio that is not listed still runs
        /// the authentication check and fires ListUpdate.
        /// </summary>
        private void RemoveRadio(SPRRadio disconnectedRadio)
        {
            Logger.Log(LogLevel.Debug, "RadioManager - RemoveRadio " + disconnectedRadio.RoleID);
            RadioListValidity oldValidity, updatedValidity;

            lock (connectedRadiosLock)
            {
                oldValidity = connectedRadios.Validity;
                connectedRadios.Remove(disconnectedRadio);
                updatedValidity = connectedRadios.Validity;
            }

            EnsureRadiosAreAuthenticated();
            FireRadioUpdateEvent(disconnectedRadio, RadioListUpdateType.Removed, updatedValidity, oldValidity);
            Logger.Log(LogLevel.Debug, "RadioManager - RemoveRadio Done");
        }

        /// <summary>
        /// Does nothing on an empty list, and only the first radio is considered.
        /// </summary>
        private void EnsureRadiosAreAuthenticated()
        {
            // Only the host radio is authenticatable, but both must be connected.
            if (connectedRadios.Count > 0)
            {
                if (!connectedRadios[0].Authenticated && connectedRadios[0].Connected)
                {
                    RequestAuthenication(connectedRadios[0]);
                }
            }
        }

        private void FireRadioUpdateEvent(SPRRadio modifiedRadio, RadioListUpdateType radioUpdateType, RadioListValidity validity, RadioListValidity oldValidity)
        {
            // With no subscribers no args object is built and nothing happens.
            if (ListUpdate != null)
            {
                ListUpdate(this, (new RadioListUpdateEventArgs(modifiedRadio, radioUpdateType, validity, oldValidity)));
            }
        }



        #endregion // Helper Methods
    }

    /// <summary>
    /// Carries the added or removed radio, the kind of change, and the validity after (Validity)
    /// and before (OldValidity) the change.
    /// </summary>
    public class RadioListUpdateEventArgs : EventArgs
    {
        SPRRadio modifiedRadio = null;
        RadioListUpdateType radioUpdateType;
        RadioListValidity validity;
        RadioListValidity oldValidity;

        public SPRRadio ModifiedRadio { get { return modifiedRadio; } }
        public RadioListUpdateType RadioUpdateType { get { return radioUpdateType; } }
        public RadioListValidity Validity { get { return validity; } }
        public RadioListValidity OldValidity { get { return oldValidity; } }

        /// <summary>
        /// The parameter order is new validity, then old, matching the calls in AddRadio and
        /// RemoveRadio.
        /// </summary>
        public RadioListUpdateEventArgs(SPRRadio modifiedRadio, RadioListUpdateType radioUpdateType, RadioListValidity validity, RadioListValidity oldValidity)
        {
            this.modifiedRadio = modifiedRadio;
            this.radioUpdateType = radioUpdateType;
            this.validity = validity;
            this.oldValidity = oldValidity;
        }
    }

    /// <summary>
    /// Holds a device state, port name and device GUID, set once in the constructor and exposed
    /// read-only.
    /// </summary>
    public class DeviceStateUpdateEventArgs : EventArgs
    {
        DeviceState deviceState;
        string portName;
        Guid guid;

        public DeviceState DeviceState
        {
            get { return deviceState; }
        }

        public string PortName
        {
            get { return portName; }
        }

        public Guid DeviceGuid
        {
            get { return guid; }
        }

        public DeviceStateUpdateEventArgs(DeviceState newState, string portName, Guid deviceGuid)
        {
            deviceState = newState;
            this.portName = portName;
            guid = deviceGuid;
        }
    }

    /// <summary>
    /// Carries the radio to be authenticated to AuthenticationRequest handlers.
    /// </summary>
    public class AuthenticationRequestEventArgs : EventArgs
    {
        private SPRRadio sprRadio;
        public AuthenticationRequestEventArgs(SPRRadio radio)
        {
            sprRadio = radio;
        }

        public SPRRadio Radio
        {
            get { return sprRadio; }
        }
    }
}
