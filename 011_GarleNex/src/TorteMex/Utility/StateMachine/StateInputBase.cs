using System;

namespace TorteMex.Utility.StateMachine
{
    /// <summary>
    /// StateInputBase class provides a basic interface for state machine inputs. This need not be implemented,
    /// so long as the chosen input object fulfills the requirements (see description below).
    /// </summary>
    /// <remarks>
    /// This class is designed to meet the needs of the StateBase class in that the StateInputBase must contain:
    ///   - an integer Input ID
    ///   - an Object Data Propert (app specific)
    /// </remarks>
    public class StateInputBase
    {
        /// <summary>
        /// Input ID that a Transition's InputID is meant to match; a Transition with AutoStateIn
        /// (-1) does not use it, so IDs chosen here should avoid -1.
        /// </summary>
        private int id;
        private Object data;

        public StateInputBase(int inputID, Object dataObject)
        {
            id = inputID;
            data = dataObject;
        }

        /// <summary>
        /// Constructor for cases in which there is no data packet for the input.
        /// </summary>
        /// <param name="inputID"></param>
        public StateInputBase(int inputID)
        {
            id = inputID;
            data = null;
        }

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public Object DataObject
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }
}
