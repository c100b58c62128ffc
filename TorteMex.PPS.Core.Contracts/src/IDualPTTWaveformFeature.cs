/*
 * Returns the network assigned to a given station as its secondary net.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IDualPTTWaveformFeature
    {
        INetwork StationSecondaryNetAssignment(IStation s);
    }
}
