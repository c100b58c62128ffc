/*
 * Maps integer IDs to stations, with lookups in both directions and free-ID queries. Assignment
 * reports failure through an out Exception, and IDs can be released.
 */
using System;
using System.Collections.Generic;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IHPWAddressManager contract
    /// </summary>
    public interface IHPWAddressManager
    {  
        
        IDictionary<int, IStation> GetData();
        int GetFreeID();
  
        bool IsIDInUse(int id);
        
        IStation GetStation(int id);
        int GetID(IStation station);

        /// <summary>
        /// Because ex is an out parameter, every implementation assigns it, and callers inspect it
        /// after the call.
        /// </summary>
        void AssignID(IStation station, int id, out Exception ex);
        void FreeID(IStation station);
    }  
}
