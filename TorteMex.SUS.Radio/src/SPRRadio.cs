/*
 * Wraps one SPR radio reached over a host control port and an async status port. Each radio
 * operation becomes a command from CommandFactory, sent through a single SPRCommunication
 * instance. Most operations follow the same path: build a command for the current radioType, send
 * it with ProcessCommand, dispose the command in a finally block, and on a non-OK answer log and
 * throw a RadioException through ThrowRadioException. Authenticate uploads and caches the role
 * information that the role-derived properties read. A communications failure or Reset ends in
 * Disconnect, which tears the link down once and removes the radio from RadioManager.
 */
using System.Xml;

using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.SA;
using TorteMex.SUS.Communication;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Radio.Properties;
using System.Diagnostics;
using System.Collections.Generic;
using System;

namespace TorteMex.SUS.Radio
{
    public class SPRRadio : ISPRStatusRadio, ISPRSARadio
    {
        private const string StatusBitTestNode = "/user-bit/spr-self-test";

        /// <summary>
        /// Indexed by the integer value of StatusRequestType in RadioStatus, so the order of these
        /// strings must match that enum's order.
        /// </summary>
        private readonly string[] StatusRequestStr = { "radio", "mission", "keyline", "battery", "net_change", "info", "gps" };
        /// <summary>
        /// Indexed by StatusReportType and kept in the same order as that enum, so On is 0 and
        /// selects "on", and Now is 2 and selects "now".
        /// </summary>
        private readonly string[] StatusReportStr = { "on", "off", "now" };
        /// <summary>
        /// Indexed by UploadType in the same way; for example UploadType.Role is 2 and selects
        /// "role".
        /// </summary>
        private readonly string[] UploadStr = { "system", "fill", "role" };

        private enum StatusReportType { On, Off, Now }
        private enum UploadType { System, Fill, Role }

        /// <summary>
        /// Raised by Authenticate after a successful login, with empty EventArgs.
        /// </summary>
        public event EventHandler RadioAuthenticationStatusEvent;

        /// <summary>
        /// Set by Authenticate from the login response code and cleared by Disconnect together with
        /// isConnected.
        /// </summary>
        protected bool isAuthenticated;

        protected bool isConnected;
        /// <summary>
        /// Guards isConnected between Connect, Disconnect and the Connected getter, since
        /// Disconnect can also run from the comms failure event.
        /// </summary>
        protected object isConnectedLock = new object();

        protected RadioType radioType;

        /// <summary>
        /// The single link to the radio for this object's lifetime; Disconnect disposes it after
        /// detaching the failure handler.
        /// </summary>
        private SPRCommunication SPRComms;
        /// <summary>
        /// Kept as a field so Disconnect can unsubscribe exactly the delegate that the constructor
        /// attached.
        /// </summary>
        private EventHandler commsFailureHandler;

        private string hostControlPortName;
        private string asyncStatusPortName;

        /// <summary>
        /// Serializes add and remove on FirmwareDownloadProgressUpdate.
        /// </summary>
        private object radioFirmwareDownloadLock = new object();

        private string firmwareVersion;
        /// <summary>
        /// Role data parsed from the upload in Authenticate; it stays null until then and is not
        /// refreshed by Role().
        /// </summary>
        private RoleResponse roleInformation = null;

        public SPRRadio()
        {
            isAuthenticated = false;
            isConnected = false;
            // Every CommandFactory call passes the current radioType, so setting RadioType changes
            // how later commands are built.
            radioType = RadioType.SP;
            firmwareVersion = string.Empty;

            SPRComms = new SPRCommunication();

            // A failure reported by SPRComms leads to Disconnect on this radio.
            this.commsFailureHandler = new EventHandler(SPRCommsFailure); 
            SPRComms.CommsFailure += commsFailureHandler; 
        }

