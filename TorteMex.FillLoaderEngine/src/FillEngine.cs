/*
 * Requests come in through SubmitRequest_A and the protocol's reports through the _A methods of
 * ITransportStatus, and each is queued on the AsyncCaller. Reply accumulation, matching, timeouts
 * and link loss therefore never overlap. They share the waiting request, its reply text and its
 * receive timer. Each step reaches the session through Post, which does nothing until Initialize_A
 * has stored the session's delegate.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TorteMex.Utility.Log;
using TorteMex.Utility.StateMachine;
using TorteMex.Utility.Threading;

using PS_StateInput = TorteMex.FillLoaderEngine.ProgSessionStateMachine.PS_StateInput;

namespace TorteMex.FillLoaderEngine
{
    /// <summary>
    /// Sends one request at a time through its protocol and matches the reply text against the
    /// request's responses in their order; the first whose expression matches answers the
    /// request. When the receive timeout passes, the text received so far (maybe none) is matched
    /// once more, and a request that nothing answers gets a Timeout response. The engine's work and
    /// the protocol's reports run one after another on its own AsyncCaller.
    /// </summary>
    public class FillEngine : IFillEngine, ITransportStatus
    {
        private readonly IFillProtocol m_protocol;
        private readonly AsyncCaller m_asyncCaller;
        /// <summary>
        /// Null until Initialize_A, so inputs posted before it are dropped.
        /// </summary>
        private StateBase.SM_StateInputDelegate m_sessionInput;
        /// <summary>
        /// The request awaiting a reply, or null. Null makes ReceivedData drop data and makes a
        /// late receive timer do nothing.
        /// </summary>
        private Request m_request;
        /// <summary>
        /// Holds the whole reply so far, not just the latest chunk, so an expression can match text
        /// split across several reports.
        /// </summary>
        private readonly StringBuilder m_replyText = new StringBuilder();
        private Timer m_receiveTimer;
        /// <summary>
        /// Both flags are written from callers' threads and from the AsyncCaller's thread, hence
        /// volatile.
        /// </summary>
        private volatile bool m_isInitialized;
        private volatile bool m_isActive;
        private ILogProvider m_applicationLog = LogProvider.LogProviderSingleton;

        public FillEngine(IFillProtocol protocol)
        {
            m_protocol = protocol;
            // From here on the protocol reports to this engine's ITransportStatus methods.
            m_protocol.StatusClient = this;
            // ReportFatality, handed to the AsyncCaller here, leads into FatalError and drops the
            // stack text.
            m_asyncCaller = new AsyncCaller("FillEngine", ReportFatality);
        }

        public string Name { get; set; }

        public bool IsInitialized
        {
            get { return m_isInitialized; }
        }

        public bool IsActive
        {
            get { return m_isActive; }
        }

        public void Initialize_A(StateBase.SM_StateInputDelegate sessionInput)
        {
            m_sessionInput = sessionInput;
            m_protocol.Open_A();
        }

        public void Shutdown_A()
        {
            // IsInitialized stays true until the protocol reports ShutdownComplete.
            m_isActive = false;
            m_protocol.Close_A();
        }

        public void Activate_A()
        {
            // Posted directly on the caller's thread, not through the AsyncCaller.
            m_isActive = true;
            Post(PS_StateInput.PS_ENGINE_ACTIVE, this);
        }

        public void Deactivate_A()
        {
            m_isActive = false;
            Post(PS_StateInput.PS_ENGINE_NOT_ACTIVE, this);
        }

        public void SubmitRequest_A(Request request)
        {
            m_asyncCaller.AddInvocation(SubmitRequest, new AsyncInput(request));
        }

        private void SubmitRequest(AsyncInput ai)
        {
            Request request = (Request)ai[0];
            m_applicationLog.AppendLineToLog(string.Format("FillEngine [{0}] request {1}", Name, request.ID));
            // Cleared before sending so the previous request's text and result cannot answer this
            // one.
            m_replyText.Length = 0;
            request.RXdResponse = null;

            bool sent;
            try
            {
                // The protocol adjusts the timeout and returns a long, which is narrowed to int
                // for Send.
                sent = m_protocol.Send(request.Command, (int)m_protocol.GetAdjustedTimeout(request.SendTimeout));
            }
            catch (Exception ex)
            {
                m_applicationLog.AppendLineToLog(ex.Message);
                sent = false;
            }
            // Reported either way. When sending fails, no request waits and no timer starts, so no
            // PS_REQUEST_RESULT follows.
            Post(PS_StateInput.PS_REQUEST_SENT_COMPLETE, sent);
            if (sent)
            {
                // Data reports are queued behind this invocation, so data that arrives during Send
                // is handled after m_request is set.
                m_request = request;
                // A one-shot timer, since the period is Infinite. Its state is the request itself,
                // so a late firing can be recognised.
                m_receiveTimer = new Timer(ReceiveTimerElapsed, request, m_protocol.GetAdjustedTimeout(request.ReceiveTimeout), Timeout.Infinite);
            }
        }

        private void ReceiveTimerElapsed(object request)
        {
            // Runs on a timer thread, so the timeout is queued rather than handled here, where it
            // could race with reply handling.
            m_asyncCaller.AddInvocation(ReceiveTimeout, new AsyncInput(request));
        }

        private void ReceiveTimeout(AsyncInput ai)
        {
            // Compared by reference. If request 5 was already answered and request 6 now waits,
            // the timer for 5 sees a different request and does nothing.
            if (ai[0] == m_request && !MatchReply(true))
            {
                Answer(new RequestResponse(Request.EndID, string.Empty, ResponseType.Timeout, string.Empty));
            }
        }

        /// <summary>
        /// An empty reply is matched only once no more is awaited.
        /// </summary>
        private bool MatchReply(bool final)
        {
            string text = m_replyText.ToString();
            // Called with final false on every data chunk, so empty text waits rather than
            // matching a pattern such as ".*" too early.
            if (text.Length == 0 && !final)
            {
                return false;
            }
            // Responses are tried in list order, so an earlier, looser expression takes precedence
            // over a later one.
            foreach (RequestResponse response in m_request.Responses)
            {
                if (Regex.IsMatch(text, response.ExpectedResponse))
                {
                    // A copy is made so that setting ResponseText in Answer leaves the script's
                    // own response untouched.
                    Answer(new RequestResponse(response.RequestID, response.ExpectedResponse, response.Type, response.Message));
                    return true;
                }
            }
            return false;
        }

        private void Answer(RequestResponse response)
        {
            Request request = m_request;
            // Cleared before posting, so any data that arrives afterwards is dropped rather than
            // appended to the next reply.
            m_request = null;
            m_receiveTimer.Dispose();
            response.ResponseText = m_replyText.ToString();
            request.RXdResponse = response;
            m_applicationLog.AppendLineToLog(string.Format("FillEngine [{0}] request {1}: {2}", Name, request.ID, response.Type));
            Post(PS_StateInput.PS_REQUEST_RESULT, request);
        }

        private void Post(PS_StateInput input, object data)
        {
            if (m_sessionInput != null)
            {
                m_sessionInput((int)input, data);
            }
        }

        public void ReportFatality(string msg, string stack)
        {
            FatalError(msg);
        }

        #region ITransportStatus Members

        public void TransportReady(string remoteAddr)
        {
            m_isInitialized = true;
            Post(PS_StateInput.PS_ENGINE_READY, this);
        }

        public void TransportNotReady(EngineInitFailure reason, string infoText)
        {
            m_applicationLog.AppendLineToLog(string.Format("FillEngine [{0}] not ready: {1} {2}", Name, reason, infoText));
            Post(PS_StateInput.PS_ENGINE_NOT_READY, reason);
        }

        /// <summary>
        /// A request that allows a lost link takes it as the end of its reply.
        /// </summary>
        public void FatalError(string infoText)
        {
            m_applicationLog.AppendLineToLog(string.Format("FillEngine [{0}] fatal error: {1}", Name, infoText));
            // If nothing matches the text received so far, the request falls through to a
            // CommsLost answer.
            if (m_request != null && m_request.CommsLossIsOKForThisRequest && MatchReply(true))
            {
                return;
            }
            if (m_request != null)
            {
                Answer(new RequestResponse(Request.EndID, string.Empty, ResponseType.CommsLost, infoText));
                return;
            }
            // With no request waiting, the loss is reported against the engine instead.
            Post(PS_StateInput.PS_ENGINE_COMMS_LOST, this);
        }

        public void ReceivedData(byte[] dataIn, int dataLength)
        {
            if (m_request == null)
            {
                m_applicationLog.AppendLineToLog(string.Format("FillEngine [{0}] unexpected data dropped", Name));
                return;
            }
            m_replyText.Append(Encoding.UTF8.GetString(dataIn, 0, dataLength));
            // When nothing matches, the request keeps waiting for more data or for its timer.
            MatchReply(false);
        }

        public void ShutdownComplete()
        {
            m_isInitialized = false;
            m_isActive = false;
            // A waiting request is dropped without a result. If its timer fires later, it finds
            // m_request null and does nothing.
            m_request = null;
            Post(PS_StateInput.PS_ENGINE_NOT_READY, EngineInitFailure.WasShutdown);
        }

        public void TransportReady_A(string remoteAddr)
        {
            // Every _A method queues its work, so the reports are handled in arrival order on the
            // AsyncCaller.
            m_asyncCaller.AddInvocation(ai => TransportReady((string)ai[0]), new AsyncInput(remoteAddr));
        }

        public void TransportNotReady_A(EngineInitFailure reason, string infoText)
        {
            m_asyncCaller.AddInvocation(ai => TransportNotReady((EngineInitFailure)ai[0], (string)ai[1]), new AsyncInput(reason, infoText));
        }

        public void FatalError_A(string infoText)
        {
            m_asyncCaller.AddInvocation(ai => FatalError((string)ai[0]), new AsyncInput(infoText));
        }

        public void ReceivedData_A(byte[] dataIn, int dataLength)
        {
            m_asyncCaller.AddInvocation(ai => ReceivedData((byte[])ai[0], (int)ai[1]), new AsyncInput(dataIn, dataLength));
        }

        public void ShutdownComplete_A()
        {
            m_asyncCaller.AddInvocation(ai => ShutdownComplete(), new AsyncInput());
        }

        #endregion

        /// <summary>
        /// Reports that arrive afterwards are dropped by the closed AsyncCaller.
        /// </summary>
        public void Dispose()
        {
            // The caller is closed first, so a timer that fires during disposal cannot queue more
            // work.
            m_asyncCaller.Close();
            if (m_receiveTimer != null)
            {
                m_receiveTimer.Dispose();
            }
        }
    }
}
