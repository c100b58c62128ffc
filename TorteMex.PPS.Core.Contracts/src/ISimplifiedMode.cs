namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// If implemented in a configuration, Raases event when Simplified within a configuration is changed.
    /// </summary>
    public interface ISimplifiedMode
    {
        /// <summary>
        /// Raised when the simplified mode value is changed.
        /// </summary>
        event SimplifiedModeChangedEventHandler SimplifiedModeChanged;
        /// <summary>
        /// This can be called to manually raise the SimplifiedModeChangedEvent.
        /// </summary>
        void RaiseSimplifiedModeChangedEvent();
    }
}
