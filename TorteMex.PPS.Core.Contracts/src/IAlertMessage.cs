using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Provides behavior for a message that is used to provide alerts
    /// from parameters on the waveform.
    /// </summary>
    public interface IAlertMessage
    {
        /// <summary>
        /// Gets the message to be displayed.
        /// </summary>
        List<string> Alerts { get; set; }
    }
}
