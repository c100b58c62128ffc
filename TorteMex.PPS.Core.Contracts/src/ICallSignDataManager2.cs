/*
 * Adds an enumeration pairing stations with their call signs as plain strings.
 */
using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICallSignDataManager2 : ICallSignDataManager {
        IEnumerable<KeyValuePair<IStation, String>> EnumerableCallSignData2 { get; }
    }
}
