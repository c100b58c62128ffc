using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // The IP plugin will 'convert' IMulticastGroup support in 4.2 to the associated property which
    // existed in 4.1 (String140IP).  IMulticastGroup support 4.2 ANW2 plugin's ability to represent 
    // multicast groups via the association table.
    //
    public interface IMulticastGroups
    {
        /// <summary>
        /// A mutable list of named groups. Callers add and remove entries on it directly.
        /// </summary>
        IList<IMulticastGroupAddress> IAddresses { get; }
    }

}