        /// <summary>
        /// Forwards straight to Disconnect, which does nothing if the radio is already
        /// disconnected.
        /// </summary>
        private void SPRCommsFailure(object sender, EventArgs e)
        {
            Disconnect();
        }


        #region ISPRRadio Members
        /// <summary>
        /// Gets the name of the host control port.
        /// </summary>
        /// <value>The name of the host control port.</value>
        public string HostControlPortName
        {
            get
            {
                return hostControlPortName;
            }
        }

        /// <summary>
        /// Gets the name of the async status port.
        /// </summary>
        /// <value>The name of the async status port.</value>
        public string AsyncStatusPortName
        {
            get
            {
                return asyncStatusPortName;
            }
        }

        public virtual bool Connected
        {
            get
            {
                lock (isConnectedLock) { return isConnected; }
            }
        }

        public virtual bool Authenticated
        {
            get { return isAuthenticated; }
        }

        public virtual string RoleID
        {
            get 
            {
                string roleId = string.Empty;

                // Gives an empty string until Authenticate has stored role data that passes
                // IsValid; EchelonID and ConfigID follow the same rule.
                if ( null != roleInformation && roleInformation.IsValid() )
                {
                    roleId = roleInformation.RoleId;
                }

                return roleId;
            }
        }

        public virtual string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }

        public virtual string EchelonID
        {
            get 
            {
                string echelonId = string.Empty;

                if (null != roleInformation && roleInformation.IsValid())
                {
                    echelonId = roleInformation.EchelonId;
                }

                return echelonId;
            }
        }

        public virtual string ConfigID
        {
            get 
            {
                string configId = string.Empty;
                
                if (null != roleInformation && roleInformation.IsValid())
                {
                    configId = roleInformation.ConfigId;
                }

                return configId;
            }
        }

        /// <summary>
        /// This property and the four after it read roleInformation directly, without the null and
        /// IsValid checks used by RoleID, so they rely on Authenticate having loaded role data
        /// first.
        /// </summary>
        public bool LeaderNetworkingNodeExists
        {
            get { return roleInformation.LeaderNetworkingNodeExists; }
        }

        public LeaderRadioNetworkElement SprNdisAddress
        {
            get { return roleInformation.SprNdisAddress; }
        }

        public LeaderRadioNetworkElement EthernetAddress
        {
            get { return roleInformation.EthernetAddress; }
        }

        public LeaderRadioNetworkElement PppAddress
        {
            get { return roleInformation.PppAddress; }
        }

        public List<LeaderRadioRouteElement> Routes
        {
            get { return roleInformation.Routes; }
        }

        /// <summary>
        /// Runs the built-in test on each read: it sends the BIT command, throws a RadioException
        /// if the answer is not OK, logs the returned XML and returns the response's Data node.
        /// </summary>
        public virtual XmlNode TestResults
        {
            get
            {
                SPRCommand cmdProcessor = null;
                SPRResponse cmdResponse = null;
                
                try
                {
                    cmdProcessor = CommandFactory.CreateBitTestCmd( radioType );
                    cmdResponse = SPRComms.ProcessCommand(cmdProcessor);
                    
                    if (false == cmdResponse.ResponseOK())
                        ThrowRadioException(Severity.Error, Resources.UploadBitResultsErrorMessage, null);
                }
                finally
                {
                    // Only the command is disposed here; the response object stays in use below,
                    // where only its Data is read.
                    if (cmdProcessor != null)
                        cmdProcessor.Dispose();
                }

                string logOutput = "SPRRadio - BTRQ RESULTS:  " + cmdResponse.Data.InnerXml.ToString();
                Logger.Log(LogLevel.Info, logOutput);
                return cmdResponse.Data;
            }
        }

        public RadioType RadioType
        {
            get { return radioType; }
            set { radioType = value; }
        }

