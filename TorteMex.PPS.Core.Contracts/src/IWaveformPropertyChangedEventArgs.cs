namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes one property change on a waveform, holding both the old and new values so handlers
    /// can compare or undo.
    /// </summary>
    public interface IWaveformPropertyChangedEventArgs
    {
        /// <summary>
        /// COntains the name of the property that has changed.
        /// </summary>
        string PropertyName { get; }
        /// <summary>
        /// Contains the previous value for the changed property.
        /// </summary>
        object PropertyOldValue { get; }
        /// <summary>
        /// Contains the new value for the changed property.
		/// </summary>
        object PropertyNewValue { get; }

        /// <summary>
        /// The network whose waveform property changed.
        /// </summary>
        TorteMex.PPS.CPA.Contracts.INetwork Network { get; }
    }
}
