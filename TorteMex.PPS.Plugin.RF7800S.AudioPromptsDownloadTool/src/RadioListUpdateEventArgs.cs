using System;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Validity and OldValidity let listeners spot a list crossing between states, such as TOO_FEW
    /// to VALID.
    /// </summary>
    public class RadioListUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the radio which caused this event to fire
        /// </summary>
        public SPRRadio ModifiedRadio { get; private set; }

        /// <summary>
        /// Gets the list update type that occurred to 
        /// cause this event to fire.
        /// </summary>
        public RadioListUpdateType RadioUpdateType { get; private set; }

        /// <summary>
        /// Gets the validity of the radio list if this update was made.
        /// </summary>
        public RadioListValidity Validity { get; private set; }

        /// <summary>
        /// Gets the validity of the radio list prior to the change.
        /// </summary>
        public RadioListValidity OldValidity { get; private set; }

        /// <summary>
        /// RadioListUpdateEventArgs constructor.
        /// </summary>
        /// <param name="modifiedRadio">Radio causing this change</param>
        /// <param name="radioUpdateType">Type of update performed</param>
        /// <param name="validity">Validity of the list if this change was made.</param>
        /// <param name="oldValidity">Validity of the list before the change occurred.</param>
        public RadioListUpdateEventArgs(SPRRadio modifiedRadio, RadioListUpdateType radioUpdateType, RadioListValidity validity, RadioListValidity oldValidity)
        {
            // Values are set once and read-only afterwards.
            this.ModifiedRadio = modifiedRadio;
            this.RadioUpdateType = radioUpdateType;
            this.Validity = validity;
            this.OldValidity = oldValidity;
        }
    }
}