        /// <summary>
        /// The port names are stored before the ports are opened, so IsUsingThesePorts and the
        /// Disconnect log see them even when OpenPorts fails. The OpenPorts result is both returned
        /// and stored as the Connected state.
        /// </summary>
        public virtual bool Connect(string hostControlPortName, string asyncStatusPortName)
        {
            this.hostControlPortName = hostControlPortName;
            this.asyncStatusPortName = asyncStatusPortName;

            bool returnVal = SPRComms.OpenPorts(hostControlPortName, asyncStatusPortName);
            
            lock (this.isConnectedLock) { this.isConnected = returnVal; }

            return isConnected;
        }

        public virtual void Disconnect()
        {
            bool wasConnected = false;

            // The unlocked check skips the lock in the common case where the radio is already
            // disconnected. The recheck inside the lock lets only one caller, such as the failure
            // handler or Reset, perform the teardown.
            if (isConnected == true)
            {
                lock (this.isConnectedLock)
                {
                    if (this.isConnected == true)
                    {
                        wasConnected = true;
                        this.isConnected = false;
                        // Authentication is cleared with the connection, so Authenticated reads
                        // false until Authenticate succeeds again.
                        this.isAuthenticated = false;
                    }
                }
                if (wasConnected == true)
                {
                    try
                    {
                        string logString = string.Concat("SPRRadio - Disconnect Begin ", HostControlPortName, " ", AsyncStatusPortName);
                        Logger.Log(LogLevel.Info, logString);

                        // Teardown order: stop communications, detach the stored failure handler,
                        // dispose the link, then remove this radio from RadioManager.
                        SPRComms.ShutdownCommunications(logString);
                        SPRComms.CommsFailure -= commsFailureHandler; 
                        SPRComms.Dispose();

                        RadioManager radioManager = RadioManager.GetInstance();
                        radioManager.RemoveSingleRadio(this);
                    }
                    catch (Exception e) 
                    {
                        // Any exception during teardown is logged and swallowed, so Disconnect
                        // does not throw to its callers, including the comms failure event.
                        Logger.Log(LogLevel.Info, "SPRRadio - Disconnect Exception" + e.Message + " " + e.StackTrace);
                    }

                    Logger.Log(LogLevel.Info, "SPRRadio - Disconnect End " + HostControlPortName);
                }
            }

        }

        public virtual bool IsUsingThesePorts(List<string> portNames)
        {
            // True when either of this radio's two port names appears in the list; before Connect
            // both names are null.
            return (portNames.Contains(hostControlPortName) ||
                    portNames.Contains(asyncStatusPortName));
        }

        public virtual void Reset()
        {
            // Order matters: the reset command goes out while the link is still open, then the
            // radio is disconnected and removed, and only then is RadioManager asked to detect
            // radios again.
            Logger.Log(LogLevel.Error, "SPRRadio - Begin Reset");

            SPRComms.Reset( radioType );
            Disconnect();
            RadioManager.GetInstance().DetectRadiosAfterReset();

            Logger.Log(LogLevel.Error, "SPRRadio - End Reset");
        }

