/*
 * Contact adding a read-only IP address; the Obsolete attribute makes every use raise a compiler
 * warning.
 */
using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    [Obsolete("This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE")]    
    public interface IComputerContact : IBaseContact {
                
        IIPAddress IPAddress { get; }        
    }
}
