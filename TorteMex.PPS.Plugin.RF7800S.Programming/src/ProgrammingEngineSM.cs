/*
 * Drives a radio programming session as a state machine over a ProgrammingEngine host. The host's
 * methods are bundled into multicast action lists, and each state gets transitions keyed by a
 * StateInput value, some with a host check that chooses between two action/state pairs. Callers
 * feed events through AsyncStateInput, while states whose fields are named autoState carry a
 * single transition keyed by -1. InitializeActionLists has to run before InitializeStates, which
 * passes the already built lists into every Transition. The machine starts in Idle, and only
 * ShuttingDown and Initializing lead back to Idle.
 */
using System;
using System.Reflection;
using TorteMex.Utility.StateMachine;
using SM_ActionFunction = TorteMex.Utility.StateMachine.StateBase.SM_ActionFunction;

namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ProgrammingEngineSM : PPC_StateMachine<ProgrammingEngine>, IDisposable

    {
        #region Enums

        /// <summary>
        /// Values are 0 to 7 in declaration order, Program through FatalError. The aliases below
        /// add no new values, so ComPortOpenSuccess is 3 like InitComplete and selects the same
        /// transition. Because names share values, ToString on such a value may return either name.
        /// </summary>
        public enum StateInput
        {
            Program,
            Abort,
            SessionComplete,
            InitComplete,
            InitFailure,
            ShutdownComplete,
            TransformComplete,
            FatalError,
            // The names ProgrammingEngine sends, each the SM's own input.
            ProgramStart = Program,
            AbortCommandSent = Abort,
            ProgSessionComplete = SessionComplete,
            ComPortOpenSuccess = InitComplete,
            ComPortOpenFailure = InitFailure,
            ProgramFileTransformComplete = TransformComplete,
            TransformError = FatalError,
        };

        /// <summary>
        /// Casts to int for the base class overload. The transitions below are keyed by the same
        /// value widened to long, so FatalError arrives as 7 and matches the
        /// (long)StateInput.FatalError entries.
        /// </summary>
        public void AsyncStateInput(StateInput input, object dataObject)
        {
            AsyncStateInput((int)input, dataObject);
        }

        #endregion // Enums

        #region Internal Members

        /// <summary>
        /// Each action list is a multicast delegate whose targets run in the order they were
        /// combined with +=, so the order of the += lines in InitializeActionLists is the order of
        /// the host calls.
        /// </summary>
        private SM_ActionFunction m_alPrepareForProgramming;
        private SM_ActionFunction m_alBeginProgramming;
        private SM_ActionFunction m_alDisplayError;
        private SM_ActionFunction m_alRunCurentScript;
        private SM_ActionFunction m_alAbortSession;
        private SM_ActionFunction m_alShutdownSessionWithError;
        private SM_ActionFunction m_alConvertResults;
        private SM_ActionFunction m_alTransform;
        private SM_ActionFunction m_alRunCachedScript;
        private SM_ActionFunction m_alAbortTransform;
        private SM_ActionFunction m_alAbortTransformWithError;
        private SM_ActionFunction m_alGetAndRunCurrentScript;
        private SM_ActionFunction m_alShutdownSession;
        private SM_ActionFunction m_alCleanupSession;
        private SM_ActionFunction m_alProgDoneWithError;
        private SM_ActionFunction m_alProgDone;
        private SM_ActionFunction m_alProgrammedLastRadio;
        private SM_ActionFunction m_alProgramNextRadio;
        private SM_ActionFunction m_alRunResetScript;

        /// <summary>
        /// States named autoState carry only one transition, keyed by -1; the others have
        /// transitions keyed by StateInput values passed to AsyncStateInput.
        /// </summary>
        private StateBase m_stateIdle;
        private StateBase m_stateInitializing;
        private StateBase m_stateQuerying;
        private StateBase m_autoStateQueryingWasSuccessful;
        private StateBase m_autoStateIsTransformRequired;
        private StateBase m_stateTransforming;
        private StateBase m_stateProgramming;
        private StateBase m_autoStateProgrammingAnotherRadio;
        private StateBase m_stateAborting;
        private StateBase m_autoStateIsCleanupNeeded;
        private StateBase m_autoStateIsResetNeeded;
        private StateBase m_stateCleaningUp;
        private StateBase m_stateResetting;
        private StateBase m_stateShuttingDown;

        #endregion // Internal Members

        #region Initialization

        /// <summary>
        /// Passes the host and a fixed machine name to the base. The action lists and states are
        /// built by the overrides below, not here, and each of them reaches the host by casting
        /// m_stateMachineHost back to ProgrammingEngine.
        /// </summary>
        public ProgrammingEngineSM(ProgrammingEngine host)
            : base(host, "ProgrammingEngineSM")

        {

        }

        /// <summary>
        /// Fills every action list field that InitializeStates hands to a Transition, so it has to
        /// run first; otherwise those transitions would receive null lists. Like the other hooks,
        /// it throws once Disposed is true.
        /// </summary>
        protected override void InitializeActionLists()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }

            // Starting a run reports the session start before preparing communication, then loads
            // the queries and builds the programming context, in that order.
            m_alPrepareForProgramming = ((ProgrammingEngine)m_stateMachineHost).ReportStartProgrammingSession;
            m_alPrepareForProgramming += ((ProgrammingEngine)m_stateMachineHost).PrepareCommunicationForSpr;
            m_alPrepareForProgramming += ((ProgrammingEngine)m_stateMachineHost).GetQueries;
            m_alPrepareForProgramming += ((ProgrammingEngine)m_stateMachineHost).CreateProgrammingContext;

            m_alBeginProgramming = ((ProgrammingEngine)m_stateMachineHost).GetQueries;
            m_alBeginProgramming += ((ProgrammingEngine)m_stateMachineHost).RunCurrentScript;

            m_alRunCurentScript = ((ProgrammingEngine)m_stateMachineHost).RunCurrentScript;

            m_alConvertResults = ((ProgrammingEngine)this.m_stateMachineHost).ConvertQueryResults;
            m_alTransform = ((ProgrammingEngine)this.m_stateMachineHost).StartTransform;

            m_alGetAndRunCurrentScript = ((ProgrammingEngine)m_stateMachineHost).GetProgrammingScript;
            m_alGetAndRunCurrentScript += ((ProgrammingEngine)m_stateMachineHost).ReportStartProgram;
            m_alGetAndRunCurrentScript += ((ProgrammingEngine)m_stateMachineHost).RunCurrentScript;

            m_alRunCachedScript = ((ProgrammingEngine)m_stateMachineHost).PrepareScriptUsingCachedFill;
            m_alRunCachedScript += ((ProgrammingEngine)m_stateMachineHost).RunCurrentScript;

            // Normal end of a run: reports that the radio reset has begun, then cleans up the
            // session; used when ShuttingDown gets ShutdownComplete.
            m_alProgDone = ((ProgrammingEngine)m_stateMachineHost).ReportRadioResetHasBegun;
            m_alProgDone += ((ProgrammingEngine)m_stateMachineHost).CleanupProgSession;

            // Moves to the next radio: reports the finished one, selects the next, adds a log
            // partition, and only after SetNextRadioToProgram loads queries and runs the script.
            m_alProgramNextRadio = ((ProgrammingEngine)m_stateMachineHost).ReportProgramComplete;
            m_alProgramNextRadio += ((ProgrammingEngine)m_stateMachineHost).SetNextRadioToProgram;
            m_alProgramNextRadio += ((ProgrammingEngine)m_stateMachineHost).AddLogPartition;
            m_alProgramNextRadio += ((ProgrammingEngine)m_stateMachineHost).GetQueries;
            m_alProgramNextRadio += ((ProgrammingEngine)m_stateMachineHost).RunCurrentScript;

            m_alProgrammedLastRadio = ((ProgrammingEngine)m_stateMachineHost).ReportProgramComplete;

            m_alRunResetScript = ((ProgrammingEngine)m_stateMachineHost).GetResetScript;
            m_alRunResetScript += ((ProgrammingEngine)m_stateMachineHost).RunCurrentScript;


            m_alDisplayError = ((ProgrammingEngine)m_stateMachineHost).ReportError;

            m_alAbortTransform = ((ProgrammingEngine)this.m_stateMachineHost).AbortTransform;
            // ReportError is combined first in each WithError list, so the error is reported
            // before the transform is aborted or the session is shut down.
            m_alAbortTransformWithError = ((ProgrammingEngine)this.m_stateMachineHost).ReportError;
            m_alAbortTransformWithError += ((ProgrammingEngine)this.m_stateMachineHost).AbortTransform;
            m_alAbortTransformWithError += ((ProgrammingEngine)this.m_stateMachineHost).ShutdownProgSession;

            m_alAbortSession = ((ProgrammingEngine)m_stateMachineHost).AbortProgSession;

            m_alShutdownSessionWithError = ((ProgrammingEngine)m_stateMachineHost).ReportError;
            m_alShutdownSessionWithError += ((ProgrammingEngine)m_stateMachineHost).ShutdownProgSession;

            // Shuts down before ReportSuccess; m_alCleanupSession is the same shutdown without the
            // success report.
            m_alShutdownSession = ((ProgrammingEngine)this.m_stateMachineHost).ShutdownProgSession;
            m_alShutdownSession += ((ProgrammingEngine)this.m_stateMachineHost).ReportSuccess;

            m_alCleanupSession = ((ProgrammingEngine)this.m_stateMachineHost).ShutdownProgSession;

            m_alProgDoneWithError = ((ProgrammingEngine)this.m_stateMachineHost).ReportError;
            m_alProgDoneWithError += ((ProgrammingEngine)m_stateMachineHost).CleanupProgSession;
        }

        /// <summary>
        /// Builds the 14 states, wires every transition and leaves the machine in Idle. Trace of a
        /// two-radio run with no transform: Program passes AreRadiosToProgram and prepares the
        /// session, InitComplete runs the script into Querying, SessionComplete without comms loss
        /// converts results, the query check passes, the cached script runs in Programming, then
        /// SessionComplete reaches ProgrammingAnotherRadio, which returns to Querying for the
        /// second radio, and the second pass ends in IsResetNeeded.
        /// </summary>
        protected override void InitializeStates()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }

            m_stateIdle = new StateBase("PP_IDLE");
            m_stateInitializing = new StateBase("PP_INITIALIZING");
            m_stateQuerying = new StateBase("PP_QUERYING");
            m_autoStateQueryingWasSuccessful = new StateBase("PP_QUERYING_WAS_SUCCESSFUL");
            m_autoStateIsTransformRequired = new StateBase("PP_IS_TRANSFORM_REQUIRED");
            m_stateTransforming = new StateBase("PP_TRANSFORMING");
            m_stateProgramming = new StateBase("PP_PROGRAMMING");
            m_autoStateProgrammingAnotherRadio = new StateBase("PP_PROGRAMMING_ANOTHER_RADIO");
            m_stateShuttingDown = new StateBase("PP_SHUTTING_DOWN");
            m_stateAborting = new StateBase("PP_ABORTING");
            m_autoStateIsCleanupNeeded = new StateBase("PP_IS_CLEANUP_NEEDED");
            m_autoStateIsResetNeeded = new StateBase("PP_IS_RESET_NEEDED");
            m_stateCleaningUp = new StateBase("PP_CLEANUP");
            m_stateResetting = new StateBase("PP_RESET");

            // Only a check and one action/state pair are given here; Idle has no transition for
            // Abort or SessionComplete.
            m_stateIdle.AddTransition(
                new Transition((long)StateInput.Program, "ARE_RADIOS_TO_PROGRAM", ((ProgrammingEngine)m_stateMachineHost).AreRadiosToProgram,
                               m_alPrepareForProgramming, m_stateInitializing));
            // No next state is given for an error reported while idle.
            m_stateIdle.AddTransition(
                new Transition((long)StateInput.FatalError, "READY__FATAL_ERROR", null, m_alDisplayError, null));

            m_stateInitializing.AddTransition(
                new Transition((long)StateInput.InitComplete, "INITIALIZING__INIT_COMPLETE", null, m_alRunCurentScript, m_stateQuerying));
            m_stateInitializing.AddTransition(
                new Transition((long)StateInput.InitFailure, "INITIALIZING__INIT_FAILURE", null, m_alProgDoneWithError, m_stateIdle));
            m_stateInitializing.AddTransition(
                new Transition((long)StateInput.FatalError, "INITIALIZING__FATAL_ERROR", null, m_alProgDoneWithError, m_stateIdle));

            // Guarded transitions list two action/state pairs after the check. Here WasCommsLoss
            // pairs with reporting the error and shutting down, and the second pair converts the
            // query results and moves to the auto state that checks them.
            m_stateQuerying.AddTransition(
                new Transition((long)StateInput.SessionComplete, "QUERYING__SESSION_COMPLETE",
                               ((ProgrammingEngine)m_stateMachineHost).WasCommsLoss, m_alShutdownSessionWithError, m_stateShuttingDown, m_alConvertResults, m_autoStateQueryingWasSuccessful));
            m_stateQuerying.AddTransition(
                new Transition((long)StateInput.Abort, "QUERYING__ABORT", null, m_alAbortSession, m_stateAborting));
            m_stateQuerying.AddTransition(
                new Transition((long)StateInput.FatalError, "QUERYING__FATAL_ERROR", null, m_alShutdownSessionWithError, m_stateShuttingDown));


            // -1 matches no StateInput value, so no AsyncStateInput call selects this transition,
            // the only one this state has. Success goes on to the transform check with no action;
            // failure reports the error and shuts down.
            m_autoStateQueryingWasSuccessful.AddTransition(
                new Transition(-1, "QUERYING_WAS_SUCCESSFUL",
                               ((ProgrammingEngine)m_stateMachineHost).WasQueryingSuccessful, null, m_autoStateIsTransformRequired, m_alShutdownSessionWithError, m_stateShuttingDown));

            // Either a transform is started and Transforming waits for TransformComplete, or the
            // script is prepared from the cached fill and run at once in Programming.
            m_autoStateIsTransformRequired.AddTransition(
                new Transition(-1, "IS_TRANSFORM_REQUIRED",
                               ((ProgrammingEngine)m_stateMachineHost).IsTransformRequired, m_alTransform, m_stateTransforming, m_alRunCachedScript, m_stateProgramming));


            m_stateTransforming.AddTransition(
                new Transition((long)StateInput.Abort, "TRANSFORMING__ABORT", null, m_alAbortTransform, m_stateAborting));
            m_stateTransforming.AddTransition(
                new Transition((long)StateInput.FatalError, "TRANSFORMING__FATAL_ERROR", null, m_alAbortTransformWithError, m_stateShuttingDown));
            // TransformComplete alone is not success: WasTransformSuccessful picks between
            // fetching, announcing and running the programming script, or reporting the error,
            // aborting the transform and shutting down.
            m_stateTransforming.AddTransition(
                new Transition((long)StateInput.TransformComplete, "TRANSFORMING__TRANSFORM_COMPLETE",
                               ((ProgrammingEngine)m_stateMachineHost).WasTransformSuccessful, m_alGetAndRunCurrentScript, m_stateProgramming, m_alAbortTransformWithError, m_stateShuttingDown));


            // Abort calls AbortProgSession and leaves the shutdown to whatever input Aborting
            // receives next.
            m_stateProgramming.AddTransition(
                new Transition((long)StateInput.Abort, "PROGRAMMING__ABORT", null, m_alAbortSession, m_stateAborting));
            m_stateProgramming.AddTransition(
                new Transition((long)StateInput.FatalError, "PROGRAMMING__FATAL_ERROR", null, m_alDisplayError, m_autoStateIsCleanupNeeded));
            // After a radio finishes without comms loss no action runs here; the next-radio check
            // chooses what happens.
            m_stateProgramming.AddTransition(
                new Transition((long)StateInput.SessionComplete, "PROGRAMMING__SESSION_COMPLETE",
                               ((ProgrammingEngine)m_stateMachineHost).WasCommsLoss, m_alDisplayError, m_autoStateIsCleanupNeeded, null, m_autoStateProgrammingAnotherRadio));

            // Either sets up the next radio and returns to Querying, so each radio goes through
            // the query, transform check and programming cycle again, or reports the last radio
            // complete and checks for a reset.
            m_autoStateProgrammingAnotherRadio.AddTransition(
                new Transition(-1, "PROGRAMMING_ANOTHER_RADIO",
                               ((ProgrammingEngine)m_stateMachineHost).IsAnotherRadioToProgram, m_alProgramNextRadio, m_stateQuerying, m_alProgrammedLastRadio, m_autoStateIsResetNeeded));

            // Reset only happens once the last radio is done. If no reset is needed, the session
            // shuts down and goes straight to ShuttingDown.
            m_autoStateIsResetNeeded.AddTransition(
                new Transition(-1, "IS_RESET_NEEDED",
                               ((ProgrammingEngine)m_stateMachineHost).IsResetNeeded, m_alRunResetScript, m_stateResetting, m_alShutdownSession, m_stateShuttingDown));


            // An abort during the reset shuts down through the list that also calls ReportSuccess,
            // unlike a fatal error or comms loss here.
            m_stateResetting.AddTransition(
                new Transition((long)StateInput.Abort, "RESETTING__ABORT", null, m_alShutdownSession, m_stateShuttingDown));
            m_stateResetting.AddTransition(
                new Transition((long)StateInput.FatalError, "RESETTING__FATAL_ERROR", null, m_alShutdownSessionWithError, m_stateShuttingDown));
            m_stateResetting.AddTransition(
                new Transition((long)StateInput.SessionComplete, "RESETTING__SESSION_COMPLETE",
                               ((ProgrammingEngine)m_stateMachineHost).WasCommsLoss, m_alShutdownSessionWithError, m_stateShuttingDown, m_alShutdownSession, m_stateShuttingDown));


            // A fatal error while shutting down still ends the run and returns to Idle, with the
            // error reported before CleanupProgSession.
            m_stateShuttingDown.AddTransition(
                new Transition((long)StateInput.ShutdownComplete, "SHUTTING_DOWN__SHUTDOWN_COMPLETE", null, m_alProgDone, m_stateIdle));
            m_stateShuttingDown.AddTransition(
                new Transition((long)StateInput.FatalError, "SHUTTING_DOWN__FATAL_ERROR", null, m_alProgDoneWithError, m_stateIdle));


            // Aborting only waits for the aborted work to stop. An error leads on to the cleanup
            // check; a plain abort shuts down with the end of the run reported, as before, so the
            // dialog leaves programming.
            m_stateAborting.AddTransition(
                new Transition((long)StateInput.Abort, "ABORTING__ABORT", null, m_alShutdownSession, m_stateShuttingDown));
            // In Aborting, TransformComplete is not checked for success; it shuts down just like a
            // second Abort.
            m_stateAborting.AddTransition(
                new Transition((long)StateInput.TransformComplete, "ABORTING__TRANSFORM_COMPLETE", null, m_alShutdownSession, m_stateShuttingDown));
            m_stateAborting.AddTransition(
                new Transition((long)StateInput.FatalError, "ABORTING__FATAL_ERROR", null, m_alDisplayError, m_autoStateIsCleanupNeeded));
            // Comms loss while aborting is reported as an error and goes through the cleanup
            // check; otherwise the session shuts down with a success report.
            m_stateAborting.AddTransition(
                new Transition((long)StateInput.SessionComplete, "ABORTING__SESSION_COMPLETE",
                               ((ProgrammingEngine)m_stateMachineHost).WasCommsLoss, m_alDisplayError, m_autoStateIsCleanupNeeded, m_alShutdownSession, m_stateShuttingDown));


            // Reached after an error was reported: the session shuts down without a success report.
            m_autoStateIsCleanupNeeded.AddTransition(
                new Transition(-1, "IS_CLEANUP_NEEDED", null, m_alCleanupSession, m_stateShuttingDown));


            // CleaningUp handles Abort and FatalError alike, both reporting an error before
            // shutting down; SessionComplete uses the same comms-loss check as Resetting.
            m_stateCleaningUp.AddTransition(
                new Transition((long)StateInput.Abort, "CLEANING_UP__ABORT", null, m_alShutdownSessionWithError, m_stateShuttingDown));
            m_stateCleaningUp.AddTransition(
                new Transition((long)StateInput.FatalError, "CLEANING_UP__FATAL_ERROR", null, m_alShutdownSessionWithError, m_stateShuttingDown));
            m_stateCleaningUp.AddTransition(
                new Transition((long)StateInput.SessionComplete, "CLEANING_UP__SESSION_COMPLETE",
                               ((ProgrammingEngine)m_stateMachineHost).WasCommsLoss, m_alShutdownSessionWithError, m_stateShuttingDown, m_alShutdownSession, m_stateShuttingDown));


            // Set after all transitions are added, so the machine starts in Idle, where Program is
            // the input that begins a run.
            m_currentState = m_stateIdle;
        }




        /// <summary>
        /// Drops the 19 action list references; the host methods they point to are untouched.
        /// </summary>
        protected override void DisposeActionLists()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }

            m_alPrepareForProgramming = null;
            m_alBeginProgramming = null;
            m_alDisplayError = null;
            m_alRunCurentScript = null;
            m_alAbortSession = null;
            m_alShutdownSessionWithError = null;
            m_alConvertResults = null;
            m_alTransform = null;
            m_alRunCachedScript = null;
            m_alAbortTransform = null;
            m_alAbortTransformWithError = null;
            m_alGetAndRunCurrentScript = null;
            m_alShutdownSession = null;
            m_alCleanupSession = null;
            m_alProgDoneWithError = null;
            m_alProgDone = null;
            m_alProgramNextRadio = null;
            m_alProgrammedLastRadio = null;
            m_alRunResetScript = null;
        }



        /// <summary>
        /// Disposes and clears each of the 14 states built in InitializeStates; as with the other
        /// hooks, it throws once Disposed is true.
        /// </summary>
        protected override void DisposeStates()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }

            m_stateIdle.Dispose();
            m_stateIdle = null;

            m_stateInitializing.Dispose();
            m_stateInitializing = null;

            m_stateQuerying.Dispose();
            m_stateQuerying = null;

            m_autoStateQueryingWasSuccessful.Dispose();
            m_autoStateQueryingWasSuccessful = null;

            m_autoStateIsTransformRequired.Dispose();
            m_autoStateIsTransformRequired = null;

            m_stateTransforming.Dispose();
            m_stateTransforming = null;

            m_stateProgramming.Dispose();
            m_stateProgramming = null;

            m_autoStateProgrammingAnotherRadio.Dispose();
            m_autoStateProgrammingAnotherRadio = null;

            m_stateAborting.Dispose();
            m_stateAborting = null;

            m_autoStateIsCleanupNeeded.Dispose();
            m_autoStateIsCleanupNeeded = null;

            m_autoStateIsResetNeeded.Dispose();
            m_autoStateIsResetNeeded = null;

            m_stateCleaningUp.Dispose();
            m_stateCleaningUp = null;

            m_stateResetting.Dispose();
            m_stateResetting = null;

            m_stateShuttingDown.Dispose();
            m_stateShuttingDown = null;
        }

        #endregion // Initialization

        #region IDisposable

        /// <summary>
        /// Guards every initialization and disposal hook above; Dispose sets it to true only as its
        /// last step.
        /// </summary>
        public bool Disposed { get; set; }

        /// <summary>
        /// A second call does nothing. Disposed is set only after base.Dispose returns, so any
        /// override reached during that call still sees false and does not throw
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            //If we've been disposed, we don't have to do anything
            if (!Disposed)
            {
                base.Dispose();
                GC.SuppressFinalize(this);
                Disposed = true;
            }

        }

        #endregion IDisposable
    }
}
