using System;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Interface needed to support migration of legacy 4.0 and 4.1 CWR plans.  
	// OBSOLETE - DO NOT USE.
    //
	[Obsolete("This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE")]
    public interface ILockset
    {
        /// <summary>
        /// These fields exist only so that 4.0 and 4.1 lockset data can still be read.
        /// </summary>
        bool IsAggregate { get; set; }
        decimal StartFrequency { get; set; }
        decimal StopFrequency { get; set; }
    }
}
