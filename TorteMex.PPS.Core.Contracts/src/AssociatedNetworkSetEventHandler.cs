using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void AssociatedNetworkSetEventHandler(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.IWaveform waveform);
}
