/*
 * Station contract that lists the waveforms offered for interchange and gives a default station
 * name.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IInterchangeStation : IAbstractStation2
    {
        IEnumerable<IWaveform> SupportedWaveformsForInterchange { get; }

        string DefaultInterchangeStationName { get;  }

        /// <summary>
        /// Waveform and default network name come as pairs in a sequence, not as a dictionary.
        /// </summary>
        IEnumerable<KeyValuePair<IWaveform, string>> DefaultInterchangeNetworkName { get; }
    }
}
