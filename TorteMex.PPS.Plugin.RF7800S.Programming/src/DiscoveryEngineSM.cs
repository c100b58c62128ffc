/*
 * Defines the discovery state machine that a DiscoveryEngine host drives. It builds named action
 * lists from host methods, wires them into six states keyed by StateInput values, and starts in
 * idle. When AreRadiosToIdentify holds, an identify request runs PrepareToGetRadioInfo and moves
 * to initializing. A completed init runs the current script and enters identifying radios. Session
 * completion then goes to shutting down, either extracting and reporting identifications or
 * reporting a comms-loss error, and ShutdownComplete cleans up, marks programming done and returns
 * to idle. InitializeActionLists must fill the delegate fields before InitializeStates reads them,
 * and both throw once Disposed is set, as do the disposal overrides.
 */
using TorteMex.Utility.StateMachine;

namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DiscoveryEngineSM :
        PPC_StateMachine<DiscoveryEngine>, System.IDisposable
    {
        /// <summary>
        /// Each action list is a multicast delegate: host methods added with += run in the order
        /// they were added when the list is invoked.
        /// </summary>
        private StateBase.SM_ActionFunction m_alPrepareToGetRadioInfo;
        private StateBase.SM_ActionFunction m_alExtractRadioInfo;
        private StateBase.SM_ActionFunction m_alDisplayError;
        private StateBase.SM_ActionFunction m_alRunCurentScript;
        private StateBase.SM_ActionFunction m_alShutdownSession;
        private StateBase.SM_ActionFunction m_alShutdownSessionWithError;
        private StateBase.SM_ActionFunction m_alSessionDone;
        private StateBase.SM_ActionFunction m_alSessionDoneWithError;

        /// <summary>
        /// Each state is created in InitializeStates, referenced as a transition target, and
        /// disposed and nulled in DisposeStates.
        /// </summary>
        private StateBase m_stateIdle;
        private StateBase m_stateInitializing;
        private StateBase m_stateIdentifyingRadios;
        private StateBase m_stateAborting;
        private StateBase m_stateCleaningUp;
        private StateBase m_stateShuttingDown;

        /// <summary>
        /// Set only at the end of Dispose. Every override below throws ObjectDisposedException once
        /// it is true, while Dispose itself just returns.
        /// </summary>
        public bool Disposed { get; set; }

        /// <summary>
        /// The host and a fixed name are handed to the base constructor; nothing else is set up
        /// here.
        /// </summary>
        public DiscoveryEngineSM(DiscoveryEngine host)
            : base(host, "DiscoveryEngine_SM")
        {

        }

        /// <summary>
        /// Builds the eight action lists from host methods. Order inside each list is its run
        /// order, so each error variant reports the error first and calls SetProgrammingDone last.
        /// </summary>
        protected override void InitializeActionLists()
        {
            if (Disposed)
            {
                throw new System.ObjectDisposedException(ToString());
            }

            #region init m_alPrepareToGetRadioInfo
            m_alPrepareToGetRadioInfo = m_stateMachineHost.PrepareToGetRadioInfo;

            #endregion

            #region init m_alExtractRadioInfo

            // Run order on a normal session end is ExtractIdentifications, then
            // ShutdownProgSession, then ReportRadioInfoReceived, so identifications are taken
            // before the session is shut down and reported after it.
            m_alExtractRadioInfo = m_stateMachineHost.ExtractIdentifications;

            // Shut down the programming session that was running in orer to extract the radio info
            m_alExtractRadioInfo += m_stateMachineHost.ShutdownProgSession;

            // Fire the ProgressChanged event while the programming session is running
            // Fire the IdentificationReceived event when the programming session is finished
            m_alExtractRadioInfo += m_stateMachineHost.ReportRadioInfoReceived;

            #endregion

            #region init m_alDisplayError

            // Append the actinos to report the error
            m_alDisplayError = m_stateMachineHost.ReportError;

            // SetProgrammingDone runs only after ReportError has run.
            m_alDisplayError += m_stateMachineHost.SetProgrammingDone;
            #endregion

            #region init m_alRunCurentScript
            m_alRunCurentScript = m_stateMachineHost.RunCurrentScript;
            #endregion

            #region init m_alShutdownSessionWithError

            // Append the actinos to report the error
            m_alShutdownSessionWithError = m_stateMachineHost.ReportError;

            // Three steps in this order: report the error, shut the session down, then mark
            // programming done.
            m_alShutdownSessionWithError += m_stateMachineHost.ShutdownProgSession;

            m_alShutdownSessionWithError += m_stateMachineHost.SetProgrammingDone;
            #endregion

            #region init m_alShutdownSession

            m_alShutdownSession = m_stateMachineHost.ShutdownProgSession;
            #endregion

            #region init m_alSessionDoneWithError

            // Append the actinos to report the error
            m_alSessionDoneWithError = m_stateMachineHost.ReportError;

            // Same error reporting as the list above, but it cleans up the session instead of
            // shutting it down. Every transition using this list goes straight to idle.
            m_alSessionDoneWithError += m_stateMachineHost.CleanupProgSession;

            m_alSessionDoneWithError += m_stateMachineHost.SetProgrammingDone;
            #endregion

            #region init m_alSessionDone

            // Runs on ShutdownComplete just before the return to idle: CleanupProgSession first,
            // then SetProgrammingDone.
            m_alSessionDone = m_stateMachineHost.CleanupProgSession;

            // May be able to call the status callbacks before cleanup are complete.
            m_alSessionDone += m_stateMachineHost.SetProgrammingDone;
            #endregion
        }

        /// <summary>
        /// Creates the six states and adds their transitions. Each Transition gets an input, a name
        /// and an optional condition, then the action and next state for when the condition holds,
        /// then an else action and else state. The action-list fields are read right here, so
        /// InitializeActionLists must already have run; each Transition gets the delegate its field
        /// holds at this moment, and reassigning the field later does not change that Transition.
        /// </summary>
        protected override void InitializeStates()
        {
            if (Disposed)
            {
                throw new System.ObjectDisposedException(ToString());
            }

            m_stateIdle = new StateBase("PP_IDLE");
            m_stateInitializing = new StateBase("PP_INITIALIZING");
            m_stateIdentifyingRadios = new StateBase("PP_IDENTIFYING_RADIOS");
            m_stateShuttingDown = new StateBase("PP_SHUTTING_DOWN");
            m_stateCleaningUp = new StateBase("PP_CLEANUP");
            m_stateAborting = new StateBase("PP_ABORTING");

            #region state_IDLE

            // When AreRadiosToIdentify holds, PrepareToGetRadioInfo runs and the machine moves to
            // initializing; the else action and else state are null.
            m_stateIdle.AddTransition(new Transition(
                (long)StateInput.IdentifyRadios, "IDLE__IDENTIFY_RADIOS",
                m_stateMachineHost.AreRadiosToIdentify,              // condition to be checked
                m_alPrepareToGetRadioInfo,
                m_stateInitializing,
                null,
                null));

            // A fatal error in idle reports the error and calls SetProgrammingDone; no next state
            // is given.
            m_stateIdle.AddTransition(new Transition(
                (long)StateInput.FatalError, "IDLE__FATAL_ERROR",
                null,                              // condition to be checked
                m_alDisplayError,                  // action to run
                null,
                null,
                null));
            #endregion

            #region state_INITIALIZING

            // Both branches of IsIdentifyingSprs run RunCurrentScript and lead to identifying
            // radios, so the condition's result does not change the outcome.
            m_stateInitializing.AddTransition(new Transition(
                (long)StateInput.InitComplete, "INITIALIZING__INIT_COMPLETE",
                m_stateMachineHost.IsIdentifyingSprs,              // condition to be checked
                m_alRunCurentScript,
                m_stateIdentifyingRadios,
                m_alRunCurentScript,
                m_stateIdentifyingRadios));
            
            // An init failure reports the error, cleans up the session, marks programming done and
            // returns to idle without passing through shutting down.
            m_stateInitializing.AddTransition(new Transition(
                (long)StateInput.InitFailure, "INITIALIZING__INIT_FAILURE",
                null,                              // condition to be checked
                m_alSessionDoneWithError,
                m_stateIdle,
                null,
                null));

            m_stateInitializing.AddTransition(new Transition(
                (long)StateInput.FatalError, "INITIALIZING__FATAL_ERROR",
                null,                              // condition to be checked
                m_alSessionDoneWithError,          // action to run
                m_stateIdle,                       // next state
                null,
                null));

            #endregion

            #region state_IDENTIFYING_RADIOS

            // On comms loss the error is reported and the session shut down; otherwise
            // identifications are extracted, the session shut down and the result reported. Either
            // way the next state is shutting down, which waits for ShutdownComplete.
            m_stateIdentifyingRadios.AddTransition(new Transition(
                (long)StateInput.SessionComplete, "IDENTIFYING_RADIOS__SESSION_COMPLETE",
                m_stateMachineHost.WasCommsLoss,              // condition to be checked
                m_alShutdownSessionWithError,
                m_stateShuttingDown,
                m_alExtractRadioInfo,
                m_stateShuttingDown));

            // Reports the error and calls SetProgrammingDone with no next state given; this action
            // list has no shutdown or cleanup step.
            m_stateIdentifyingRadios.AddTransition(new Transition(
                (long)StateInput.FatalError, "IDENTIFYING_RADIOS__FATAL_ERROR",
                null,                              // condition to be checked
                m_alDisplayError,                  // action to run
                null,
                null,
                null));
            #endregion

            #region state_SHUTTING_DOWN

            // Last step of a run: cleanup plus SetProgrammingDone, then back to idle, where a new
            // IdentifyRadios input has a transition again.
            m_stateShuttingDown.AddTransition(new Transition(
                (long)StateInput.ShutdownComplete, "SHUTTING_DOWN__SHUTDOWN_COMPLETE",
                null,              // condition to be checked
                m_alSessionDone,
                m_stateIdle,
                null,
                null));

            m_stateShuttingDown.AddTransition(new Transition(
                (long)StateInput.FatalError, "SHUTTING_DOWN__FATAL_ERROR",
                null,                              // condition to be checked
                m_alSessionDoneWithError,          // action to run
                m_stateIdle,                       // next state
                null,
                null));
            #endregion

            #region state_CLEANING_UP

            // Cleaning up answers Abort, FatalError and SessionComplete, and each leads to
            // shutting down with ShutdownProgSession in its action list.
            m_stateCleaningUp.AddTransition(new Transition(
                (long)StateInput.Abort, "CLEANING_UP__ABORT",
                null,              // condition to be checked
                m_alShutdownSession,
                m_stateShuttingDown,
                null,
                null));

            m_stateCleaningUp.AddTransition(new Transition(
                (long)StateInput.FatalError, "CLEANING_UP__FATAL_ERROR",
                null,                              // condition to be checked
                m_alShutdownSessionWithError,          // action to run
                m_stateShuttingDown,                       // next state
                null,
                null));

            m_stateCleaningUp.AddTransition(new Transition(
                (long)StateInput.SessionComplete, "CLEANING_UP__SESSION_COMPLETE",
                m_stateMachineHost.WasCommsLoss,  // cond comms loss
                m_alShutdownSessionWithError,     // action
                m_stateShuttingDown,

                m_alShutdownSession,  // else
                m_stateShuttingDown));

            #endregion

            #region state_ABORTING

            // Abort while aborting moves to shutting down with no action.
            m_stateAborting.AddTransition(new Transition(
                (long)StateInput.Abort, "ABORTING__ABORT",
                null,              // condition to be checked
                null,
                m_stateShuttingDown,
                null,
                null));

            // Reports the error and marks programming done, then moves to shutting down.
            m_stateAborting.AddTransition(new Transition(
                (long)StateInput.FatalError, "ABORTING__FATAL_ERROR",
                null,                              // condition to be checked
                m_alDisplayError,   // action to run
                m_stateShuttingDown,                       // next state
                null,
                null));


            // With comms loss the error is reported; without it no action runs. Both branches go
            // to shutting down.
            m_stateAborting.AddTransition(new Transition(
                (long)StateInput.SessionComplete, "ABORTING__SESSION_COMPLETE",
                m_stateMachineHost.WasCommsLoss,    // comms loss
                m_alDisplayError,                   // action
                m_stateShuttingDown,    // Next state

                null,                   // else action - none
                m_stateShuttingDown));   // Else Next state

            #endregion

            // The machine starts in idle, the only state with an IdentifyRadios transition.
            m_currentState = m_stateIdle;
        }

        /// <summary>
        /// Nulls every action-list field; throws if the machine is already disposed.
        /// </summary>
        protected override void DisposeActionLists()
        {
            if (Disposed)
            {
                throw new System.ObjectDisposedException(ToString());
            }

            m_alPrepareToGetRadioInfo = null;
            m_alExtractRadioInfo = null;
            m_alDisplayError = null;
            m_alRunCurentScript = null;
            m_alShutdownSession = null;
            m_alShutdownSessionWithError = null;
            m_alSessionDone = null;
            m_alSessionDoneWithError = null;
        }

        /// <summary>
        /// Disposes each state and nulls its field. The fields are used without null checks, so
        /// InitializeStates must have run first.
        /// </summary>
        protected override void DisposeStates()
        {
            if (Disposed)
            {
                throw new System.ObjectDisposedException(ToString());
            }

            m_stateIdle.Dispose();
            m_stateIdle = null;

            m_stateInitializing.Dispose();
            m_stateInitializing = null;

            m_stateIdentifyingRadios.Dispose();
            m_stateIdentifyingRadios = null;

            m_stateAborting.Dispose();
            m_stateAborting = null;

            m_stateCleaningUp.Dispose();
            m_stateCleaningUp = null;

            m_stateShuttingDown.Dispose();
            m_stateShuttingDown = null;
        }

        /// <summary>
        /// A second call returns at once. Disposed is set only after base.Dispose returns, so any
        /// override that base.Dispose calls still passes its Disposed guard.
        /// </summary>
        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }

            base.Dispose();
            System.GC.SuppressFinalize(this);
            Disposed = true;
        }

        /// <summary>
        /// Each value is cast to long when a transition is registered, and values 0 to 6 are each
        /// used by at least one transition.
        /// </summary>
        public enum StateInput : int
        {
            IdentifyRadios = 0,
            Abort = 1,
            SessionComplete = 2,
            InitComplete = 3,
            InitFailure = 4,
            ShutdownComplete = 5,
            FatalError = 6,
        }

        /// <summary>
        /// The inputs DiscoveryEngine sends, each the SM's own.
        /// </summary>
        public enum StateInputID
        {
            /// <summary>
            /// Each member equals a StateInput value, e.g. SessionReady is InitComplete (3) and
            /// SessionDone is SessionComplete (2), so both enums cast to the same inputs.
            /// </summary>
            BeginGetInfoProcess = StateInput.IdentifyRadios,
            UserCancelledRequest = StateInput.Abort,
            SessionReady = StateInput.InitComplete,
            SessionDone = StateInput.SessionComplete,
            SessionShutdown = StateInput.ShutdownComplete,
            SessionInitializeFailure = StateInput.InitFailure,
            FatalError = StateInput.FatalError,
        }
    }
}
