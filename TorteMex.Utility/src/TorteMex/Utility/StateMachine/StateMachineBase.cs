using System;

using TorteMex.Utility.Log;

namespace TorteMex.Utility.StateMachine
{
    /// <summary>
    /// Input IDs that the machine gives itself. A state whose transition is keyed
    /// TRANS_AUTO_VAL_TRUE is an auto-evaluate state: entering it takes that transition at once.
    /// </summary>
    public enum SM_BaseEval
    {
        TRANS_AUTO_VAL_TRUE = Transition.AutoStateIn,
    }

    /// <summary>
    /// A state machine run by its host. The constructor builds the action lists and then the
    /// states, and InitializeStates sets the starting m_currentState. An input takes the current
    /// state's transition for that ID: its decision (none counts as true) selects the true or the
    /// false action and next state; a null next state keeps the current one.
    /// </summary>
    public abstract class StateMachineBase<HostType> : IDisposable
    {
        protected HostType m_stateMachineHost;
        protected string m_shortName;
        protected ILogProvider m_applicationLog = LogProvider.LogProviderSingleton;
        protected StateBase m_currentState;

        protected ILogProvider applicationLog
        {
            get { return m_applicationLog; }
            set { m_applicationLog = value; }
        }

        public StateMachineBase(HostType host, string shortName)
        {
            m_stateMachineHost = host;
            m_shortName = shortName;
            InitializeActionLists();
            InitializeStates();
        }

        protected abstract void InitializeActionLists();
        protected abstract void InitializeStates();
        protected abstract void DisposeActionLists();
        protected abstract void DisposeStates();

        /// <summary>
        /// Runs the input on the calling thread; PPC_StateMachine queues it instead.
        /// </summary>
        public virtual void AsyncStateInput(int inputID, object dataObject)
        {
            SyncStateInput(inputID, dataObject);
        }

        /// <summary>
        /// An input that the current state has no transition for is logged and ignored. After the
        /// transition, auto-evaluate states are passed through until the machine rests in a state
        /// that waits for input.
        /// </summary>
        public void SyncStateInput(int inputID, object dataObject)
        {
            Transition transition;
            if (m_currentState == null || !m_currentState.GetTransition(inputID, out transition))
            {
                m_applicationLog.AppendLineToLog(string.Format("{0}: input {1} ignored in state [{2}]",
                    m_shortName, inputID, m_currentState == null ? null : m_currentState.Name));
                return;
            }

            while (TakeTransition(transition)
                && m_currentState.GetTransition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, out transition))
            {
            }
        }

        /// <summary>
        /// Returns whether the machine moved to another state.
        /// </summary>
        private bool TakeTransition(Transition transition)
        {
            bool decision = transition.DecisionFunction == null || transition.DecisionFunction();
            StateBase.SM_ActionFunction action = decision ? transition.TrueActionFunction : transition.FalseActionFunction;
            StateBase nextState = decision ? transition.TrueTransitionState : transition.FalseTransitionState;

            m_applicationLog.AppendLineToLog(string.Format("{0}: [{1}] {2} ({3}) -> [{4}]", m_shortName,
                m_currentState.Name, transition.Name, decision, nextState == null ? m_currentState.Name : nextState.Name));

            if (action != null)
            {
                action();
            }

            if (nextState == null)
            {
                return false;
            }

            m_currentState = nextState;
            return true;
        }

        public virtual void Dispose()
        {
            DisposeActionLists();
            DisposeStates();
            m_currentState = null;
        }
    }
}
