/*
 * Runs one identification pass over the connected SPR ports. For each active, unauthenticated port
 * it opens a serial transport, protocol and fill engine, builds one script with four requests per
 * port (authenticate, query firmware, query battery level, query role), and runs that script
 * through a programming session. Session callbacks arrive through the _A methods, are queued on an
 * AsyncCaller, and end as inputs to the DiscoveryEngineSM state machine, which is built around
 * this object. The public helper methods expose each step: preparing, running, extracting,
 * reporting and cleaning up. Replies to the three query requests go to parser methods on the
 * matching SPRPort, and outcomes leave through the RadioInfoRetrieved, ActionCompleted,
 * ProgressChanged and EventNotification events. The engine, protocol and transport lists persist
 * between passes, so CleanupProgSession must empty them before PrepareCommunicationForSpr will run
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Resources;
using System.Security;
using TorteMex.PPS.Plugin.RF7800S.Programming.Properties;
using TorteMex.FillLoaderEngine;
using TorteMex.Utility.Log;
using TorteMex.Utility.StateMachine;
using TorteMex.Utility.Threading;

namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    /// <summary>
    /// DiscoveryEngine needs to produce devices that authenticate, query firmware and battery level.
    /// </summary>
    /// <remarks>
    /// CPS 3.0 uses FillLoaderEngine to do this (for now).
    /// Try to reuse the existing state machine to minimize new risk.
    /// </remarks>
    public class DiscoveryEngine : IStatusDisplay, IProgSessionStatus, IDisposable
    {
        /// <summary>
        /// Signature of ActionCompleted. In this code it is raised only by ReportFailure, always
        /// with ActionResult.Failure and the UnknownPort resource string as the port name.
        /// </summary>
        public delegate void ActionCompletedHandler(ActionType action, ActionResult result, string portName, string message);

        /// <summary>
        /// Carries one notification string; AddNotification may pass on only one line of a
        /// multi-line note.
        /// </summary>
        public delegate void EventNotificationHandler(string notification);

        // Used to extract radio information from the response text of a request
        public delegate void ExtractFromResponse(string response);

        public delegate void ProgressChangedHandler(string status, long value, long max);

        public delegate void RadioInfoRetrievedHandler();

        public enum ActionResult
        {
            Success,
            Failure
        }

        /// <summary>
        /// GetInfo is the only action; AuthenticateAndIdentifyRadios sets it, and it is passed back
        /// with every ActionCompleted.
        /// </summary>
        public enum ActionType
        {
            GetInfo
        }

        /// <summary>
        /// Used only by CreateResourceManager to build the resource base name.
        /// </summary>
        private const string DOT_SEPARATOR = ".";
        private const string RESOURCE_SUFFIX = "Resource";

        /// <summary>
        /// Both the firmware request and the battery request use this message type code and
        /// destination; only their payloads differ.
        /// </summary>
        private const int QUERY_FIRMWARE_CODE = 33;
        private const int QUERY_FIRMWARE_DEST = 17;

        /// <summary>
        /// Envelope for every request. The placeholders take the message type code, the destination
        /// and an already XML-escaped payload, so the payload sits as text inside the Payload
        /// element rather than as nested markup.
        /// </summary>
        private const string COMMAND_FORMAT =
            "<?xml version=\"1.0\" encoding=\"utf-8\" ?><ProtocolInfo><MessageTypeCode>{0}</MessageTypeCode><Source>512</Source><Destination>{1}</Destination><Payload>{2}</Payload></ProtocolInfo>";

        /// <summary>
        /// Stored pre-escaped with &amp;lt; and &amp;gt; so it can go straight into COMMAND_FORMAT;
        /// once the outer XML is parsed, the Payload text reads as the inner status request.
        /// </summary>
        private const string QUERY_FIRMWARE_PAYLOAD =
            @"&lt;?xml version=""1.0"" encoding=""UTF-8""?&gt; &lt;status&gt; &lt;request type=""radio"" report=""now""/&gt; &lt;/status&gt;";

        private const string BATTERY_LEVEL_PAYLOAD =
            @"&lt;?xml version=""1.0"" encoding=""UTF-8""?&gt; &lt;status&gt; &lt;request type=""battery"" report=""now""/&gt; &lt;/status&gt;";

        /// <summary>
        /// Failure patterns match a result attribute whose value is a single character other than
        /// 0, for example result code="5". A code of "0" never matches.
        /// </summary>
        private const string QUERY_FIRMWARE_FAILED = @"result code=""[^0]""";
        /// <summary>
        /// The (?s-:...) group turns on single-line mode so .* also crosses line breaks, letting
        /// the match cover a multi-line status element. The battery request reuses this pattern.
        /// </summary>
        private const string QUERY_FIRMWARE_SUCCESS = @"<status>(?s-:.*)</status>";

        private const string AUTH_FAILED = @"result code=""[^0]""";
        /// <summary>
        /// A successful reply needs a 0 result code followed by the literal string attribute
        /// Succeeded, in that order.
        /// </summary>
        private const string AUTH_SUCCESS = @"result code=""0"" string=""Succeeded""";

        /// <summary>
        /// Filled in and then escaped by CreateAuthenicationRequest. ConstructIdentificationScript
        /// always passes string.Empty as the user name.
        /// </summary>
        private const string AUTH_PAYLOAD_FORMAT =
            @"<?xml version=""1.0"" encoding=""utf-8"" ?><auth><username name=""{0}"" pass=""{1}""/></auth>";

        private const int AUTHENTICATION_CODE = 32;
        private const int AUTHENTICATION_DEST = 16;

        private const int UPLOAD_ROLE_FILE_CODE = 22;
        private const int UPLOAD_ROLE_FILE_DEST = 3;

        // Type = "role" doesn't actually download a role file. But the SPR still needs this request to return the right info (sometimes).
        private const string UPLOAD_ROLE_FILE_PAYLOAD =
            @"&lt;?xml version=""1.0"" encoding=""utf-8"" ?&gt;&lt;upload&gt;&lt;file type=""role""/&gt;&lt;/upload&gt;";

        /// <summary>
        /// Matches an opening role tag with any attributes through to the closing tag, across line
        /// breaks.
        /// </summary>
        private const string UPLOAD_ROLE_SUCCESS = @"<role(?s-:.*)>(?s-:.*)</role>";
        private const string UPLOAD_ROLE_FAILED = @"result code=""[^0]""";

        /// <summary>
        /// Each active, unauthenticated port adds one transport, one protocol and one engine, at
        /// matching positions in the three lists. They stay alive until CleanupProgSession disposes
        /// them.
        /// </summary>
        private readonly List<IFillTransport> m_fillTransports;
        private readonly List<IFillEngine> m_fillEngines;
        private readonly List<IFillProtocol> m_fillProtocols;
        private readonly SPRPortCollection m_sprPortCollection;
        /// <summary>
        /// Every callback below ends as an AsyncStateInput on this machine.
        /// </summary>
        private readonly DiscoveryEngineSM m_stateMachine;
        private ActionType m_actionType;
        /// <summary>
        /// Serializes the _A callbacks. Dispose closes it and sets it to null.
        /// </summary>
        private AsyncCaller m_asyncCaller;
        /// <summary>
        /// Built by ConstructIdentificationScript, then read by CreateProgrammingSession,
        /// RunCurrentScript, ReportError and ExtractIdentifications.
        /// </summary>
        private FillScript m_currentScript;
        private bool m_disposed;
        /// <summary>
        /// True from AuthenticateAndIdentifyRadios until SetProgrammingDone. Nothing else in this
        /// file resets it.
        /// </summary>
        private bool m_identifyingSprs;
        /// <summary>
        /// Set only by SessionInitializeFailure, to the enum name of the failure. ReportFailure
        /// sends it as a notification, so it is still null if no init failure has occurred.
        /// </summary>
        private string m_lastSessionInfo;
        private IProgrammingSession m_progSession;
        /// <summary>
        /// Starts as ScriptComplete, so WasCommsLoss returns false before any session has finished.
        /// </summary>
        private ProgSessionCompleteResult m_progSessionCompletionStatus;
        /// <summary>
        /// Message sent with every failure report. SessionInitializeFailure and WasCommsLoss
        /// overwrite it, and nothing in this file sets it back to UnknownFailure.
        /// </summary>
        private string m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.UnknownFailure;

        /// <summary>
        /// Maps the request IDs of the query requests to the SPRPort method that parses each reply.
        /// It is rebuilt whenever the script is built and read by UpdateSprInfo.
        /// </summary>
        private Dictionary<int, ExtractFromResponse> m_dictExtract;

        public DiscoveryEngine(SPRPortCollection sprPortCollection)
        {
            m_sprPortCollection = sprPortCollection;
            // A fatal error inside the async caller is logged and reported as a failure by
            // AsyncCallerFatalError.
            m_asyncCaller = new AsyncCaller("DiscoveryEngine", AsyncCallerFatalError);
            m_asyncCaller.ApplicationLog = LogProvider.LogProviderSingleton;
            m_stateMachine = new DiscoveryEngineSM(this);

            CreateResourceManager();
            m_identifyingSprs = false;
            m_progSession = null;
            m_fillEngines = new List<IFillEngine>();
            m_fillProtocols = new List<IFillProtocol>();
            m_fillTransports = new List<IFillTransport>();
            m_dictExtract = new Dictionary<int, ExtractFromResponse>();
            m_progSessionCompletionStatus = ProgSessionCompleteResult.ScriptComplete;
        }

        public event RadioInfoRetrievedHandler RadioInfoRetrieved;
        public event ActionCompletedHandler ActionCompleted;
        public event ProgressChangedHandler ProgressChanged;
        public event EventNotificationHandler EventNotification;


        public string SprPassword { get; set; }

        /// <summary>
        /// With no ports this does nothing and raises no event. Otherwise it marks identification
        /// as running and queues BeginGetInfoProcess, so the work happens later on the state
        /// machine rather than inside this call.
        /// </summary>
        public void AuthenticateAndIdentifyRadios()
        {
            if (m_sprPortCollection.Count > 0)
            {
                m_identifyingSprs = true;
                m_actionType = ActionType.GetInfo;
                m_stateMachine.AsyncStateInput((int) DiscoveryEngineSM.StateInputID.BeginGetInfoProcess, null);
            }
        }

        public void Abort()
        {
            // Cancelling is queued like any other input, so the state machine handles it, not this
            // method.
            m_stateMachine.AsyncStateInput((int) DiscoveryEngineSM.StateInputID.UserCancelledRequest, null);
        }

        public void AsyncCallerFatalError(string message, string stack)
        {
            // Logs the message and stack, then raises a failure carrying the current
            // m_failureReason.
            const string FAIL_STR = "DiscoveryEngine.AsyncCallerFatalError({0}, {1})";
            string error = string.Format(FAIL_STR, message, stack);
            LogProvider.LogProviderSingleton.AppendLineToLog(error);
            ReportFailure();
        }

        /// <summary>
        /// used to be implemented by whole SPRPortCollection class
        /// </summary>
        /// <returns>if no SPRs in list return FALSE</returns>
        public virtual bool AreRadiosToIdentify()
        {
            // Counts every port, including inactive or already authenticated ones that
            // PrepareCommunicationForSpr will skip.
            bool returnValue = (m_sprPortCollection.Count > 0);
            return returnValue;
        }

        /// <summary>
        /// used by PluginScanController.TryToIdentifyRadio()
        /// </summary>
        /// <returns></returns>
        public bool WasCommsLoss()
        {
            // Has a side effect: on EngineFailure or TimeoutFailure it replaces m_failureReason
            // with RadioCommsLost, which the next ReportError or ReportFailure then sends.
            bool wasCommsLoss = false;
            if (m_progSessionCompletionStatus == ProgSessionCompleteResult.EngineFailure ||
                m_progSessionCompletionStatus == ProgSessionCompleteResult.TimeoutFailure)
            {
                wasCommsLoss = true;
                m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.RadioCommsLost;
            }
            return wasCommsLoss;
        }

        public virtual bool IsIdentifyingSprs()
        {
            return m_identifyingSprs;
        }

        //=======================
        // Helper methods

        /// <summary>
        /// Required before we create the programming session and initialize it.
        /// </summary>
        public virtual void PrepareToGetRadioInfo()
        {
            // Order matters: the script is built from m_fillEngines, and the session needs both
            // the engines and m_currentScript. If no port qualifies, no engines are made and
            // CreateProgrammingSession throws. If engines remain from an earlier pass,
            // PrepareCommunicationForSpr throws.
            PrepareCommunicationForSpr();
            ConstructIdentificationScript();
            CreateProgrammingContext();
        }

        public void SetProgrammingDone()
        {
            // Programming is done, so allow user to authenticate again
            m_identifyingSprs = false;
        }

        public void ShutdownProgSession()
        {
            // Requires a session created by PrepareToGetRadioInfo and not yet removed by
            // CleanupProgSession; AbortProgSession has the same requirement.
            m_progSession.Shutdown_A();
        }

        public void AbortProgSession()
        {
            m_progSession.Abort_A();
        }

        public void CleanupProgSession()
        {
            // The session is disposed before the engines, protocols and transports it was built
            // on. Each list is then emptied so the next PrepareCommunicationForSpr check passes. A
            // second call is harmless because the session is nulled and the lists are already
            // cleared.
            if (m_progSession != null)
            {
                m_progSession.Dispose();
                m_progSession = null;
            }

            if (m_fillEngines != null)
            {
                foreach (IFillEngine fe in m_fillEngines)
                {
                    fe.Dispose();
                }
                m_fillEngines.Clear();
            }

            if (m_fillProtocols != null)
            {
                foreach (IFillProtocol fp in m_fillProtocols)
                {
                    fp.Dispose();
                }
                m_fillProtocols.Clear();
            }

            if (m_fillTransports != null)
            {
                foreach (IFillTransport ft in m_fillTransports)
                {
                    // Only transport disposal is guarded. An exception is logged and the loop goes
                    // on, so every transport still gets disposed.
                    try
                    {
                        ft.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LogProvider.LogProviderSingleton.AppendLineToLog("Transport Dispose result: " + ex.Message);
                    }
                }
                m_fillTransports.Clear();
            }
        }

        public void ReportRadioInfoReceived()
        {
            // Radio info has already been recorded in the SPRPort objects. Just report that we are done.
            if (RadioInfoRetrieved != null)
            {
                RadioInfoRetrieved();
            }
        }

        public virtual void ReportError()
        {
            // Always update the radio info, no matter what the error was.
            UpdateSprInfo(m_currentScript);
            // ReportFailure runs before the status change, using whatever m_failureReason holds at
            // that moment. A WasCommsLoss call made earlier therefore decides whether the
            // comms-lost text is sent.
            ReportFailure();
            // Overwrites an EngineFailure or TimeoutFailure status, so WasCommsLoss returns false
            // after this.
            m_progSessionCompletionStatus = ProgSessionCompleteResult.ScriptFailure;
            // Inform caller of problem and what was the ID of the session (allows multidrop)
            AddNotification(m_failureReason);
        }

        //=================

        public virtual void RunCurrentScript()
        {
            // Starts the script that holds the requests for all engines; each request names its
            // engine through EngineOverride.
            m_progSession.StartMultiSession_A(m_currentScript);
        }

        /// <summary>
        /// Extracts the radio information from the responses of the current script.
        /// </summary>
        public virtual void ExtractIdentifications()
        {
            // Runs the registered parser for each query request that got its expected reply.
            // Authentication requests and error replies are skipped.
            UpdateSprInfo(m_currentScript);
        }

        public void ProgSessionReady()
        {
            // Each synchronous callback records only what it needs and then feeds one state input.
            // The matching _A method queues it on the AsyncCaller instead of running it on the
            // caller's thread.
            m_stateMachine.AsyncStateInput((int)DiscoveryEngineSM.StateInputID.SessionReady, null);
        }

        public void ProgSessionReady_A()
        {
            // Assigning the method group to AsyncDel selects the private overload that takes
            // AsyncInput.
            AsyncCaller.AsyncDel asyncMethod = ProgSessionReady;
            m_asyncCaller.AddInvocation(asyncMethod, new AsyncInput());
        }

        public void ProgSessionComplete(ProgSessionCompleteResult result, string info)
        {
            // Stored before SessionDone is queued, so whatever reacts to that input, such as
            // WasCommsLoss, sees this result.
            m_progSessionCompletionStatus = result;
            m_stateMachine.AsyncStateInput((int)DiscoveryEngineSM.StateInputID.SessionDone, null);
        }

        public void ProgSessionComplete_A(ProgSessionCompleteResult result, string info)
        {
            AsyncCaller.AsyncDel asyncMethod = ProgSessionComplete;
            // Arguments are packed as result then info, matching the ai[0] and ai[1] casts in the
            // private overload.
            m_asyncCaller.AddInvocation(asyncMethod, new AsyncInput(new object[] { result, info }));
        }

        public void ShutdownComplete()
        {
            m_stateMachine.AsyncStateInput((int)DiscoveryEngineSM.StateInputID.SessionShutdown, null);
        }

        public void ShutdownComplete_A()
        {
            AsyncCaller.AsyncDel asyncMethod = ShutdownComplete;
            m_asyncCaller.AddInvocation(asyncMethod, new AsyncInput());
        }

        public void SessionInitializeFailure(EngineInitFailure reason)
        {
            // Need to find which port is failing to init
            m_lastSessionInfo = reason.ToString();

            // Picks the text ReportFailure will send: a port open failure and a connection timeout
            // get their own text, and any other reason gets the general error text.
            switch (reason)
            {
                default:
                    m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.GeneralError;
                    break;
                case EngineInitFailure.PhyPortOpenFailure:
                    m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.ComPortOpenFailure;
                    break;
                case EngineInitFailure.TargetConnectTimeout:
                    m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.RadioConnectionTimedOut;
                    break;
            }
            m_stateMachine.AsyncStateInput((int)DiscoveryEngineSM.StateInputID.SessionInitializeFailure, null);
        }

        public void SessionInitializeFailure_A(EngineInitFailure reason)
        {
            AsyncCaller.AsyncDel asyncMethod = SessionInitializeFailure;
            m_asyncCaller.AddInvocation(asyncMethod, new AsyncInput(new object[] { reason }));
        }

        public void FatalError(string infoText)
        {
            m_stateMachine.AsyncStateInput((int)DiscoveryEngineSM.StateInputID.FatalError, null);
        }

        public void FatalError_A(string infoText)
        {
            AsyncCaller.AsyncDel asyncMethod = FatalError;
            m_asyncCaller.AddInvocation(asyncMethod, new AsyncInput(new object[] { infoText }));
        }

        /// <summary>
        /// Required to implement IDisposable correctly.
        /// </summary>
        public virtual void Dispose()
        {
            // Runs once only. The async caller is closed first, then the state machine is
            // disposed, and only then the session and fill objects.
            if (!m_disposed)
            {
                m_disposed = true;
                if (m_asyncCaller != null)
                {
                    m_asyncCaller.Close();
                    m_asyncCaller = null;
                }
                if (m_stateMachine != null)
                    m_stateMachine.Dispose();

                CleanupProgSession();
            }
        }

        /// <summary>
        /// These display hooks are empty virtual members that a subclass may override. Among them,
        /// only AtomicProgress does anything here: it forwards to ProgressChanged.
        /// </summary>
        public virtual void StartWaitCursor()
        {
        }

        public virtual void KillWaitCursor()
        {
        }

        public virtual void OverallProgress(string status, long overallValue, long overallMax)
        {
        }

        public virtual void EnableAbortButton(bool enable)
        {
        }

        public virtual void AtomicProgress(string status, long value, long max)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(status, value, max);
            }
        }

        public virtual void AdvanceOverall()
        {
        }

        public virtual void AdvanceAtomic()
        {
        }

        public virtual void AppFatalError(string strError)
        {
        }

        /// <summary>
        /// Notify the caller that a session has proceeded to some level.
        /// </summary>
        /// <param name="strNote">Note will have Session ID prepended to string if message is notify for session.</param>
        public virtual void AddNotification(string strNote)
        {
            // With no subscriber the note is dropped. Splitting on CR and LF separately leaves an
            // empty part for each CRLF. So "ID\r\nText" gives three parts, of which parts[2] is
            // "Text", and "A\r\nB\r\nC" gives five parts, of which parts[4] is "C". Any other
            // count sends the whole note.
            if (EventNotification != null)
            {
                // null out Session ID info before trying to interpret the message
                // maintain session abort message format currently required.
                char[] delimiters = {'\r', '\n'};
                string[] parts = strNote.Split(delimiters);
                switch (parts.Length)
                {
                    case 5:
                        EventNotification(parts[4]);
                        break;
                    case 3:
                        EventNotification(parts[2]);
                        break;
                    default:
                        EventNotification(strNote);
                        break;
                }
            }
        }

        public virtual void ClearNotifications()
        {
        }

        public virtual void RemoveNotification(string messageToRemove)
        {
        }


        //========================
        // Private methods

        //--------------------
        // Message generation

        private static string QueryFirmwareCommand()
        {
            return string.Format(COMMAND_FORMAT, QUERY_FIRMWARE_CODE, QUERY_FIRMWARE_DEST, QUERY_FIRMWARE_PAYLOAD);
        }

        private static string QueryBatteryLevelCommand()
        {
            return string.Format(COMMAND_FORMAT, QUERY_FIRMWARE_CODE, QUERY_FIRMWARE_DEST, BATTERY_LEVEL_PAYLOAD);
        }

        //-----------------
        // Request Creation

        private static Request CreateRequest(int id, int nextId, string successMatch, string failedMatch,
            string displayMessage, string failedMessage, int messageTypeCode, int destination, string payload)
        {
            // Uses nextId as the failure target too, so a failure reply still moves the script on
            // to the next request instead of ending it.
            return CreateRequest(id, nextId, nextId, successMatch, failedMatch, displayMessage, failedMessage,
                messageTypeCode, destination, payload);
        }


        private static Request CreateRequest(int id, int nextId, int failedId, string successMatch, string failedMatch,
            string displayMessage, string failedMessage, int messageTypeCode, int destination, string payload)
        {
            // Every request built here uses 30000 for both the send and the receive timeout.
            var request = new Request
            {
                SendTimeout = 30000,
                ReceiveTimeout = 30000,
                ID = id,
                DisplayName = displayMessage,
                Command = string.Format(COMMAND_FORMAT, messageTypeCode, destination, payload)
            };
            // If successful move onto next ID request else move onto failedID
            var success = new RequestResponse(nextId, successMatch, ResponseType.Expected, string.Empty);
            // The success response carries an empty message. The failure response carries
            // failedMessage and is typed Expectederror, which UpdateSprInfo ignores.
            request.AddResponse(success);

            // If error, break out and report failure ID = -1
            var failure = new RequestResponse(failedId, failedMatch, ResponseType.Expectederror, failedMessage);
            request.AddResponse(failure);

            return request;
        }

        private static Request CreateQueryFirmwareRequest(int id, int nextId, string displayString, string failedString)
        {
            return CreateRequest(id, nextId, QUERY_FIRMWARE_SUCCESS, QUERY_FIRMWARE_FAILED, displayString, failedString,
                QUERY_FIRMWARE_CODE, QUERY_FIRMWARE_DEST, QUERY_FIRMWARE_PAYLOAD);
        }

        private static Request CreateBatteryLevelRequest(int id, int nextId, string displayString, string failedString)
        {
            // The battery request shares the firmware code, destination and status patterns; only
            // its payload asks for battery instead of radio.
            return CreateRequest(id, nextId, QUERY_FIRMWARE_SUCCESS, QUERY_FIRMWARE_FAILED, displayString, failedString,
                QUERY_FIRMWARE_CODE, QUERY_FIRMWARE_DEST, BATTERY_LEVEL_PAYLOAD);
        }

        private static Request CreateAuthenicationRequest(int id, int nextId, int failId, string displayString,
            string failedString, string user, string password)
        {
            // The password is escaped once and placed in the auth document, and then the whole
            // document is escaped again for the Payload element. Example: password a&b becomes
            // a&amp;b, then a&amp;amp;b in the command. Parsing the outer XML gives back
            // pass="a&amp;b", and parsing the auth document gives a&b.
            string payload = SecurityElement.Escape(string.Format(AUTH_PAYLOAD_FORMAT, user, SecurityElement.Escape(password)));
            return CreateRequest(id, nextId, failId, AUTH_SUCCESS, AUTH_FAILED, displayString, failedString,
                AUTHENTICATION_CODE, AUTHENTICATION_DEST, payload);
        }

        private static Request CreateUploadRoleFileRequest(int id, int nextId, string displayString,
            string failedString)
        {
            return CreateRequest(id, nextId, UPLOAD_ROLE_SUCCESS, UPLOAD_ROLE_FAILED, displayString, failedString,
                UPLOAD_ROLE_FILE_CODE, UPLOAD_ROLE_FILE_DEST, UPLOAD_ROLE_FILE_PAYLOAD);
        }

        private static string UploadRoleCommand()
        {
            return string.Format(COMMAND_FORMAT, UPLOAD_ROLE_FILE_CODE, UPLOAD_ROLE_FILE_DEST, UPLOAD_ROLE_FILE_PAYLOAD);
        }

        private void ReportFailure()
        {
            // If ActionCompleted has no subscriber, nothing is reported, not even the session
            // notification, which is only sent after ActionCompleted runs.
            if (ActionCompleted != null)
            {
                ActionCompleted(m_actionType, ActionResult.Failure,
                    TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.UnknownPort, m_failureReason);
                // Inform caller of session info (allows multidrop)
                if (EventNotification != null)
                    EventNotification(m_lastSessionInfo);
            }
        }

        #region ASYNC METHODS

        /// <summary>
        /// These overloads are invoked by the AsyncCaller for the _A methods. Each one unpacks
        /// AsyncInput by position and casts it, so the packing order in the _A method must match.
        /// </summary>
        private void ProgSessionReady(AsyncInput ai)
        {
            ProgSessionReady();
        }

        private void SessionInitializeFailure(AsyncInput ai)
        {
            SessionInitializeFailure((EngineInitFailure) ai[0]);
        }

        private void ShutdownComplete(AsyncInput ai)
        {
            ShutdownComplete();
        }

        private void FatalError(AsyncInput ai)
        {
            FatalError((string) ai[0]);
        }

        private void ProgSessionComplete(AsyncInput ai)
        {
            ProgSessionComplete((ProgSessionCompleteResult) ai[0], (string) ai[1]);
        }

        #endregion

        private void UpdateSprInfo(IFillScript fillscript)
        {
            // The script enumerator is non-generic, so each item is cast to KeyValuePair<int,
            // Request> to reach the request.
            var e = fillscript.GetEnumerator();
            while (e.MoveNext())
            {
                var pair = (KeyValuePair<int, Request>) e.Current;
                var req = pair.Value;
                // Only IDs in m_dictExtract that received an Expected reply are parsed;
                // authentication IDs are never in the map. A failed or missing reply leaves that
                // port's values untouched.
                if (m_dictExtract.ContainsKey(req.ID) && req.RXdResponse != null &&
                    req.RXdResponse.Type == ResponseType.Expected)
                {
                    // EngineOverride holds the engine name, which PrepareCommunicationForSpr also
                    // stored as the port's FillLoaderName. That shared name links the reply back
                    // to its port.
                    SPRPort port = m_sprPortCollection.FindByFillLoaderName(req.EngineOverride);
                    LogProvider.LogProviderSingleton.AppendLineToLog(string.Format("{0}: Request ID {1}", port.PortName, req.ID));
                    LogProvider.LogProviderSingleton.AppendLineToLog(string.Format("{0}: {1}", port.PortName, req.RXdResponse.ResponseText));
                    m_dictExtract[req.ID](req.RXdResponse.ResponseText);
                }
            }
        }

        /// <summary>
        /// Create on FillTransport, FillProtocol, and FillEngine for each SPR connected to this computer.
        /// </summary>
        private void PrepareCommunicationForSpr()
        {
            // Ensure that these are empty or that we have disposed of them
            if (m_fillEngines.Count > 0 || m_fillTransports.Count > 0)
            {
                // Leftover engines or transports mean CleanupProgSession was not called after the
                // last pass. The protocol list is not part of this check.
                throw new InvalidOperationException("Previous fill engines have not been disposed");
            }
            // Build new list of transports, custom protocols, and fill engines as requested.
            foreach (var sprPort in m_sprPortCollection.SPRPorts)
            {
                // Only active ports that are not yet authenticated get an engine. The serial
                // settings are fixed here at 115200 baud, no parity, 8 data bits, one stop bit and
                // no handshake; they are not read from the port.
                if (sprPort.IsActive && !sprPort.IsAuthenticated)
                {
                    // Create a transport for communicating with the SPR.
                    // This uses the user-selected comm settings.
                    var transport = new EventDrivenSerialTransportSpr(sprPort.PortName, 115200, Parity.None, 8,
                        StopBits.One, Handshake.None, false, false);
                    // Create a custom protocol around that to properly identify this SPR.
                    var protocol = new SPRProtocol(transport);
                    // Create a fill engine that uses the custom protocol
                    var engine = new FillEngine(protocol);
                    // The engine is named after the port, and the port records that name.
                    // ConstructIdentificationScript later looks up the port by engine name, and
                    // UpdateSprInfo finds it by FillLoaderName.
                    engine.Name = sprPort.PortName;
                    sprPort.FillLoaderName = engine.Name;
                    // Store for later disposal
                    m_fillEngines.Add(engine);
                    m_fillTransports.Add(transport);
                    m_fillProtocols.Add(protocol);
                    LogProvider.LogProviderSingleton.AppendLineToLog(string.Format("Created serial transport for {0} at {1}", sprPort.PortName,
                        DateTime.Now.ToString("T")));
                }
            }
        }

        //-----------------
        // Programming

        private void CreateProgrammingContext()
        {
            CreateProgrammingSession();
            InitializeProgrammingSession();
        }

        private void CreateProgrammingSession()
        {
            if (m_fillEngines == null)
            {
                throw new InvalidOperationException("Fill Engine list has not been created");
            }
            if (m_fillEngines.Count == 0)
            {
                throw new InvalidOperationException("No Fill Engines have been created");
            }
            // Create the new programming session
            IEnumerable<IFillEngine> tmpFillEngines = m_fillEngines;
            // The first engine is passed on its own as well as in the full list. The script must
            // already exist because it is handed to the session here.
            m_progSession = new ProgrammingSession(this, m_fillEngines[0], tmpFillEngines, m_currentScript);
        }

        private void InitializeProgrammingSession()
        {
            m_progSession.Initialize_A(this);
        }

        private void ConstructIdentificationScript()
        {
            FillScript script = new FillScript();
            // First script request do not abort on failure
            script.StartRequestID = 1;
            script.AbortEntryPoint = -1;
            Request req;

            // Each SPR gets four consecutive request IDs: authenticate, firmware, battery and
            // role. With two engines the IDs are 1-4 and 5-8.
            int framePerSPR = 4;

            int numSPR = m_fillEngines.Count;
            int count = 1;
            int numRequests = 1;
            m_dictExtract.Clear();

            foreach (var item in m_fillEngines)
            {
                int failId;
                // An authentication failure skips the rest of this SPR's requests. For the first
                // of two engines, numRequests is 1 here, so failId is 5, the next SPR's
                // authentication. For the last engine it is -1, ending the script.
                if (count < numSPR)
                {
                    // on failure, move on to the next SPR
                    failId = numRequests + framePerSPR;
                }
                else
                {
                    failId = -1;
                }
                string displayString;
                string failString;

                #region AUTHENTICATE

                displayString = string.Format(TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.Authenticating, item.Name);
                failString = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.AuthenticationFailed;
                req = CreateAuthenicationRequest(numRequests, numRequests + 1, failId, displayString, failString,
                    string.Empty, SprPassword);
                req.EngineOverride = item.Name;
                script.AddRequest(req);
                numRequests++;

                #endregion // AUTHENTICATE

                #region QUERY FIRMWARE

                displayString = string.Format(TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.QueryFirmwareVersion, item.Name);
                failString = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.QueryFirmwareVersionFailed;
                // A firmware or battery failure falls through to the next request, because the
                // shorter CreateRequest uses nextId for both outcomes.
                req = CreateQueryFirmwareRequest(numRequests, numRequests + 1, displayString, failString);
                req.EngineOverride = item.Name;
                script.AddRequest(req);

                // numRequests++ registers the current ID and then advances the counter. With one
                // SPR the parsers sit under IDs 2, 3 and 4, and the counter only grows, so Add
                // never sees a repeated key.
                m_dictExtract.Add(numRequests++, m_sprPortCollection[item.Name].ExtractFirmwareFromResponse);

                #endregion // QUERY FIRMWARE

                #region QUERY BATTERY LEVEL

                displayString = string.Format(TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.QueryBatteryLevel, item.Name);
                failString = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.QueryBatteryLevelFailed;
                req = CreateBatteryLevelRequest(numRequests, numRequests + 1, displayString, failString);
                req.EngineOverride = item.Name;
                script.AddRequest(req);

                m_dictExtract.Add(numRequests++, m_sprPortCollection[item.Name].ExtractBatteryLevelFromResponse);

                #endregion // QUERY BATTERY LEVEL

                #region QUERY ROLE ID
                {
                    // move on to the next SPR, or end after the last one
                    int failId1 = -1;
                    // For a non-last SPR, numRequests is still this role request's ID, so +1 is
                    // the next SPR's authentication (4 + 1 = 5 for the first of two). For the last
                    // SPR the value stays -1.
                    if (count < numSPR)
                    {
                        failId1 = numRequests + 1;
                    }

                    // Type = "role" doesn't actually download a role file. But the SPR still needs this request to return the right info (sometimes).
                    displayString = string.Format(TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.RetrievingRoleIdInfo, item.Name);
                    failString = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.RetrievingRoleIdInfoFailed;
                    // failId1 is passed as nextId, so success and failure both lead to it.
                    req = CreateUploadRoleFileRequest(numRequests, failId1, displayString, failString);
                    req.EngineOverride = item.Name;
                    script.AddRequest(req);

                    m_dictExtract.Add(numRequests++, m_sprPortCollection[item.Name].ExtractRoleFileFromResponse);
                    #endregion // QUERY ROLE ID
                }

                count++;
            }
            // Stored only after every request is added; CreateProgrammingSession reads it next.
            m_currentScript = script;
        }

        /// <summary>
        /// Used to create a resource manager costing to the standards of the other programming base class
        /// </summary>
        /// <remarks>
        /// <para>
        /// This is the standard practice to prevent forgejury where an application could load a
        /// Menu in English, and then retrieve a string from German.
        /// </para>
        /// </remarks>
        private void CreateResourceManager()
        {
            // NAMING STANDARD = OUR ASSEMBLY NAME+CLASSNAME+"RESOURCES"
            // EACH RESOURCE MUST BE CALLED THIS STRING+"RESOURCES"
            // THE CLASS THAT USES THE RESOURCES IS NAMED "RESOURCES" THIS DOES NOT MATTER THOUGH WHAT THE CLASS IS CALLED
            // WE ARE ASSUMING THE ASSEMBLY NAME MATCHES THE PATTERN:
            // Jalvelin.ParentGUI.RadioName.Programming.dll

            // Assembly concatenated to "Resources" to get our resource file name
            string assemblyFQName = GetType().Assembly.GetName().Name;
            // remove the dynamic file component if it exists
            string assemblyFQNameNoDynamic = assemblyFQName;
            // Keeps only the text after the last dot. For an assembly named A.B.C this gives C and
            // the base name A.B.C.CResource. A name with no dot is used whole, so X gives
            // X.XResource.
            int lastDot = assemblyFQNameNoDynamic.LastIndexOf(DOT_SEPARATOR);
            if (lastDot != -1)
                assemblyFQNameNoDynamic = assemblyFQNameNoDynamic.Substring(lastDot + 1);

            string concatenatedStr = assemblyFQName + DOT_SEPARATOR + assemblyFQNameNoDynamic + RESOURCE_SUFFIX;
            // Note that the resource manager object is not stored in a member variable; it is not used after it is created.
            new ResourceManager(concatenatedStr, GetType().Assembly);
        }
    }
}
