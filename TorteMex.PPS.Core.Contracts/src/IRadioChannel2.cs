using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for a radio channel
    /// </summary>
    public interface IRadioChannel2 : IRadioChannel
    {
        /// <summary>
        /// returns channel-specific preset data
        /// </summary>
        IListOfPresets2 PresetList { get; }
    }
}
