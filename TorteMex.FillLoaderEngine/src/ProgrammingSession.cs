/*
 * Public calls and engine reports only queue inputs on the state machine, and it calls the actions
 * and predicates below. These share state through the fields: the current request, the result and
 * its text, the abort and start flags, and the last send outcome. A script's state is reset only
 * in GetNextRequest, when a start is pending. The client is stored before PS_INITIALIZE is queued,
 * so the reporting actions have it from the first step on.
 */
using System;
using System.Collections.Generic;
using TorteMex.Utility.Log;

using PS_StateInput = TorteMex.FillLoaderEngine.ProgSessionStateMachine.PS_StateInput;

namespace TorteMex.FillLoaderEngine
{
    /// <summary>
    /// Runs fill scripts on a set of fill engines through a ProgSessionStateMachine: it opens the
    /// engines, sends each request through the engine it names (one engine active at a time) and
    /// follows the responses to the end request, then reports to its client. The state machine
    /// calls the actions and predicates below; the engines report to it through EngineInput.
    /// A Request carries no preconditions, so GetNextPreCondition never finds one.
    /// </summary>
    public class ProgrammingSession : IProgrammingSession
    {
        private readonly IStatusDisplay m_display;
        private readonly IFillEngine m_defaultEngine;
        private readonly List<IFillEngine> m_engines;
        private readonly ProgSessionStateMachine m_stateMachine;
        private IProgSessionStatus m_client;
        private IFillScript m_script;
        private Request m_currentRequest;
        /// <summary>
        /// Set by StartMultiSession_A so the next GetNextRequest begins at the script's start
        /// request instead of following a response.
        /// </summary>
        private bool m_startPending;
        private bool m_isMultiSession;
        private bool m_abortRequested;
        /// <summary>
        /// Copied from the PS_REQUEST_SENT_COMPLETE data so WasSendSuccessful can answer later
        /// without that input's data.
        /// </summary>
        private bool m_sendSuccessful;
        private bool m_isDisposed;
        /// <summary>
        /// Counts advanced requests for the progress bar; set back to zero when a script starts.
        /// </summary>
        private int m_requestsDone;
        private EngineInitFailure m_initFailure;
        /// <summary>
        /// Starts as ScriptFailure and becomes ScriptComplete only when a script starts; Error
        /// responses, an abort or a fatal last response overwrite it.
        /// </summary>
        private ProgSessionCompleteResult m_result = ProgSessionCompleteResult.ScriptFailure;
        private string m_resultInfo = string.Empty;
        private ILogProvider m_applicationLog = LogProvider.LogProviderSingleton;

        public ProgrammingSession(IStatusDisplay display, IFillEngine defaultEngine, IEnumerable<IFillEngine> engines, IFillScript script)
        {
            m_display = display;
            m_defaultEngine = defaultEngine;
            // The engines are copied into a new list, so later changes to the caller's sequence do
            // not reach the session.
            m_engines = new List<IFillEngine>(engines);
            m_script = script;
            m_stateMachine = new ProgSessionStateMachine(this);
        }

        #region IProgrammingSession Members

        public void Initialize_A(IProgSessionStatus client)
        {
            m_client = client;
            m_stateMachine.AsyncStateInput((int)PS_StateInput.PS_INITIALIZE, null);
        }

        /// <summary>
        /// Runs the script; at its end the engines stay open for the next script.
        /// </summary>
        public void StartMultiSession_A(IFillScript script)
        {
            m_script = script;
            m_isMultiSession = true;
            m_startPending = true;
            m_stateMachine.AsyncStateInput((int)PS_StateInput.PS_START, null);
        }

        public void Abort_A()
        {
            m_stateMachine.AsyncStateInput((int)PS_StateInput.PS_ABORT, null);
        }

        public void Shutdown_A()
        {
            m_stateMachine.AsyncStateInput((int)PS_StateInput.PS_SHUTDOWN, null);
        }

        public void Dispose()
        {
            // The flag is set before the state machine is disposed, so engine reports that arrive
            // during or after disposal are dropped in EngineInput.
            m_isDisposed = true;
            m_stateMachine.Dispose();
        }

        #endregion

