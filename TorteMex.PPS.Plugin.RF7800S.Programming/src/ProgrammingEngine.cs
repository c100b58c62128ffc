/*
 * Runs the programming of radios on the selected serial ports by feeding inputs to a
 * ProgrammingEngineSM built around this engine, and by exposing the public steps and Was/Is
 * queries that read and change shared fields. Program stores the port selection and transform
 * options and posts ProgramStart. Programming-session callbacks come in through the _A methods,
 * which hand the work to an AsyncCaller. Transform callbacks come in through the handlers
 * subscribed in the constructor, and both routes end as state inputs. Shared state lives in
 * fields: the current FillScript, the parallel engine/protocol/transport lists, CurrentFillIndex
 * selecting the radio being worked on, and the failure reason and completion status read when
 * results go out through ActionCompleted, ProgressChanged and UserNotification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Xml;

using TorteMex.PPS.Plugin.RF7800S.DeviceStatus;
using TorteMex.PPS.CPA.Contracts;

using TorteMex.FillLoaderEngine;
using TorteMex.FillLoaderEngine.Transformer;
using TorteMex.Utility.Log;
using TorteMex.Utility.StateMachine;
using TorteMex.Utility.Threading;
using StateInput = TorteMex.PPS.Plugin.RF7800S.Programming.ProgrammingEngineSM.StateInput;

namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    public class ProgrammingEngine : IStatusDisplay, IProgSessionStatus, IDisposable
    {
        /// <summary>
        /// Send and receive timeout given to every request built by CreateRequest;
        /// CreateResetRequest replaces both with RESET_TIMEOUT.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 30000;
        /// <summary>
        /// Envelope for every command: {0} is the message type code, {1} the destination and {2}
        /// the payload text; the Source value is the same in every command.
        /// </summary>
        private const string COMMAND_FORMAT = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><ProtocolInfo><MessageTypeCode>{0}</MessageTypeCode><Source>512</Source><Destination>{1}</Destination><Payload>{2}</Payload></ProtocolInfo>";

        // querying
        private const int QUERY_FIRMWARE_CODE = 33;
        private const int QUERY_FIRMWARE_DEST = 17;
        private const string QUERY_FIRMWARE_PAYLOAD = "&lt;?xml version=\"1.0\" encoding=\"UTF-8\"?&gt; &lt;status&gt; &lt;request type=\"radio\" report=\"now\"/&gt; &lt;/status&gt;";
        /// <summary>
        /// Success patterns are regular expressions; (?s-:.*) is a group in single-line mode, so .
        /// also matches line breaks and a multi-line reply can match. The failure pattern matches
        /// any result code whose first character is not 0.
        /// </summary>
        private const string QUERY_FIRMWARE_SUCCESS = "<status>(?s-:.*)</status>";
        private const string QUERY_FIRMWARE_FAILED = "result code=\"[^0]\"";

        // upload role
        private const int UPLOAD_ROLE_FILE_CODE = 22;
        private const int UPLOAD_ROLE_FILE_DEST = 3;
        private const string UPLOAD_ROLE_FILE_PAYLOAD = "&lt;?xml version=\"1.0\" encoding=\"utf-8\" ?&gt;&lt;upload&gt;&lt;file type=\"role\"/&gt;&lt;/upload&gt;";
        private const string UPLOAD_ROLE_SUCCESS = "<role(?s-:.*)>(?s-:.*)</role>";
        private const string UPLOAD_ROLE_FAILED = "result code=\"[^0]\"";

        // reset
        private const int RESET_CODE = 38;
        private const int RESET_DEST = 2;
        private const string RESET_PAYLOAD = "";
        /// <summary>
        /// A reset counts as successful when the reply text is empty.
        /// </summary>
        private const string RESET_SUCCESS = "^$";
        private const string RESET_FAILED = "";
        /// <summary>
        /// Reset requests wait far less than other requests, 500 against DEFAULT_TIMEOUT's 30000.
        /// </summary>
        private const int RESET_TIMEOUT = 500;

        private const int AUTHENTICATION_CODE = 32;
        private const int AUTHENTICATION_DEST = 16;
        private const string AUTHENTICATION_PAYLOAD_FORMAT = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><auth><username name=\"{0}\" pass=\"{1}\"/></auth>";
        /// <summary>
        /// Success needs result code 0 together with the Succeeded string; the failure pattern is
        /// the same non-zero-code pattern the queries use.
        /// </summary>
        private const string AUTH_SUCCESS = @"result code=""0"" string=""Succeeded""";
        private const string AUTH_FAILED = "result code=\"[^0]\"";

        /// <summary>
        /// Handler signatures for the three public events; portName is a fill engine Name, which
        /// PrepareCommunicationForSpr sets to the serial port name, or empty for the session-start
        /// report.
        /// </summary>
        public delegate void ActionCompletedHandler(ActionType action, ActionResult result, string portName, string message);
        public delegate void ProgressChangedHandler(string status, long value, long max);
        public delegate void UserNotificationHandler(string notification);

        private readonly ProgrammingEngineSM m_stateMachine;
        private readonly XmlDocument m_planData;

        /// <summary>
        /// Parallel lists filled together in PrepareCommunicationForSpr, one entry per selected
        /// port, and disposed and emptied by CleanupProgSession; CurrentFillIndex indexes
        /// m_fillEngines.
        /// </summary>
        private readonly List<IFillEngine> m_fillEngines;
        private readonly List<IFillProtocol> m_fillProtocols;
        private readonly List<IFillTransport> m_fillTransports;

        private TransformEngine m_transformEngine;
        /// <summary>
        /// Last status from TransformFinishedHandler, Unknown until a transform finishes; read by
        /// WasTransformSuccessful.
        /// </summary>
        private TransformGenerationStatus m_transformStatus = TransformGenerationStatus.Unknown;
        /// <summary>
        /// Message carried by a failure ActionCompleted; set by the transform, session-init,
        /// session-complete and comms-loss paths.
        /// </summary>
        private string m_failureReason;
        private IProgrammingSession m_progSession;
        /// <summary>
        /// Result of the last ProgSessionComplete; ReportError sets it to ERROR, and WasCommsLoss
        /// and ReportRadioResetHasBegun branch on it.
        /// </summary>
        private ProgSessionCompleteResult m_progSessionCompletionStatus;

        private AsyncCaller m_asyncCaller;
        /// <summary>
        /// Script that RunCurrentScript gives the session; replaced by GetQueries,
        /// GetProgrammingScript, PrepareScriptUsingCachedFill and GetResetScript, and read back by
        /// ConvertQueryResults and UpdateSprInfo.
        /// </summary>
        private FillScript m_currentScript;
        private SPRPortCollection m_sprPortCollection;

        /// <summary>
        /// Only stores the plan and stations and wires up helpers; no port is opened until
        /// PrepareCommunicationForSpr. The transform handlers subscribed here are removed again in
        /// Dispose.
        /// </summary>
        public ProgrammingEngine(XmlDocument planData, IProgrammable parentStation, IEnumerable<IStation> stationList)
        {
            m_planData = planData;
            StationList = stationList;
            ParentStation = parentStation;

            m_asyncCaller = new AsyncCaller("ProgrammingEngine", AsyncCallerFatalError)
                                {ApplicationLog = LogProvider.LogProviderSingleton};
            m_stateMachine = new ProgrammingEngineSM(this);

            m_transformEngine = new TransformEngine();
            m_transformEngine.TransformStarted += TransformStartedHandler;
            m_transformEngine.TransformFinished += TransformFinishedHandler;
            m_transformEngine.TransformProgress += TransformProgressHandler;

            m_fillProtocols = new List<IFillProtocol>();
            m_fillEngines = new List<IFillEngine>();
            m_fillTransports = new List<IFillTransport>();
        }

        public event ActionCompletedHandler ActionCompleted;
        public event ProgressChangedHandler ProgressChanged;
        public event UserNotificationHandler UserNotification;

        /// <summary>
        /// The three OutputDiag flags take effect only when Program copies them into the transform
        /// engine.
        /// </summary>
        public bool OutputDiagPlanFile { get; set; }

        public bool OutputDiagFillFile { get; set; }

        public bool OutputDiagFillScriptFile
        {
            get; 
            set;
        }

        /// <summary>
        /// Password sent in the authentication request that GetQueries builds;
        /// CreateAuthenicationRequest XML-escapes it.
        /// </summary>
        public string SprPassword
        {
            get; 
            set;
        }

        public bool Disposed { get; set; }   

        public IProgrammable ParentStation { get; set;}

        public IEnumerable<IStation> StationList { get; set;}

        /// <summary>
        /// Set by ConvertQueryResults; an empty value makes WasQueryingSuccessful fail.
        /// </summary>
        private string FirmwareVersion { get; set; }

        /// <summary>
        /// Text sent through UserNotification by the Report methods; set by
        /// SessionInitializeFailure and FatalError.
        /// </summary>
        private string LastSessionInfo { get; set; }

        /// <summary>
        /// Index of the radio being worked on; set to 0 when fill engines are built and advanced by
        /// SetNextRadioToProgram.
        /// </summary>
        private int CurrentFillIndex { get; set; }

        private ProgrammingEngineSM StateMachine
        {
            get { return m_stateMachine; }
        }

        #region Public Methods
        /// <summary>
        /// An empty collection does nothing and posts no input. Otherwise the selection and the
        /// plan, key, cam, signing and diagnostic options are stored on the transform engine before
        /// ProgramStart is posted, so they are in place when a transform begins.
        /// </summary>
        public void Program(SPRPortCollection sprPortCollection, bool signFile)
        {
            if(sprPortCollection.Count > 0)
            {
                m_sprPortCollection = sprPortCollection;

                m_transformEngine.CreatePlanFile = sprPortCollection.ProgramPlan;
                m_transformEngine.CreateKeyFile = sprPortCollection.ProgramKeys;
                m_transformEngine.CreateCamFile = sprPortCollection.ProgramCam;

                m_transformEngine.SignFile = signFile;
			    m_transformEngine.OutputDiagFillFile = OutputDiagFillFile;
			    m_transformEngine.OutputDiagPlanFile = OutputDiagPlanFile;
                m_transformEngine.OutputDiagFillScriptFile = OutputDiagFillScriptFile;

                m_stateMachine.AsyncStateInput(StateInput.ProgramStart, null);
            }
        }
       
        /// <summary>
        /// Only posts AbortCommandSent; the abort itself is handled through the state machine.
        /// </summary>
        public void Abort()
        {
            m_stateMachine.AsyncStateInput(StateInput.AbortCommandSent, null);
        }
        #endregion
        #region Event::AsyncCaller

        /// <summary>
        /// Any fatal error reported by the AsyncCaller becomes a failed end of session for the
        /// current radio.
        /// </summary>
        public void AsyncCallerFatalError(string message, string stack)
        {
            ReportFailure();
        }
        #endregion

        /// <summary>
        /// Reports a successful end of session under the current radio's engine name, then sends
        /// LastSessionInfo.
        /// </summary>
        public void ReportSuccess()
        {
            if (ActionCompleted != null)
                ActionCompleted(ActionType.EndProgrammingSession, ActionResult.Success, m_fillEngines[CurrentFillIndex].Name, string.Empty);

            if (UserNotification != null)
                UserNotification(LastSessionInfo);
        }

        /// <summary>
        /// The UserNotification call sits inside the ActionCompleted check, so it is raised only
        /// when ActionCompleted has a subscriber; ReportSuccess and ReportProgramComplete check the
        /// two events separately.
        /// </summary>
        public void ReportStartProgrammingSession()
        {
            if (ActionCompleted != null)
            {
                ActionCompleted(ActionType.StartProgramingSession, ActionResult.Success, string.Empty, string.Empty);

                if (UserNotification != null)
                    UserNotification(LastSessionInfo);
            }
        }

        /// <summary>
        /// Same nesting as ReportStartProgrammingSession, but names the current radio's engine.
        /// </summary>
        public void ReportStartProgram()
        {
            if (ActionCompleted != null)
            {
                ActionCompleted(ActionType.StartPrograming, ActionResult.Success, m_fillEngines[CurrentFillIndex].Name,
                                string.Empty);

                if (UserNotification != null)
                    UserNotification(LastSessionInfo);
            }
        }

        public void ReportProgramComplete()
        {
            if (ActionCompleted != null)
                ActionCompleted(ActionType.ProgramRadio, ActionResult.Success, m_fillEngines[CurrentFillIndex].Name, string.Empty);

            if (UserNotification != null)
                UserNotification(LastSessionInfo);
        }

        /// <summary>
        /// Raises one ResetInProgress event per fill engine, and only when the session ended with
        /// SUCCESS or ABORTED; for example, two selected ports give two events, one per port name.
        /// The notification goes out whatever the status, as long as LastSessionInfo has been set.
        /// </summary>
        public void ReportRadioResetHasBegun()
        {
            if(m_progSessionCompletionStatus == ProgSessionCompleteResult.SUCCESS || 
                m_progSessionCompletionStatus == ProgSessionCompleteResult.ABORTED)
            {
                if (ActionCompleted != null)
                {
                    foreach(var engine in m_fillEngines)
                    {
                        var port = engine.Name;
                        ActionCompleted(ActionType.ResetInProgress, ActionResult.Success, port, string.Empty);
                    }
                }
            }
            if (UserNotification != null && LastSessionInfo != null)
                UserNotification(LastSessionInfo);
        }

        /// <summary>
        /// Asks the session to abort through its _A entry point; m_progSession must have been
        /// created by CreateProgrammingContext.
        /// </summary>
        public void AbortCommunication()
        {
            m_progSession.Abort_A();
        }

        /// <summary>
        /// Starting a transform reports step 1 of 5; later progress comes from
        /// TransformProgressHandler with the transform engine's own numbers.
        /// </summary>
        public void TransformStartedHandler()
        {
            if (ProgressChanged != null)
                ProgressChanged(Properties.Resources.Transforming, 1, 5);
        }

        /// <summary>
        /// The status is stored first so WasTransformSuccessful reflects it. Both plan kinds and
        /// InvalidPlan post ProgramFileTransformComplete, with InvalidPlan keeping info as the
        /// failure reason; among these, WasTransformSuccessful is false only for InvalidPlan.
        /// </summary>
        public void TransformFinishedHandler(TransformGenerationStatus result, string info)
        {
            m_transformStatus = result;

            m_transformEngine.GetFillScript();
            switch (result)
            {
                case TransformGenerationStatus.PR51Plan:
                case TransformGenerationStatus.SprPlan:
                    m_failureReason = string.Empty;
                    m_stateMachine.AsyncStateInput(StateInput.ProgramFileTransformComplete, null);
                    break;
                case TransformGenerationStatus.InvalidPlan:
                    m_stateMachine.AsyncStateInput(StateInput.ProgramFileTransformComplete, null);
                    m_failureReason = info;
                    break;
                // Every other status posts TransformError and reports at once; m_failureReason
                // ends as info, which ReportError sends both with the failure and as a
                // notification.
                default:
                    m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.GeneralError;
                    m_stateMachine.AsyncStateInput(StateInput.TransformError, null);
                    m_failureReason = info;
                    ReportError();
                    break;
            }

			LogProvider.LogProviderSingleton.AppendLineToLog("Transform generation result: " + result);
            LogProvider.LogProviderSingleton.AppendLineToLog(info);
        }

        public void TransformProgressHandler(int progress, int max)
        {
            if (ProgressChanged != null)
                ProgressChanged(Properties.Resources.Transforming, progress, max);
        }

        /// <summary>
        /// Called by the Programming Session to inform the Programming Engine
        /// that the Programming Session is ready to begin sending commands.
        /// </summary>
        public void ProgSessionReady()
        {
            m_stateMachine.AsyncStateInput(StateInput.ComPortOpenSuccess, null);
        }

        /// <summary>
        /// Session-side entry that hands ProgSessionReady to m_asyncCaller rather than calling it
        /// directly. The other _A methods follow the same pattern, packing their arguments into
        /// AsyncInput in the order the private overloads read them back.
        /// </summary>
        public void ProgSessionReady_A()
        {
            // Binds to the private AsyncInput overload further down, which calls the public
            // method.
            AsyncCaller.AsyncDel del = ProgSessionReady;

            m_asyncCaller.AddInvocation(del, new AsyncInput());
        }

        /// <summary>
        /// Called by the Programming Session to inform the Programming Engine
        /// that the Programming Session has completed, either successfully or 
        /// with failure.
        /// </summary>
        /// <param name="result">SUCCESS or ERROR</param>
        /// <param name="info">Any additional information regarding the result.
        /// Can be empty string.</param>
        public void ProgSessionComplete(ProgSessionCompleteResult result, string info)
        {
            // Status and reason are stored before the input is posted, so WasCommsLoss and
            // ReportRadioResetHasBegun see this session's values.
            m_progSessionCompletionStatus = result;
            m_failureReason = info;

            m_stateMachine.AsyncStateInput(StateInput.ProgSessionComplete, null);
        }

        public void ProgSessionComplete_A(ProgSessionCompleteResult result, string info)
        {
            AsyncCaller.AsyncDel del = ProgSessionComplete;
            // ai[0] is the result and ai[1] the info, matching the casts in the private overload.
            m_asyncCaller.AddInvocation(del, new AsyncInput(new object[] { result, info }));
        }

        /// <summary>
        /// This is called by the Programming Session to inform the Programming Engine
        /// that shutdown is complete.
        /// </summary>
        public void ShutdownComplete()
        {
            m_stateMachine.AsyncStateInput(StateInput.ShutdownComplete, null);
        }

        public void ShutdownComplete_A()
        {
            AsyncCaller.AsyncDel del = ShutdownComplete;
            m_asyncCaller.AddInvocation(del, new AsyncInput());
        }

        /// <summary>
        /// This is called by the Programming Session to inform the Programming Engine
        /// that an error was encountered while trying to initialize the Programming session.
        /// </summary>
        /// <param name="reason">The reason for the failure</param>
        public void SessionInitializeFailure(EngineInitFailure reason)
        {
            // LastSessionInfo gets the enum name, while m_failureReason gets resource text. Every
            // reason, including ones not listed, ends in ComPortOpenFailure.
            LastSessionInfo = reason.ToString();

            switch (reason)
            {
                case EngineInitFailure.COM_PORT_OPEN_FAILURE:
                    m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.ComPortOpenFailure;
                    break;
                case EngineInitFailure.CONNECTION_TIMED_OUT:
                    m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.RadioConnectionTimedOut;
                    break;
            
                default:
                    m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.GeneralError;
                    break;
            }

            m_stateMachine.AsyncStateInput(StateInput.ComPortOpenFailure, null);
        }

        public void SessionInitializeFailure_A(EngineInitFailure reason)
        {
            AsyncCaller.AsyncDel del = SessionInitializeFailure;

            m_asyncCaller.AddInvocation(del, new AsyncInput(new Object[] { reason }));
        }

        /// <summary>
        /// This is called by the Programming Session to inform the Programming Engine
        /// that a fatal error was encountered.
        /// </summary>
        /// <param name="infoText">The details of the error.</param>
        public void FatalError(string infoText)
        {
            // A fatal session error is fed to the state machine as TransformError, the same input
            // the transform failure path uses.
            LastSessionInfo = infoText;
            m_stateMachine.AsyncStateInput(StateInput.TransformError, null);
        }

        public void FatalError_A(string infoText)
        {
            AsyncCaller.AsyncDel del = FatalError;
            m_asyncCaller.AddInvocation(del, new AsyncInput(new object[] { infoText }));
        }
       
        #region IStatusDisplay Implementation
        /// <summary>
        /// Of the IStatusDisplay members, only AtomicProgress does anything; the others are empty
        /// virtual hooks a subclass may fill.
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

        /// <summary>
        /// Forwards progress unchanged to ProgressChanged.
        /// </summary>
        public virtual void AtomicProgress(string status, long value, long max)
        {
            if (ProgressChanged != null)
                ProgressChanged(status, value, max);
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
        #endregion

        /// <summary>
        /// Splits on '\r' and '\n' separately, so each CRLF leaves an empty element between lines.
        /// For example, "Step\r\nDone" gives three elements and only "Done" is shown; three
        /// CRLF-separated lines give five elements and the last is shown; any other count shows the
        /// whole text. The current engine's name is prefixed when engines exist, as in "(COM3)
        /// Done".
        /// </summary>
        public virtual void AddNotification(string strNote)
        {
            if (UserNotification != null)
            {
                char[] splitCharacters = { '\r', '\n' };
                string[] result = strNote.Split(splitCharacters);

                string engineName = string.Empty;
                
                if (m_fillEngines != null && m_fillEngines.Count > 0)
                {
                    engineName = string.Format("({0}) ", m_fillEngines[CurrentFillIndex].Name);
                }

                if (result.Length == 5)
                {
                    UserNotification(engineName + result[4]);
                    
                }
                else if (result.Length == 3)
                {
                    UserNotification(engineName + result[2]);
                }
                else
                {
                    UserNotification(engineName + strNote);
                }
            }
        }

        public virtual void ClearNotifications()
        {
        }

        public virtual void RemoveNotification(string messageToRemove)
        {
        }

        /// <summary>
        /// Once Disposed is set, repeat calls do nothing. The async caller is closed before the
        /// state machine and session objects are disposed. The transform handlers are detached
        /// before the transform engine is disposed and nulled, and AbortTransform checks for that
        /// null.
        /// </summary>
        public virtual void Dispose()
        {
            if (!Disposed)
            {
                Disposed = true;

                if (m_asyncCaller != null)
                {
                    m_asyncCaller.Close();
                    m_asyncCaller = null;
                }

                if (StateMachine != null)
                {
                    StateMachine.Dispose();
                }

                CleanupProgSession();

                if (m_transformEngine != null)
                {
                    m_transformEngine.TransformStarted -= TransformStartedHandler;
                    m_transformEngine.TransformFinished -= TransformFinishedHandler;
                    m_transformEngine.TransformProgress -= TransformProgressHandler;
                    m_transformEngine.Dispose();
                    m_transformEngine = null;
                }
            }
        }

        /// <summary>
        /// Sends the current radio's failure with m_failureReason as the message, then
        /// LastSessionInfo.
        /// </summary>
        private void ReportFailure()
        {
            if (ActionCompleted != null)
                ActionCompleted(ActionType.EndProgrammingSession, ActionResult.Failure, 
                    m_fillEngines[CurrentFillIndex].Name, m_failureReason);

            if (UserNotification != null)
                UserNotification(LastSessionInfo);
        }


        /// <summary>
        /// Throws if engines or transports from an earlier run are still held; CleanupProgSession
        /// empties both lists. Each selected port gets its own transport, protocol and engine at
        /// 115200 baud, 8 data bits, no parity, one stop bit and no handshake. Unselected ports get
        /// nothing, so indices in m_fillEngines count selected ports only.
        /// </summary>
        public void PrepareCommunicationForSpr()
        {
            if(m_fillEngines.Count > 0 || m_fillTransports.Count > 0)
                throw new InvalidOperationException("Previous fill engines have not been disposed");

            foreach (var sprPort in m_sprPortCollection.SPRPorts)
            {
                if (sprPort.IsSelected)
                {
                    var transport = new EventDrivenSerialTransportSpr(sprPort.PortName, 115200, Parity.None, 8, StopBits.One, Handshake.None, false, false);

                    var protocol = new SPRProtocol(transport);

                    var fillEngine = new FillEngine(protocol) {Name = sprPort.PortName};

                    // Records the engine name on the port so FindByFillLoaderName can later map a
                    // request's EngineOverride back to this port.
                    sprPort.FillLoaderName = fillEngine.Name;

                    m_fillEngines.Add(fillEngine);
                    m_fillTransports.Add(transport);
                    m_fillProtocols.Add(protocol);
                } 
            }
            
            // Restarts with the first selected radio.
            CurrentFillIndex = 0;
        }

        /// <summary>
        /// Needs at least one fill engine. The session gets the first engine, the full list and
        /// whatever script is current, and is then initialized; it reports back through
        /// ProgSessionReady_A or SessionInitializeFailure_A.
        /// </summary>
        public void CreateProgrammingContext()
        {
            if(m_fillEngines == null)
                throw new InvalidOperationException("Fill Engine list has not been created");
            if(m_fillEngines.Count == 0)
                throw new InvalidOperationException("No Fill Engines have been created");

            m_progSession = new ProgrammingSession(this, m_fillEngines[0], m_fillEngines, m_currentScript);

            InitializeProgrammingSession();
        }

        /// <summary>
        /// Takes the script from the transform engine and pins it to the current radio's engine.
        /// </summary>
        public void GetProgrammingScript()
        {
            m_currentScript = m_transformEngine.GetFillScript();
            m_currentScript.SetEngineOverride(m_fillEngines[CurrentFillIndex]);
        }

        /// <summary>
        /// Builds one reset request per fill engine, chained by ID so the radios are reset in list
        /// order. With three engines the IDs run 1→2, 2→3 and 3→-1. A reset that fails also leads
        /// to the next ID, so one radio failing to reset does not stop the others.
        /// </summary>
        public void GetResetScript()
        {
            var resetFillScript = new FillScript
                              {
                                  StartRequestID = 1,
                                  AbortEntryPoint = -1
                              };

            var numEngines = m_fillEngines.Count;
            var engineCount = 1;
            var entryPointCount = 1;

            foreach (var engine in m_fillEngines)
            {
                int nextID = -1;

                // Only the last engine keeps nextID at -1.
                if (engineCount < numEngines)
                {
                    nextID = entryPointCount + 1;
                }

                string display = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.Resetting;
                string failed = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.ResetFailed;
                Request resetRequest = CreateResetRequest(entryPointCount, nextID, display, failed);
                // Each reset request goes through its own engine, unlike the query and programming
                // scripts, which are pinned to the current radio.
                resetRequest.EngineOverride = engine.Name;

                resetFillScript.AddRequest(resetRequest);
                entryPointCount++;
                engineCount++;
            }

            m_currentScript = resetFillScript;
        }

        /// <summary>
        /// Builds a three-step query script for the current radio: authentication (ID 1), firmware
        /// query (ID 2) and role file upload (ID 3), which ends at Request.EndID. A failed
        /// authentication goes to ID -1 rather than on to the firmware query, while a failed query
        /// or upload still goes on to its next ID.
        /// </summary>
        public void GetQueries()
        {
            var fillScript = new FillScript();

            var entryPointCount = 1;
            var engine = m_fillEngines[CurrentFillIndex].Name;

            var display = string.Format(TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.Authenticating, engine);
            var failed = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.AuthenticationFailed;
            // The user name is always empty; only SprPassword varies.
            var authinticationRequest = CreateAuthenicationRequest(entryPointCount, entryPointCount + 1, display, failed, string.Empty, SprPassword);

            fillScript.AddRequest(authinticationRequest);
            entryPointCount++;

            display = string.Format(TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.QueryFirmwareVersion, engine);
            failed = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.QueryFirmwareVersionFailed;
            var queryFirmwareRequest = CreateQueryFirmwareRequest(entryPointCount, entryPointCount + 1, display, failed);
            
            fillScript.AddRequest(queryFirmwareRequest);
            entryPointCount++;

            display = string.Format(TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.RetrievingRoleIdInfo, engine);
            failed = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.RetrievingRoleIdInfoFailed;
            var uploadRoleRequest = CreateUploadRoleFileRequest(entryPointCount, Request.EndID, display, failed);
            fillScript.AddRequest(uploadRoleRequest);

            // Pins every request in the script to the current radio's engine.
            fillScript.SetEngineOverride(m_fillEngines[CurrentFillIndex]);
            
            fillScript.StartRequestID = 1;
            fillScript.AbortEntryPoint = -1;

            m_currentScript = fillScript;
        }

        /// <summary>
        /// Finds a request by exact command text, so the text must be built the same way
        /// CreateRequest builds it, as QueryFirmwareCommand does.
        /// </summary>
        public Request GetRequest(IFillScript fillScript, string command)
        {
            return GetRequest(fillScript, command, fillScript.GetRequestByID(fillScript.StartRequestID));
        }

        /// <summary>
        /// The firmware version is taken only from a successful reply. Otherwise FirmwareVersion
        /// is empty, so a radio that did not answer (a refused password) stops the run.
        /// </summary>
        public void ConvertQueryResults()
        {
            // The firmware request is found by its command text, and its port by the engine name
            // stored on the request.
            var queryFirmwareRequest = GetRequest(m_currentScript, QueryFirmwareCommand());
            var port = m_sprPortCollection.FindByFillLoaderName(queryFirmwareRequest.EngineOverride);

            FirmwareVersion = String.Empty;
            if(queryFirmwareRequest.RXdResponse != null && queryFirmwareRequest.RXdResponse.Type == ResponseType.SUCCESS)
            {
                port.ExtractFirmwareFromResponse(queryFirmwareRequest.RXdResponse.ResponseText);
                FirmwareVersion = port.FirmwareVersion;
            }
        }

        /// <summary>
        /// Depends only on the size of the port collection, not on how many fill engines were
        /// built.
        /// </summary>
        public virtual bool AreRadiosToProgram()
        {
            return m_sprPortCollection.Count > 0;
        }

        #region EngineResult
        /// <summary>
        /// Only COMMS_LOSS and REQUEST_TIMEOUT count as comms loss, and each sets its own failure
        /// text; other statuses return false and leave m_failureReason as it was.
        /// </summary>
        public bool WasCommsLoss()
        {
            var commsLoss = false;

            switch (m_progSessionCompletionStatus)
            {
                case ProgSessionCompleteResult.COMMS_LOSS:

                    commsLoss = true;
                    m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.RadioCommsLost;

                    break;
                case ProgSessionCompleteResult.REQUEST_TIMEOUT:

                    commsLoss = true;
                    m_failureReason = TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.RadioConnectionTimedOut;

                    break;
            }

            return commsLoss;
        }

        public bool WasQueryingSuccessful()
        {
            bool success = true;

            // A missing version (none read, or an empty one) fails querying; an attached
            // UserNotification handler is told why.
            if (String.IsNullOrEmpty(FirmwareVersion))
            {
                if (UserNotification != null)
                    UserNotification(TorteMex.PPS.Plugin.RF7800S.Programming.Properties.Resources.FirmwareVersionNotAvailable);

                success = false;
            }
            return success;
        }

        /// <summary>
        /// Constant answer: cleanup is never requested.
        /// </summary>
        public bool IsCleanupNeeded()
        {
            return false;
        }

        /// <summary>
        /// Constant answer: a reset is always requested.
        /// </summary>
        public bool IsResetNeeded()
        {
            return true;
        }

        /// <summary>
        /// Only PR51Plan and SprPlan count as success; InvalidPlan, Unknown and any other status do
        /// not.
        /// </summary>
        public bool WasTransformSuccessful()
        {
            return m_transformStatus == TransformGenerationStatus.PR51Plan
                   || m_transformStatus == TransformGenerationStatus.SprPlan;
        }

        /// <summary>
        /// True while a later engine remains. With three engines it is true at indices 0 and 1 and
        /// false at 2; with no engines, 0 &lt; -1 is false.
        /// </summary>
        public virtual bool IsAnotherRadioToProgram()
        {
            var result = false;

            if (CurrentFillIndex < m_fillEngines.Count - 1)
            {
                result = true;
            }

            return result;
        }

        #endregion

        #region ProgSession Calls
        public void AbortProgSession()
        {
            m_progSession.Abort_A();
        }

        #endregion

        /// <summary>
        /// Pulls role and firmware data from whatever replies the current script has already
        /// received, so port info is kept for radios that answered. The status becomes ERROR after
        /// ReportFailure has run, and the reason is then also sent through AddNotification's line
        /// handling.
        /// </summary>
        public virtual void ReportError()
        {
            UpdateSprInfo(m_currentScript);

            ReportFailure();
            m_progSessionCompletionStatus = ProgSessionCompleteResult.ERROR;
            AddNotification(m_failureReason);
            
        }

        /// <summary>
        /// Moves to the next engine; IsAnotherRadioToProgram is true exactly when the new index
        /// stays within m_fillEngines.
        /// </summary>
        public virtual void SetNextRadioToProgram()
        {
            ++CurrentFillIndex;
        }

        /// <summary>
        /// Writes a separator and the engine name to the log when switching radios.
        /// </summary>
        public virtual void AddLogPartition()
        {
            LogProvider.LogProviderSingleton.AppendLineToLog(Environment.NewLine);
            LogProvider.LogProviderSingleton.AppendLineToLog("Switching to Engine: " + m_fillEngines[CurrentFillIndex].Name);
            LogProvider.LogProviderSingleton.AppendLineToLog(Environment.NewLine);
            LogProvider.LogProviderSingleton.AppendLineToLog("Programming next radio. " + m_fillEngines[CurrentFillIndex].Name);
        }

        /// <summary>
        /// Constant answer: a transform is always requested.
        /// </summary>
        public virtual bool IsTransformRequired()
        {
            return true;
        }

        /// <summary>
        /// Does the same as GetProgrammingScript: reuses the transform engine's script, pinned to
        /// the current radio.
        /// </summary>
        public virtual void PrepareScriptUsingCachedFill()
        {
            m_currentScript = m_transformEngine.GetFillScript();
            m_currentScript.SetEngineOverride(m_fillEngines[CurrentFillIndex]);
        }

        /// <summary>
        /// Gives the current script to the session's StartMultiSession_A; the session reports the
        /// outcome through ProgSessionComplete_A.
        /// </summary>
        public virtual void RunCurrentScript()
        {
            m_progSession.StartMultiSession_A(m_currentScript);
        }

        /// <summary>
        /// Writes the config name, role ID and role description as ConfigID, RoleID and
        /// RoleDescription elements. It reuses an element that SelectSingleNode finds from the
        /// document node, or else creates one and appends it to the root element. When the document
        /// has no root, a created element is not added to the document.
        /// </summary>
        private static void AddRoleIdToPlan(XmlDocument doc, string configName, string roleId, string roleDesc)
        {
            var configIdNode = doc.SelectSingleNode("ConfigID");

            if (configIdNode == null)
            {
                configIdNode = doc.CreateElement("ConfigID");

                if (doc.DocumentElement != null)
                {
                    doc.DocumentElement.AppendChild(configIdNode);
                }
            }

            configIdNode.InnerText = configName;

            var roleIdNode = doc.SelectSingleNode("RoleID");

            if (roleIdNode == null)
            {
                roleIdNode = doc.CreateElement("RoleID");

                if (doc.DocumentElement != null)
                {
                    doc.DocumentElement.AppendChild(roleIdNode);
                }
            }

            var roleDescNode = doc.SelectSingleNode("RoleDescription");

            if (roleDescNode == null)
            {
                roleDescNode = doc.CreateElement("RoleDescription");

                if (doc.DocumentElement != null)
                {
                    doc.DocumentElement.AppendChild(roleDescNode);
                }
            }

            roleIdNode.InnerText = roleId;
            roleDescNode.InnerText = roleDesc;
        }

        /// <summary>
        /// Works on a deep copy, so role data added for one radio never reaches m_planData or the
        /// next radio's transform. Role data is added only when the port collection holds an entry
        /// under the current engine's name. ParentStation must also be an IStation for the cast.
        /// </summary>
        public void StartTransform()
        {
            var doc = (XmlDocument)m_planData.CloneNode(true);

            if (m_sprPortCollection.Contains(m_fillEngines[CurrentFillIndex].Name))
            {
                var port = m_sprPortCollection[m_fillEngines[CurrentFillIndex].Name];

                AddRoleIdToPlan(doc, port.NewConfigId, port.NewRoleId, port.NewDesc);
            }

            m_transformEngine.BeginTransform(doc, ((IStation)ParentStation).Name, StationList);
        }

        /// <summary>
        /// Does nothing once Dispose has nulled the transform engine.
        /// </summary>
        public void AbortTransform()
        {
            if(m_transformEngine != null)
                m_transformEngine.AbortTransform();
        }

        public void ShutdownProgSession()
        {
            m_progSession.Shutdown_A();
        }
        #region Implementation Specific
        /// <summary>
        /// Rebuilds the exact firmware query command text so that requests can be found by it.
        /// </summary>
        private static string QueryFirmwareCommand()
        {
            return String.Format(COMMAND_FORMAT, QUERY_FIRMWARE_CODE, QUERY_FIRMWARE_DEST, QUERY_FIRMWARE_PAYLOAD);
        }

        private static Request CreateRequest(int id, int nextId, string successMatch, string failedMatch, string displayMessage, string failedMessage, int messageTypeCode, int destination, string payload)
        {
            return CreateRequest(id, nextId, nextId, successMatch, failedMatch, displayMessage, failedMessage, messageTypeCode, destination, payload);
        }

        /// <summary>
        /// Every request gets two responses: the success pattern leading to nextId, and the failure
        /// pattern leading to failedId with failedMessage. The nine-argument overload above passes
        /// nextId for both.
        /// </summary>
        private static Request CreateRequest(int id, int nextId, int failedId, string successMatch, string failedMatch, string displayMessage, string failedMessage, int messageTypeCode, int destination, string payload)
        {
            var request = new Request
                              {
                                  SendTimeout = DEFAULT_TIMEOUT,
                                  ReceiveTimeout = DEFAULT_TIMEOUT,
                                  ID = id,
                                  DisplayName = displayMessage,
                                  Command = string.Format(COMMAND_FORMAT, messageTypeCode, destination, payload)
                              };
            var success = new RequestResponse(nextId, successMatch, ResponseType.SUCCESS, string.Empty);
            request.AddResponse(success);
            var failed = new RequestResponse(failedId, failedMatch, ResponseType.ERROR, failedMessage);
            request.AddResponse(failed);

            return request;
        }

        private static Request CreateQueryFirmwareRequest(int id, int nextId, string displayString, string failedString)
        {
            return CreateRequest(id, nextId, QUERY_FIRMWARE_SUCCESS, QUERY_FIRMWARE_FAILED, displayString, failedString, QUERY_FIRMWARE_CODE, QUERY_FIRMWARE_DEST, QUERY_FIRMWARE_PAYLOAD);

        }

        private static Request CreateUploadRoleFileRequest(int id, int nextId, string displayString, string failedString)
        {
            return CreateRequest(id, nextId, UPLOAD_ROLE_SUCCESS, UPLOAD_ROLE_FAILED, displayString, failedString, UPLOAD_ROLE_FILE_CODE, UPLOAD_ROLE_FILE_DEST, UPLOAD_ROLE_FILE_PAYLOAD);
        }

        /// <summary>
        /// Reset requests use the short timeout and set CommsLossIsOKForThisRequest.
        /// </summary>
        private static Request CreateResetRequest(int id, int nextId, string displayString, string failedString)
        {
            var request = CreateRequest(id, nextId, RESET_SUCCESS, RESET_FAILED, displayString, failedString, RESET_CODE, RESET_DEST, RESET_PAYLOAD);
            request.SendTimeout = RESET_TIMEOUT;
            request.ReceiveTimeout = RESET_TIMEOUT;
            request.CommsLossIsOKForThisRequest = true;
            return request;
        }

        /// <summary>
        /// Used by UpdateSprInfo to recognise role upload requests by their command text.
        /// </summary>
        private static string UploadRoleCommand()
        {
            return string.Format(COMMAND_FORMAT, UPLOAD_ROLE_FILE_CODE, UPLOAD_ROLE_FILE_DEST, UPLOAD_ROLE_FILE_PAYLOAD);
        }

        #endregion

        private static Request GetRequest(IFillScript fillScript, string command, Request request)
        {
            return fillScript.GetRequestByCommandText(command);
        }

        /// <summary>
        /// The password is escaped before it goes into the pass attribute, so quotes or angle
        /// brackets in it stay attribute text. A failed authentication leads to ID -1 instead of
        /// nextId.
        /// </summary>
        private static Request CreateAuthenicationRequest(int id, int nextId, string displayString, string failedString, string user, string password)
        {
            var payload = string.Format(AUTHENTICATION_PAYLOAD_FORMAT, user, System.Security.SecurityElement.Escape(password));
            // The payload is itself XML placed as text inside the Payload element of
            // COMMAND_FORMAT, so it must be escaped; "<auth>" becomes "&lt;auth&gt;". The other
            // payload constants are written already escaped for the same reason.
            var escapedPayload = System.Security.SecurityElement.Escape(payload);

            return CreateRequest(id, nextId, -1, AUTH_SUCCESS, AUTH_FAILED, displayString, failedString, AUTHENTICATION_CODE, AUTHENTICATION_DEST, escapedPayload);
        }

        private void InitializeProgrammingSession()
        {
            m_progSession.Initialize_A(this);
        }

        /// <summary>
        /// AsyncInput overloads used by the _A methods; each unpacks its arguments by position and
        /// calls the public method of the same name.
        /// </summary>
        private void ProgSessionReady(AsyncInput ai)
        {
            ProgSessionReady();
        }

        private void ProgSessionComplete(AsyncInput ai)
        {
            ProgSessionComplete((ProgSessionCompleteResult)ai[0], (string)ai[1]);
        }

        private void ShutdownComplete(AsyncInput ai)
        {
            ShutdownComplete();
        }

        private void SessionInitializeFailure(AsyncInput ai)
        {
            SessionInitializeFailure((EngineInitFailure)ai[0]);
        }

        private void FatalError(AsyncInput ai)
        {
            FatalError((string)ai[0]);
        }

        /// <summary>
        /// Disposes the session, then the engines, protocols and transports, and clears each list
        /// so that PrepareCommunicationForSpr can build a new set. Errors while disposing a
        /// transport are logged and skipped, so the remaining transports are still disposed.
        /// </summary>
        public void CleanupProgSession()
        {
            if (m_progSession != null)
            {
                ((IDisposable)m_progSession).Dispose();
                m_progSession = null;
            }

            if (m_fillEngines != null)
            {
                foreach (var fillEngine in m_fillEngines)
                    ((IDisposable)fillEngine).Dispose();
                m_fillEngines.Clear();
            }

            if (m_fillProtocols != null)
            {
                foreach (var fillProtocol in m_fillProtocols)
                    ((IDisposable)fillProtocol).Dispose();

                m_fillProtocols.Clear();
            }

            if (m_fillTransports != null)
            {
                // The foreach body is the try statement below.
                foreach (var fillTransport in m_fillTransports)

                    try
                    {
                        ((IDisposable)fillTransport).Dispose();
                    }
                    catch (Exception e)
                    {
                        LogProvider.LogProviderSingleton.AppendLineToLog("Transport Dispose result: " + e.Message);
                    }

                m_fillTransports.Clear();
            }
        }

        /// <summary>
        /// Walks every request in the script and recognises role upload and firmware query requests
        /// by their command text. Port data is read only from replies of type SUCCESS whose engine
        /// maps to a known port.
        /// </summary>
        private void UpdateSprInfo(IFillScript fillscript)
        {
            var fse = fillscript.GetEnumerator();

            while (fse.MoveNext())
            {
                // Items are cast to KeyValuePair<int, Request>, and the request is the value.
                var kvp = (KeyValuePair<int, Request>) fse.Current;
                var req = kvp.Value;
                SPRPort port;

                if (req.Command.IndexOf(UploadRoleCommand()) >= 0)
                {
                    port = m_sprPortCollection.FindByFillLoaderName(req.EngineOverride);

                    if (port != null && req.RXdResponse != null && req.RXdResponse.Type == ResponseType.SUCCESS)
                    {
                        port.ExtractRoleFileFromResponse(req.RXdResponse.ResponseText);
                    }
                }

                if (req.Command.IndexOf(QueryFirmwareCommand()) >= 0)
                {
                    port = m_sprPortCollection.FindByFillLoaderName(req.EngineOverride);

                    if (port != null && req.RXdResponse != null && req.RXdResponse.Type == ResponseType.SUCCESS)
                    {
                        port.ExtractFirmwareFromResponse(req.RXdResponse.ResponseText);
                    }
                }
            }
        }

        /// <summary>
        /// Result and action kinds carried by ActionCompleted.
        /// </summary>
        public enum ActionResult
        {
            Success,
            Failure
        };

        public enum ActionStatus
        {
            Programming,
            Resetting,
            Complete,
            Failure
        };

        public enum ActionType
        {
            StartProgramingSession,
            StartPrograming,
            ProgramRadio,
            EndProgrammingSession,
            ResetInProgress,
        };
    }
}
