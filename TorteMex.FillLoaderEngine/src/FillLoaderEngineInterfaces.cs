using System;
using System.Collections.Generic;
using TorteMex.Utility.StateMachine;

namespace TorteMex.FillLoaderEngine
{
    /// <summary>
    /// A graph of requests, entered at StartRequestID and left at the end request (Request.EndID).
    /// </summary>
    public interface IFillScript
    {
        int StartRequestID { get; set; }

        int AbortEntryPoint { get; set; }

        int NumberOfRequests { get; }

        Request GetRequestByID(int nReqID);

        Request GetRequestByCommandText(string command);

        IEnumerator<KeyValuePair<int, Request>> GetEnumerator();
    }

    /// <summary>
    /// Sends requests to one radio through its protocol and matches the replies against the
    /// request's responses. Each step is reported to the programming session as a
    /// ProgSessionStateMachine.PS_StateInput through the delegate given to Initialize_A.
    /// </summary>
    public interface IFillEngine : IDisposable
    {
        string Name { get; set; }

        bool IsInitialized { get; }

        bool IsActive { get; }

        void Initialize_A(StateBase.SM_StateInputDelegate sessionInput);

        void Shutdown_A();

        void Activate_A();

        void Deactivate_A();

        void SubmitRequest_A(Request request);
    }

    /// <summary>
    /// Turns the text of a request into the radio's messages on a transport, and the radio's
    /// messages back into reply text for its status client.
    /// </summary>
    public interface IFillProtocol : IDisposable
    {
        ITransportStatus StatusClient { get; set; }

        void Open_A();

        void Close_A();

        /// <summary>
        /// Sends the command; returns whether it went out completely within timeout milliseconds.
        /// </summary>
        bool Send(string command, int timeout);

        long GetAdjustedTimeout(int initialTimeout);
    }

    /// <summary>
    /// Runs fill scripts on a set of fill engines.
    /// </summary>
    public interface IProgrammingSession : IDisposable
    {
        void Initialize_A(IProgSessionStatus client);

        void StartMultiSession_A(IFillScript script);

        void Abort_A();

        void Shutdown_A();
    }

    /// <summary>
    /// What a programming session reports to its client.
    /// </summary>
    public interface IProgSessionStatus
    {
        void ProgSessionReady();

        void ProgSessionReady_A();

        void ProgSessionComplete(ProgSessionCompleteResult result, string info);

        void ProgSessionComplete_A(ProgSessionCompleteResult result, string info);

        void ShutdownComplete();

        void ShutdownComplete_A();

        void SessionInitializeFailure(EngineInitFailure reason);

        void SessionInitializeFailure_A(EngineInitFailure reason);

        void FatalError(string infoText);

        void FatalError_A(string infoText);
    }

    /// <summary>
    /// Where a programming session shows its progress and notes.
    /// </summary>
    public interface IStatusDisplay
    {
        void StartWaitCursor();

        void KillWaitCursor();

        void OverallProgress(string status, long overallValue, long overallMax);

        void EnableAbortButton(bool enable);

        void AtomicProgress(string status, long value, long max);

        void AdvanceOverall();

        void AdvanceAtomic();

        void AppFatalError(string strError);

        void AddNotification(string strNote);

        void ClearNotifications();

        void RemoveNotification(string messageToRemove);
    }

    /// <summary>
    /// What an RPAPlan reports while it loads.
    /// </summary>
    public interface IRPAPlanStatus
    {
        void PlanBusy();

        void PlanProgress(int value, int max);

        void PlanReady();

        void PlanNotReady(PlanFailureType failure);
    }
}