        /// <summary>
        /// The engines' reports; what the state machine's predicates read is kept before the input
        /// is queued. Once the session is disposed they are dropped.
        /// </summary>
        public void EngineInput(int inputID, object dataObject)
        {
            if (m_isDisposed)
            {
                return;
            }
            // The type test leaves the stored failure unchanged when this input carries no reason,
            // such as a null.
            if (inputID == (int)PS_StateInput.PS_ENGINE_NOT_READY && dataObject is EngineInitFailure)
            {
                m_initFailure = (EngineInitFailure)dataObject;
            }
            else if (inputID == (int)PS_StateInput.PS_REQUEST_SENT_COMPLETE)
            {
                // The data of this input must be a boxed bool; it is unboxed here.
                m_sendSuccessful = (bool)dataObject;
            }
            m_stateMachine.AsyncStateInput(inputID, dataObject);
        }

        private IFillEngine EngineFor(Request request)
        {
            // An engine is picked when its non-null Name equals the override. With engines "A" and
            // "B", an override "B" picks B, while a null or unknown override falls back to the
            // default engine.
            IFillEngine engine = m_engines.Find(e => e.Name != null && e.Name == request.EngineOverride);
            return engine ?? m_defaultEngine;
        }

        private static bool IsFatal(ResponseType type)
        {
            // Anything other than Success, Warning or Error is fatal, so a Timeout ends the script
            // but an Error only marks it failed.
            return type != ResponseType.Success && type != ResponseType.Warning && type != ResponseType.Error;
        }

        #region State machine actions

        public void ReportInitProgress()
        {
            // Shows how many engines are initialized out of all of them, e.g. 2 of 3.
            m_display.AtomicProgress("Initializing", m_engines.FindAll(e => e.IsInitialized).Count, m_engines.Count);
        }

        public void InitializeEngine()
        {
            InitNextEngine();
        }

        public void InitNextEngine()
        {
            // Only the first engine in list order that is not initialized is started; with none
            // left, nothing is sent.
            IFillEngine engine = m_engines.Find(e => !e.IsInitialized);
            if (engine != null)
            {
                engine.Initialize_A(EngineInput);
            }
        }

        public void ReportReadyStatus()
        {
            m_client.ProgSessionReady_A();
        }

        public void ReportSessionInitFailure()
        {
            m_client.SessionInitializeFailure_A(m_initFailure);
        }

        public void ShutdownEngine()
        {
            UninitNextEngine();
        }

        /// <summary>
        /// With no engine left open, the shutdown goes on at once.
        /// </summary>
        public void UninitNextEngine()
        {
            IFillEngine engine = m_engines.Find(e => e.IsInitialized);
            if (engine != null)
            {
                engine.Shutdown_A();
            }
            else
            {
                // With no engine open, this queues the same not-ready input an engine report
                // would, so shutdown still moves on.
                m_stateMachine.AsyncStateInput((int)PS_StateInput.PS_ENGINE_NOT_READY, null);
            }
        }

        public void UninitProgress()
        {
            m_display.AtomicProgress("Shutting down", m_engines.FindAll(e => !e.IsInitialized).Count, m_engines.Count);
        }

        public void ReportShutdown()
        {
            if (m_client != null)
            {
                m_client.ShutdownComplete_A();
            }
        }

        /// <summary>
        /// A script that stops before its end request has not completed, even with no failed response.
        /// </summary>
        public void ReportCompletion()
        {
            RequestResponse last = m_currentRequest == null ? null : m_currentRequest.RXdResponse;
            // An abort keeps its Aborted result even when the last response was fatal.
            if (!m_abortRequested && last != null && IsFatal(last.Type))
            {
                m_result = last.Type == ResponseType.Timeout ? ProgSessionCompleteResult.TimeoutFailure : ProgSessionCompleteResult.EngineFailure;
                m_resultInfo = m_currentRequest.DisplayName;
            }
            // The stored result itself is kept; only the reported one changes. For example, a
            // script ending on a Success response at a request other than Request.EndID reports
            // ScriptFailure.
            bool stopped = m_result == ProgSessionCompleteResult.ScriptComplete && !IsReqEndMarker();
            if (m_client != null)
            {
                m_client.ProgSessionComplete_A(stopped ? ProgSessionCompleteResult.ScriptFailure : m_result, m_resultInfo);
            }
        }

