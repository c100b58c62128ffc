/*
 * A waveform manager exposing leader membership and its change event. It can update a RAP's
 * wireless IP and lists the allowed registration frequencies.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICountryWideRepeater : IAbstractWaveformManager, IHeterogeneousWaveform {
        event CWRMembershipChangedEventHandler MembershipChanged;
        ICWRLeaderMembership LeaderMembership { get; }
        void UpdateWirelessIP(ICWRRAP rap);
        IList<double> AllowableRegistrationFrequencies { get; }
    }
}
