namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes methods used to retrieve a member of the IEmissionAntennasConfiguration.
    /// </summary>
    public interface IAntennasConfiguration
    {
        /// <summary>
        /// Gets the settings for the radio antennas on the radio transmit path.
        /// </summary>
        IRFAntennasConfiguration RFAntennasConfiguration
        {
            // This is read-only: callers change the antenna settings through the returned object,
            // not by replacing it.
            get;
        }
    }
}
