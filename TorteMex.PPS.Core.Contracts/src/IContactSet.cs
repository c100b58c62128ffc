/*
 * Contact that is itself a composite set of base contacts; marked Obsolete, so any use draws a
 * compiler warning.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;
using System;

namespace TorteMex.PPS.Core.Contracts
{
    [Obsolete("This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE")]
    public interface IContactSet : IBaseContact
    {
        IEnumerable<IBaseContact> CompositeContactSet { get; }
    }
}
