using System.Xml.Serialization;
using System.Windows.Forms;




namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Adds a talkgroup-aware lookup, since one station can carry a different configuration in each
    /// talkgroup.
    /// </summary>
    public interface IWaveWaveformFeature2
        : IWaveWaveformFeature
    {
        /// <summary>
        /// Returns a station configuration for a station in a talkgroup (this was overloaded due to the wideband upgrade).
        /// </summary>
        /// <param name="station"> The station whose configuration to return.</param>
        /// <param name="talkgroup"> The talkgroup from which to return the station configuration.</param>
        /// <returns>A station configuration for a station in a talkgroup.</returns>
        /// <seealso cref="TorteMex.PPS.Core.Contracts.IStationWaveConfiguration"/>
        /// <seealso cref="TorteMex.PPS.Core.Contracts.ISTNWTalkgroup2"/>
        IStationWaveConfiguration GetConfiguration(ISTNWTalkgroup2 talkgroup, TorteMex.PPS.CPA.Contracts.IStation station);
    }
}
