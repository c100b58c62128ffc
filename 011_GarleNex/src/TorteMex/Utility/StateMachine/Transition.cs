using System;

namespace TorteMex.Utility.StateMachine
{
    /// <summary>
    /// Inherit the Transition Class defines a transition or mapping from a particular input to a subsequent state:
    /// That is, always a mapping from(or in to) a particular state
    /// </summary>
    public class Transition
    {
        /// <summary>
        /// Sentinel input ID for transitions taken without a matching input; real input IDs should
        /// never be -1.
        /// </summary>
        public const int AutoStateIn = -1; // used when the input value is not used
        protected String name;                                 // mostly for debugging
        protected long inputId;                                // input triggering this transition
        /// <summary>
        /// Chooses between the true branch and the false branch, each with its own action and next
        /// state.
        /// </summary>
        protected StateBase.SM_BoolFunction decisionFunction;  // function to decide 
        protected StateBase.SM_ActionFunction trueActionFunction;    // to occur when input = true
        protected StateBase trueNextState;                           // new state of machine when input = true
        protected StateBase.SM_ActionFunction falseActionFunction;   // to occur when input = false
        protected StateBase falseNextState;                          // new state of machine when input = false

        public String Name
        {
            set { name = value; }
            get { return name; }
        }

        public long InputID
        {
            set { inputId = value; }
            get { return inputId; }
        }

        public StateBase.SM_BoolFunction DecisionFunction
        {
            set { decisionFunction = value; }
            get { return decisionFunction; }
        }

        public StateBase.SM_ActionFunction TrueActionFunction
        {
            set { trueActionFunction = value; }
            get { return trueActionFunction; }
        }

        public StateBase TrueTransitionState
        {
            set { trueNextState = value; }
            get { return trueNextState; }
        }

        public StateBase.SM_ActionFunction FalseActionFunction
        {
            set { falseActionFunction = value; }
            get { return falseActionFunction; }
        }

        public StateBase FalseTransitionState
        {
            set { falseNextState = value; }
            get { return falseNextState; }
        }

        /// <summary>
        /// All delegates and states are stored as given with no null checks, so a branch left null
        /// must never be taken, or callers must test for null first.
        /// </summary>
        public Transition(long id, String transitionName, 
                                    StateBase.SM_BoolFunction decision,
                                    StateBase.SM_ActionFunction trueAction,
                                    StateBase trueState,
                                    StateBase.SM_ActionFunction falseAction = null,
                                    StateBase falseState = null)
        {
            // operator states
            this.name = transitionName;
            this.inputId = id;

            // delegated callback function for decision function. 
            this.decisionFunction = decision;

            // delegated callback methods and new States
            this.trueActionFunction = trueAction; // other callback functions
            this.trueNextState = trueState;  // new state
            this.falseActionFunction = falseAction;
            this.falseNextState = falseState;
        }
    }
}