        public virtual void Authenticate(string userName, string password)
        {
            SPRCommand cmdProcessor = null;
            // Starts as responseTimeOut, so a null response, which is only logged, leaves the
            // radio unauthenticated.
            ResponseCode responseCode = ResponseCode.responseTimeOut;

            try
            {
                cmdProcessor = CommandFactory.CreateAuthenticateCmd(radioType, userName, password);
                Logger.Log(LogLevel.Error, "Authenticate - calling ProcessCommand...");
                SPRResponse response = SPRComms.ProcessCommand(cmdProcessor);
                if (response != null)
                {
                    responseCode = response.ResponseCode;
                }
                else
                {
                    Logger.Log(LogLevel.Fatal, "*** Authenticate - Null Response from ProcessCommand.");
                }
            }
            finally
            {
                if (cmdProcessor != null)
                    cmdProcessor.Dispose();
            }

            // Any code other than responseOK leaves isAuthenticated false and skips the role
            // upload, the event and GPS start-up.
            isAuthenticated = (responseCode == ResponseCode.responseOK);
            Logger.Log(LogLevel.Info, "Authenticate - isAuthenticated: " + isAuthenticated);

            if (isAuthenticated == true)
            {
                // Upload static radio role information at login
                SPRCommand cmd = null;

                try
                {
                    // Requests the "role" upload; the parsed result feeds RoleID, EchelonID,
                    // ConfigID and the leader network properties.
                    cmd = CommandFactory.CreateUploadCmd(radioType, UploadStr[(int)UploadType.Role]);
                    SPRResponse response = SPRComms.ProcessCommand(cmd);

                    if (response is SPRRoleResponse)
                    {
                        SPRRoleResponse roleCmd = response as SPRRoleResponse;

                        roleInformation = new RoleResponse(roleCmd.Data);
                    }
                    else
                    {
                        // When a different response type arrives, any previously cached
                        // roleInformation is kept unchanged.
                        Logger.Log(LogLevel.Warn, "***& Role Information out of sync during Auth");
                    }

                    //fire event
                    if (null != RadioAuthenticationStatusEvent)
                    {
                        // Raised whether or not role data was parsed. If the upload throws, this
                        // event and the GPS start below are both skipped, because the exception
                        // leaves the try first.
                        RadioAuthenticationStatusEvent(this, new EventArgs());
                    }

                }
                finally
                {
                    if (cmd != null)
                        cmd.Dispose();
                }

                // Start GPS status reporting.
                SPRComms.StartGPSStatus();
            }
        }

