using System;
using TorteMex.PPS.CPA.Contracts;


namespace TorteMex.PPS.Core.Contracts
{
    //
    // Interface needed to support migration of legacy 4.0 or 4.1 CWR plans.
	// OBSOLETE - DO NOT USE.
    //
	[Obsolete("This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE")]
    public interface INetData
    {
        /// <summary>
        /// Kept only so that 4.0 and 4.1 plan data can be read.
        /// </summary>
        string NetID { get; }
        IIPAddress NetIPAddress { get; }
        int NetMacAddress { get; }
        INetwork Network { get; }
    }
}
