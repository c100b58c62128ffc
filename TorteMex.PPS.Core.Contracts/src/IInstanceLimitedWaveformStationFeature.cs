using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    // Contract that station features providing instances per station limits must support
	public interface IInstanceLimitedWaveformStationFeature : IWaveformStationFeature
    {
        // Maximum number of instances allowed per station (-1 if no limit)
        int MaximumInstancesPerStation { get; }
    }
}
