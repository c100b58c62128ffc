/*
 * Describes an obsolete radio contact that exposes its net data, phone and prefix.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface defining behaviors of a radio contact
    /// </summary>
    [Obsolete("This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE")]
    public interface IRadioContact : IBaseContact
    {
        /// <summary>
        /// The contract only enumerates net data and gives no way to add entries.
        /// </summary>
        IEnumerable<INetData> NetItems { get; }
        string Phone { get; }
        string Prefix { get; }
    }
}