        /// <summary>
        /// Asks the radio to check its fill and turns a non-OK answer into a RadioException whose
        /// inner exception carries the radio's response string.
        /// </summary>
        public virtual void CheckFill()
        {
            SPRCommand cmd = null;

            try
            {
                cmd = CommandFactory.CreateCheckFillCmd(radioType);
                SPRResponse response = SPRComms.ProcessCommand(cmd);

                if (false == response.ResponseOK())
                {
                    Exception e = new Exception(response.ResponseString);

                    ThrowRadioException(Severity.Error, Resources.CheckFillErrorMessage, e);
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }

        public virtual void SetFill( XmlNode fillNode )
        {
            // SignContents changes fillNode in place, so the caller's document keeps the
            // signContents attribute after this call, whether or not the download succeeds.
            SPRCommand cmdFill = null;

            try
            {

                // Conditionally add sign fill attribute
                SignContents(fillNode);

                // Setup our Command object for processing.
                cmdFill = CommandFactory.CreateFillDownloadCmd(radioType, fillNode);

                // Send it to the radio
                SPRResponse response = SPRComms.ProcessCommand(cmdFill);

                // Check the response type for success or failure.
                if (false == response.ResponseOK())
                {
                    Exception e = new Exception(response.ResponseString);

                    ThrowRadioException(Severity.Error, Resources.DownloadFillErrorMessage, e);
                }
            }
            finally
            {
                if (cmdFill != null)
                    cmdFill.Dispose();
            }
        }

        #region Private Methods
        // 7.5.0 firmware needs signFill attribute to sign fill.
        private void SignContents( XmlNode fillNode )
        {
            // The version is split on dots and compared part by part as strings, which matches
            // numeric order only for two-digit, zero-padded parts. Signing applies when the major
            // part is above "07", or it is "07" with a minor part above "05", or a minor of "05"
            // with a patch above "00". For example, 07.05.01 and 07.06.00 are signed, while
            // 07.05.00 and 06.09.09 are not. A major part other than "07" is decided from the
            // first part alone, so the initial empty version adds nothing.
            string[] strSplit = firmwareVersion.Split('.');
            if (!((strSplit[0].CompareTo("07") != 0 ||
                !((strSplit[1].CompareTo("05") == 0 && strSplit[2].CompareTo("00") > 0) || strSplit[1].CompareTo("05") > 0)) &&
                (strSplit[0].CompareTo("07") <= 0)))
            {
                try
                {
                    // The cast needs the node to be an XmlDocument. If it is not, or the last
                    // top-level node has no attribute collection, the exception only goes to debug
                    // output and the node is sent unchanged. The attribute is added to the
                    // document's last top-level node with the value "True".
                    XmlDocument doc = (XmlDocument)fillNode;
                    XmlAttribute attrNode = (XmlAttribute)doc.CreateAttribute("signContents");
                    attrNode.Value = true.ToString();
                    doc.LastChild.Attributes.Append(attrNode);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(e.Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// Uploads the fill. Any response type other than SPRFillResponse counts as out of sync and
        /// throws, and a responseInvalid code gets a clearer message than the raw response string.
        /// On success, the fill's Data node is returned after the command has been disposed.
        /// </summary>
        public virtual XmlNode GetFill()
        {
            SPRCommand cmd = null;
            SPRNodeResponse response = null;

            try
            {
                cmd = CommandFactory.CreateUploadCmd( radioType, UploadStr[(int)UploadType.Fill] );
                SPRResponse cmdResponse = SPRComms.ProcessCommand(cmd);

                if (cmdResponse is SPRFillResponse)
                {
                    response = cmdResponse as SPRNodeResponse;

                    if (!response.ResponseOK())
                    {
                        Exception ex = null;

                        // Report an invalid response with a clearer message.
                        if (response.ResponseCode == ResponseCode.responseInvalid)
                            ex = new Exception(Resources.InvalidResponseErrorMessage);
                        else
                            ex = new Exception(response.ResponseString);

                        ThrowRadioException(Severity.Error, Resources.UploadFillErrorMessage, ex);
                    }
                }
                else
                {
                    Exception ex = new Exception("Response Data OutOfSync with Command");

                    ThrowRadioException(Severity.Error, Resources.UploadFillErrorMessage, ex);
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }

            return response.Data;
        }

        /// <summary>
        /// Follows the same steps as SetFill with a keys download command, and keysNode is likewise
        /// marked in place when the firmware version calls for signing.
        /// </summary>
        public virtual void Keys(XmlNode keysNode)
        {
            SPRCommand cmdKeys = null;

            try
            {
                // Conditionally add sign fill attribute
                SignContents(keysNode);

                // Setup our Command object for processing.
                cmdKeys = CommandFactory.CreateKeysDownloadCmd(radioType, keysNode);

                // Send it to the radio
                SPRResponse response = SPRComms.ProcessCommand(cmdKeys);

                // Check the response type for success or failure.
                if (false == response.ResponseOK())
                {
                    Exception e = new Exception(response.ResponseString);

                    ThrowRadioException(Severity.Error, Resources.DownloadKeysErrorMessage, e);
                }
            }
            finally
            {
                if (cmdKeys != null)
                    cmdKeys.Dispose();
            }
        }

        /// <summary>
        /// Downloads role data to the radio; it leaves the cached roleInformation as it is, since
        /// that cache is loaded only in Authenticate.
        /// </summary>
        public virtual void Role(XmlNode roleNode)
        {
            SPRCommand cmdRole = null;

            try
            {
                // Conditionally add sign fill attribute
                SignContents(roleNode);

                // Setup our Command object for processing.
                cmdRole = CommandFactory.CreateRoleDownloadCmd(radioType, roleNode);

                // Send it to the radio
                SPRResponse response = SPRComms.ProcessCommand(cmdRole);

                // Check the response type for success or failure.
                if (false == response.ResponseOK())
                {
                    Exception e = new Exception(response.ResponseString);

                    ThrowRadioException(Severity.Error, Resources.DownloadRoleErrorMessage, e);
                }
            }
            finally
            {
                if (cmdRole != null)
                    cmdRole.Dispose();
            }
        }

        /// <summary>
        /// Unlike the other downloads, every exception here is caught and rethrown as a new
        /// RadioException that carries only the message and no inner exception. This includes the
        /// method's own RadioException for a non-OK answer, so that message is logged twice.
        /// </summary>
        public virtual void SetSound(ushort type, byte[] soundData)
        {
            SPRCommand cmd = null;
            
            try
            {
                // Setup our Command object for processing.
                cmd = CommandFactory.CreateSoundCmd(radioType, type, soundData);
            
                // Send it to the radio
                SPRResponse response = SPRComms.ProcessCommand(cmd);

                // Check the response type for success or failure.
                if (false == response.ResponseOK())
                {
                    ThrowRadioException(Severity.Error, Resources.DownloadSoundErrorMessage, null);
                }
            }
            catch (Exception e)
            {
                ThrowRadioException(Severity.Error, e.Message, null);
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }

        public virtual void SetFirmware(byte[] firmwareBytes)
        {
            SPRCommand cmd = null;
            
            try
            {
                // Setup our Command object for processing.
                cmd = CommandFactory.CreateFirmwareCmd(radioType, firmwareBytes);

                // RoleID is empty in this log line when no valid role data is cached.
                Logger.Log(LogLevel.Error, "SPRRadio: SetFirmware - " + RoleID);

                // Send it to the radio
                SPRResponse response = SPRComms.ProcessCommand(cmd);

                // Check the response type for success or failure.
                if (!response.ResponseOK())
                {
                    ThrowRadioException(Severity.Error, Resources.DownloadFirmwareErrorMessage, null);
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }

        /// <summary>
        /// Fetches the current net-change status at once and passes it to RadioStatusUpdate
        /// subscribers through the internal list. A RadioException from the status request is
        /// swallowed, so a failed poll raises nothing.
        /// </summary>
        public virtual void BeaconChanged()
        {
            try
            {
                XmlNode netStatusNode = Status(StatusRequestType.NET_CHANGE);

                if (null != internalStatusUpdate )
                {
                    internalStatusUpdate(this, new RadioStatusEventArgs(netStatusNode, StatusRequestType.NET_CHANGE));
                }
            }
            catch (RadioException)
            {
            }
        }

        /// <summary>
        /// Occurs when [radio status update].
        /// </summary>
        /// <remarks>Keep our own subscribers list and maintain to avoid problems during disconnects</remarks>
        private event EventHandler<RadioStatusEventArgs> internalStatusUpdate;
        /// <summary>
        /// Each subscriber is attached both to SPRComms, which delivers its reports, and to
        /// internalStatusUpdate, which BeaconChanged raises directly; removal detaches it from
        /// both.
        /// </summary>
        public virtual event EventHandler<RadioStatusEventArgs> RadioStatusUpdate
        {
            add
            {
                this.SPRComms.RadioStatusUpdate += value;
                internalStatusUpdate += value;
            }

            remove
            {
                this.SPRComms.RadioStatusUpdate -= value;
                internalStatusUpdate -= value;
            }
        }

        /// <summary>
        /// Occurs when [firmware download progress update].
        /// </summary>
        public virtual event EventHandler<RadioFirmwareDownloadEventArgs> FirmwareDownloadProgressUpdate
        {
            add
            {
                lock(radioFirmwareDownloadLock)
                {
                    this.SPRComms.FirmwareDownloadProgressUpdate += value;
                }
            }

            remove
            {
                lock (radioFirmwareDownloadLock)
                {
                    this.SPRComms.FirmwareDownloadProgressUpdate -= value;
                }
            }
        }

        /// <summary>
        /// Requests a one-off "now" report of the given kind and returns its XML node.
        /// </summary>
        public virtual XmlNode Status(StatusRequestType reqType)
        {
            return RadioStatus(StatusReportType.Now, reqType);
        }

        /// <summary>
        /// Sets GPS processing in SPRComms first, then turns asynchronous reporting on or off for
        /// net change, battery and info, in that order. A RadioException from one request stops the
        /// ones after it.
        /// </summary>
        public virtual void AsyncStatus(bool on)
        {
            Logger.Log(LogLevel.Error, "SPRRadio - AsyncStatus " + on);

            SPRComms.ProcessGPSStatus = on;
            StatusReportType repType = (on) ? StatusReportType.On : StatusReportType.Off;

            RadioStatus(repType, StatusRequestType.NET_CHANGE);
            RadioStatus(repType, StatusRequestType.BATTERY);
            RadioStatus(repType, StatusRequestType.INFO);

            Logger.Log(LogLevel.Error, "SPRRadio - AsyncStatus End");
        }

        public event EventHandler<RadioSAEventArgs> RadioSAUpdate
        {
            // Subscribers are passed straight through to SPRComms, so SA updates come from the
            // link itself.
            add { SPRComms.RadioSAUpdate += value; }
            remove { SPRComms.RadioSAUpdate -= value; }
        }

        /// <summary>
        /// Sends the SA resend command and throws a RadioException when the answer is not OK; it
        /// returns no data itself.
        /// </summary>
        public virtual void RequestSAData()
        {
            SPRCommand cmd = null;

            try
            {
                cmd = CommandFactory.CreateSAResendCmd(radioType);
                SPRResponse response = SPRComms.ProcessCommand(cmd);

                if (response.ResponseOK() == false)
                {
                    ThrowRadioException(Severity.Error, Resources.UploadSADataErrorMessage, null);
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }

        /// <summary>
        /// Goes through ProcessSACommand and, unlike the other commands here, reads no response.
        /// </summary>
        public virtual void SendSA(byte[] saData)
        {
            SPRCommand cmd = null;

            try
            {
                cmd = CommandFactory.CreateSACmd(radioType, saData);
                SPRComms.ProcessSACommand(cmd);
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a status command from the two lookup tables. "Now" requests go through
        /// ProcessImmediateStatusCommand and return the response Data, while On and Off requests go
        /// through ProcessCommand and return null.
        /// </summary>
        private XmlNode RadioStatus(StatusReportType reportType, StatusRequestType reqType)
        {
            SPRCommand cmd = null;
            SPRResponse response = null;

            try
            {
                cmd = CommandFactory.CreateStatusCmd(radioType, StatusReportStr[(int)reportType], StatusRequestStr[(int)reqType]);

                if (reportType == StatusReportType.Now)
                {
                    response = SPRComms.ProcessImmediateStatusCommand(cmd);
                }
                else
                {
                    response = SPRComms.ProcessCommand(cmd);
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }

            XmlNode retNode = null;

            // A non-OK answer is logged with its response code and then thrown, so a null return
            // comes only from successful On or Off requests.
            if (false == response.ResponseOK())
            {
                Logger.Log(LogLevel.Warn, Resources.UploadStatusErrorMessage + ", " + response.ResponseCode.ToString() + ", " + reportType + ", " + reqType);
                ThrowRadioException(Severity.Error, Resources.UploadStatusErrorMessage + " " + reportType + " " + reqType, null);
            }
            else
            {
                if (reportType == StatusReportType.Now)
                {
                    retNode = response.Data;

                    Logger.Log(LogLevel.Error, reqType + ", " + reportType );
                    Logger.Log(LogLevel.Error, response.Data.InnerXml.ToString() );
                }
            }

            return retNode;
        }

        /// <summary>
        /// Logs the message at Fatal level and always throws, so any code after a call to it runs
        /// only on success.
        /// </summary>
        private void ThrowRadioException(Severity severity, string message, Exception e)
        {
            Logger.Log(LogLevel.Fatal, message);
            throw new RadioException(severity, message, e);
        }

		#endregion
    }
}
