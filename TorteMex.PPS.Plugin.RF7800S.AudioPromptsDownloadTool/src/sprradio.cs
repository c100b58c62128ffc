/*
 * Drives one radio over two serial ports through a single SPRCommunication instance: Connect opens
 * the ports, Authenticate logs in and then uploads the role data, and SetSound, SetFirmware,
 * Zeroize and the status methods each build a command with CommandFactory, send it and dispose it.
 * The connection flags are shared state, with isConnected guarded by isConnectedLock because
 * Disconnect can be reached both from callers and from the comms failure event wired in the
 * constructor. Disconnect shuts down and disposes SPRComms and removes the radio from
 * RadioManager, so commands are meant to be issued between Connect and Disconnect. Handlers for
 * RadioStatusUpdate should be attached before AsyncStatus(true) turns reporting on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Xml;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// One connected radio reached through a host control port and an async status port. The
    /// enum-to-string arrays at the bottom must stay in the same order as their enums, because
    /// values are used as indexes.
    /// </summary>
    public class SPRRadio : ISPRStatusRadio
    {
        /// <summary>
        /// The order must match STATUSREPORTSTR.
        /// </summary>
        private enum StatusReportType
        {
            /// <summary>
            /// The numeric value is the array index, so NOW is 2 and selects "now" from
            /// STATUSREPORTSTR.
            /// </summary>
            ON,
            OFF,
            NOW
        }

        /// <summary>
        /// The order must match UNLOADSTR.
        /// </summary>
        private enum UploadType
        {
            /// <summary>
            /// Only ROLE is used in the shown code; its value 2 selects "role" from UNLOADSTR for
            /// the upload that follows a successful login.
            /// </summary>
            SYSTEM,
            FILL,
            ROLE
        }

        private const String STATUSBITTESTNODE = "/user-bit/spr-self-test";
        
        /// <summary>
        /// Joins the report and request types in the status error message, for example "... on
        /// battery".
        /// </summary>
        private const char SPACE = ' ';

        /// <summary>
        /// Raised only after a login that returned OK, once the role upload has been attempted,
        /// whether or not role data was stored.
        /// </summary>
        public event EventHandler RadioAuthenticationStatusEvent;

        public string HostControlPortName
        {
            get;
            private set;
        }

        public string AsyncStatusPortName
        {
            get;
            private set;
        }

        /// <summary>
        /// Read under isConnectedLock so it sees the value that Connect or Disconnect wrote on
        /// another thread.
        /// </summary>
        public virtual bool Connected
        {
            get
            {
                bool connected;
                lock (isConnectedLock)
                {
                    connected = isConnected;
                }
                return connected;
            }
        }

        /// <summary>
        /// Read without the lock. Disconnect sets it back to false together with isConnected.
        /// </summary>
        public virtual bool Authenticated
        {
            get
            {
                return isAuthenticated;
            }
        }

        /// <summary>
        /// A plain flag that starts true from its field initializer and is not used by any other
        /// member here.
        /// </summary>
        public virtual  bool Selected
        {
            get
            {
               return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }

        /// <summary>
        /// Empty until Authenticate has stored a role response whose IsValid returns true. The same
        /// rule holds for EchelonID and ConfigID.
        /// </summary>
        public virtual string RoleID
        {
            get
            {
                string roleID = String.Empty;
                if (roleInformation != null &&
                    roleInformation.IsValid())
                {
                    roleID = roleInformation.RoleId;
                }
                return roleID;
            }
        }

        public virtual string EchelonID
        {
            get
            {
                string echelonID = String.Empty;
                if (roleInformation != null &&
                    roleInformation.IsValid())
                {
                    echelonID = roleInformation.EchelonId;
                }
                return echelonID;
            }
        }

        public virtual string ConfigID
        {
            get
            {
                string configID = String.Empty;
                if (roleInformation != null &&
                    roleInformation.IsValid())
                {
                    configID = roleInformation.ConfigId;
                }
                return configID;
            }
        }

        /// <summary>
        /// Set to TEAM by the constructor and passed to every CommandFactory call, so it picks the
        /// command format for this radio.
        /// </summary>
        public RadioType RadioType
        {
            get
            {
                return radioType;
            }
        }

        /// <summary>
        /// Filled in by SetSound and Zeroize just before they throw, and not cleared when a later
        /// call succeeds.
        /// </summary>
        public string ExceptionMessage
        {
            get;
            set;
        }

        public SPRRadio()
        {
            this.isAuthenticated = false;
            this.isConnected = false;
            this.radioType = global::TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.RadioType.TEAM;
            // The handler is kept in a field so that Disconnect can unsubscribe the same delegate
            // instance.
            SPRComms = new SPRCommunication();
            commsFailureHandler = new EventHandler(this.SPRCommsFailure);
            SPRComms.CommsFailure += commsFailureHandler;
        }

        /// <summary>
        /// Handles Async Comms failures. Disconnect from radio connection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SPRCommsFailure(object sender, EventArgs e)
        {
            // Can run on whatever thread raises CommsFailure. The locking in Disconnect makes a
            // second concurrent call harmless.
            Disconnect();
        }

        /// <summary>
        /// The port names are stored even when opening fails, so later logs and IsUsingThesePorts
        /// still see them.
        /// </summary>
        public virtual bool Connect(String hostControlPortName, String asyncStatusPortName)
        {
            this.HostControlPortName = hostControlPortName;
            this.AsyncStatusPortName = asyncStatusPortName;
            // The names are stored before this call, so IsUsingThesePorts matches them even if
            // opening fails.
            bool portsOpenStatus = SPRComms.OpenPorts(hostControlPortName, asyncStatusPortName);
            lock (isConnectedLock)
            {
                this.isConnected = portsOpenStatus;
            }
            // Returns the stored flag, which is false when OpenPorts failed.
            return this.isConnected;
        }

        /// <summary>
        /// Double-checked under the lock, so only the first of several concurrent callers
        /// (including the comms failure handler) tears down and removes the radio from
        /// RadioManager. Later calls do nothing.
        /// </summary>
        public virtual void Disconnect()
        {
            bool processDisconnect = false;
            // This unlocked pre-check skips the lock when the radio is already disconnected. The
            // check inside the lock is what decides.
            if (isConnected)
            {
                lock (isConnectedLock)
                {
                    if (isConnected)
                    {
                        processDisconnect = true;
                        isConnected = false;
                        // Cleared together with isConnected, so a reconnected radio must
                        // authenticate again.
                        isAuthenticated = false;
                    }
                }
            }

            if (processDisconnect)
            {
                try
                {
                    string portNameInfo =
                        "SPRRadio - Disconnect Begin " + HostControlPortName + " " + AsyncStatusPortName;
                    Logger.Log(LogLevel.Info_Critical, portNameInfo);
                    SPRComms.ShutdownCommunications(portNameInfo);
                    // Unsubscribed before Dispose so that a failure raised during shutdown does
                    // not re-enter Disconnect.
                    SPRComms.CommsFailure -= commsFailureHandler;
                    SPRComms.Dispose();
                    // Taking the radio out of the manager's list is the last teardown step and
                    // happens only after the comms have been disposed.
                    RadioManager rm = RadioManager.GetInstance();
                    rm.RemoveSingleRadio(this);
                }
                catch (Exception e)
                {
                    // Teardown errors are only logged. The flags have already been cleared, so the
                    // radio counts as disconnected either way.
                    Logger.Log(LogLevel.Info_Critical, "SPRRadio - Disconnect Exception" + e.Message + " " + e.StackTrace);
                }
                Logger.Log(LogLevel.Info_Critical, "SPRRadio - Disconnect End " + HostControlPortName);
            }
        }

        public virtual bool IsUsingThesePorts(List<string> portNames)
        {
            // Matches if either port name is in the list. Before Connect both names are null, so
            // this is true only for a list that contains null.
            return (portNames.Contains(this.HostControlPortName) || portNames.Contains(this.AsyncStatusPortName));
        }

        public virtual void Reset()
        {
            Logger.Log(LogLevel.Info_Important, "SPRRadio - Begin Reset");
            // The reset command is sent before the ports are closed, because it needs the open
            // connection.
            this.SPRComms.Reset(this.radioType);
            // Disconnect also removes the radio from RadioManager, so the reset ends this object's
            // connection.
            this.Disconnect();
            Logger.Log(LogLevel.Info_Important, "SPRRadio - End Reset");
        }

        /// <summary>
        /// On an OK login, the role upload follows at once. If the reply is not a role response,
        /// roleInformation keeps its previous value and the event is still raised.
        /// </summary>
        public virtual void Authenticate(String userName, String password)
        {
            SPRCommand sprCmd = null;
            ResponseCode responseCode = ResponseCode.UNKNOWN;
            try
            {
                // The credentials go only into this command, which the finally block disposes even
                // if ProcessCommand throws.
                sprCmd = CommandFactory.CreateAuthenticateCmd(this.radioType, userName, password);
                Logger.Log(LogLevel.Info_Important, "Authenticate - " + HostControlPortName + " - calling ProcessCommand...");
                SPRResponse spr = this.SPRComms.ProcessCommand(sprCmd);
                // A null reply leaves responseCode at UNKNOWN, which counts as a failed login
                // below.
                if (spr != null)
                {
                    responseCode = spr.ResponseCode;
                }
                else
                {
                    Logger.Log(LogLevel.Error, "*** Authenticate - " + HostControlPortName + " - Null Response from ProcessCommand.");
                }
            }
            finally
            {
                if (sprCmd != null)
                {
                    sprCmd.Dispose();
                }
            }

            // A null response or any non-OK code leaves the radio unauthenticated.
            this.isAuthenticated = (responseCode == ResponseCode.OK);

            Logger.Log(LogLevel.Info_Critical, "Authenticate - " + HostControlPortName +" - isAuthenticated: " + isAuthenticated);
            if (isAuthenticated)
            {
                SPRCommand sprCmd2 = null;
                try
                {
                    sprCmd2 = CommandFactory.CreateUploadCmd(this.radioType, UNLOADSTR[(int)UploadType.ROLE]);

                    SPRResponse sprRole = this.SPRComms.ProcessCommand(sprCmd2);
                    // The type test also fails for a null reply, which sends it to the out-of-sync
                    // warning.
                    if (sprRole is SPRRoleResponse)
                    {
                        SPRRoleResponse spr = sprRole as SPRRoleResponse;
                        // RoleID, EchelonID and ConfigID read from this object, and only after its
                        // IsValid check.
                        this.roleInformation = new RoleResponse(spr.Data);
                    }
                    else
                    {
                        Logger.Log(LogLevel.Warning, "***& " + HostControlPortName + " Role Information out of sync during Auth");
                    }

                    // Raised whether or not role data was stored, so subscribers should check
                    // RoleID for an empty value.
                    if (RadioAuthenticationStatusEvent != null)
                        RadioAuthenticationStatusEvent(this, new EventArgs());
                }
                finally
                {
                    if (sprCmd2 != null)
                    {
                        sprCmd2.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Every failure surfaces as a NONFATAL RadioException. The inner throw is caught by the
        /// outer catch and rethrown with the same message, so that message is logged twice.
        /// </summary>
        public virtual void SetSound(UInt16 type, Byte[] soundData)
        {
            SPRCommand sprCmd = null;
            try
            {
                try
                {
                    sprCmd = CommandFactory.CreateSoundCmd(this.radioType, type, soundData);
                    SPRResponse sprResponse = this.SPRComms.ProcessCommand(sprCmd);
                    // A null reply throws NullReferenceException here. The catch below turns it
                    // into a NONFATAL RadioException carrying that exception's message.
                    if (!sprResponse.ResponseOK())
                    {
                        // The resource format takes the dialog's message prefix and this radio's
                        // host port name.
                        ExceptionMessage = String.Format(TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties.Resources.DownloadSoundErrorMessage,
                            AudioPromptsDownloadToolDlg.MESSAGE_PREFIX, HostControlPortName);
                        ThrowRadioException(Severity.NONFATAL, ExceptionMessage, null);
                    }
                }
                catch (Exception ex)
                {
                    // Anything else bubbling up is non fatal.
                    ThrowRadioException(Severity.NONFATAL, ex.Message, null);
                }
            }
            finally
            {
                if (sprCmd != null)
                {
                    sprCmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Unlike SetSound, this has no catch, so exceptions from building or sending the command
        /// propagate unchanged.
        /// </summary>
        public virtual void SetFirmware(Byte[] firmwareBytes)
        {
            SPRCommand sprCmd = null;
            try
            {
                sprCmd = CommandFactory.CreateFirmwareCmd(this.radioType, firmwareBytes);
                // RoleID is empty here if the radio has not authenticated with valid role data.
                Logger.Log(LogLevel.Info_Important, "SPRRadio: SetFirmware - " + this.RoleID);
                SPRResponse sprResponse = this.SPRComms.ProcessCommand(sprCmd);
                // No catch surrounds this, so a null reply raises NullReferenceException to the
                // caller after the finally block has disposed the command.
                if (!sprResponse.ResponseOK())
                {
                    ThrowRadioException(Severity.NONFATAL, TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties.Resources.DownloadFirmwareErrorMessage, null);
                }
            }
            finally
            {
                if (sprCmd != null)
                {
                    sprCmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Failures surface as NONFATAL RadioException, the same way as in SetSound.
        /// </summary>
        public virtual void Zeroize()
        {
            SPRCommand zeroizeCommand = null;
            try
            {
                try
                {
                    zeroizeCommand = CommandFactory.CreateZeroizeCmd(this.radioType);
                    SPRResponse sprResponse = this.SPRComms.ProcessCommand(zeroizeCommand);
                    if (!sprResponse.ResponseOK())
                    {
                        // Builds the message from the same resource and arguments as SetSound.
                        ExceptionMessage = String.Format(TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties.Resources.DownloadSoundErrorMessage,
                                AudioPromptsDownloadToolDlg.MESSAGE_PREFIX, HostControlPortName);
                        ThrowRadioException(Severity.NONFATAL, ExceptionMessage, null);
                    }
                }
                catch (Exception ex)
                {
                    // Also catches the RadioException thrown just above and rethrows it as a new
                    // RadioException with the same message.
                    ThrowRadioException(Severity.NONFATAL, ex.Message, null);
                }
            }
            finally
            {
                if (zeroizeCommand != null)
                {
                    zeroizeCommand.Dispose();
                }
            }
        }

        #region ISPRStatusRadio Members

        /// <summary>
        /// this event should be subscribed to before the async status is turned on;
        /// </summary>
        public virtual event EventHandler<RadioStatusEventArgs> RadioStatusUpdate
        {
            // Handlers are attached to both SPRComms and the internal event, and must be removed
            // the same way to detach fully.
            add
            {
                // Handlers attached here are the ones SPRComms invokes when status reports arrive.
                SPRComms.RadioStatusUpdate += value;
                this.internalStatusUpdate += value;
            }
            remove
            {
                SPRComms.RadioStatusUpdate -= value;
                this.internalStatusUpdate -= value;
            }
        }

        /// <summary>
        /// Asks for an immediate report of one kind and returns its XML data, or throws a NONFATAL
        /// RadioException on a failed reply.
        /// </summary>
        public virtual XmlNode Status(StatusRequestType reqType)
        {
            return this.RadioStatus(StatusReportType.NOW, reqType);
        }

        /// <summary>
        /// Turns battery then info reporting on or off. A failure on battery throws before info is
        /// sent.
        /// </summary>
        public virtual void AsyncStatus(bool on)
        {
            StringBuilder logStr = new StringBuilder("SPRRadio ");
            logStr.Append(this.HostControlPortName);
            logStr.Append(" - AsyncStatus ");
            logStr.Append(on);
            Logger.Log(LogLevel.Info_Important, logStr.ToString());
            // ON asks the radio to start unsolicited reports and OFF to stop them.
            StatusReportType reportType = (on) ? StatusReportType.ON : StatusReportType.OFF;

            // Battery goes first, so if it throws, info reporting is left unchanged.
            this.RadioStatus(reportType, StatusRequestType.BATTERY);
            this.RadioStatus(reportType, StatusRequestType.INFO);

            // Setting Length to 0 empties the builder so it can be reused for the closing log
            // line.
            logStr.Length = 0;
            logStr.Append("SPRRadio ");
            logStr.Append(this.HostControlPortName);
            logStr.Append(" - AsyncStatus End");

            Logger.Log(LogLevel.Info_Important, logStr.ToString());
        }
        #endregion

        #region 

        /// <summary>
        /// Holds the same delegates that were passed to SPRComms through RadioStatusUpdate.
        /// </summary>
        private event EventHandler<RadioStatusEventArgs> internalStatusUpdate;

        /// <summary>
        /// Only NOW goes through the immediate-status path and returns data. ON and OFF return null
        /// even when successful.
        /// </summary>
        private XmlNode RadioStatus(StatusReportType reportType, StatusRequestType reqType)
        {
            SPRCommand sprCmd = null;
            SPRResponse sprResponse = null;
            try
            {
                // Enum values index the string tables, so a NOW request for the report type sends
                // "now" together with the string for reqType from STATUSREQUESTSTR.
                sprCmd = CommandFactory.CreateStatusCmd(this.radioType, 
                                                        STATUSREPORTSTR[(int)reportType], 
                                                        STATUSREQUESTSTR[(int)reqType]);
                if (reportType == StatusReportType.NOW)
                {
                    // Immediate requests go through a separate path whose reply carries the status
                    // data.
                    SPRResponse sprResType = SPRComms.ProcessImmediateStatusCommand(sprCmd);
                    sprResponse = sprResType;
                }
                else
                {
                    sprResponse = SPRComms.ProcessCommand(sprCmd);
                }
            }
            finally
            {
                if(sprCmd != null)
                {
                    sprCmd.Dispose();
                }
            }

            XmlNode statusInfo = null;
            // Runs after the command has been disposed. An exception from sending has already
            // propagated past this point.
            if (!sprResponse.ResponseOK())
            {
                Logger.Log(LogLevel.Warning, 
                    String.Format(TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties.Resources.UploadStatusErrorMessage, AudioPromptsDownloadToolDlg.MESSAGE_PREFIX, HostControlPortName) 
                    + ", " + sprResponse.ResponseCode.ToString() + ", " + reportType + ", " + reqType);
                // The thrown message ends with the report and request types but not the response
                // code. The code is only in the warning logged above.
                ThrowRadioException(Severity.NONFATAL, 
                    String.Format(TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties.Resources.UploadStatusErrorMessage, AudioPromptsDownloadToolDlg.MESSAGE_PREFIX, HostControlPortName) +
                    SPACE + reportType + SPACE + reqType , null);
            }
            else
            {
                if (reportType == StatusReportType.NOW)
                {
                    // The caller receives the reply's own Data node, the same node that is logged
                    // below.
                    statusInfo = sprResponse.Data;
                    
                    Logger.Log(LogLevel.Info_Important, HostControlPortName + ":" + reqType+", "+reportType);
                    Logger.Log(LogLevel.Info_Important, HostControlPortName + ":" + sprResponse.Data.InnerXml.ToString());
                }
            }

            return statusInfo;
        }

        /// <summary>
        /// Logs at Error level and always throws, so callers never continue after calling it.
        /// </summary>
        private void ThrowRadioException(Severity severity, String message, Exception e)
        {
            Logger.Log(LogLevel.Error, message);
            throw new RadioException(severity, message, e);
        }

        #endregion

        protected bool isSelected = true;
        /// <summary>
        /// Guards isConnected in Connected, Connect and Disconnect.
        /// </summary>
        protected object isConnectedLock = new object();
        private object radioFirmwareDownloadLock = new object();
        /// <summary>
        /// Indexed by StatusRequestType. The order must match that enum.
        /// </summary>
        private readonly string[] STATUSREQUESTSTR = { "radio", "mission", "keyline", "battery", "net_change", "info", "gps" };
        /// <summary>
        /// Indexed by StatusReportType, so its order must match that enum.
        /// </summary>
        private readonly string[] STATUSREPORTSTR = { "on", "off", "now" };
        /// <summary>
        /// Indexed by UploadType in the order system, fill, role.
        /// </summary>
        private readonly string[] UNLOADSTR = { "system", "fill", "role" };
        /// <summary>
        /// Null until the first OK login returns a role response. A later out-of-sync reply keeps
        /// the previous value.
        /// </summary>
        private RoleResponse roleInformation;

        protected bool isAuthenticated;
        protected bool isConnected;
        protected RadioType radioType;

        /// <summary>
        /// Created once in the constructor and disposed in Disconnect. It is not replaced anywhere
        /// in this class.
        /// </summary>
        private SPRCommunication SPRComms;
        private EventHandler commsFailureHandler;
    }
}