        /// <summary>
        /// A new script starts at its start request; after an abort the script goes on at its
        /// abort entry point, otherwise at the request the received response names.
        /// </summary>
        public void GetNextRequest()
        {
            // A pending start resets every per-script field. m_abortRequested then stays set until
            // the next start.
            if (m_startPending)
            {
                m_startPending = false;
                m_abortRequested = false;
                m_requestsDone = 0;
                m_result = ProgSessionCompleteResult.ScriptComplete;
                m_resultInfo = string.Empty;
                m_currentRequest = m_script.GetRequestByID(m_script.StartRequestID);
            }
            else if (!IsReqEndMarker())
            {
                // Once the end marker is reached, the current request is kept as it is.
                m_currentRequest = m_script.GetRequestByID(m_abortRequested ? m_script.AbortEntryPoint : m_currentRequest.RXdResponse.RequestID);
            }
        }

        public void ReportPreconditionFailure()
        {
            m_display.AddNotification(m_currentRequest.DisplayName);
        }

        public void GetConditionalNextRequest()
        {
            m_currentRequest = m_script.GetRequestByID(m_script.AbortEntryPoint);
        }

        public void SubmitCurrentRequest()
        {
            // The bar's maximum is one less than the script's request count, so a 10-request
            // script counts up to 9.
            m_display.AtomicProgress(m_currentRequest.DisplayName, m_requestsDone, m_script.NumberOfRequests - 1);
            EngineFor(m_currentRequest).SubmitRequest_A(m_currentRequest);
        }

        public void ActivateEngine()
        {
            EngineFor(m_currentRequest).Activate_A();
        }

        public void DeactivateEngine()
        {
            // Deactivates the first active engine found; it is meant for when an engine is active,
            // as IsAnEngineActive checks.
            m_engines.Find(e => e.IsActive).Deactivate_A();
        }

        /// <summary>
        /// An Error response fails the script but it goes on to the request that response names.
        /// </summary>
        public void ReportAdvance()
        {
            m_requestsDone++;
            m_display.AdvanceAtomic();
            RequestResponse response = m_currentRequest.RXdResponse;
            // After an abort, Error responses no longer replace the Aborted result.
            if (response.Type == ResponseType.Error && !m_abortRequested)
            {
                m_result = ProgSessionCompleteResult.ScriptFailure;
                m_resultInfo = response.Message;
            }
            // Warnings and errors that carry text are shown as notifications, while the result is
            // left unchanged for a Warning.
            if (response.Type != ResponseType.Success && !string.IsNullOrEmpty(response.Message))
            {
                m_display.AddNotification(response.Message);
            }
        }

        public void SettingAbortState()
        {
            // Setting the flag keeps later responses in ReportAdvance and ReportCompletion from
            // overwriting Aborted.
            m_abortRequested = true;
            m_result = ProgSessionCompleteResult.Aborted;
        }

        public void ReportSessionCommsLost()
        {
            // Reports EngineFailure directly, bypassing the stored result, and names the current
            // request when there is one.
            m_client.ProgSessionComplete_A(ProgSessionCompleteResult.EngineFailure,
                m_currentRequest == null ? string.Empty : m_currentRequest.DisplayName);
        }

        #endregion

        #region State machine predicates

        public bool AreAllEnginesInitialized()
        {
            return m_engines.TrueForAll(e => e.IsInitialized);
        }

        public bool AreAllEnginesShutdown()
        {
            return m_engines.TrueForAll(e => !e.IsInitialized);
        }

        public bool IsReqEndMarker()
        {
            // A null current request counts as the end, as does one whose ID is Request.EndID.
            return m_currentRequest == null || m_currentRequest.ID == Request.EndID;
        }

        public bool GetNextPreCondition()
        {
            return false;
        }

        public bool CheckPrecondition()
        {
            return true;
        }

        public bool IsReqEngineActive()
        {
            return EngineFor(m_currentRequest).IsActive;
        }

        public bool IsAnEngineActive()
        {
            return m_engines.Exists(e => e.IsActive);
        }

        public bool WasSendSuccessful()
        {
            return m_sendSuccessful;
        }

        public bool IsSessionStateFatal()
        {
            // Reads the response received for the current request, so it depends on one having
            // arrived.
            return IsFatal(m_currentRequest.RXdResponse.Type);
        }

        public bool IsMultiSession()
        {
            return m_isMultiSession;
        }

        #endregion
    }
}
