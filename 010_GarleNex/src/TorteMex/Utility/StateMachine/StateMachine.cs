/*
 * Defines StateBase, a named state holding a table of Transition objects keyed by input ID, and
 * StateInputBase, which pairs an input ID with an optional data object. A Transition is found by
 * the integer ID of an input. Disposing a state logs the call and drops its table.
 */
using System;
using System.Collections.Generic;


namespace TorteMex.Utility.StateMachine
{
    public class StateBase : IDisposable
    {
        public delegate void SM_StateInputDelegate(int id, object obj);
        public delegate void SM_ActionFunction();
        public delegate bool SM_BoolFunction();

        #region Private and Protected Members

        protected string name;
        /// <summary>
        /// Each input ID maps to at most one Transition.
        /// </summary>
        protected Dictionary<long, Transition> transitionSet = new Dictionary<long, Transition>();

        /// <summary>
        /// Defaults to the shared log singleton and can be replaced through Logger.
        /// </summary>
        protected TorteMex.Utility.Log.ILogProvider logger = TorteMex.Utility.Log.LogProvider.LogProviderSingleton;

        #endregion

        #region Public Properties
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public TorteMex.Utility.Log.ILogProvider Logger
        {
            get
            {
                return this.logger;
            }
            set
            {
                this.logger = value;
            }
        }
        #endregion

        public StateBase(string stateName)
        {
            Name = stateName;
        }

        /// <summary>
        /// Adding a second Transition with the same InputID makes Dictionary.Add throw. After
        /// Dispose, the table is null and this call throws.
        /// </summary>
        public void AddTransition(Transition newTransition)
        {
            this.transitionSet.Add(newTransition.InputID, newTransition);
        }

        /// <summary>
        /// The int ID widens to the long key. On a miss it returns false and sets transition to
        /// null.
        /// </summary>
        public bool GetTransition(int id, out Transition transition)
        {
            bool success = this.transitionSet.TryGetValue(id, out transition);
            return success;
        }

        #region IDisposable Members

        /// <summary>
        /// A second call only writes the log line again, because the null check skips the clear.
        /// </summary>
        public void Dispose()
        {
            logger.AppendLineToLog(string.Format("StateBase.Dispose, [{0}]", Name));

            if (transitionSet != null)
            {
                this.transitionSet.Clear();
                this.transitionSet = null;
            }
        }

        #endregion

    }

    public class StateInputBase
    {
        private int id;
        private object data;

        public StateInputBase(int inputID, object dataObject)
        {
            id = inputID;
            data = dataObject;
        }

        /// <summary>
        /// Leaves the data object null for inputs that carry no payload.
        /// </summary>
        public StateInputBase(int inputID)
        {
            id = inputID;
            data = null;
        }

        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public object DataObject
        {
            get { return this.data; }
            set { this.data = value; }
        }   
    }
}
