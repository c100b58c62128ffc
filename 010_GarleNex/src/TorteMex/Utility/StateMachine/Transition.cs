/*
 * Describes one transition of a state: the input ID it answers and a decision function. For each
 * outcome of that decision it also holds an action to run and a state to move to. StateBase stores
 * transitions by InputID, so that value must be unique within one state. Every member is a plain
 * field or property, and any of them may be null.
 */
namespace TorteMex.Utility.StateMachine
{
    public class Transition
    {
		/// <summary>
		/// Constant -1, set apart from the non-negative IDs of ordinary inputs.
		/// </summary>
		public const int AutoStateIn = -1;

        #region Private and Protected Members
        protected string name;
        /// <summary>
        /// The key used by StateBase.AddTransition. It is a long, while StateBase.GetTransition
        /// looks up with an int.
        /// </summary>
        protected long inputId;
        /// <summary>
        /// Chooses between the true pair (trueActionFunction, trueNextState) and the false pair
        /// (falseActionFunction, falseNextState).
        /// </summary>
        protected StateBase.SM_BoolFunction decisionFunction;
        protected StateBase.SM_ActionFunction trueActionFunction;
        protected StateBase trueNextState;
        protected StateBase.SM_ActionFunction falseActionFunction;
        protected StateBase falseNextState;
        #endregion

        #region Public Properties
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public long InputID
        {
            get { return this.inputId; }
            set { this.inputId = value; }
        }

        public StateBase.SM_BoolFunction DecisionFunction
        {
            get { return this.decisionFunction; }
            set { this.decisionFunction = value; }
        }

        public StateBase.SM_ActionFunction TrueActionFunction
        {
            get { return this.trueActionFunction; }
            set { this.trueActionFunction = value; }
        }

        public StateBase TrueTransitionState
        {
            get { return this.trueNextState; }
            set { this.trueNextState = value; }
        }
        
        public StateBase.SM_ActionFunction FalseActionFunction
        {
            get { return this.falseActionFunction; }
            set { this.falseActionFunction = value; }
        }
        
        public StateBase FalseTransitionState
        {
            get { return this.falseNextState; }
            set { this.falseNextState = value; }
        }
        #endregion


        /// <summary>
        /// Copies each argument into its field unchanged, with no null checks, so a missing action
        /// or state stays null.
        /// </summary>
        public Transition(long id, string transitionName, StateBase.SM_BoolFunction decision,
                            StateBase.SM_ActionFunction trueAction, StateBase trueState,
                            StateBase.SM_ActionFunction falseAction, StateBase falseState)
        {
            this.name = transitionName;
            this.inputId = id;
            this.decisionFunction = decision;
            this.trueActionFunction = trueAction;
            this.trueNextState = trueState;
            this.falseActionFunction = falseAction;
            this.falseNextState = falseState;
        }
    }
}
