/*
 * Plan data that gets and sets call signs by station and enumerates station-to-configuration
 * pairs. As an IDeserializationCallback, it is notified after its object graph is deserialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICallSignDataManager : ICommunicationPlanData2, IDeserializationCallback {
        string GetCallSign(IStation station);
        void SetCallSign(IStation station, string callsign);
        IEnumerable<KeyValuePair<IStation, ISAPAConfiguration>> EnumerableCallSignData { get; }
    }
}
