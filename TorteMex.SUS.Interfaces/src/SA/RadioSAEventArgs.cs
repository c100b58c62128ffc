using System;

namespace TorteMex.SUS.Interfaces.SA
{
    /// <summary>
    /// Parent class for all the requests relating to sending SA information
    /// </summary>
    public class RadioSAEventArgs : EventArgs
    {
    }
    /// <summary>
    /// Used to inform the GUI that the radio wants the SA data with the given echelon/role ID
    /// </summary>
    public class SackEventArgs : RadioSAEventArgs
    {
    }
    /// <summary>
    /// Used to inform the GUI that the radio is sending SA data, but doesn't request anything
    /// </summary>
    public class SnackEventArgs : RadioSAEventArgs
    {
    }
    /// <summary>
    /// Used to inform the GUI about new SA data, includes the byte array
    /// </summary>
    public class SADataEventArgs : RadioSAEventArgs
    {
        /// <summary>
        /// A place to store the SA data
        /// </summary>
        private byte[] saData;
        /// <summary>
        /// Retreives the SA data
        /// </summary>
        public byte[] SAData
        {
            // The same array passed to the constructor is returned, not a copy, so changes by one
            // subscriber are seen by every other subscriber.
            get{return saData;}
        }
        /// <summary>
        /// Main constructor, sets the SA data
        /// </summary>
        /// <param name="saData">SA Data</param>
        public SADataEventArgs(byte[] saData)
        {
            // A null array is stored as given; handlers should check SAData before reading its
            // length.
            this.saData = saData;
        }
    }
}
