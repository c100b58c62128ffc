using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Interface needed to support migration of legacy 4.0 and 4.1 CWR plans.  
	// OBSOLETE - DO NOT USE.
    //
    [Obsolete("This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE")]
    public interface IPhoneContact : IBaseContact
    {
        /// <summary>
        /// Used only to read 4.0 and 4.1 contact data.
        /// </summary>
        string Phone { get; }
    }
}
